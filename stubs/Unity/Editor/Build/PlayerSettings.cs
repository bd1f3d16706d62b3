// Stand-in for Unity's PlayerSettings, EditorUserBuildSettings and build targets: the settings live in a JSON file in the project's
// ProjectSettings folder, so a change (e.g. the SDK switching Gamma to Linear, or its define symbols) is still there at the next start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace UnityEditor
{
    public enum BuildTargetGroup
    {
        Unknown = 0, Standalone = 1, iOS = 4, Android = 7, WebGL = 13, WSA = 14, PS4 = 19, XboxOne = 21, tvOS = 25, Switch = 27, Lumin = 28, Stadia = 29, GameCoreXboxOne = 31, PS5 = 33
    }

    public enum BuildTarget
    {
        StandaloneOSX = 2, StandaloneWindows = 5, iOS = 9, Android = 13, StandaloneWindows64 = 19, WebGL = 20, WSAPlayer = 21, StandaloneLinux64 = 24,
        PS4 = 31, XboxOne = 33, tvOS = 37, Switch = 38, NoTarget = -2
    }

    public enum ApiCompatibilityLevel { NET_2_0 = 1, NET_2_0_Subset = 2, NET_4_6 = 3, NET_Web = 4, NET_Micro = 5, NET_Standard_2_0 = 6, NET_Standard = 6, NET_Unity_4_8 = 3 }
    public enum ScriptingImplementation { Mono2x = 0, IL2CPP = 1, WinRTDotNET = 2 }
    public enum ManagedStrippingLevel { Disabled = 0, Low = 1, Medium = 2, High = 3, Minimal = 4 }
    public enum StandaloneBuildSubtarget { Player = 0, Server = 1 }

    [Flags]
    public enum BuildOptions
    {
        None = 0, Development = 1, AutoRunPlayer = 4, ShowBuiltPlayer = 8, BuildAdditionalStreamedScenes = 16, AcceptExternalModificationsToPlayer = 32,
        ConnectWithProfiler = 256, AllowDebugging = 512, SymlinkSources = 1024, UncompressedAssetBundle = 2048, ConnectToHost = 4096, CleanBuildCache = 32768
    }

    public static class BuildPipeline
    {
        public static BuildTargetGroup GetBuildTargetGroup(BuildTarget platform)
        {
            switch (platform)
            {
                case BuildTarget.iOS: return BuildTargetGroup.iOS;
                case BuildTarget.Android: return BuildTargetGroup.Android;
                case BuildTarget.WebGL: return BuildTargetGroup.WebGL;
                case BuildTarget.WSAPlayer: return BuildTargetGroup.WSA;
                case BuildTarget.PS4: return BuildTargetGroup.PS4;
                case BuildTarget.XboxOne: return BuildTargetGroup.XboxOne;
                case BuildTarget.tvOS: return BuildTargetGroup.tvOS;
                case BuildTarget.Switch: return BuildTargetGroup.Switch;
                case BuildTarget.NoTarget: return BuildTargetGroup.Unknown;
                default: return BuildTargetGroup.Standalone;
            }
        }
        /// <summary>
        /// Only StandaloneOSX counts as supported, and the group argument is ignored. Unity instead
        /// answers true for every target whose platform module is installed.
        /// </summary>
        public static bool IsBuildTargetSupported(BuildTargetGroup buildTargetGroup, BuildTarget target) => target == BuildTarget.StandaloneOSX;
        /// <summary>
        /// This is always false here. In Unity it is true while a player build is running.
        /// </summary>
        public static bool isBuildingPlayer => false;
    }

    public static class EditorUserBuildSettings
    {
        public static BuildTarget activeBuildTarget => PlayerSettings.Data.activeBuildTarget;
        public static BuildTargetGroup selectedBuildTargetGroup { get => PlayerSettings.Data.selectedBuildTargetGroup; set { PlayerSettings.Data.selectedBuildTargetGroup = value; PlayerSettings.Save(); } }
        public static BuildTarget selectedStandaloneTarget { get => PlayerSettings.Data.selectedStandaloneTarget; set { PlayerSettings.Data.selectedStandaloneTarget = value; PlayerSettings.Save(); } }
        /// <summary>
        /// standaloneBuildSubtarget, allowDebugging and connectProfiler are held only in memory.
        /// They reset at each start and are never written to the JSON file. That is unlike
        /// development above, and unlike Unity, which keeps them between sessions.
        /// </summary>
        public static StandaloneBuildSubtarget standaloneBuildSubtarget { get; set; }
        public static bool development { get => PlayerSettings.Data.development; set { PlayerSettings.Data.development = value; PlayerSettings.Save(); } }
        public static bool allowDebugging { get; set; }
        public static bool connectProfiler { get; set; }
        public static event Action activeBuildTargetChanged;
        /// <summary>Only the macOS standalone player can be built here; other targets are refused, as in an editor without their modules.</summary>
        public static bool SwitchActiveBuildTarget(BuildTargetGroup targetGroup, BuildTarget target)
        {
            if (!BuildPipeline.IsBuildTargetSupported(targetGroup, target)) { Debug.LogError($"Switching to {targetGroup}:{target} is disabled"); return false; }
            if (PlayerSettings.Data.activeBuildTarget != target)
            {
                PlayerSettings.Data.activeBuildTarget = target; PlayerSettings.Data.selectedBuildTargetGroup = targetGroup; PlayerSettings.Save();
                activeBuildTargetChanged?.Invoke();
            }
            return true;
        }
        public static bool SwitchActiveBuildTarget(BuildTarget target) => SwitchActiveBuildTarget(BuildPipeline.GetBuildTargetGroup(target), target);
        /// <summary>
        /// This switches and raises activeBuildTargetChanged before returning. Unity's asynchronous
        /// switch takes effect later, in a following editor update.
        /// </summary>
        public static bool SwitchActiveBuildTargetAsync(BuildTargetGroup targetGroup, BuildTarget target) => SwitchActiveBuildTarget(targetGroup, target);
    }

    public static class PlayerSettings
    {
        internal sealed class Stored
        {
            public ColorSpace colorSpace = ColorSpace.Gamma;
            public Dictionary<string, string> defines = new Dictionary<string, string>();
            public Dictionary<string, ApiCompatibilityLevel> apiLevels = new Dictionary<string, ApiCompatibilityLevel>();
            public Dictionary<string, ScriptingImplementation> backends = new Dictionary<string, ScriptingImplementation>();
            public Dictionary<string, string> identifiers = new Dictionary<string, string>();
            public string productName, companyName = "DefaultCompany", bundleVersion = "0.1";
            public bool runInBackground = true, allowUnsafeCode;
            public int defaultScreenWidth = 1024, defaultScreenHeight = 768;
            public BuildTarget activeBuildTarget = BuildTarget.StandaloneOSX;
            public BuildTargetGroup selectedBuildTargetGroup = BuildTargetGroup.Standalone;
            public BuildTarget selectedStandaloneTarget = BuildTarget.StandaloneOSX;
            public bool development;
        }

        static Stored data;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.projectPath, "ProjectSettings", "StandInPlayerSettings.json");

        internal static Stored Data
        {
            get
            {
                var path = FilePath;
                if (data != null && loadedFrom == path) return data;
                loadedFrom = path;
                try { data = File.Exists(path) ? JsonConvert.DeserializeObject<Stored>(File.ReadAllText(path)) : null; }
                catch (JsonException e) { Debug.LogWarning("Could not read " + path + ": " + e.Message); data = null; }
                data = data ?? new Stored();
                data.productName = data.productName ?? Path.GetFileName(Application.projectPath.TrimEnd('/', '\\'));
                return data;
            }
        }
        internal static void Save()
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(Data, Formatting.Indented));
        }

        public static ColorSpace colorSpace { get => Data.colorSpace; set { if (value == ColorSpace.Uninitialized) return; Data.colorSpace = value; Save(); } }
        public static string productName { get => Data.productName; set { Data.productName = value; Save(); } }
        public static string companyName { get => Data.companyName; set { Data.companyName = value; Save(); } }
        public static string bundleVersion { get => Data.bundleVersion; set { Data.bundleVersion = value; Save(); } }
        public static bool runInBackground { get => Data.runInBackground; set { Data.runInBackground = value; Save(); } }
        public static bool allowUnsafeCode { get => Data.allowUnsafeCode; set { Data.allowUnsafeCode = value; Save(); } }
        public static int defaultScreenWidth { get => Data.defaultScreenWidth; set { Data.defaultScreenWidth = value; Save(); } }
        public static int defaultScreenHeight { get => Data.defaultScreenHeight; set { Data.defaultScreenHeight = value; Save(); } }
        public static string applicationIdentifier
        {
            get => GetApplicationIdentifier(EditorUserBuildSettings.selectedBuildTargetGroup);
            set => SetApplicationIdentifier(EditorUserBuildSettings.selectedBuildTargetGroup, value);
        }
        public static string GetApplicationIdentifier(BuildTargetGroup g) => Data.identifiers.TryGetValue(g.ToString(), out var id) ? id : $"com.{Data.companyName}.{Data.productName}";
        public static void SetApplicationIdentifier(BuildTargetGroup g, string id) { Data.identifiers[g.ToString()] = id; Save(); }

        /// <summary>The define symbols of a target group, ";"-separated.</summary>
        public static string GetScriptingDefineSymbolsForGroup(BuildTargetGroup targetGroup) => Data.defines.TryGetValue(targetGroup.ToString(), out var d) ? d : "";
        public static void SetScriptingDefineSymbolsForGroup(BuildTargetGroup targetGroup, string defines)
        {
            var clean = string.Join(";", (defines ?? "").Split(new[] { ';', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Distinct());
            if (GetScriptingDefineSymbolsForGroup(targetGroup) == clean) return;
            Data.defines[targetGroup.ToString()] = clean;
            Save();
        }
        public static void SetScriptingDefineSymbolsForGroup(BuildTargetGroup targetGroup, string[] defines) => SetScriptingDefineSymbolsForGroup(targetGroup, string.Join(";", defines ?? new string[0]));
        public static void GetScriptingDefineSymbolsForGroup(BuildTargetGroup targetGroup, out string[] defines) => defines = GetScriptingDefineSymbolsForGroup(targetGroup).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        public static string GetScriptingDefineSymbols(Build.NamedBuildTarget buildTarget) => GetScriptingDefineSymbolsForGroup(buildTarget.ToBuildTargetGroup());
        public static void GetScriptingDefineSymbols(Build.NamedBuildTarget buildTarget, out string[] defines) => GetScriptingDefineSymbolsForGroup(buildTarget.ToBuildTargetGroup(), out defines);
        public static void SetScriptingDefineSymbols(Build.NamedBuildTarget buildTarget, string defines) => SetScriptingDefineSymbolsForGroup(buildTarget.ToBuildTargetGroup(), defines);
        public static void SetScriptingDefineSymbols(Build.NamedBuildTarget buildTarget, string[] defines) => SetScriptingDefineSymbolsForGroup(buildTarget.ToBuildTargetGroup(), defines);

        public static ApiCompatibilityLevel GetApiCompatibilityLevel(BuildTargetGroup buildTargetGroup) =>
            Data.apiLevels.TryGetValue(buildTargetGroup.ToString(), out var l) ? l : ApiCompatibilityLevel.NET_Standard_2_0;
        public static void SetApiCompatibilityLevel(BuildTargetGroup buildTargetGroup, ApiCompatibilityLevel value)
        {
            if (Data.apiLevels.TryGetValue(buildTargetGroup.ToString(), out var l) && l == value) return;
            Data.apiLevels[buildTargetGroup.ToString()] = value; Save();
        }
        public static ApiCompatibilityLevel GetApiCompatibilityLevel(Build.NamedBuildTarget buildTarget) => GetApiCompatibilityLevel(buildTarget.ToBuildTargetGroup());
        public static void SetApiCompatibilityLevel(Build.NamedBuildTarget buildTarget, ApiCompatibilityLevel value) => SetApiCompatibilityLevel(buildTarget.ToBuildTargetGroup(), value);

        public static ScriptingImplementation GetScriptingBackend(BuildTargetGroup targetGroup) =>
            Data.backends.TryGetValue(targetGroup.ToString(), out var b) ? b : targetGroup == BuildTargetGroup.iOS || targetGroup == BuildTargetGroup.WebGL ? ScriptingImplementation.IL2CPP : ScriptingImplementation.Mono2x;
        public static void SetScriptingBackend(BuildTargetGroup targetGroup, ScriptingImplementation backend) { Data.backends[targetGroup.ToString()] = backend; Save(); }
        public static ScriptingImplementation GetScriptingBackend(Build.NamedBuildTarget buildTarget) => GetScriptingBackend(buildTarget.ToBuildTargetGroup());
        public static void SetScriptingBackend(Build.NamedBuildTarget buildTarget, ScriptingImplementation backend) => SetScriptingBackend(buildTarget.ToBuildTargetGroup(), backend);
    }
}

namespace UnityEditor.Build
{
    public readonly struct NamedBuildTarget : IEquatable<NamedBuildTarget>
    {
        public string TargetName { get; }
        NamedBuildTarget(string name) { TargetName = name; }
        public static readonly NamedBuildTarget Unknown = new NamedBuildTarget("");
        public static readonly NamedBuildTarget Standalone = new NamedBuildTarget("Standalone");
        public static readonly NamedBuildTarget Server = new NamedBuildTarget("Server");
        public static readonly NamedBuildTarget iOS = new NamedBuildTarget("iPhone");
        public static readonly NamedBuildTarget Android = new NamedBuildTarget("Android");
        public static readonly NamedBuildTarget WebGL = new NamedBuildTarget("WebGL");
        public static readonly NamedBuildTarget WindowsStoreApps = new NamedBuildTarget("Windows Store Apps");
        public static readonly NamedBuildTarget PS4 = new NamedBuildTarget("PS4");
        public static readonly NamedBuildTarget XboxOne = new NamedBuildTarget("XboxOne");
        public static readonly NamedBuildTarget tvOS = new NamedBuildTarget("tvOS");
        public static readonly NamedBuildTarget NintendoSwitch = new NamedBuildTarget("Nintendo Switch");

        public BuildTargetGroup ToBuildTargetGroup()
        {
            switch (TargetName)
            {
                case "Standalone": case "Server": return BuildTargetGroup.Standalone;
                case "iPhone": return BuildTargetGroup.iOS;
                case "Android": return BuildTargetGroup.Android;
                case "WebGL": return BuildTargetGroup.WebGL;
                case "Windows Store Apps": return BuildTargetGroup.WSA;
                case "PS4": return BuildTargetGroup.PS4;
                case "XboxOne": return BuildTargetGroup.XboxOne;
                case "tvOS": return BuildTargetGroup.tvOS;
                case "Nintendo Switch": return BuildTargetGroup.Switch;
                default: return BuildTargetGroup.Unknown;
            }
        }
        public static NamedBuildTarget FromBuildTargetGroup(BuildTargetGroup buildTargetGroup)
        {
            switch (buildTargetGroup)
            {
                case BuildTargetGroup.Standalone: return Standalone;
                case BuildTargetGroup.iOS: return iOS;
                case BuildTargetGroup.Android: return Android;
                case BuildTargetGroup.WebGL: return WebGL;
                case BuildTargetGroup.WSA: return WindowsStoreApps;
                case BuildTargetGroup.PS4: return PS4;
                case BuildTargetGroup.XboxOne: return XboxOne;
                case BuildTargetGroup.tvOS: return tvOS;
                case BuildTargetGroup.Switch: return NintendoSwitch;
                case BuildTargetGroup.Unknown: return Unknown;
                default: throw new ArgumentException("There is no NamedBuildTarget for " + buildTargetGroup);
            }
        }
        public bool Equals(NamedBuildTarget other) => TargetName == other.TargetName;
        public override bool Equals(object obj) => obj is NamedBuildTarget n && Equals(n);
        public override int GetHashCode() => (TargetName ?? "").GetHashCode();
        public static bool operator ==(NamedBuildTarget a, NamedBuildTarget b) => a.Equals(b);
        public static bool operator !=(NamedBuildTarget a, NamedBuildTarget b) => !a.Equals(b);
        public override string ToString() => TargetName;
    }
}
