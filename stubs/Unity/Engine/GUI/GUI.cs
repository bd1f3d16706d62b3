// Stand-in for Unity's GUI class and its scopes: controls placed by Rect record their lines like GUILayout's; drawing itself is a no-op.
using System;

namespace UnityEngine
{
    public class GUI
    {
        static GUISkin skin_;
        public static bool changed { get; set; }
        public static bool enabled { get; set; } = true;
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static GUISkin skin { get => skin_ ??= ScriptableObject.CreateInstance<GUISkin>(); set => skin_ = value; }
        public static int depth { get; set; }
        public static string tooltip { get; set; } = "";
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public enum ToolbarButtonSize { Fixed, FitToContents }
        public delegate void WindowFunction(int id);

        // Labels and boxes
        public static void Label(Rect position, string text) => GUIControls.Text("label", GUIContent.Temp(text));
        public static void Label(Rect position, Texture image) => GUIControls.Text("label", GUIContent.Temp(image));
        public static void Label(Rect position, GUIContent content) => GUIControls.Text("label", content);
        public static void Label(Rect position, string text, GUIStyle style) => GUIControls.Text("label", GUIContent.Temp(text));
        public static void Label(Rect position, Texture image, GUIStyle style) => GUIControls.Text("label", GUIContent.Temp(image));
        public static void Label(Rect position, GUIContent content, GUIStyle style) => GUIControls.Text("label", content);
        public static void Box(Rect position, string text) => GUIControls.Text("box", GUIContent.Temp(text));
        public static void Box(Rect position, Texture image) => GUIControls.Text("box", GUIContent.Temp(image));
        public static void Box(Rect position, GUIContent content) => GUIControls.Text("box", content);
        public static void Box(Rect position, string text, GUIStyle style) => GUIControls.Text("box", GUIContent.Temp(text));
        public static void Box(Rect position, Texture image, GUIStyle style) => GUIControls.Text("box", GUIContent.Temp(image));
        public static void Box(Rect position, GUIContent content, GUIStyle style) => GUIControls.Text("box", content);

        // Buttons
        public static bool Button(Rect position, string text) => GUIControls.Button("button", GUIContent.Temp(text));
        public static bool Button(Rect position, Texture image) => GUIControls.Button("button", GUIContent.Temp(image));
        public static bool Button(Rect position, GUIContent content) => GUIControls.Button("button", content);
        public static bool Button(Rect position, string text, GUIStyle style) => GUIControls.Button("button", GUIContent.Temp(text));
        public static bool Button(Rect position, Texture image, GUIStyle style) => GUIControls.Button("button", GUIContent.Temp(image));
        public static bool Button(Rect position, GUIContent content, GUIStyle style) => GUIControls.Button("button", content);
        /// <summary>
        /// RepeatButton acts exactly like Button in this stub, while Unity's returns true on every
        /// frame the button is held down.
        /// </summary>
        public static bool RepeatButton(Rect position, string text) => GUIControls.Button("button", GUIContent.Temp(text));
        public static bool RepeatButton(Rect position, Texture image) => GUIControls.Button("button", GUIContent.Temp(image));
        public static bool RepeatButton(Rect position, GUIContent content) => GUIControls.Button("button", content);
        public static bool RepeatButton(Rect position, string text, GUIStyle style) => GUIControls.Button("button", GUIContent.Temp(text));
        public static bool RepeatButton(Rect position, Texture image, GUIStyle style) => GUIControls.Button("button", GUIContent.Temp(image));
        public static bool RepeatButton(Rect position, GUIContent content, GUIStyle style) => GUIControls.Button("button", content);

        // Toggles and toolbars
        public static bool Toggle(Rect position, bool value, string text) => GUIControls.Toggle("toggle", text, value);
        public static bool Toggle(Rect position, bool value, Texture image) => GUIControls.Toggle("toggle", GUIContent.Temp(image).Label, value);
        public static bool Toggle(Rect position, bool value, GUIContent content) => GUIControls.Toggle("toggle", content?.Label, value);
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) => GUIControls.Toggle("toggle", text, value);
        public static bool Toggle(Rect position, bool value, Texture image, GUIStyle style) => GUIControls.Toggle("toggle", GUIContent.Temp(image).Label, value);
        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) => GUIControls.Toggle("toggle", content?.Label, value);
        public static bool Toggle(Rect position, int id, bool value, GUIContent content, GUIStyle style) => GUIControls.Toggle("toggle", content?.Label, value);
        public static int Toolbar(Rect position, int selected, string[] texts) => Toolbar(position, selected, GUIContent.Temp(texts));
        public static int Toolbar(Rect position, int selected, Texture[] images) => Toolbar(position, selected, GUIContent.Temp(images));
        public static int Toolbar(Rect position, int selected, GUIContent[] contents) => Bar("toolbar", selected, contents);
        public static int Toolbar(Rect position, int selected, string[] texts, GUIStyle style) => Toolbar(position, selected, GUIContent.Temp(texts));
        public static int Toolbar(Rect position, int selected, Texture[] images, GUIStyle style) => Toolbar(position, selected, GUIContent.Temp(images));
        public static int Toolbar(Rect position, int selected, GUIContent[] contents, GUIStyle style) => Bar("toolbar", selected, contents);
        public static int Toolbar(Rect position, int selected, GUIContent[] contents, GUIStyle style, ToolbarButtonSize buttonSize) => Bar("toolbar", selected, contents);
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount) => Bar("selection grid", selected, GUIContent.Temp(texts));
        public static int SelectionGrid(Rect position, int selected, Texture[] images, int xCount) => Bar("selection grid", selected, GUIContent.Temp(images));
        public static int SelectionGrid(Rect position, int selected, GUIContent[] content, int xCount) => Bar("selection grid", selected, content);
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style) => Bar("selection grid", selected, GUIContent.Temp(texts));
        public static int SelectionGrid(Rect position, int selected, Texture[] images, int xCount, GUIStyle style) => Bar("selection grid", selected, GUIContent.Temp(images));
        public static int SelectionGrid(Rect position, int selected, GUIContent[] contents, int xCount, GUIStyle style) => Bar("selection grid", selected, contents);
        internal static int Bar(string kind, int selected, GUIContent[] contents)
            => GUIControls.Choice(kind, "", selected, Array.ConvertAll(contents ?? new GUIContent[0], c => c?.Label ?? ""), true);

        // Text fields
        public static string TextField(Rect position, string text) => GUIControls.Field("text field", "", text ?? "");
        public static string TextField(Rect position, string text, int maxLength) => Clip(GUIControls.Field("text field", "", text ?? ""), maxLength);
        public static string TextField(Rect position, string text, GUIStyle style) => GUIControls.Field("text field", "", text ?? "");
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style) => Clip(GUIControls.Field("text field", "", text ?? ""), maxLength);
        public static string PasswordField(Rect position, string password, char maskChar) => GUIControls.Field("password field", "", password ?? "");
        public static string PasswordField(Rect position, string password, char maskChar, int maxLength) => Clip(GUIControls.Field("password field", "", password ?? ""), maxLength);
        public static string PasswordField(Rect position, string password, char maskChar, GUIStyle style) => GUIControls.Field("password field", "", password ?? "");
        public static string PasswordField(Rect position, string password, char maskChar, int maxLength, GUIStyle style) => Clip(GUIControls.Field("password field", "", password ?? ""), maxLength);
        public static string TextArea(Rect position, string text) => GUIControls.Field("text area", "", text ?? "");
        public static string TextArea(Rect position, string text, int maxLength) => Clip(GUIControls.Field("text area", "", text ?? ""), maxLength);
        public static string TextArea(Rect position, string text, GUIStyle style) => GUIControls.Field("text area", "", text ?? "");
        public static string TextArea(Rect position, string text, int maxLength, GUIStyle style) => Clip(GUIControls.Field("text area", "", text ?? ""), maxLength);
        internal static string Clip(string s, int maxLength) => maxLength > 0 && s != null && s.Length > maxLength ? s.Substring(0, maxLength) : s;

        // Sliders and scrollbars
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) => Slide("slider", value, leftValue, rightValue);
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb) => Slide("slider", value, leftValue, rightValue);
        public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) => Slide("slider", value, topValue, bottomValue);
        public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue, GUIStyle slider, GUIStyle thumb) => Slide("slider", value, topValue, bottomValue);
        /// <summary>
        /// Scrollbars are not recorded and always return the given value, unlike Unity, where
        /// dragging the scrollbar changes the result.
        /// </summary>
        public static float HorizontalScrollbar(Rect position, float value, float size, float leftValue, float rightValue) => value;
        public static float HorizontalScrollbar(Rect position, float value, float size, float leftValue, float rightValue, GUIStyle style) => value;
        public static float VerticalScrollbar(Rect position, float value, float size, float topValue, float bottomValue) => value;
        public static float VerticalScrollbar(Rect position, float value, float size, float topValue, float bottomValue, GUIStyle style) => value;
        internal static float Slide(string kind, float value, float a, float b) => GUIControls.Field(kind, "", value, v => Mathf.Clamp(v, Mathf.Min(a, b), Mathf.Max(a, b)));

        // Textures (nothing to draw)
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect, Color color, float borderWidth, float borderRadius) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect, Color color, Vector4 borderWidths, float borderRadius) { }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend) { }

        // Groups, clips, scroll views and windows
        public static void BeginGroup(Rect position) { }
        public static void BeginGroup(Rect position, string text) { }
        public static void BeginGroup(Rect position, GUIContent content) { }
        public static void BeginGroup(Rect position, GUIStyle style) { }
        public static void BeginGroup(Rect position, string text, GUIStyle style) { }
        public static void BeginGroup(Rect position, GUIContent content, GUIStyle style) { }
        public static void EndGroup() { }
        public static void BeginClip(Rect position) { }
        public static void BeginClip(Rect position, Vector2 scrollOffset, Vector2 renderOffset, bool resetOffset) { }
        public static void EndClip() { }
        /// <summary>
        /// The scroll position always comes back unchanged in this stub; Unity returns the position
        /// as changed by scrolling or dragging.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => scrollPosition;
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) => scrollPosition;
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar) => scrollPosition;
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar) => scrollPosition;
        public static void EndScrollView() { }
        public static void EndScrollView(bool handleScrollWheel) { }
        public static void ScrollTo(Rect position) { }
        /// <summary>
        /// The window function runs at once, and since DragWindow does nothing, the returned rect
        /// is always clientRect; Unity returns the window's new position after the user drags it.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { func?.Invoke(id); return clientRect; }
        public static Rect Window(int id, Rect clientRect, WindowFunction func, Texture image) { func?.Invoke(id); return clientRect; }
        public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content) { func?.Invoke(id); return clientRect; }
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) { func?.Invoke(id); return clientRect; }
        public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent title, GUIStyle style) { func?.Invoke(id); return clientRect; }
        public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text) { func?.Invoke(id); return clientRect; }
        public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, GUIContent content) { func?.Invoke(id); return clientRect; }
        public static void DragWindow() { }
        public static void DragWindow(Rect position) { }
        public static void BringWindowToFront(int windowID) { }
        public static void BringWindowToBack(int windowID) { }
        public static void FocusWindow(int windowID) { }
        public static void UnfocusWindow() { }

        // Focus
        public static void SetNextControlName(string name) { GUIControls.nextControlName = name; }
        public static string GetNameOfFocusedControl() => GUIControls.focusedControl ?? "";
        public static void FocusControl(string name) { GUIControls.focusedControl = name ?? ""; }

        public abstract class Scope : IDisposable
        {
            bool disposed;
            protected abstract void CloseScope();
            public void Dispose() { if (disposed) return; disposed = true; CloseScope(); }
        }
        public class GroupScope : Scope
        {
            public GroupScope(Rect position) { BeginGroup(position); }
            public GroupScope(Rect position, string text) { BeginGroup(position, text); }
            public GroupScope(Rect position, Texture image) { }
            public GroupScope(Rect position, GUIContent content) { BeginGroup(position, content); }
            public GroupScope(Rect position, GUIStyle style) { BeginGroup(position, style); }
            public GroupScope(Rect position, string text, GUIStyle style) { BeginGroup(position, text, style); }
            public GroupScope(Rect position, Texture image, GUIStyle style) { }
            protected override void CloseScope() => EndGroup();
        }
        public class ScrollViewScope : Scope
        {
            public Vector2 scrollPosition { get; private set; }
            public bool handleScrollWheel { get; set; } = true;
            public ScrollViewScope(Rect position, Vector2 scrollPosition, Rect viewRect) { this.scrollPosition = BeginScrollView(position, scrollPosition, viewRect); }
            public ScrollViewScope(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) { this.scrollPosition = scrollPosition; }
            public ScrollViewScope(Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar) { this.scrollPosition = scrollPosition; }
            public ScrollViewScope(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar) { this.scrollPosition = scrollPosition; }
            protected override void CloseScope() => EndScrollView(handleScrollWheel);
        }
        public class ClipScope : Scope
        {
            public ClipScope(Rect position) { BeginClip(position); }
            public ClipScope(Rect position, Vector2 scrollOffset) { BeginClip(position); }
            protected override void CloseScope() => EndClip();
        }
    }

    public sealed class ExitGUIException : Exception { }

    public class GUIUtility
    {
        static int nextId = 1;
        public static int hotControl { get; set; }
        public static int keyboardControl { get; set; }
        /// <summary>
        /// Always false here, even inside ModalWindow, while Unity reports true when a modal window
        /// is open.
        /// </summary>
        public static bool hasModalWindow => false;
        /// <summary>
        /// Fixed at 1 in this stub; Unity reports the display's scaling, such as 2 on a
        /// high-density screen.
        /// </summary>
        public static float pixelsPerPoint => 1f;
        /// <summary>The clipboard, kept in memory.</summary>
        public static string systemCopyBuffer { get; set; } = "";

        /// <summary>
        /// Each call returns a new number and the counter is never reset, so one control gets a
        /// different ID on every pass; Unity gives a control the same ID across events as long as
        /// controls are created in the same order, which is what lets a hotControl or
        /// keyboardControl value match it later.
        /// </summary>
        public static int GetControlID(FocusType focus) => nextId++;
        public static int GetControlID(int hint, FocusType focus) => nextId++;
        public static int GetControlID(GUIContent contents, FocusType focus) => nextId++;
        public static int GetControlID(FocusType focus, Rect position) => nextId++;
        public static int GetControlID(int hint, FocusType focus, Rect position) => nextId++;
        public static int GetControlID(GUIContent contents, FocusType focus, Rect position) => nextId++;
        /// <summary>
        /// A fresh instance is made on every call and nothing is kept, so QueryStateObject always
        /// gives null; Unity keeps one state object per control ID and returns that same object
        /// each time.
        /// </summary>
        public static object GetStateObject(Type t, int controlID) => Activator.CreateInstance(t);
        public static object QueryStateObject(Type t, int controlID) => null;
        public static void ExitGUI() => throw new ExitGUIException();
        /// <summary>
        /// These conversions return their input unchanged in this stub, while Unity adds or removes
        /// the offsets of enclosing windows and groups.
        /// </summary>
        public static Vector2 GUIToScreenPoint(Vector2 guiPoint) => guiPoint;
        public static Vector2 ScreenToGUIPoint(Vector2 screenPoint) => screenPoint;
        public static Rect GUIToScreenRect(Rect guiRect) => guiRect;
        public static Rect ScreenToGUIRect(Rect screenRect) => screenRect;
        /// <summary>
        /// Rotation and scaling leave GUI.matrix untouched here, unlike Unity, which changes
        /// GUI.matrix around the pivot.
        /// </summary>
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint) { }
    }
}
