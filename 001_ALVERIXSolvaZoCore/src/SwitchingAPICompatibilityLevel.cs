/*
 * An instance method marked EditorStartup sets the Android API compatibility level to .NET 4.6.
 */
using UnityEditor;

namespace ALVERIX.SolvaZo.Core
{
    public class SwitchingApiCompatibilityLevel
    {
        [EditorStartup]
        public void SwitchApiLevel()
        {
            PlayerSettings.SetApiCompatibilityLevel(BuildTargetGroup.Android, ApiCompatibilityLevel.NET_4_6);
        }
    }
}
