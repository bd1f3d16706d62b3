/*
 * Marked with EditorInitialStartup, its one method logs "Initial" to the Unity console.
 */
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
    public static class testInitialStartUp
    {
        [EditorInitialStartup]
        public static void InitialStart()
        {
            Debug.Log("Initial");
        }
    }
}
