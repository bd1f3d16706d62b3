// Stand-in for Unity's shortcut attributes (UnityEditor.ShortcutManagement): an id and a default key binding on a static method,
// and the Shortcut Manager's table of them, which runs the shortcut bound to a key chord.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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

    /// <summary>The shortcuts of the loaded assemblies with their default bindings; one with no key is bound to nothing.</summary>
    internal static class ShortcutTable
    {
        static readonly List<(ShortcutAttribute shortcut, MethodInfo method)> entries = new List<(ShortcutAttribute, MethodInfo)>();

        internal static void Register(IEnumerable<Type> types)
        {
            foreach (var m in types.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
                foreach (var a in m.GetCustomAttributes<ShortcutAttribute>()) entries.Add((a, m));
        }

        /// <summary>Runs the shortcut bound to a key chord written as in menu paths ("#s" is Shift+S: % Action, ^ Control, &amp; Alt,
        /// # Shift, _ none); false when the text is no chord or nothing is bound to it.</summary>
        internal static bool Run(string chord)
        {
            var modifiers = ShortcutModifiers.None;
            int i = 0;
            for (; i < chord.Length - 1 && "%^&#_".IndexOf(chord[i]) >= 0; i++)
                modifiers |= chord[i] == '%' ? ShortcutModifiers.Action : chord[i] == '^' ? ShortcutModifiers.Control : chord[i] == '&' ? ShortcutModifiers.Alt : chord[i] == '#' ? ShortcutModifiers.Shift : 0;
            var key = chord.Substring(i);
            if (i == 0 || !Enum.TryParse(key.Length == 1 && char.IsDigit(key[0]) ? "Alpha" + key : key, true, out KeyCode code) || code == KeyCode.None) return false;
            var bound = entries.FirstOrDefault(e => e.shortcut.defaultKeyCode == code && e.shortcut.defaultShortcutModifiers == modifiers);
            if (bound.method == null) return false;
            bound.method.Invoke(null, null);
            return true;
        }
    }
}
