/*
 * Loads the play-mode canvas and event system prefabs from the package's resource folder through
 * AssetDatabase and creates one instance of each in the scene.
 */
using System.IO;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Components
{
    public static class PlayModeUIHelper
    {
        private const string PlayMode = "PlayMode";
        private const string ResourcesPath = "PackageResources";
        
        public static void LoadUI()
        {
            var packagePath = PathManager.GetPackagePath;
            // Resolves to <package path>/PackageResources/PlayMode.
            var directory = Path.Combine(packagePath, ResourcesPath, PlayMode);
            
            var canvas = AssetDatabase.LoadAssetAtPath<GameObject>(Path.Combine(directory, "PlayModeCanvas.prefab"));
            // LoadAssetAtPath returns null for a missing prefab, and Instantiate then throws, so
            // both files must exist at this path.
            Object.Instantiate(canvas);
            var eventSystem = AssetDatabase.LoadAssetAtPath<GameObject>(Path.Combine(directory, "EventSystem.prefab"));
            Object.Instantiate(eventSystem);
        }
    }
}
