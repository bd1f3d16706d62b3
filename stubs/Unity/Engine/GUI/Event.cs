// Stand-in for Unity's GUI Event: the current event is a Repaint, unless the host sends another (a click on a Hierarchy window row is a MouseDown).
using System;

namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8,
        DragUpdated = 9, DragPerform = 10, DragExited = 15, Ignore = 11, Used = 12, ValidateCommand = 13, ExecuteCommand = 14,
        ContextClick = 16, MouseEnterWindow = 20, MouseLeaveWindow = 21, TouchDown = 30, TouchUp = 31, TouchMove = 32, TouchEnter = 33, TouchLeave = 34, TouchStationary = 35
    }

    [Flags]
    public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8, Numeric = 16, CapsLock = 32, FunctionKey = 64 }

    public enum PointerType { Mouse, Touch, Pen }

    public enum FocusType { Native = 0, Keyboard = 1, Passive = 2 }

    public sealed class Event
    {
        static Event current_;
        /// <summary>The event being processed: a Repaint unless the host set another.</summary>
        public static Event current { get => current_ ??= new Event(EventType.Repaint); set => current_ = value ?? new Event(EventType.Repaint); }

        public EventType type { get; set; }
        public EventType rawType => type;
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public int clickCount { get; set; }
        public EventModifiers modifiers { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public string commandName { get; set; } = "";
        public float pressure { get; set; }
        public int displayIndex { get; set; }
        public PointerType pointerType { get; set; }
        public bool shift { get => Has(EventModifiers.Shift); set => Set(EventModifiers.Shift, value); }
        public bool control { get => Has(EventModifiers.Control); set => Set(EventModifiers.Control, value); }
        public bool alt { get => Has(EventModifiers.Alt); set => Set(EventModifiers.Alt, value); }
        public bool command { get => Has(EventModifiers.Command); set => Set(EventModifiers.Command, value); }
        public bool capsLock { get => Has(EventModifiers.CapsLock); set => Set(EventModifiers.CapsLock, value); }
        public bool numeric { get => Has(EventModifiers.Numeric); set => Set(EventModifiers.Numeric, value); }
        public bool functionKey => Has(EventModifiers.FunctionKey);
        public bool isMouse => type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag || type == EventType.ContextClick;
        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
        public bool isScrollWheel => type == EventType.ScrollWheel;

        public Event() { type = EventType.Layout; }
        public Event(Event other)
        {
            // Pressure, displayIndex and pointerType are not copied in this stub, so the copy
            // keeps their defaults, while Unity copies the whole event.
            type = other.type; mousePosition = other.mousePosition; delta = other.delta; button = other.button; clickCount = other.clickCount;
            modifiers = other.modifiers; keyCode = other.keyCode; character = other.character; commandName = other.commandName;
        }
        Event(EventType t) { type = t; }

        bool Has(EventModifiers m) => (modifiers & m) != 0;
        void Set(EventModifiers m, bool on) => modifiers = on ? modifiers | m : modifiers & ~m;

        public EventType GetTypeForControl(int controlID) => type;
        public void Use() { type = EventType.Used; }
        public static Event KeyboardEvent(string key)
        {
            var e = new Event(EventType.KeyDown);
            foreach (var part in key.Split('+'))
            {
                var k = part.Trim();
                if (k == "^") e.control = true; else if (k == "#") e.shift = true; else if (k == "&") e.alt = true; else if (k == "%") e.command = true;
                else if (Enum.TryParse<KeyCode>(k, true, out var code)) e.keyCode = code;
                else if (k.Length == 1) e.character = k[0];
            }
            return e;
        }
        public static int GetEventCount() => 1;
        /// <summary>
        /// No queued events exist in this stub, so PopEvent always returns false and leaves
        /// outEvent untouched; Unity fills it with the next queued event.
        /// </summary>
        public static bool PopEvent(Event outEvent) => false;
        public override string ToString() => "Event:" + type;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Delete = 127, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293, F13 = 294, F14 = 295, F15 = 296,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43,
        Comma = 44, Minus = 45, Period = 46, Slash = 47, Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109, N = 110, O = 111, P = 112, Q = 113,
        R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313,
        Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
        JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334, JoystickButton5 = 335,
        JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339
    }
}
