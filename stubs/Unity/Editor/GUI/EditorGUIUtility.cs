// Stand-in for Unity's EditorGUIUtility, EditorStyles, MessageType and MouseCursor: fixed editor metrics, blank icon textures, plain named styles.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public enum MessageType { None, Info, Warning, Error }

    public enum MouseCursor
    {
        Arrow, Text, ResizeVertical, ResizeHorizontal, Link, SlideArrow, ResizeUpRight, ResizeUpLeft, MoveArrow, RotateArrow, ScaleArrow,
        ArrowPlus, ArrowMinus, Pan, Orbit, Zoom, FPS, CustomCursor, SplitResizeUpDown, SplitResizeLeftRight, NotAllowed
    }

    public sealed class EditorGUIUtility : GUIUtility
    {
        static float labelWidth_;
        static readonly Dictionary<string, Texture2D> icons = new Dictionary<string, Texture2D>();
        static EditorGUIUtility() { GUILayoutUtility.viewWidth = () => currentViewWidth; }

        public static float singleLineHeight => 18f;
        public static float standardVerticalSpacing => 2f;
        /// <summary>Width of the window being drawn (the focused one), else 400.</summary>
        public static float currentViewWidth => EditorWindow.focusedWindow ? EditorWindow.focusedWindow.position.width : 400f;
        public static float labelWidth { get => labelWidth_ > 0 ? labelWidth_ : Mathf.Max(currentViewWidth * 0.45f - 40f, 120f); set => labelWidth_ = value; }
        public static float fieldWidth { get; set; } = 50f;
        /// <summary>
        /// Fixed at false here, whereas Unity reports true while the dark editor skin is in use.
        /// </summary>
        public static bool isProSkin => false;
        public static bool wideMode { get; set; } = true;
        public static bool hierarchyMode { get; set; }
        public static bool editingTextField { get; set; }
        public static bool textFieldHasSelection => false;
        public static bool isMouseMoveEvent => false;
        public static new string systemCopyBuffer { get => GUIUtility.systemCopyBuffer; set => GUIUtility.systemCopyBuffer = value; }
        /// <summary>
        /// Fixed at 1 here, so the points/pixels conversions below return their input unchanged;
        /// Unity takes this value from the display scaling.
        /// </summary>
        public static new float pixelsPerPoint => 1f;

        /// <summary>A built-in icon: a blank texture named after it.</summary>
        public static GUIContent IconContent(string name) => new GUIContent(FindTexture(name));
        public static GUIContent IconContent(string name, string text) => new GUIContent(FindTexture(name), text);
        public static GUIContent TrIconContent(string iconName, string tooltip = null) => new GUIContent(FindTexture(iconName), tooltip);
        public static GUIContent TrIconContent(Texture icon, string tooltip = null) => new GUIContent(icon, tooltip);
        public static GUIContent TrTextContent(string text, string tooltip = null, Texture icon = null) => new GUIContent(text, icon, tooltip);
        public static GUIContent TrTextContent(string text, string tooltip, string iconName) => new GUIContent(text, FindTexture(iconName), tooltip);
        public static GUIContent TrTextContentWithIcon(string text, string tooltip, string iconName) => new GUIContent(text, FindTexture(iconName), tooltip);
        public static GUIContent TrTempContent(string t) => new GUIContent(t);
        /// <summary>
        /// Never fails here: Unity returns null for a name with no built-in texture, but this stub
        /// gives any name (null counts as the empty name) a blank 16×16 texture, caches it under
        /// that name and makes it again if the cached one was destroyed.
        /// </summary>
        public static Texture2D FindTexture(string name)
        {
            name ??= "";
            if (!icons.TryGetValue(name, out var t) || !t) icons[name] = t = new Texture2D(16, 16) { name = name };
            return t;
        }
        public static Object Load(string path) => AssetDatabase.LoadAssetAtPath("Assets/Editor Default Resources/" + path, typeof(Object));
        public static Object LoadRequired(string path) => Load(path) ?? throw new ArgumentException("Could not load " + path);
        public static GUIContent ObjectContent(Object obj, Type type)
        {
            var typeName = (obj ? obj.GetType() : type ?? typeof(Object)).Name;
            return new GUIContent(obj ? $"{obj.name} ({typeName})" : $"None ({typeName})", FindTexture(typeName + " Icon"));
        }
        /// <summary>
        /// Only writes a ping line to the output, and only for a live object; Unity highlights the
        /// object in the Project or Hierarchy window.
        /// </summary>
        public static void PingObject(Object obj) { if (obj) Debug.Output.WriteLine("ping " + obj.name); }
        public static void PingObject(int targetInstanceID) => PingObject(Object.FromId(targetInstanceID));
        public static void SetIconSize(Vector2 size) { iconSize = size; }
        public static Vector2 GetIconSize() => iconSize;
        static Vector2 iconSize;
        public static void AddCursorRect(Rect position, MouseCursor mouse) { }
        public static void AddCursorRect(Rect position, MouseCursor mouse, int controlID) { }
        public static void SetWantsMouseJumping(int wantz) { }
        /// <summary>
        /// The icon is discarded here, so GetIconForObject gives null even right after this call;
        /// Unity stores the icon as the object's custom icon.
        /// </summary>
        public static void SetIconForObject(Object obj, Texture2D icon) { }
        public static Texture2D GetIconForObject(Object obj) => null;
        /// <summary>
        /// No picker opens here and nothing is ever picked, unlike Unity, which opens its object
        /// picker window.
        /// </summary>
        public static void ShowObjectPicker<T>(Object obj, bool allowSceneObjects, string searchFilter, int controlID) where T : Object { }
        public static Object GetObjectPickerObject() => null;
        public static int GetObjectPickerControlID() => 0;
        public static Rect GetMainWindowPosition() => new Rect(0, 0, 1920, 1080);
        public static Rect PointsToPixels(Rect rect) => rect;
        public static Vector2 PointsToPixels(Vector2 position) => position;
        public static Rect PixelsToPoints(Rect rect) => rect;
        public static Vector2 PixelsToPoints(Vector2 position) => position;
        public static void QueueGameViewInputEvent(Event evt) { }
        public static string SerializeMainMenuToString() => "";
        public static void DrawColorSwatch(Rect position, Color color) { }

        public class IconSizeScope : GUI.Scope
        {
            readonly Vector2 previous;
            public IconSizeScope(Vector2 iconSizeWithinScope) { previous = iconSize; iconSize = iconSizeWithinScope; }
            protected override void CloseScope() { iconSize = previous; }
        }
    }

    public sealed class EditorStyles
    {
        static readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();
        /// <summary>
        /// Unity loads these styles from the editor skin. Here each style is plain, built on first
        /// read with left-middle alignment, small padding and near-black text, then cached by name.
        /// Its setup therefore runs only once, and properties that share a name, such as MiniPopup,
        /// share whichever setup ran first.
        /// </summary>
        static GUIStyle S(string name, Action<GUIStyle> setup = null)
        {
            if (styles.TryGetValue(name, out var s)) return s;
            s = new GUIStyle { name = name, alignment = TextAnchor.MiddleLeft, padding = new RectOffset(2, 2, 1, 2), normal = { textColor = new Color(0.035f, 0.035f, 0.035f) } };
            setup?.Invoke(s);
            return styles[name] = s;
        }
        static void Bold(GUIStyle s) => s.fontStyle = FontStyle.Bold;
        static void Mini(GUIStyle s) => s.fontSize = 9;
        static void Wrap(GUIStyle s) => s.wordWrap = true;
        static void Center(GUIStyle s) => s.alignment = TextAnchor.MiddleCenter;
        static void White(GUIStyle s) => s.normal.textColor = Color.white;

        public static GUIStyle label => S("ControlLabel");
        public static GUIStyle miniLabel => S("MiniLabel", Mini);
        public static GUIStyle largeLabel => S("LargeLabel", s => s.fontSize = 14);
        public static GUIStyle boldLabel => S("BoldLabel", Bold);
        public static GUIStyle miniBoldLabel => S("MiniBoldLabel", s => { Mini(s); Bold(s); });
        public static GUIStyle centeredGreyMiniLabel => S("CenteredGreyMiniLabel", s => { Mini(s); Center(s); s.normal.textColor = Color.gray; });
        public static GUIStyle wordWrappedMiniLabel => S("WordWrappedMiniLabel", s => { Mini(s); Wrap(s); });
        public static GUIStyle wordWrappedLabel => S("WordWrappedLabel", Wrap);
        public static GUIStyle linkLabel => S("LinkLabel", s => s.normal.textColor = new Color(0.3f, 0.5f, 1f));
        public static GUIStyle whiteLabel => S("WhiteLabel", White);
        public static GUIStyle whiteMiniLabel => S("WhiteMiniLabel", s => { Mini(s); White(s); });
        public static GUIStyle whiteLargeLabel => S("WhiteLargeLabel", s => { s.fontSize = 14; White(s); });
        public static GUIStyle whiteBoldLabel => S("WhiteBoldLabel", s => { Bold(s); White(s); });
        public static GUIStyle radioButton => S("Radio");
        public static GUIStyle miniButton => S("miniButton", s => { Mini(s); Center(s); });
        public static GUIStyle miniButtonLeft => S("miniButtonLeft", s => { Mini(s); Center(s); });
        public static GUIStyle miniButtonMid => S("miniButtonMid", s => { Mini(s); Center(s); });
        public static GUIStyle miniButtonRight => S("miniButtonRight", s => { Mini(s); Center(s); });
        public static GUIStyle miniPullDown => S("MiniPullDown", Mini);
        public static GUIStyle textField => S("TextField");
        public static GUIStyle textArea => S("TextArea", Wrap);
        public static GUIStyle miniTextField => S("MiniTextField", Mini);
        public static GUIStyle numberField => S("NumberField");
        public static GUIStyle popup => S("MiniPopup");
        public static GUIStyle miniPopup => S("MiniPopup", Mini);
        public static GUIStyle structHeadingLabel => S("StructHeadingLabel");
        public static GUIStyle objectField => S("ObjectField");
        public static GUIStyle objectFieldThumb => S("ObjectFieldThumb");
        public static GUIStyle objectFieldMiniThumb => S("ObjectFieldMiniThumb");
        public static GUIStyle colorField => S("ColorField");
        public static GUIStyle layerMaskField => S("MiniPopup");
        public static GUIStyle toggle => S("Toggle");
        public static GUIStyle foldout => S("Foldout");
        public static GUIStyle foldoutPreDrop => S("FoldoutPreDrop");
        public static GUIStyle foldoutHeader => S("FoldoutHeader", Bold);
        public static GUIStyle foldoutHeaderIcon => S("FoldoutHeaderIcon");
        public static GUIStyle toggleGroup => S("BoldToggle", Bold);
        public static GUIStyle toolbar => S("Toolbar", s => s.fixedHeight = 21);
        public static GUIStyle toolbarButton => S("toolbarbutton", Center);
        public static GUIStyle toolbarPopup => S("toolbarPopup");
        public static GUIStyle toolbarDropDown => S("toolbarDropDown");
        public static GUIStyle toolbarTextField => S("toolbarTextField");
        public static GUIStyle toolbarSearchField => S("ToolbarSearchTextField");
        public static GUIStyle inspectorDefaultMargins => S("InspectorDefaultMargins", s => s.padding = new RectOffset(18, 4, 0, 0));
        public static GUIStyle inspectorFullWidthMargins => S("InspectorFullWidthMargins", s => s.padding = new RectOffset(5, 4, 0, 0));
        public static GUIStyle helpBox => S("HelpBox", s => { Wrap(s); s.padding = new RectOffset(4, 4, 4, 4); });
        public static GUIStyle selectionRect => S("SelectionRect");
        public static GUIStyle iconButton => S("IconButton");
        public static GUIStyle frameBox => S("FrameBox");
        public static Font standardFont => Font.CreateDynamicFontFromOSFont("Inter", 12);
        public static Font boldFont => Font.CreateDynamicFontFromOSFont("Inter Bold", 12);
        public static Font miniFont => Font.CreateDynamicFontFromOSFont("Inter", 9);
        public static Font miniBoldFont => Font.CreateDynamicFontFromOSFont("Inter Bold", 9);
    }
}
