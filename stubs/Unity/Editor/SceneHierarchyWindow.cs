// Stand-in for Unity's Hierarchy window (the internal SceneHierarchyWindow that Window/General/Hierarchy opens): it keeps
// which objects are expanded and draws a row for each object shown; the open scene itself prints with the host's `hierarchy` command.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEditor
{
    internal sealed class SceneHierarchyWindow : EditorWindow
    {
        readonly HashSet<int> expanded = new HashSet<int>();

        /// <summary>Expands or collapses an object and everything under it, by instance ID.</summary>
        public void SetExpandedRecursive(int id, bool expand)
        {
            var go = EditorUtility.InstanceIDToObject(id) as GameObject;
            if (go == null) return;
            foreach (var t in go.GetComponentsInChildren<Transform>(true))
                if (expand) expanded.Add(t.gameObject.GetInstanceID()); else expanded.Remove(t.gameObject.GetInstanceID());
        }

        /// <summary>A row for each root and each child of an expanded object, handed to hierarchyWindowItemOnGUI as Unity's window does.
        /// `click <name>` is a left click on the row's fold arrow: it expands or collapses the row, unless a row callback used the event.</summary>
        void OnGUI()
        {
            var y = 0f;
            foreach (var root in UnityEngine.SceneManagement.SceneManager.AllRoots()) Row(root.transform, 0, ref y);
            GUIRecorder.indent = 0;
        }

        void Row(Transform t, int depth, ref float y)
        {
            var id = t.gameObject.GetInstanceID();
            var rect = new Rect(32 + 14 * depth, y, 200, 16);
            y += 16;
            var clicked = GUIRecorder.clicks.Remove(t.name);
            Event.current = clicked ? new Event { type = EventType.MouseDown, mousePosition = new Vector2(rect.x - 8, rect.y + 8) } : null;
            EditorApplication.hierarchyWindowItemOnGUI?.Invoke(id, rect);
            if (clicked && Event.current.type == EventType.MouseDown && !expanded.Remove(id)) expanded.Add(id);
            Event.current = null;
            GUIRecorder.indent = depth;
            var state = ((t.childCount == 0 ? "" : expanded.Contains(id) ? "expanded" : "collapsed") + (Selection.Contains(t.gameObject) ? " selected" : "")).Trim();
            GUIRecorder.Line("row", t.name, state == "" ? null : state);
            if (expanded.Contains(id)) foreach (Transform c in t) Row(c, depth + 1, ref y);
        }
    }
}
