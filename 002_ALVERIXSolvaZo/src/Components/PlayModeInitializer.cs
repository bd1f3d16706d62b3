/*
 * At runtime load it creates a GameObject named "PlayModeManager" and adds a PlayModeManager
 * component to it.
 */
using ALVERIX.SolvaZo.Builder.Components;
using UnityEngine;

namespace ALVERIX.SolvaZo.Components
{
    static class PlayModeInitializer
    {
        [RuntimeInitializeOnLoadMethod]
        static void Initialize()
        {
            var playModeManager = new GameObject("PlayModeManager");
            playModeManager.AddComponent<PlayModeManager>();
        }
    }
}
