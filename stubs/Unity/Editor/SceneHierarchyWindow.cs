// Stand-in for Unity's Hierarchy window (the internal SceneHierarchyWindow that Window/General/Hierarchy opens): it keeps
// which objects are expanded; the open scene itself prints with the host's `hierarchy` command.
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
    }
}
