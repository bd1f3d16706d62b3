/*
 * Registers scene HEOScript components with the setting component, both when the editor loads and
 * whenever a scene is opened. For each HEOScript found under the scene's root objects, those with
 * a heliScript reference are added to the setting object. Those without one are collected into a
 * single warning dialog. The static constructor runs the check once for the active scene and then
 * subscribes the same handler to sceneOpened.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEditor;

using System;
 
using ALVERIX.SolvaZo.Builder;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using System.Security.Cryptography;
using UnityEngine.SceneManagement;
using UnityEditor.SceneManagement;
using UnityEditor.PackageManager;
using System.Linq;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// InitializeOnLoad runs the static constructor each time the editor loads or recompiles
    /// scripts.
    /// </summary>
    [InitializeOnLoad]
    public class HSManager : UnityEditor.Editor
    {
        static HSManager()
        {
            // The mode argument only fits the sceneOpened handler signature; the handler never
            // reads it.
            SafeCopyHeliScriptToWorldSetting(SceneManager.GetActiveScene(), OpenSceneMode.Single);
            EditorSceneManager.sceneOpened += SafeCopyHeliScriptToWorldSetting;
        }

        private static void SafeCopyHeliScriptToWorldSetting(Scene scene, OpenSceneMode mode)
        {
            string missingOrNone = "";

            //シーン上のHeliScript側からデータを取っていく
            DalnevikCloudSetting setting = FindObjectOfType<DalnevikCloudSetting>();
            var scripts = GetScriptsIn<HEOScript>(scene);
            // Walks the list backwards, so scripts are registered in reverse of the order they
            // were found.
            for (int i = scripts.Count - 1; i >= 0; i--)
            {
                var item = scripts[i];
                if (item.heliScript == null)
                {
                    // The header is added once, before the first missing entry.
                    if (string.IsNullOrEmpty(missingOrNone))
                        missingOrNone = "Missing or None :\n";
                    missingOrNone += $"[ GameObject = {item.name}, HeliScript = {item.hsComponent} ]\n";
                    continue;
                }
                // setting comes from FindObjectOfType, so a scene with no DalnevikCloudSetting has
                // nothing to add the script to.
                if (setting != null)
                    setting.AddHeliScript(item);
            }
            // The dialog appears only if at least one HEOScript had no heliScript reference.
            if (!string.IsNullOrEmpty(missingOrNone))
            {
                EditorUtility.DisplayDialog("Warning", "Some HEOScripts failed to add WorldSetting. convert maybe fail.\n" + missingOrNone, "OK");
            }
        }


        /// <summary>
        /// GetComponentsInChildren is called without includeInactive, so components on inactive
        /// objects are not collected.
        /// </summary>
        private static List<T> GetScriptsIn<T>(Scene scene) where T : MonoBehaviour
        {
            var roots = scene.GetRootGameObjects();

            IEnumerable<T> all = new List<T>();
            foreach (var x in roots)
            {
                T[] components = x.GetComponentsInChildren<T>();
                if (components != null)
                {
                    all = all.Concat(components);
                }
            }
            return all.ToList();
        }
    }
}
