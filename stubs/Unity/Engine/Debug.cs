// Stand-in for Unity's Debug and Application: logs go to the host's output and to Application.logMessageReceived.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

    public enum ColorSpace { Uninitialized = -1, Gamma = 0, Linear = 1 }

    public static class Debug
    {
        /// <summary>Where the host prints log lines.</summary>
        public static TextWriter Output = Console.Out;
        public static bool isDebugBuild => true;

        static void Write(LogType type, object message, string stack)
        {
            var text = message?.ToString() ?? "Null";
            lock (Output) Output.WriteLine($"[{type}] {text}");
            Application.RaiseLog(text, stack ?? Environment.StackTrace, type);
        }
        public static void Log(object message) => Write(LogType.Log, message, null);
        /// <summary>
        /// The context object is ignored in this stub, while Unity uses it to highlight that object
        /// when the console entry is selected.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message, null);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args), null);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, null);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args), null);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, null);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args), null);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception?.GetType().Name + ": " + exception?.Message, exception?.StackTrace);
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message, null); }
        /// <summary>
        /// The Draw calls show nothing in this stub, unlike Unity, which draws these lines in the
        /// Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void ClearDeveloperConsole() { }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;

        internal static void RaiseLog(string condition, string stack, LogType type)
        {
            // As in Unity, logMessageReceived is raised on the main thread only: a log from another thread reaches it there.
            if (UnityEditor.EditorHost.OnMainThread) logMessageReceived?.Invoke(condition, stack, type);
            else UnityEditor.EditorHost.Post(() => logMessageReceived?.Invoke(condition, stack, type));
            logMessageReceivedThreaded?.Invoke(condition, stack, type);
        }
        internal static void RaiseQuitting() => quitting?.Invoke();

        /// <summary>The project folder the host opened; dataPath is its Assets folder.</summary>
        internal static string projectPath = Directory.GetCurrentDirectory();
        public static string dataPath => Path.Combine(projectPath, "Assets").Replace('\\', '/');
        public static string persistentDataPath => Path.Combine(projectPath, "Library", "PersistentData").Replace('\\', '/');
        public static string temporaryCachePath => Path.Combine(projectPath, "Temp").Replace('\\', '/');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets").Replace('\\', '/');
        public static string productName => Path.GetFileName(projectPath.TrimEnd('/', '\\'));
        public static string companyName => "DefaultCompany";
        public static string identifier => "com.DefaultCompany." + productName;
        public static string version => "1.0";
        public static string unityVersion => "2022.3.6f1";
        /// <summary>
        /// The platform is always OSXEditor here, whatever system the host runs on, while Unity
        /// reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.OSXEditor;
        public static bool isEditor => true;
        public static bool isPlaying { get; internal set; }
        public static bool isFocused => true;
        public static bool isBatchMode => false;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string absoluteURL => "";
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void OpenURL(string url) { lock (Debug.Output) Debug.Output.WriteLine("open " + url); }
        /// <summary>
        /// Quit raises quitting at once and never asks wantsToQuit in this stub; a Unity player
        /// asks wantsToQuit handlers first, and the Unity editor ignores Quit.
        /// </summary>
        public static void Quit() => RaiseQuitting();
        internal static bool AskQuit()
        {
            if (wantsToQuit != null) foreach (Func<bool> f in wantsToQuit.GetInvocationList()) if (!f()) return false;
            return true;
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float time { get; internal set; }
        /// <summary>
        /// Unscaled time and delta are the same values as time and deltaTime in this stub, while in
        /// Unity they differ from them whenever timeScale is not 1.
        /// </summary>
        public static float unscaledDeltaTime => deltaTime;
        public static float unscaledTime => time;
        public static float realtimeSinceStartup => (float)(DateTime.Now - UnityEditor.EditorApplication.started).TotalSeconds;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        public static double timeAsDouble => time;
    }
}
