/*
 * Hooks into the Package Manager window to upgrade scene components. When a package is added or
 * updated, every HEOActionTrigger in the active scene, inactive ones included, is passed to
 * HEOActionTriggerEditor.UpgradeClickGuide. On every editor load, the action-list upgrade and the
 * nameplate-list upgrade run the same way. The extension returns itself as its UI element, and
 * removal and selection events do nothing.
 */
using System.Collections.Generic;
using ALVERIX.SolvaZo.Builder.Components;
using JetBrains.Annotations;
using UnityEditor;
using UnityEditor.PackageManager;
using UnityEditor.PackageManager.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

namespace ALVERIX.SolvaZo.UI
{
    [InitializeOnLoad]
    public class PackageUpgradeManager : VisualElement, IPackageManagerExtension
    {
        static PackageUpgradeManager()
        {
            // Registration happens in the static constructor, which InitializeOnLoad runs on each
            // editor load.
            PackageManagerExtensions.RegisterExtension(new PackageUpgradeManager());
        }

        public VisualElement CreateExtensionUI()
        {
            return this;
        }

        public void OnPackageAddedOrUpdated(PackageInfo packageInfo)
        {
            var comps = new List<HEOActionTrigger>();
            var current = SceneManager.GetActiveScene();
            foreach (var root in current.GetRootGameObjects())
            {
                // Passing true includes components on inactive objects.
                comps.AddRange(root.GetComponentsInChildren<HEOActionTrigger>(true));
            }
            HEOActionTriggerEditor.UpgradeClickGuide(comps);
        }

        /// <summary>
        /// Runs after every editor load or script recompile, independent of Package Manager events.
        /// </summary>
        [InitializeOnLoadMethod]
        public static void OnPackagUpdated()
        {
            var acts = new List<HEOActionTrigger>();
            var current = SceneManager.GetActiveScene();
            foreach (var root in current.GetRootGameObjects())
            {
                acts.AddRange(root.GetComponentsInChildren<HEOActionTrigger>(true));
            }
            HEOActionTriggerEditor.UpgradeActionsList(acts);
            acts.Clear();

            var namePlates = new List<HEONameplate>();
            current = SceneManager.GetActiveScene();
            foreach (var root in current.GetRootGameObjects())
            {
                namePlates.AddRange(root.GetComponentsInChildren<HEONameplate>(true));
            }
            HEONameplateEditor.UpgradeNameplatesList(namePlates);
        }

        public void OnPackageRemoved(PackageInfo packageInfo)
        {
        }

        public void OnPackageSelectionChange(PackageInfo packageInfo)
        {
        }
    }
}
