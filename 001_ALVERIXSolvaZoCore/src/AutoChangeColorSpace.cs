/*
 * Switches the project's player color space from Gamma to Linear when it is marked to run through
 * EditorInitialStartup, and leaves it alone when it is already Linear.
 */
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
    /// <summary>
    /// デフォルト（Gamma）では アバターのエディター上の表記が青ノードが大量 -> Linear に自動変更する必要がある
    /// </summary>
    public static class AutoChangeColorSpace
    {
        [EditorInitialStartup]
        private static void ChangeColorSpace()
        {
            if (PlayerSettings.colorSpace == ColorSpace.Gamma)
            {
                PlayerSettings.colorSpace = ColorSpace.Linear;
            }
        }
    }
}
