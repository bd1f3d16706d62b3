/*
 * Marks a class to get a localized menu entry that either creates a GameObject carrying that class
 * as a component or calls a named static method of the class. CreateHEOObject reads the shared
 * static CREATIVE_TYPE, so the menu callback must set it just before the call.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class LocalizedCreateMenuObjectAttribute : System.Attribute
    {
        /// <summary>
        /// Shared by all menu entries; it holds the type that was assigned last.
        /// </summary>
        public static Type CREATIVE_TYPE;
        public string MenuPath;
        public string Name;
        public string Shortcut;
        public int Priority;
        /// <summary>
        /// An empty string, the default in the first two constructors, makes the loader use the
        /// default create action instead of a custom method.
        /// </summary>
        public string CustomMethodName;
        public LocalizedCreateMenuObjectAttribute(string menuPath, string name)
        {
            MenuPath = menuPath;
            Name = name;
            Shortcut = "";
            Priority = 0;
            CustomMethodName = "";
        }

        public LocalizedCreateMenuObjectAttribute(string menuPath, string name, string customMethod)
        {
            MenuPath = menuPath;
            Name = name;
            Shortcut = "";
            Priority = 0;
            CustomMethodName = customMethod;
        }

        public LocalizedCreateMenuObjectAttribute(string menuPath, string name, string shortCut, int priority, string customMethod)
        {
            MenuPath = menuPath;
            Name = name;
            Shortcut = shortCut;
            Priority = priority;
            CustomMethodName = customMethod;
        }

        public static void CreateHEOObject()
        {
            if (CREATIVE_TYPE == null)
                return;
            var activeGameObject = Selection.activeGameObject;
            // This constructor adds the type as a component, so it must be a Component type; the
            // new object is named after the type.
            var heoObject = new GameObject(CREATIVE_TYPE.Name, CREATIVE_TYPE);
            if (activeGameObject != null)
                heoObject.transform.SetParent(activeGameObject.transform);
            Selection.activeGameObject = heoObject;
        }
    }

}
