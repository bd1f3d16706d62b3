// Stand-in for Unity's EditorWindow, Editor (inspectors), Selection and Undo: windows draw their OnGUI into the host's output.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public class EditorWindow : ScriptableObject
    {
        internal static readonly List<EditorWindow> open = new List<EditorWindow>();
        public static EditorWindow focusedWindow { get; private set; }
        /// <summary>
        /// Gives the focused window here, while Unity gives the window under the mouse pointer.
        /// </summary>
        public static EditorWindow mouseOverWindow => focusedWindow;

        public Rect position { get; set; } = new Rect(100, 100, 400, 300);
        public GUIContent titleContent { get; set; } = new GUIContent("");
        public string title { get => titleContent.text; set => titleContent = new GUIContent(value); }
        public Vector2 minSize { get; set; }
        public Vector2 maxSize { get; set; }
        public bool wantsMouseMove { get; set; }
        public bool wantsMouseEnterLeaveWindow { get; set; }
        public bool autoRepaintOnSceneChange { get; set; }
        public bool hasFocus => focusedWindow == this;
        /// <summary>
        /// Always false here, while Unity reports whether the window is docked in a tab area.
        /// </summary>
        public bool docked => false;
        public bool maximized { get; set; }
        UnityEngine.UIElements.VisualElement root;
        public UnityEngine.UIElements.VisualElement rootVisualElement => root ??= new UnityEngine.UIElements.VisualElement();

        public static EditorWindow GetWindow(Type t) => GetWindow(t, false, null, true);
        public static EditorWindow GetWindow(Type t, bool utility) => GetWindow(t, utility, null, true);
        public static EditorWindow GetWindow(Type t, bool utility, string title) => GetWindow(t, utility, title, true);
        /// <summary>
        /// The utility flag is ignored here, so every window opens the same way, while Unity opens
        /// a floating utility window when it is set.
        /// </summary>
        public static EditorWindow GetWindow(Type t, bool utility, string title, bool focus)
        {
            var w = open.FirstOrDefault(x => x && x.GetType() == t);
            if (w == null)
            {
                w = (EditorWindow)CreateInstance(t);
                if (title != null) w.titleContent = new GUIContent(title);
                w.Show();
            }
            else if (title != null) w.titleContent = new GUIContent(title);
            if (focus) w.Focus();
            return w;
        }
        public static T GetWindow<T>() where T : EditorWindow => (T)GetWindow(typeof(T));
        public static T GetWindow<T>(bool utility) where T : EditorWindow => (T)GetWindow(typeof(T), utility);
        public static T GetWindow<T>(string title) where T : EditorWindow => (T)GetWindow(typeof(T), false, title);
        public static T GetWindow<T>(string title, bool focus) where T : EditorWindow => (T)GetWindow(typeof(T), false, title, focus);
        public static T GetWindow<T>(bool utility, string title) where T : EditorWindow => (T)GetWindow(typeof(T), utility, title);
        public static T GetWindow<T>(bool utility, string title, bool focus) where T : EditorWindow => (T)GetWindow(typeof(T), utility, title, focus);
        /// <summary>
        /// The dock-next-to types are ignored here, while Unity tries to dock the new window beside
        /// an open window of one of those types.
        /// </summary>
        public static T GetWindow<T>(string title, params Type[] desiredDockNextTo) where T : EditorWindow => (T)GetWindow(typeof(T), false, title);
        public static T GetWindow<T>(params Type[] desiredDockNextTo) where T : EditorWindow => (T)GetWindow(typeof(T));
        public static EditorWindow GetWindowWithRect(Type t, Rect rect, bool utility = false, string title = null) { var w = GetWindow(t, utility, title); w.position = rect; return w; }
        public static T GetWindowWithRect<T>(Rect rect, bool utility = false, string title = null, bool focus = true) where T : EditorWindow => (T)GetWindowWithRect(typeof(T), rect, utility, title);
        public static T CreateWindow<T>(string title = null) where T : EditorWindow { var w = CreateInstance<T>(); if (title != null) w.titleContent = new GUIContent(title); w.Show(); return w; }
        public static bool HasOpenInstances<T>() where T : EditorWindow => open.Any(w => w && w is T);
        public static void FocusWindowIfItsOpen<T>() where T : EditorWindow { var w = open.FirstOrDefault(x => x is T); if (w) w.Focus(); }

        public void Show() => Show(false);
        public void Show(bool immediateDisplay)
        {
            if (!open.Contains(this)) { open.Add(this); Behaviour.Call(this, "CreateGUI"); }
            focusedWindow = this;
            EditorHost.Draw(this);
        }
        public void ShowUtility() => Show();
        public void ShowPopup() => Show();
        /// <summary>
        /// Returns at once here, as Show does, while Unity's ShowModal blocks until the window is
        /// closed.
        /// </summary>
        public void ShowModal() => Show();
        public void ShowModalUtility() => Show();
        public void ShowAuxWindow() => Show();
        public void ShowTab() => Show();
        public void ShowAsDropDown(Rect buttonRect, Vector2 windowSize) => Show();
        public void ShowNotification(GUIContent notification) => Debug.Output.WriteLine("notification " + notification.text);
        public void ShowNotification(GUIContent notification, double fadeoutWait) => ShowNotification(notification);
        public void RemoveNotification() { }
        public void Focus() { focusedWindow = this; Behaviour.Call(this, "OnFocus"); }
        public void Repaint() { EditorHost.repaintRequested.Add(this); }
        public void Close()
        {
            if (!open.Remove(this)) { DestroyImmediate(this); return; }
            if (focusedWindow == this) focusedWindow = open.LastOrDefault();
            DestroyImmediate(this);
        }
        /// <summary>
        /// Always false here, while Unity delivers the event to the window and reports whether it
        /// was used.
        /// </summary>
        public bool SendEvent(Event e) => false;
        internal void DrawGUI()
        {
            var m = FindMethod(GetType(), "OnGUI");
            if (m != null) m.Invoke(this, null);
        }
        internal static MethodInfo FindMethod(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CustomEditor : Attribute
    {
        internal Type m_InspectedType; internal bool m_EditorForChildClasses;
        public CustomEditor(Type inspectedType) { m_InspectedType = inspectedType; }
        public CustomEditor(Type inspectedType, bool editorForChildClasses) { m_InspectedType = inspectedType; m_EditorForChildClasses = editorForChildClasses; }
        public bool isFallback { get; set; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CanEditMultipleObjects : Attribute { }

    public class Editor : ScriptableObject
    {
        Object[] targets_ = new Object[0];
        SerializedObject serializedObject_;
        public Object target { get => targets_.Length > 0 ? targets_[0] : null; set => targets_ = new[] { value }; }
        public Object[] targets => targets_;
        public SerializedObject serializedObject => serializedObject_ ??= new SerializedObject(targets_);

        public virtual void OnInspectorGUI() => DrawDefaultInspector();
        /// <summary>
        /// Skips m_Script here, while Unity's default inspector shows the script reference as a
        /// disabled field.
        /// </summary>
        public bool DrawDefaultInspector()
        {
            EditorGUI.BeginChangeCheck();
            serializedObject.UpdateIfRequiredOrScript();
            var p = serializedObject.GetIterator();
            for (bool enter = true; p.NextVisible(enter); enter = false)
            {
                if (p.name == "m_Script") continue;
                EditorGUILayout.PropertyField(p, true);
            }
            serializedObject.ApplyModifiedProperties();
            return EditorGUI.EndChangeCheck();
        }
        protected void DrawPropertiesExcluding(SerializedObject obj, params string[] propertyToExclude)
        {
            var p = obj.GetIterator();
            for (bool enter = true; p.NextVisible(enter); enter = false)
                if (p.name != "m_Script" && Array.IndexOf(propertyToExclude, p.name) < 0) EditorGUILayout.PropertyField(p, true);
        }
        public virtual void OnPreviewGUI(Rect r, GUIStyle background) { }
        public virtual bool HasPreviewGUI() => false;
        public virtual void OnPreviewSettings() { }
        public virtual string GetInfoString() => "";
        public virtual bool RequiresConstantRepaint() => false;
        public virtual bool UseDefaultMargins() => true;
        public virtual GUIContent GetPreviewTitle() => new GUIContent(target ? target.name : "");
        public virtual Texture2D RenderStaticPreview(string assetPath, Object[] subAssets, int width, int height) => null;
        /// <summary>
        /// Does nothing here, while Unity redraws the inspector that holds this editor.
        /// </summary>
        public void Repaint() { }

        public static Editor CreateEditor(Object targetObject) => CreateEditor(new[] { targetObject }, null);
        public static Editor CreateEditor(Object targetObject, Type editorType) => CreateEditor(new[] { targetObject }, editorType);
        public static Editor CreateEditor(Object[] targetObjects) => CreateEditor(targetObjects, null);
        public static Editor CreateEditor(Object[] targetObjects, Type editorType)
        {
            if (targetObjects == null || targetObjects.Length == 0 || !targetObjects[0]) return null;
            editorType ??= EditorTypeFor(targetObjects[0].GetType()) ?? typeof(GenericInspector);
            var e = (Editor)CreateUninitialized(editorType);
            e.targets_ = targetObjects;
            Behaviour.Call(e, "Awake");
            Behaviour.Call(e, "OnEnable");
            return e;
        }
        public static void CreateCachedEditor(Object targetObject, Type editorType, ref Editor previousEditor)
        {
            if (previousEditor != null && previousEditor.target == targetObject && (editorType == null || previousEditor.GetType() == editorType)) return;
            if (previousEditor != null) DestroyImmediate(previousEditor);
            previousEditor = CreateEditor(targetObject, editorType);
        }
        public static void CreateCachedEditor(Object[] targetObjects, Type editorType, ref Editor previousEditor)
        {
            if (previousEditor != null) DestroyImmediate(previousEditor);
            previousEditor = CreateEditor(targetObjects, editorType);
        }

        /// <summary>The [CustomEditor] class for a type, as the inspector picks it.</summary>
        internal static Type EditorTypeFor(Type inspected)
        {
            // isFallback is not checked here, so a fallback editor can be chosen, while Unity uses
            // a fallback editor only when no other editor matches.
            var editors = AppDomain.CurrentDomain.GetAssemblies().SelectMany(EditorHost.TypesOf)
                .Where(t => typeof(Editor).IsAssignableFrom(t) && !t.IsAbstract)
                .SelectMany(t => t.GetCustomAttributes<CustomEditor>(false).Select(a => (t, a))).ToList();
            var exact = editors.FirstOrDefault(x => x.a.m_InspectedType == inspected);
            if (exact.t != null) return exact.t;
            for (var b = inspected.BaseType; b != null; b = b.BaseType)
            {
                var inherited = editors.FirstOrDefault(x => x.a.m_InspectedType == b && x.a.m_EditorForChildClasses);
                if (inherited.t != null) return inherited.t;
            }
            return null;
        }
    }

    internal sealed class GenericInspector : Editor { }

    public static class Selection
    {
        static Object[] objects_ = new Object[0];
        public static event Action selectionChanged;
        public static Object activeObject { get => objects_.Length > 0 && objects_[0] ? objects_[0] : null; set => objects = value ? new[] { value } : new Object[0]; }
        public static GameObject activeGameObject { get => activeObject as GameObject ?? (activeObject as Component)?.gameObject; set => activeObject = value; }
        public static Transform activeTransform { get => activeGameObject && activeGameObject.scene.IsValid() ? activeGameObject.transform : null; set => activeObject = value ? value.gameObject : null; }
        public static int activeInstanceID { get => activeObject ? activeObject.GetInstanceID() : 0; set => activeObject = Object.FromId(value); }
        public static Object[] objects { get => objects_.Where(o => o).ToArray(); set { objects_ = value ?? new Object[0]; selectionChanged?.Invoke(); } }
        public static GameObject[] gameObjects => objects.OfType<GameObject>().ToArray();
        public static Transform[] transforms => gameObjects.Where(g => g.scene.IsValid()).Select(g => g.transform).ToArray();
        public static string[] assetGUIDs => objects.Select(AssetDatabase.GetAssetPath).Where(p => p != "").Select(AssetDatabase.AssetPathToGUID).ToArray();
        public static int count => objects.Length;
        public static bool Contains(Object o) => objects.Contains(o);
        public static T[] GetFiltered<T>(SelectionMode mode) => GetFiltered(typeof(T), mode).Cast<T>().ToArray();
        public static Object[] GetFiltered(Type type, SelectionMode mode)
        {
            var list = new List<Object>();
            foreach (var o in objects)
            {
                if (type.IsInstanceOfType(o)) list.Add(o);
                else if (o is GameObject g && typeof(Component).IsAssignableFrom(type)) list.AddRange(g.GetComponents(type));
                if ((mode & SelectionMode.DeepAssets) != 0 && AssetDatabase.IsValidFolder(AssetDatabase.GetAssetPath(o)))
                    foreach (var guid in AssetDatabase.FindAssets("", new[] { AssetDatabase.GetAssetPath(o) }))
                    {
                        var a = AssetDatabase.LoadAssetAtPath(AssetDatabase.GUIDToAssetPath(guid), type);
                        if (a != null) list.Add(a);
                    }
            }
            return list.Distinct().ToArray();
        }
    }

    [Flags] public enum SelectionMode { Unfiltered = 0, TopLevel = 1, Deep = 2, ExcludePrefab = 4, Editable = 8, Assets = 16, DeepAssets = 32 }

    /// <summary>Records created objects so a host could undo them; other records are accepted.</summary>
    public static class Undo
    {
        internal static readonly List<Object> created = new List<Object>();
        public static void RegisterCreatedObjectUndo(Object objectToUndo, string name) => created.Add(objectToUndo);
        /// <summary>
        /// RecordObject and the other record calls keep nothing here, so PerformUndo has nothing to
        /// restore, while in Unity they store states that undo rolls back.
        /// </summary>
        public static void RecordObject(Object objectToUndo, string name) { }
        public static void RecordObjects(Object[] objectsToUndo, string name) { }
        public static void RegisterCompleteObjectUndo(Object objectToUndo, string name) { }
        public static void RegisterCompleteObjectUndo(Object[] objectsToUndo, string name) { }
        public static void RegisterFullObjectHierarchyUndo(Object objectToUndo, string name) { }
        public static void DestroyObjectImmediate(Object objectToUndo) => Object.DestroyImmediate(objectToUndo);
        public static void SetTransformParent(Transform transform, Transform newParent, string name) => transform.SetParent(newParent, true);
        public static T AddComponent<T>(GameObject gameObject) where T : Component => gameObject.AddComponent<T>();
        public static Component AddComponent(GameObject gameObject, Type type) => gameObject.AddComponent(type);
        public static void CollapseUndoOperations(int groupIndex) { }
        /// <summary>
        /// Always 0 here, while in Unity the group index grows with each IncrementCurrentGroup.
        /// </summary>
        public static int GetCurrentGroup() => 0;
        public static void IncrementCurrentGroup() { }
        public static void SetCurrentGroupName(string name) { }
        public static void ClearUndo(Object identifier) { }
        public static void PerformUndo() { }
    }
}
