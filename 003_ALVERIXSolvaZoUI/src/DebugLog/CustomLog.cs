using UnityEngine;

namespace ALVERIX.SolvaZo.DebugLog
{
    /// <summary>
    /// Debug with the SDK's prefix, so its lines stand out in the console.
    /// </summary>
    public static class CustomLog
    {
        private const string Prefix = "[SolvaZo] ";

        public static void Log(object message) => Debug.Log(Prefix + message);
        public static void LogWarning(object message) => Debug.LogWarning(Prefix + message);
        public static void LogError(object message) => Debug.LogError(Prefix + message);
    }
}
