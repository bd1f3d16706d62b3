using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// Drop areas of the HEM animation converter: called after an area is drawn, they handle a
    /// drag over its rect and hand back what was dropped on it.
    /// </summary>
    public static class DragAndDropAreaUtility
    {
        /// <summary>
        /// A drop of scene GameObjects on area puts the first of them in obj. True only for the
        /// drop event that set obj; asset GameObjects (prefabs, models) are refused.
        /// </summary>
        public static bool GetSceneObject(ref GameObject obj, Rect area)
        {
            if (Drop(area, (GameObject go) => go.scene.IsValid(), out List<GameObject> dropped))
            {
                obj = dropped[0];
                return true;
            }
            return false;
        }

        /// <summary>
        /// A drop on area of objects of type T gives them in drag order. True only for the drop
        /// event; objects is empty otherwise.
        /// </summary>
        public static bool GetObjects<T>(Rect area, out List<T> objects) where T : Object
        {
            return Drop(area, (T o) => true, out objects);
        }

        static bool Drop<T>(Rect area, Func<T, bool> accept, out List<T> objects) where T : Object
        {
            objects = new List<T>();
            var e = Event.current;
            if ((e.type != EventType.DragUpdated && e.type != EventType.DragPerform) || !area.Contains(e.mousePosition))
            {
                return false;
            }
            var dragged = (DragAndDrop.objectReferences ?? new Object[0]).OfType<T>().Where(accept).ToList();
            if (dragged.Count == 0)
            {
                DragAndDrop.visualMode = DragAndDropVisualMode.Rejected;
                return false;
            }
            DragAndDrop.visualMode = DragAndDropVisualMode.Copy;
            if (e.type == EventType.DragPerform)
            {
                DragAndDrop.AcceptDrag();
                objects = dragged;
            }
            e.Use();
            return objects.Count > 0;
        }
    }
}
