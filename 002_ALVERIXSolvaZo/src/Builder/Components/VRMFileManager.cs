/*
 * Finds the AvatarSetting in the scene and takes the first avatar's vrm asset. It then loads a
 * GameObject by that asset's name through PlayModeManager.LoadAssetAtData. An empty list, a
 * missing vrm asset and a failed load each log an error and end the call, and a successful load
 * returns without logging.
 */
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    public static class VRMFileManager
    {
        public static void LoadVRM()
        {
            var settings = UnityEngine.Object.FindObjectOfType<AvatarSetting>();
            var avatars = settings.avatars;
            if (avatars.Count == 0)
            {
                Debug.LogError("No VRM files found");
                return;
            }

            var file = avatars[0];

            var asset = file.vrm;
            if (asset == null)
            {
                Debug.LogError("No VRM file found");
                return;
            }

            if (TryLoadVRM(asset.name, out var go))
            {
                return;
            }

            Debug.LogError("Failed to load VRM file");
        }

        /// <summary>
        /// Returns false with a null go when the loader finds nothing by that name.
        /// </summary>
        private static bool TryLoadVRM(string name, out GameObject go)
        {
            var obj = PlayModeManager.LoadAssetAtData<GameObject>(name);
            if (obj == null)
            {
                go = null;
                return false;
            }

            go = obj;
            return true;
        }
    }
}
