// Stand-in for Unity's EditorUtility: dialogs and file panels answered from the host's queue, progress bars printed, dirty flags.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static class EditorUtility
    {
        /// <summary>Answers the host queued for the next dialogs and file panels.</summary>
        internal static readonly Queue<string> answers = new Queue<string>();
        static string Next() => answers.Count > 0 ? answers.Dequeue() : null;
        static void Print(string s) { lock (Debug.Output) Debug.Output.WriteLine(s); }

        public static bool DisplayDialog(string title, string message, string ok) => DisplayDialog(title, message, ok, "");
        /// <summary>
        /// When the host has queued no answer, this returns true only if the dialog has no cancel
        /// button, while Unity waits for the user to click.
        /// </summary>
        public static bool DisplayDialog(string title, string message, string ok, string cancel)
        {
            Print($"dialog \"{title}\": {message} [{ok}]" + (string.IsNullOrEmpty(cancel) ? "" : $" [{cancel}]"));
            var a = Next();
            if (a == null) return string.IsNullOrEmpty(cancel);
            return a == "ok" || a == ok || a == "0";
        }
        /// <summary>
        /// The opt-out type and storage key are ignored here, so the dialog shows on every call,
        /// while Unity can remember the choice and skip the dialog.
        /// </summary>
        public static bool DisplayDialog(string title, string message, string ok, DialogOptOutDecisionType dialogOptOutDecisionType, string dialogOptOutDecisionStorageKey) => DisplayDialog(title, message, ok);
        public static int DisplayDialogComplex(string title, string message, string ok, string cancel, string alt)
        {
            Print($"dialog \"{title}\": {message} [{ok}] [{cancel}] [{alt}]");
            var a = Next();
            if (a == null) return 1;
            if (a == "ok" || a == ok || a == "0") return 0;
            if (a == "alt" || a == alt || a == "2") return 2;
            return 1;
        }
        static string Panel(string kind, string title, string directory, string name)
        {
            Print($"{kind} \"{title}\" {directory} {name}".TrimEnd());
            var a = Next();
            return a == null || a == "cancel" ? "" : a;
        }
        public static string OpenFilePanel(string title, string directory, string extension) => Panel("open file panel", title, directory, extension);
        public static string OpenFilePanelWithFilters(string title, string directory, string[] filters) => Panel("open file panel", title, directory, string.Join(",", filters ?? new string[0]));
        public static string OpenFolderPanel(string title, string folder, string defaultName) => Panel("open folder panel", title, folder, defaultName);
        public static string SaveFilePanel(string title, string directory, string defaultName, string extension) => Panel("save file panel", title, directory, defaultName);
        public static string SaveFolderPanel(string title, string folder, string defaultName) => Panel("save folder panel", title, folder, defaultName);
        public static string SaveFilePanelInProject(string title, string defaultName, string extension, string message) => Panel("save file panel", title, "Assets", defaultName);
        public static string SaveFilePanelInProject(string title, string defaultName, string extension, string message, string path) => Panel("save file panel", title, path, defaultName);

        static string lastProgress;
        public static void DisplayProgressBar(string title, string info, float progress)
        {
            var line = $"progress \"{title}\": {info}";
            if (line != lastProgress) Print(line);
            lastProgress = line;
        }
        /// <summary>
        /// Always returns false here, so a cancel is never reported, while Unity returns true once
        /// the user presses Cancel.
        /// </summary>
        public static bool DisplayCancelableProgressBar(string title, string info, float progress) { DisplayProgressBar(title, info, progress); return false; }
        public static void ClearProgressBar() { lastProgress = null; }

        internal static readonly HashSet<Object> dirty = new HashSet<Object>();
        public static void SetDirty(Object target) { if (target) dirty.Add(target); if (target is Component c && c.gameObject) MarkSceneDirty(c.gameObject); else if (target is GameObject g) MarkSceneDirty(g); }
        static void MarkSceneDirty(GameObject g) { if (g.scene.data != null) g.scene.data.isDirty = true; }
        public static bool IsDirty(Object target) => dirty.Contains(target);
        public static void ClearDirty(Object target) => dirty.Remove(target);
        public static bool IsPersistent(Object target) => !string.IsNullOrEmpty(AssetDatabase.GetAssetPath(target));
        public static Object InstanceIDToObject(int instanceID) => Object.FromId(instanceID);
        public static void CopySerialized(Object source, Object dest) => Serialization.CopyFields(source, dest);
        public static void RevealInFinder(string path) => Print("reveal " + path);
        public static void FocusProjectWindow() { }
        public static void OpenWithDefaultApp(string fileName) => Print("open " + fileName);
        public static void UnloadUnusedAssetsImmediate() { }
        public static void RequestScriptReload() { }
        public static string FormatBytes(long bytes)
        {
            if (bytes < 1024) return bytes + " B";
            if (bytes < 1024 * 1024) return (bytes / 1024f).ToString("0.0") + " KB";
            if (bytes < 1024L * 1024 * 1024) return (bytes / 1024f / 1024f).ToString("0.0") + " MB";
            return (bytes / 1024f / 1024f / 1024f).ToString("0.00") + " GB";
        }
        /// <summary>
        /// Always returns null here, while Unity's CreateGameObjectWithHideFlags creates a
        /// GameObject with the given flags and returns it.
        /// </summary>
        public static T CreateGameObjectWithHideFlags<T>(string name, HideFlags flags) where T : Object => null;

        // Internal to the editor; the SDK reaches it by reflection to rebuild the menu bar.
        internal static int menuRebuilds;
        internal static void Internal_UpdateAllMenus() { menuRebuilds++; }
    }

    public enum DialogOptOutDecisionType { ForThisMachine, ForThisSession }
}
