// Stand-in for Unity's GUILayout, GUILayoutOption, GUILayoutUtility and the layout scopes: controls record their lines; layout groups record nothing and rects are plain.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal enum Type { fixedWidth, fixedHeight, minWidth, maxWidth, minHeight, maxHeight, stretchWidth, stretchHeight }
        internal readonly Type type;
        internal readonly object value;
        internal GUILayoutOption(Type type, object value) { this.type = type; this.value = value; }
    }

    public class GUILayoutUtility
    {
        static Rect last;
        static float cursorY;
        /// <summary>Width of the view being laid out; the editor side points it at the window's width.</summary>
        internal static Func<float> viewWidth = () => 400f;

        /// <summary>Places a plain rect below the previous one: the width from the options or style, else the view's width.</summary>
        internal static Rect Next(float minWidth, float height, GUIStyle style, GUILayoutOption[] options)
        {
            // Each rect here gets x 0 and sits directly below the previous one, found in a single
            // pass, unlike Unity, which measures controls in a separate Layout event before they
            // draw.
            float w = viewWidth(), h = height;
            if (style != null && style.fixedWidth > 0) w = style.fixedWidth;
            if (style != null && style.fixedHeight > 0) h = style.fixedHeight;
            bool fixedW = false;
            // Options of type stretchWidth and stretchHeight fall through this switch and change
            // nothing, unlike Unity, where ExpandWidth and ExpandHeight decide whether a control
            // grows into spare room.
            foreach (var o in options ?? new GUILayoutOption[0])
                switch (o.type)
                {
                    case GUILayoutOption.Type.fixedWidth: w = (float)o.value; fixedW = true; break;
                    case GUILayoutOption.Type.fixedHeight: h = (float)o.value; break;
                    case GUILayoutOption.Type.minHeight: h = Mathf.Max(h, (float)o.value); break;
                    case GUILayoutOption.Type.maxHeight: h = Mathf.Min(h, (float)o.value); break;
                    case GUILayoutOption.Type.minWidth: if (!fixedW) w = Mathf.Max(w, (float)o.value); break;
                    case GUILayoutOption.Type.maxWidth: if (!fixedW) w = Mathf.Min(w, (float)o.value); break;
                }
            if (!fixedW && minWidth > w) w = minWidth;
            last = new Rect(0, cursorY, w, h);
            cursorY += h;
            return last;
        }
        internal static Rect Next(GUIStyle style, GUILayoutOption[] options, float height = 18f) => Next(0, height, style, options);
        internal static void Reset(float y = 0) { cursorY = y; last = new Rect(); }

        public static Rect GetRect(GUIContent content, GUIStyle style) => GetRect(content, style, null);
        public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            var size = (style ?? GUIStyle.none).CalcSize(content ?? GUIContent.none);
            return Next(size.x, size.y, style, options);
        }
        public static Rect GetRect(float width, float height) => Next(width, height, null, null);
        public static Rect GetRect(float width, float height, GUIStyle style) => Next(width, height, style, null);
        public static Rect GetRect(float width, float height, params GUILayoutOption[] options) => Next(width, height, null, options);
        public static Rect GetRect(float width, float height, GUIStyle style, params GUILayoutOption[] options) => Next(width, height, style, options);
        /// <summary>
        /// This overload and the three below drop maxWidth and maxHeight, so the rect is never
        /// capped by them, unlike Unity, which honours both limits.
        /// </summary>
        public static Rect GetRect(float minWidth, float maxWidth, float minHeight, float maxHeight) => Next(minWidth, minHeight, null, null);
        public static Rect GetRect(float minWidth, float maxWidth, float minHeight, float maxHeight, GUIStyle style) => Next(minWidth, minHeight, style, null);
        public static Rect GetRect(float minWidth, float maxWidth, float minHeight, float maxHeight, params GUILayoutOption[] options) => Next(minWidth, minHeight, null, options);
        public static Rect GetRect(float minWidth, float maxWidth, float minHeight, float maxHeight, GUIStyle style, params GUILayoutOption[] options) => Next(minWidth, minHeight, style, options);
        public static Rect GetAspectRect(float aspect) => Next(0, viewWidth() / aspect, null, null);
        public static Rect GetAspectRect(float aspect, GUIStyle style) => Next(0, viewWidth() / aspect, style, null);
        public static Rect GetAspectRect(float aspect, params GUILayoutOption[] options) => Next(0, viewWidth() / aspect, null, options);
        public static Rect GetAspectRect(float aspect, GUIStyle style, params GUILayoutOption[] options) => Next(0, viewWidth() / aspect, style, options);
        /// <summary>
        /// Gives the rect from the last call to Next whatever the event, unlike Unity, which gives
        /// a dummy rect during the Layout event.
        /// </summary>
        public static Rect GetLastRect() => last;
    }

    public class GUILayout
    {
        // Layout options
        public static GUILayoutOption Width(float width) => new GUILayoutOption(GUILayoutOption.Type.fixedWidth, width);
        public static GUILayoutOption MinWidth(float minWidth) => new GUILayoutOption(GUILayoutOption.Type.minWidth, minWidth);
        public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption(GUILayoutOption.Type.maxWidth, maxWidth);
        public static GUILayoutOption Height(float height) => new GUILayoutOption(GUILayoutOption.Type.fixedHeight, height);
        public static GUILayoutOption MinHeight(float minHeight) => new GUILayoutOption(GUILayoutOption.Type.minHeight, minHeight);
        public static GUILayoutOption MaxHeight(float maxHeight) => new GUILayoutOption(GUILayoutOption.Type.maxHeight, maxHeight);
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption(GUILayoutOption.Type.stretchWidth, expand ? 1 : 0);
        public static GUILayoutOption ExpandHeight(bool expand) => new GUILayoutOption(GUILayoutOption.Type.stretchHeight, expand ? 1 : 0);

        /// <summary>
        /// Controls placed through this get a rect 18 high and the view's width unless the style or
        /// options say otherwise, unlike Unity, which sizes them from the style's measure of their
        /// content.
        /// </summary>
        static Rect R(GUIStyle style, GUILayoutOption[] options) => GUILayoutUtility.Next(style, options);

        // Labels and boxes
        public static void Label(Texture image, params GUILayoutOption[] options) => GUI.Label(R(null, options), image);
        public static void Label(string text, params GUILayoutOption[] options) => GUI.Label(R(null, options), text);
        public static void Label(GUIContent content, params GUILayoutOption[] options) => GUI.Label(R(null, options), content);
        public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) => GUI.Label(R(style, options), image);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Label(R(style, options), text);
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => GUI.Label(R(style, options), content);
        public static void Box(Texture image, params GUILayoutOption[] options) => GUI.Box(R(null, options), image);
        public static void Box(string text, params GUILayoutOption[] options) => GUI.Box(R(null, options), text);
        public static void Box(GUIContent content, params GUILayoutOption[] options) => GUI.Box(R(null, options), content);
        public static void Box(Texture image, GUIStyle style, params GUILayoutOption[] options) => GUI.Box(R(style, options), image);
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Box(R(style, options), text);
        public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => GUI.Box(R(style, options), content);

        // Buttons
        public static bool Button(Texture image, params GUILayoutOption[] options) => GUI.Button(R(null, options), image);
        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Button(R(null, options), text);
        public static bool Button(GUIContent content, params GUILayoutOption[] options) => GUI.Button(R(null, options), content);
        public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) => GUI.Button(R(style, options), image);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Button(R(style, options), text);
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => GUI.Button(R(style, options), content);
        /// <summary>
        /// A repeat button here goes through the same path as Button, unlike Unity, where
        /// RepeatButton keeps returning true on every frame while the mouse is held down on it.
        /// </summary>
        public static bool RepeatButton(Texture image, params GUILayoutOption[] options) => GUI.Button(R(null, options), image);
        public static bool RepeatButton(string text, params GUILayoutOption[] options) => GUI.Button(R(null, options), text);
        public static bool RepeatButton(GUIContent content, params GUILayoutOption[] options) => GUI.Button(R(null, options), content);
        public static bool RepeatButton(Texture image, GUIStyle style, params GUILayoutOption[] options) => GUI.Button(R(style, options), image);
        public static bool RepeatButton(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Button(R(style, options), text);
        public static bool RepeatButton(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => GUI.Button(R(style, options), content);

        // Text fields
        public static string TextField(string text, params GUILayoutOption[] options) => GUI.TextField(R(null, options), text);
        public static string TextField(string text, int maxLength, params GUILayoutOption[] options) => GUI.TextField(R(null, options), text, maxLength);
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.TextField(R(style, options), text);
        public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) => GUI.TextField(R(style, options), text, maxLength);
        public static string PasswordField(string password, char maskChar, params GUILayoutOption[] options) => GUI.PasswordField(R(null, options), password, maskChar);
        public static string PasswordField(string password, char maskChar, int maxLength, params GUILayoutOption[] options) => GUI.PasswordField(R(null, options), password, maskChar, maxLength);
        public static string PasswordField(string password, char maskChar, GUIStyle style, params GUILayoutOption[] options) => GUI.PasswordField(R(style, options), password, maskChar);
        public static string PasswordField(string password, char maskChar, int maxLength, GUIStyle style, params GUILayoutOption[] options) => GUI.PasswordField(R(style, options), password, maskChar, maxLength);
        public static string TextArea(string text, params GUILayoutOption[] options) => GUI.TextArea(R(null, options), text);
        public static string TextArea(string text, int maxLength, params GUILayoutOption[] options) => GUI.TextArea(R(null, options), text, maxLength);
        public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.TextArea(R(style, options), text);
        public static string TextArea(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) => GUI.TextArea(R(style, options), text, maxLength);

        // Toggles and toolbars
        public static bool Toggle(bool value, Texture image, params GUILayoutOption[] options) => GUI.Toggle(R(null, options), value, image);
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => GUI.Toggle(R(null, options), value, text);
        public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) => GUI.Toggle(R(null, options), value, content);
        public static bool Toggle(bool value, Texture image, GUIStyle style, params GUILayoutOption[] options) => GUI.Toggle(R(style, options), value, image);
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Toggle(R(style, options), value, text);
        public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options) => GUI.Toggle(R(style, options), value, content);
        /// <summary>
        /// Toolbars and selection grids pass no rect and drop their style, button size, column
        /// count and options, unlike Unity, which lays out the buttons from them.
        /// </summary>
        public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) => GUI.Bar("toolbar", selected, GUIContent.Temp(texts));
        public static int Toolbar(int selected, Texture[] images, params GUILayoutOption[] options) => GUI.Bar("toolbar", selected, GUIContent.Temp(images));
        public static int Toolbar(int selected, GUIContent[] contents, params GUILayoutOption[] options) => GUI.Bar("toolbar", selected, contents);
        public static int Toolbar(int selected, string[] texts, GUIStyle style, params GUILayoutOption[] options) => GUI.Bar("toolbar", selected, GUIContent.Temp(texts));
        public static int Toolbar(int selected, Texture[] images, GUIStyle style, params GUILayoutOption[] options) => GUI.Bar("toolbar", selected, GUIContent.Temp(images));
        public static int Toolbar(int selected, GUIContent[] contents, GUIStyle style, params GUILayoutOption[] options) => GUI.Bar("toolbar", selected, contents);
        public static int Toolbar(int selected, string[] texts, GUIStyle style, GUI.ToolbarButtonSize buttonSize, params GUILayoutOption[] options) => GUI.Bar("toolbar", selected, GUIContent.Temp(texts));
        public static int Toolbar(int selected, Texture[] images, GUIStyle style, GUI.ToolbarButtonSize buttonSize, params GUILayoutOption[] options) => GUI.Bar("toolbar", selected, GUIContent.Temp(images));
        public static int Toolbar(int selected, GUIContent[] contents, GUIStyle style, GUI.ToolbarButtonSize buttonSize, params GUILayoutOption[] options) => GUI.Bar("toolbar", selected, contents);
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) => GUI.Bar("selection grid", selected, GUIContent.Temp(texts));
        public static int SelectionGrid(int selected, Texture[] images, int xCount, params GUILayoutOption[] options) => GUI.Bar("selection grid", selected, GUIContent.Temp(images));
        public static int SelectionGrid(int selected, GUIContent[] content, int xCount, params GUILayoutOption[] options) => GUI.Bar("selection grid", selected, content);
        public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options) => GUI.Bar("selection grid", selected, GUIContent.Temp(texts));
        public static int SelectionGrid(int selected, Texture[] images, int xCount, GUIStyle style, params GUILayoutOption[] options) => GUI.Bar("selection grid", selected, GUIContent.Temp(images));
        public static int SelectionGrid(int selected, GUIContent[] contents, int xCount, GUIStyle style, params GUILayoutOption[] options) => GUI.Bar("selection grid", selected, contents);

        // Sliders and scrollbars
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => GUI.HorizontalSlider(R(null, options), value, leftValue, rightValue);
        public static float HorizontalSlider(float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb, params GUILayoutOption[] options) => GUI.HorizontalSlider(R(slider, options), value, leftValue, rightValue);
        public static float VerticalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => GUI.VerticalSlider(R(null, options), value, leftValue, rightValue);
        public static float VerticalSlider(float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb, params GUILayoutOption[] options) => GUI.VerticalSlider(R(slider, options), value, leftValue, rightValue);
        /// <summary>
        /// Scrollbars here return the value unchanged and record and reserve nothing, unlike Unity,
        /// which draws the bar and returns the value the user drags it to.
        /// </summary>
        public static float HorizontalScrollbar(float value, float size, float leftValue, float rightValue, params GUILayoutOption[] options) => value;
        public static float HorizontalScrollbar(float value, float size, float leftValue, float rightValue, GUIStyle style, params GUILayoutOption[] options) => value;
        public static float VerticalScrollbar(float value, float size, float topValue, float bottomValue, params GUILayoutOption[] options) => value;
        public static float VerticalScrollbar(float value, float size, float topValue, float bottomValue, GUIStyle style, params GUILayoutOption[] options) => value;

        // Spacing and groups (record nothing)
        public static void Space(float pixels) { GUILayoutUtility.Next(0, pixels, null, null); }
        /// <summary>
        /// FlexibleSpace does nothing here, unlike Unity, which inserts space that takes up spare
        /// room in the current group.
        /// </summary>
        public static void FlexibleSpace() { }
        /// <summary>
        /// Groups record nothing and leave the cursor alone, so controls inside a horizontal group
        /// still stack one below another, unlike Unity, which places them side by side; the scopes
        /// below do the same.
        /// </summary>
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginHorizontal(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginHorizontal(Texture image, GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginVertical(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginVertical(Texture image, GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        /// <summary>
        /// Only the area's y is kept, as the new cursor; its x and width are dropped and viewWidth
        /// is left as it was, unlike Unity, which confines the layout to the area's rect.
        /// </summary>
        public static void BeginArea(Rect screenRect) { GUILayoutUtility.Reset(screenRect.y); }
        public static void BeginArea(Rect screenRect, string text) => BeginArea(screenRect);
        public static void BeginArea(Rect screenRect, Texture image) => BeginArea(screenRect);
        public static void BeginArea(Rect screenRect, GUIContent content) => BeginArea(screenRect);
        public static void BeginArea(Rect screenRect, GUIStyle style) => BeginArea(screenRect);
        public static void BeginArea(Rect screenRect, string text, GUIStyle style) => BeginArea(screenRect);
        public static void BeginArea(Rect screenRect, Texture image, GUIStyle style) => BeginArea(screenRect);
        public static void BeginArea(Rect screenRect, GUIContent content, GUIStyle style) => BeginArea(screenRect);
        /// <summary>
        /// EndArea does nothing, so the cursor stays where the area left it, unlike Unity, which
        /// returns to the layout that encloses the area.
        /// </summary>
        public static void EndArea() { }
        /// <summary>
        /// Scroll views return the position they were given, unlike Unity, which returns the
        /// position after the user's scrolling.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) => scrollPosition;
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) => scrollPosition;
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style) => scrollPosition;
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) => scrollPosition;
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) => scrollPosition;
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, GUIStyle background, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) => GUI.Window(id, screenRect, func, text);
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, GUIContent content, params GUILayoutOption[] options) => GUI.Window(id, screenRect, func, content);
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Window(id, screenRect, func, text);

        public class HorizontalScope : GUI.Scope
        {
            public HorizontalScope(params GUILayoutOption[] options) { }
            public HorizontalScope(GUIStyle style, params GUILayoutOption[] options) { }
            public HorizontalScope(string text, GUIStyle style, params GUILayoutOption[] options) { }
            public HorizontalScope(Texture image, GUIStyle style, params GUILayoutOption[] options) { }
            public HorizontalScope(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { }
            protected override void CloseScope() { }
        }
        public class VerticalScope : GUI.Scope
        {
            public VerticalScope(params GUILayoutOption[] options) { }
            public VerticalScope(GUIStyle style, params GUILayoutOption[] options) { }
            public VerticalScope(string text, GUIStyle style, params GUILayoutOption[] options) { }
            public VerticalScope(Texture image, GUIStyle style, params GUILayoutOption[] options) { }
            public VerticalScope(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { }
            protected override void CloseScope() { }
        }
        public class AreaScope : GUI.Scope
        {
            public AreaScope(Rect screenRect) { BeginArea(screenRect); }
            public AreaScope(Rect screenRect, string text) { BeginArea(screenRect); }
            public AreaScope(Rect screenRect, Texture image) { BeginArea(screenRect); }
            public AreaScope(Rect screenRect, GUIContent content) { BeginArea(screenRect); }
            public AreaScope(Rect screenRect, string text, GUIStyle style) { BeginArea(screenRect); }
            public AreaScope(Rect screenRect, Texture image, GUIStyle style) { BeginArea(screenRect); }
            public AreaScope(Rect screenRect, GUIContent content, GUIStyle style) { BeginArea(screenRect); }
            protected override void CloseScope() => EndArea();
        }
        public class ScrollViewScope : GUI.Scope
        {
            public Vector2 scrollPosition { get; private set; }
            public bool handleScrollWheel { get; set; } = true;
            public ScrollViewScope(Vector2 scrollPosition, params GUILayoutOption[] options) { this.scrollPosition = scrollPosition; }
            public ScrollViewScope(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { this.scrollPosition = scrollPosition; }
            public ScrollViewScope(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) { this.scrollPosition = scrollPosition; }
            public ScrollViewScope(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) { this.scrollPosition = scrollPosition; }
            public ScrollViewScope(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) { this.scrollPosition = scrollPosition; }
            public ScrollViewScope(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, GUIStyle background, params GUILayoutOption[] options) { this.scrollPosition = scrollPosition; }
            protected override void CloseScope() => EndScrollView();
        }
    }
}
