// Stand-in for Unity's shortcut attributes (UnityEditor.ShortcutManagement): an id and a default key binding on a static method.
using System;
using UnityEngine;

namespace UnityEditor.ShortcutManagement
{
    [Flags]
    public enum ShortcutModifiers { None = 0, Alt = 1, Action = 2, Shift = 4, Control = 8 }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ShortcutAttribute : Attribute
    {
        internal string identifier { get; }
        internal KeyCode defaultKeyCode { get; }
        internal ShortcutModifiers defaultShortcutModifiers { get; }
        public ShortcutAttribute(string id) { identifier = id; }
        public ShortcutAttribute(string id, KeyCode defaultKeyCode, ShortcutModifiers defaultShortcutModifiers = ShortcutModifiers.None)
        {
            identifier = id; this.defaultKeyCode = defaultKeyCode; this.defaultShortcutModifiers = defaultShortcutModifiers;
        }
    }
}
