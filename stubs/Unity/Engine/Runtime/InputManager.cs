// Stand-in for Unity's input settings (ProjectSettings/InputManager.asset): the list of named axes and buttons, kept as JSON in the
// project, with Unity's default axes when the file is missing. Input reads its buttons' keys from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    internal sealed class InputManager : Object
    {
        [Serializable]
        internal sealed class Axis
        {
            public string m_Name = "", descriptiveName = "", descriptiveNegativeName = "", negativeButton = "", positiveButton = "", altNegativeButton = "", altPositiveButton = "";
            public float gravity, dead, sensitivity = 1f;
            public bool snap, invert;
            public int type, axis, joyNum;
        }

        [SerializeField] internal List<Axis> m_Axes = new List<Axis>();

        internal const string AssetPath = "ProjectSettings/InputManager.asset";
        static InputManager current;
        static string loadedFrom;

        /// <summary>The project's input settings (loaded once per project).</summary>
        internal static InputManager Current
        {
            get
            {
                var path = Path.Combine(Application.projectPath, AssetPath);
                if (current != null && current && loadedFrom == path) return current;
                loadedFrom = path;
                current = new InputManager { name = "InputManager" };
                // Unity keeps this asset as YAML. Here, JSON that fails to parse, or that parses
                // to null, falls back to the default axes with no error. Only JsonException is
                // caught, so other read failures such as IO errors still propagate.
                try { if (File.Exists(path)) current.m_Axes = JsonConvert.DeserializeObject<List<Axis>>(File.ReadAllText(path)) ?? Defaults(); else current.m_Axes = Defaults(); }
                catch (JsonException) { current.m_Axes = Defaults(); }
                return current;
            }
        }
        /// <summary>Writes the axes back to ProjectSettings/InputManager.asset.</summary>
        internal void Save()
        {
            var path = Path.Combine(Application.projectPath, AssetPath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(m_Axes, Formatting.Indented));
        }

        static Axis Key(string n, string neg, string pos, string altNeg = "", string altPos = "", float gravity = 3, float dead = 0.001f, float sens = 3, bool snap = true) =>
            new Axis { m_Name = n, negativeButton = neg, positiveButton = pos, altNegativeButton = altNeg, altPositiveButton = altPos, gravity = gravity, dead = dead, sensitivity = sens, snap = snap };
        static List<Axis> Defaults() => new List<Axis>
        {
            Key("Horizontal", "left", "right", "a", "d"), Key("Vertical", "down", "up", "s", "w"),
            Key("Fire1", "", "left ctrl", "", "mouse 0", 1000, 0.001f, 1000, false), Key("Fire2", "", "left alt", "", "mouse 1", 1000, 0.001f, 1000, false),
            Key("Fire3", "", "left shift", "", "mouse 2", 1000, 0.001f, 1000, false), Key("Jump", "", "space", "", "", 1000, 0.001f, 1000, false),
            new Axis { m_Name = "Mouse X", sensitivity = 0.1f, type = 1, axis = 0 }, new Axis { m_Name = "Mouse Y", sensitivity = 0.1f, type = 1, axis = 1 },
            new Axis { m_Name = "Mouse ScrollWheel", sensitivity = 0.1f, type = 1, axis = 2 },
            new Axis { m_Name = "Horizontal", dead = 0.19f, sensitivity = 1, type = 2, axis = 0 }, new Axis { m_Name = "Vertical", dead = 0.19f, sensitivity = 1, type = 2, axis = 1, invert = true },
            Key("Fire1", "", "joystick button 0", "", "", 1000, 0.001f, 1000, false), Key("Fire2", "", "joystick button 1", "", "", 1000, 0.001f, 1000, false),
            Key("Fire3", "", "joystick button 2", "", "", 1000, 0.001f, 1000, false), Key("Jump", "", "joystick button 3", "", "", 1000, 0.001f, 1000, false),
            Key("Submit", "", "return", "", "joystick button 0", 1000, 0.001f, 1000, false), Key("Submit", "", "enter", "", "space", 1000, 0.001f, 1000, false),
            Key("Cancel", "", "escape", "", "joystick button 1", 1000, 0.001f, 1000, false)
        };

        /// <summary>The key names (KeyCode names) bound to a button's positive side.</summary>
        internal IEnumerable<string> PositiveKeys(string button) =>
            m_Axes.Where(a => a.type == 0 && string.Equals(a.m_Name, button, StringComparison.OrdinalIgnoreCase))
                  .SelectMany(a => new[] { a.positiveButton, a.altPositiveButton }).Where(k => !string.IsNullOrEmpty(k)).Select(KeyCodeName);
        internal IEnumerable<string> NegativeKeys(string button) =>
            m_Axes.Where(a => a.type == 0 && string.Equals(a.m_Name, button, StringComparison.OrdinalIgnoreCase))
                  .SelectMany(a => new[] { a.negativeButton, a.altNegativeButton }).Where(k => !string.IsNullOrEmpty(k)).Select(KeyCodeName);
        internal bool HasAxis(string name) => m_Axes.Any(a => string.Equals(a.m_Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>Unity's input-manager key names ("left ctrl", "joystick button 3", "[0]", "a") as KeyCode names.</summary>
        internal static string KeyCodeName(string unityName)
        {
            var n = (unityName ?? "").Trim().ToLowerInvariant();
            if (n.StartsWith("mouse ")) return n;
            if (n.StartsWith("joystick button ")) return "JoystickButton" + n.Substring(16);
            if (n.Length == 1 && char.IsDigit(n[0])) return "Alpha" + n;
            if (n.Length == 3 && n[0] == '[' && n[2] == ']' && char.IsDigit(n[1])) return "Keypad" + n[1];
            switch (n)
            {
                case "left": return "LeftArrow"; case "right": return "RightArrow"; case "up": return "UpArrow"; case "down": return "DownArrow";
                case "enter": return "KeypadEnter"; case "left ctrl": return "LeftControl"; case "right ctrl": return "RightControl";
                case "left cmd": return "LeftCommand"; case "right cmd": return "RightCommand"; case "page up": return "PageUp"; case "page down": return "PageDown";
            }
            return string.Concat(n.Split(' ').Where(p => p.Length > 0).Select(p => char.ToUpperInvariant(p[0]) + p.Substring(1)));
        }
    }
}
