// Stand-in for the shared behaviour of Unity's IMGUI controls: how a control records its line and takes the host's queued input.
using System;
using System.Linq;

namespace UnityEngine
{
    internal static class GUIControls
    {
        internal static string nextControlName;
        internal static string focusedControl = "";

        /// <summary>The label a control is known by: its own text, else the name given by GUI.SetNextControlName.</summary>
        internal static string Name(string label)
        {
            var n = nextControlName; nextControlName = null;
            return string.IsNullOrEmpty(label) && !string.IsNullOrEmpty(n) ? n : label ?? "";
        }

        public static bool Button(string kind, GUIContent content)
        {
            var label = Name(content?.Label);
            if (!GUI.enabled) { GUIRecorder.Line(kind, label); return false; }
            return GUIRecorder.Click(kind, label);
        }

        /// <summary>The key a control's typed value is queued under: its label, or for a control with none "#n", the n-th such control of the screen.</summary>
        internal static string Key(string label) => label == "" && GUIRecorder.values.ContainsKey("#" + ++GUIRecorder.unlabeled) ? "#" + GUIRecorder.unlabeled : label;

        /// <summary>Records a field and returns the value queued for its label (see Key; made valid by adjust, e.g. a slider's clamp), else the value it was given; a disabled field takes no input.</summary>
        public static T Field<T>(string kind, string label, T value, Func<T, T> adjust = null)
        {
            label = Name(label);
            var key = Key(label);
            if (GUI.enabled && GUIRecorder.values.TryGetValue(key, out var text))
            {
                GUIRecorder.values.Remove(key);
                if (GUIRecorder.Parse(text, typeof(T), value) is T t) { value = t; GUI.changed = true; }
            }
            if (adjust != null) value = adjust(value);
            GUIRecorder.Line(kind, label, (object)value ?? "");
            return value;
        }

        /// <summary>A toggle takes a typed value or a click, which flips it.</summary>
        public static bool Toggle(string kind, string label, bool value)
        {
            label = Name(label);
            if (GUI.enabled && GUIRecorder.clicks.Remove(label)) { value = !value; GUI.changed = true; }
            return Field(kind, label, value);
        }

        /// <summary>A choice among options: records the selected option and the options; takes a typed option text or index, or (for toolbars) a click on an option.</summary>
        public static int Choice(string kind, string label, int selected, string[] options, bool clickOptions = false, string[] altNames = null)
        {
            label = Name(label);
            options ??= new string[0];
            var key = Key(label);
            if (GUI.enabled)
            {
                if (GUIRecorder.values.TryGetValue(key, out var text))
                {
                    var i = Pick(text, options, altNames);
                    if (i >= 0) { GUIRecorder.values.Remove(key); selected = i; GUI.changed = true; }
                }
                if (clickOptions)
                    for (int i = 0; i < options.Length; i++)
                        if (GUIRecorder.clicks.Remove(options[i])) { selected = i; GUI.changed = true; break; }
            }
            GUIRecorder.Line(kind, label, Describe(selected, options));
            return selected;
        }

        internal static string Describe(int selected, string[] options)
            => (selected >= 0 && selected < options.Length ? options[selected] : "") + " [" + string.Join(" | ", options) + "]";

        internal static int Pick(string text, string[] options, string[] altNames = null)
        {
            var i = Array.IndexOf(options, text);
            if (i < 0 && altNames != null) i = Array.IndexOf(altNames, text);
            if (i < 0) i = Array.FindIndex(options, o => string.Equals(o, text, StringComparison.OrdinalIgnoreCase));
            if (i < 0 && altNames != null) i = Array.FindIndex(altNames, o => string.Equals(o, text, StringComparison.OrdinalIgnoreCase));
            if (i < 0 && int.TryParse(text, out var n) && n >= 0 && n < options.Length) i = n;
            return i;
        }

        /// <summary>Shows a text (a label or box); empty texts show nothing.</summary>
        public static void Text(string kind, GUIContent content)
        {
            if (content == null) return;
            if (!string.IsNullOrEmpty(content.text)) GUIRecorder.Line(kind, content.text);
            else if (content.image != null) GUIRecorder.Line(kind, null, content.image);
        }
    }
}
