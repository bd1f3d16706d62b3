/*
 * Enumeration is deferred: the scene is searched only as the caller iterates, root by root.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ALVERIX.SolvaZo.DebugLog
{
    public static class DebugLogDataHelper
    {
        /// <summary>
        /// Every T under the open scene's roots, inactive objects included.
        /// </summary>
        public static IEnumerable<T> GetAllComponentsInScene<T>() where T : Component
        {
            // Only the active scene is searched; other loaded scenes are skipped.
            foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects())
            {
                foreach (var component in root.GetComponentsInChildren<T>(true))
                {
                    yield return component;
                }
            }
        }
    }
}
