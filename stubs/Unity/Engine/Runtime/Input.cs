// Stand-in for Unity's Input: answers what the host has set (held keys and buttons, axis values, mouse, joystick names);
// a key or button is "down" in the frame it was pressed and "up" in the frame it was released.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        // held state and the frame of the last change, keyed by KeyCode name, button name or "mouse N"
        static readonly Dictionary<string, (bool held, int frame)> keys = new Dictionary<string, (bool, int)>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
        static string[] joysticks = new string[0];

        /// <summary>Host side: press or release a key (a KeyCode name such as "W" or "Space"), a virtual button ("Jump") or a mouse button ("mouse 0").</summary>
        public static void SetKey(string name, bool held)
        {
            lock (keys)
            {
                if (keys.TryGetValue(name, out var k) && k.held == held) return;
                keys[name] = (held, Time.frameCount);
            }
        }
        public static void SetKey(KeyCode key, bool held) => SetKey(key.ToString(), held);
        /// <summary>Host side: the value an axis ("Horizontal", "Mouse X", ...) reads from now on.</summary>
        public static void SetAxis(string axisName, float value) { lock (axes) axes[axisName] = value; }
        /// <summary>Host side: the names GetJoystickNames returns ("" for an empty slot).</summary>
        public static void SetJoystickNames(params string[] names) => joysticks = names ?? new string[0];
        /// <summary>Host side, from the start's `set` while playing: "Joysticks = a, b" names the pads, "&lt;key or button&gt; = down|up" presses
        /// or releases a KeyCode name ("W"), a mouse button ("mouse 0") or a button of the input settings ("Jump"), "&lt;axis&gt; = number" sets an
        /// axis of the input settings ("Mouse X"). False when the label names none of these, so it goes to the screen.</summary>
        internal static bool HostSet(string label, string value)
        {
            if (label.Equals("Joysticks", StringComparison.OrdinalIgnoreCase)) { SetJoystickNames(value.Split(',').Select(n => n.Trim()).ToArray()); return true; }
            bool known = Enum.TryParse<KeyCode>(label, true, out _) || label.StartsWith("mouse ", StringComparison.OrdinalIgnoreCase) || InputManager.Current.HasAxis(label);
            if (!known) return false;
            if (value.Equals("down", StringComparison.OrdinalIgnoreCase) || value.Equals("up", StringComparison.OrdinalIgnoreCase)) SetKey(label, value.Equals("down", StringComparison.OrdinalIgnoreCase));
            else if (float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) && InputManager.Current.HasAxis(label)) SetAxis(label, v);
            else return false;
            return true;
        }
        /// <summary>Host side: forget all held keys and axis values.</summary>
        public static void ResetAll() { lock (keys) keys.Clear(); lock (axes) axes.Clear(); ResetInputAxes(); }

        static (bool held, int frame) State(string name) { lock (keys) return keys.TryGetValue(name, out var k) ? k : (false, -1); }
        static bool Held(string name) => State(name).held;
        static bool Down(string name) { var s = State(name); return s.held && s.frame == Time.frameCount; }
        static bool Up(string name) { var s = State(name); return !s.held && s.frame == Time.frameCount; }
        static string KeyName(string unityName) => InputManager.KeyCodeName(unityName);

        public static bool GetKey(KeyCode key) => Held(key.ToString()) || (IsMouse(key) && Held(MouseName(key)));
        public static bool GetKeyDown(KeyCode key) => Down(key.ToString()) || (IsMouse(key) && Down(MouseName(key)));
        public static bool GetKeyUp(KeyCode key) => Up(key.ToString()) || (IsMouse(key) && Up(MouseName(key)));
        public static bool GetKey(string name) => Held(KeyName(name));
        public static bool GetKeyDown(string name) => Down(KeyName(name));
        public static bool GetKeyUp(string name) => Up(KeyName(name));
        static bool IsMouse(KeyCode key) => key.ToString().StartsWith("Mouse");
        static string MouseName(KeyCode key) => "mouse " + key.ToString().Substring(5);

        public static bool GetMouseButton(int button) => Held("mouse " + button) || Held("Mouse" + button);
        public static bool GetMouseButtonDown(int button) => Down("mouse " + button) || Down("Mouse" + button);
        public static bool GetMouseButtonUp(int button) => Up("mouse " + button) || Up("Mouse" + button);

        /// <summary>A virtual button is held when the host set it by name, or when a key bound to it in the project's input settings is held.</summary>
        static IEnumerable<string> ButtonSources(string buttonName)
        {
            var keys = InputManager.Current.PositiveKeys(buttonName).ToList();
            if (!InputManager.Current.HasAxis(buttonName)) throw new ArgumentException("Input Button " + buttonName + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
            return new[] { buttonName }.Concat(keys);
        }
        public static bool GetButton(string buttonName) => ButtonSources(buttonName).Any(Held);
        public static bool GetButtonDown(string buttonName) => ButtonSources(buttonName).Any(Down) && !ButtonSources(buttonName).Any(n => Held(n) && !Down(n));
        public static bool GetButtonUp(string buttonName) => ButtonSources(buttonName).Any(Up) && !ButtonSources(buttonName).Any(Held);

        /// <summary>The value the host set for the axis; otherwise what its bound keys give (-1, 0 or 1). An axis missing from the input settings throws, as in Unity.</summary>
        public static float GetAxis(string axisName)
        {
            lock (axes) if (axes.TryGetValue(axisName, out var v)) return v;
            if (!InputManager.Current.HasAxis(axisName)) throw new ArgumentException("Input Axis " + axisName + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
            // key axes follow their keys, as the input manager binds them
            float pos = InputManager.Current.PositiveKeys(axisName).Any(Held) ? 1f : 0f, neg = InputManager.Current.NegativeKeys(axisName).Any(Held) ? 1f : 0f;
            if (pos != 0f || neg != 0f) return pos - neg;
            return 0f;
        }
        public static float GetAxisRaw(string axisName) { var v = GetAxis(axisName); return v > 0 ? Mathf.Ceil(v) : v < 0 ? Mathf.Floor(v) : 0f; }
        public static string[] GetJoystickNames() => (string[])joysticks.Clone();
        public static void ResetInputAxes() { }

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool mousePresent => true;
        public static bool anyKey { get { lock (keys) return keys.Values.Any(k => k.held); } }
        public static bool anyKeyDown { get { lock (keys) return keys.Values.Any(k => k.held && k.frame == Time.frameCount); } }
        public static string inputString { get; set; } = "";
        public static bool touchSupported => false;
        public static int touchCount => touchList.Count;
        public static Touch[] touches => touchList.ToArray();
        public static Touch GetTouch(int index) => touchList[index];
        internal static readonly List<Touch> touchList = new List<Touch>();
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 acceleration => Vector3.zero;
        public static bool imeIsSelected => false;
        public static string compositionString => "";
    }
}
