// Stand-in for Unity's EditorApplication, menus (MenuItem, Menu) and start-up attributes: one menu table, callbacks pumped by the host.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class)] public sealed class InitializeOnLoadAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public sealed class InitializeOnLoadMethodAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class MenuItem : Attribute
    {
        public string menuItem; public bool validate; public int priority;
        public MenuItem(string itemName) : this(itemName, false) { }
        public MenuItem(string itemName, bool isValidateFunction) : this(itemName, isValidateFunction, 1000) { }
        public MenuItem(string itemName, bool isValidateFunction, int priority) { menuItem = itemName; validate = isValidateFunction; this.priority = priority; }
    }

    public enum PlayModeStateChange { EnteredEditMode, ExitingEditMode, EnteredPlayMode, ExitingPlayMode }

    public sealed class MenuCommand
    {
        public Object context; public int userData;
        public MenuCommand(Object inContext) { context = inContext; }
        public MenuCommand(Object inContext, int userData) { context = inContext; this.userData = userData; }
    }

    public static class EditorApplication
    {
        public delegate void CallbackFunction();
        public delegate void HierarchyWindowItemCallback(int instanceID, Rect selectionRect);
        public delegate void ProjectWindowItemCallback(string guid, Rect selectionRect);

        public static CallbackFunction delayCall;
        public static CallbackFunction update;
        public static CallbackFunction projectWindowChanged;
        public static HierarchyWindowItemCallback hierarchyWindowItemOnGUI;
        public static ProjectWindowItemCallback projectWindowItemOnGUI;
        public static event Action hierarchyChanged;
        public static event Action projectChanged;
        public static event Action<PlayModeStateChange> playModeStateChanged;
        public static event Func<bool> wantsToQuit;
        public static event Action quitting;
        // Internal to the editor; the SDK reaches it by reflection. Invoked on quit.
        static UnityEngine.Events.UnityAction editorApplicationQuit;

        internal static readonly DateTime started = DateTime.Now;
        public static double timeSinceStartup => (DateTime.Now - started).TotalSeconds;
        /// <summary>
        /// Both are always false, since nothing is compiled or imported here. Unity reports true
        /// while scripts compile or assets refresh.
        /// </summary>
        public static bool isCompiling => false;
        public static bool isUpdating => false;
        public static bool isPaused { get; set; }
        public static bool isPlaying { get => Application.isPlaying; set { if (value != Application.isPlaying) EditorHost.SetPlaying(value); } }
        public static bool isPlayingOrWillChangePlaymode => Application.isPlaying;
        /// <summary>
        /// Both paths are fixed strings. Unity returns where its running editor is actually
        /// installed.
        /// </summary>
        public static string applicationPath => "/Applications/Unity/Unity.app";
        public static string applicationContentsPath => "/Applications/Unity/Unity.app/Contents";

        // As Unity's, a change to the hierarchy is told on the next update, once it is done (a new object has its components by then).
        static bool hierarchyDirty;
        internal static void RaiseHierarchyChanged() => hierarchyDirty = true;
        internal static void RaiseProjectChanged() { projectChanged?.Invoke(); projectWindowChanged?.Invoke(); }
        internal static void RaisePlayMode(PlayModeStateChange s) => playModeStateChanged?.Invoke(s);
        internal static bool AskQuit()
        {
            if (wantsToQuit != null) foreach (Func<bool> f in wantsToQuit.GetInvocationList()) if (!f()) return false;
            return Application.AskQuit();
        }
        internal static void RaiseQuitting() { editorApplicationQuit?.Invoke(); quitting?.Invoke(); Application.RaiseQuitting(); }

        /// <summary>Runs the pending delayCall callbacks once; returns whether any ran.</summary>
        internal static bool RunDelayCalls()
        {
            var d = delayCall;
            if (d == null) return false;
            delayCall = null;
            foreach (CallbackFunction f in d.GetInvocationList())
            {
                try { f(); } catch (Exception e) { Debug.LogException(e); }
            }
            return true;
        }
        internal static void RunUpdate()
        {
            if (hierarchyDirty)
            {
                hierarchyDirty = false;
                try { hierarchyChanged?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            }
            var u = update;
            if (u == null) return;
            foreach (CallbackFunction f in u.GetInvocationList())
            {
                try { f(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        public static bool ExecuteMenuItem(string menuItemPath) => Menu.Execute(menuItemPath);
        /// <summary>
        /// This only raises quitting and sets EditorHost.quitRequested, and returnValue is ignored.
        /// Unity quits the editor with returnValue as its exit code.
        /// </summary>
        public static void Exit(int returnValue) { RaiseQuitting(); EditorHost.quitRequested = true; }
        public static void EnterPlaymode() => isPlaying = true;
        public static void ExitPlaymode() => isPlaying = false;
        public static void RepaintHierarchyWindow() { }
        public static void RepaintProjectWindow() { }
        public static void DirtyHierarchyWindowSorting() { }
        public static void QueuePlayerLoopUpdate() { }
        public static void Beep() { }
        public static void LockReloadAssemblies() { }
        public static void UnlockReloadAssemblies() { }
        /// <summary>
        /// This only writes a line to Debug.Output. Unity closes the current project and opens the
        /// given one.
        /// </summary>
        public static void OpenProject(string projectPath, params string[] args) => Debug.Output.WriteLine("open project " + projectPath);
    }

    public sealed class Menu
    {
        internal class Item
        {
            public string path, shortcut; public int priority; public bool isChecked;
            public Action execute; public Func<bool> validate;
        }
        internal static readonly List<Item> items = new List<Item>();

        // Internal to the editor; the SDK reaches these by reflection.
        internal static void AddMenuItem(string name, string shortcut, bool @checked, int priority, Action execute, Func<bool> validate)
        {
            // As with [MenuItem] validators, a validator stays bound to its path when the item is added again without one.
            validate ??= Find(name)?.validate;
            items.RemoveAll(i => i.path == name);
            items.Add(new Item { path = name, shortcut = shortcut, priority = priority, isChecked = @checked, execute = execute, validate = validate });
        }
        internal static void RemoveMenuItem(string name) => items.RemoveAll(i => i.path == name);

        public static void SetChecked(string menuPath, bool isChecked) { var i = Find(menuPath); if (i != null) i.isChecked = isChecked; }
        public static bool GetChecked(string menuPath) => Find(menuPath)?.isChecked ?? false;

        internal static Item Find(string path) => items.FirstOrDefault(i => i.path == path) ?? items.FirstOrDefault(i => i.path.Trim() == path.Trim());
        internal static IEnumerable<Item> Sorted() => items.OrderBy(i => i.path.Split('/')[0]).ThenBy(i => i.priority).ThenBy(i => i.path, StringComparer.Ordinal);

        internal static bool Execute(string path)
        {
            var item = Find(path);
            if (item == null) { Debug.Output.WriteLine("no menu item " + path); return false; }
            if (item.validate != null && !item.validate()) { Debug.Output.WriteLine("menu item disabled " + path); return false; }
            item.execute();
            return true;
        }
    }
}
