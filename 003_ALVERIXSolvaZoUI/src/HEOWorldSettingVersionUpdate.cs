/*
 * Adds a Package Manager extension to the editor. Because of InitializeOnLoad, the static
 * constructor runs when editor scripts load and registers one instance. That instance returns
 * itself as its UI, and every package callback is empty, so it adds an empty visual element.
 */
using ALVERIX.SolvaZo.Core;
using System.Security.AccessControl;
using System.Security.Principal;
using UnityEditor;
using UnityEditor.PackageManager;
using UnityEditor.PackageManager.Requests;
using UnityEditor.PackageManager.UI;
using UnityEngine;
using UnityEngine.UIElements;
using Request = UnityEditor.PackageManager.Requests.Request;

namespace ALVERIX.SolvaZo.UI
{
    [InitializeOnLoad]
    public class HEOWorldSettingVersionUpdate : VisualElement, IPackageManagerExtension
    {
        /// <summary>
        /// Registration happens here, without any window or inspector being opened.
        /// </summary>
        static HEOWorldSettingVersionUpdate()
        {
            PackageManagerExtensions.RegisterExtension(new HEOWorldSettingVersionUpdate());
        }

        public VisualElement CreateExtensionUI()
        {
            return this;
        }
        
        public void OnPackageAddedOrUpdated(PackageInfo packageInfo)
        {}
        public void OnPackageRemoved(PackageInfo packageInfo)
        {}
        public void OnPackageSelectionChange(PackageInfo packageInfo)
        { }
    }
}
