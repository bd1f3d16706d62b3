// Stand-in for Unity's immediate-mode GUI core: each control adds a line to the screen being drawn and returns the host's queued input for its label.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
    internal static class GUIRecorder
    {
        /// <summary>Typed values and clicks the host queued, by control label.</summary>
        internal static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        internal static readonly HashSet<string> clicks = new HashSet<string>();
        static StringBuilder screen;
        static int depth;

        public static void Begin() { if (depth++ == 0) { screen = new StringBuilder(); unlabeled = 0; } }
        /// <summary>The controls with no label drawn so far on this screen: "#n" names the n-th of them for typed values.</summary>
        internal static int unlabeled;
        public static string End()
        {
            if (--depth > 0) return "";
            var s = screen?.ToString() ?? "";
            screen = null;
            return s;
        }
        public static bool Drawing => screen != null;

        public static void Line(string kind, string label, object value = null)
        {
            if (screen == null) return;
            screen.Append(new string(' ', 2 * indent)).Append(kind);
            if (!string.IsNullOrEmpty(label)) screen.Append(" \"").Append(label).Append('"');
            if (value != null) screen.Append(" = ").Append(Format(value));
            screen.Append('\n');
        }
        internal static int indent;

        static string Format(object v)
        {
            switch (v)
            {
                case float f: return f.ToString(CultureInfo.InvariantCulture);
                case double d: return d.ToString(CultureInfo.InvariantCulture);
                case Object o: return o ? o.name : "None";
                case System.Collections.IList list when !(v is string): return "[" + list.Count + "]";
                default: return v.ToString();
            }
        }

        /// <summary>Records a control and returns the value queued for its label, else the value it was given.</summary>
        public static T Value<T>(string kind, string label, T value)
        {
            var key = GUIControls.Key(label ?? "");
            if (values.TryGetValue(key, out var text))
            {
                values.Remove(key);
                if (Parse(text, typeof(T), value) is T t) { value = t; GUI.changed = true; }
            }
            Line(kind, label, (object)value ?? "");
            return value;
        }

        /// <summary>Records a button and says whether the host queued a click on it.</summary>
        public static bool Click(string kind, string label)
        {
            Line(kind, label);
            if (clicks.Remove(label ?? "")) { GUI.changed = true; return true; }
            return false;
        }

        internal static object Parse(string text, Type type, object current)
        {
            var inv = CultureInfo.InvariantCulture;
            try
            {
                if (type == typeof(string)) return text;
                if (type == typeof(int)) return int.Parse(text, inv);
                if (type == typeof(long)) return long.Parse(text, inv);
                if (type == typeof(float)) return float.Parse(text, inv);
                if (type == typeof(double)) return double.Parse(text, inv);
                if (type == typeof(bool)) return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase) || text.Equals("on", StringComparison.OrdinalIgnoreCase);
                if (type.IsEnum) return int.TryParse(text, out var n) ? Enum.ToObject(type, n) : Enum.Parse(type, text, true);
                if (type == typeof(Vector2)) { var p = Floats(text); return new Vector2(p[0], p[1]); }
                if (type == typeof(Vector3)) { var p = Floats(text); return new Vector3(p[0], p[1], p[2]); }
                if (type == typeof(Vector4)) { var p = Floats(text); return new Vector4(p[0], p[1], p[2], p[3]); }
                if (type == typeof(Color)) { var p = Floats(text); return new Color(p[0], p[1], p[2], p.Length > 3 ? p[3] : 1f); }
                if (typeof(Object).IsAssignableFrom(type))
                {
                    if (text == "" || text == "None") return null;
                    var asset = UnityEditor.AssetDatabase.LoadAssetAtPath(text, type);
                    if (asset != null) return asset;
                    var go = GameObject.Find(text);
                    if (go != null) return type == typeof(GameObject) ? go : type.IsAssignableFrom(typeof(Transform)) ? go.transform : (object)go.GetComponent(type);
                    return null;
                }
            }
            catch (Exception) { }
            return current;
        }
        static float[] Floats(string text)
        {
            var parts = text.Trim('(', ')').Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return Array.ConvertAll(parts, s => float.Parse(s, CultureInfo.InvariantCulture));
        }
    }
}
