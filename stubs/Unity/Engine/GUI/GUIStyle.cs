// Stand-in for Unity's GUIStyle, GUIStyleState, GUISkin and Font: plain style data; sizes are computed as 7px per character and 18px per line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum ImagePosition { ImageLeft, ImageAbove, ImageOnly, TextOnly }
    public enum TextClipping { Overflow, Clip }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
    public enum TextAlignment { Left, Center, Right }

    [Serializable]
    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Texture2D[] scaledBackgrounds { get; set; } = new Texture2D[0];
        public Color textColor { get; set; } = Color.black;
        internal GUIStyleState Clone() => new GUIStyleState { background = background, scaledBackgrounds = (Texture2D[])scaledBackgrounds.Clone(), textColor = textColor };
    }

    public class Font : Object
    {
        public int fontSize { get; private set; }
        public string[] fontNames { get; set; } = new string[0];
        /// <summary>
        /// Always true in this stub, unlike Unity, where a font imported without dynamic rendering
        /// reports false.
        /// </summary>
        public bool dynamic => true;
        /// <summary>
        /// Worked out from the size here (a 12pt font gives ceil(18.0) = 18), unlike Unity, which
        /// takes line height from the font's own metrics.
        /// </summary>
        public int lineHeight => Mathf.CeilToInt(fontSize * 1.5f);
        public Material material { get; set; }
        public Font() { }
        public Font(string name) { this.name = name; fontNames = new[] { name }; }
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname) { fontSize = size };
        public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size) => new Font(fontnames.FirstOrDefault() ?? "") { fontSize = size, fontNames = fontnames };
        /// <summary>
        /// Gives an empty list in this stub, unlike Unity, which lists the fonts installed on the
        /// operating system.
        /// </summary>
        public static string[] GetOSInstalledFontNames() => new string[0];
        /// <summary>
        /// Always true in this stub, unlike Unity, which checks whether the font holds the
        /// character.
        /// </summary>
        public bool HasCharacter(char c) => true;
        /// <summary>
        /// Does nothing in this stub; Unity renders the requested characters into the font texture.
        /// </summary>
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
        /// <summary>No glyph atlas here: every character gets fixed-width metrics (half the size wide, the size tall) and no uvs.</summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info)
        {
            // A size of 0, as left by the parameterless constructor, is measured as 16, so each
            // glyph is 8 wide and 16 tall. Unity instead reads the font texture and returns false
            // for a character not yet requested there.
            var size = fontSize > 0 ? fontSize : 16;
            info = new CharacterInfo { index = ch, size = size, advance = size / 2, minX = 0, maxX = size / 2, minY = 0, maxY = size };
            return true;
        }
    }

    public struct CharacterInfo
    {
        public int index;
        public int size;
        public int advance;
        public int minX, maxX, minY, maxY;
        public Vector2 uvBottomLeft, uvBottomRight, uvTopLeft, uvTopRight;
    }

    [Serializable]
    public class GUIStyle
    {
        public string name { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public GUIStyleState focused { get; set; } = new GUIStyleState();
        public GUIStyleState onNormal { get; set; } = new GUIStyleState();
        public GUIStyleState onHover { get; set; } = new GUIStyleState();
        public GUIStyleState onActive { get; set; } = new GUIStyleState();
        public GUIStyleState onFocused { get; set; } = new GUIStyleState();
        public RectOffset padding { get; set; } = new RectOffset();
        public RectOffset margin { get; set; } = new RectOffset();
        public RectOffset border { get; set; } = new RectOffset();
        public RectOffset overflow { get; set; } = new RectOffset();
        public bool wordWrap { get; set; }
        public bool richText { get; set; }
        public TextClipping clipping { get; set; }
        public ImagePosition imagePosition { get; set; }
        public Vector2 contentOffset { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public bool stretchWidth { get; set; } = true;
        public bool stretchHeight { get; set; }
        public bool isHeightDependantOnWidth => fixedHeight == 0 && wordWrap && imagePosition != ImagePosition.ImageOnly;

        /// <summary>
        /// Builds a new style on each read, so two reads give different objects; Unity hands back
        /// one shared instance.
        /// </summary>
        public static GUIStyle none => new GUIStyle { name = "none" };

        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name; font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
            normal = other.normal.Clone(); hover = other.hover.Clone(); active = other.active.Clone(); focused = other.focused.Clone();
            onNormal = other.onNormal.Clone(); onHover = other.onHover.Clone(); onActive = other.onActive.Clone(); onFocused = other.onFocused.Clone();
            padding = Clone(other.padding); margin = Clone(other.margin); border = Clone(other.border); overflow = Clone(other.overflow);
            wordWrap = other.wordWrap; richText = other.richText; clipping = other.clipping; imagePosition = other.imagePosition; contentOffset = other.contentOffset;
            fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight; stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight;
        }
        static RectOffset Clone(RectOffset r) => r == null ? new RectOffset() : new RectOffset(r.left, r.right, r.top, r.bottom);
        public static implicit operator GUIStyle(string str) => GUI.skin.GetStyle(str);

        int Size => fontSize > 0 ? fontSize : font != null && font.fontSize > 0 ? font.fontSize : 12;
        /// <summary>Characters are 7px wide and lines 18px high at the default 12pt size, scaled with the font size.</summary>
        float CharWidth => 7f * Size / 12f;
        public float lineHeight => 18f * Size / 12f;

        public Vector2 CalcSize(GUIContent content)
        {
            var lines = Lines(content);
            float w = lines.Max(l => l.Length) * CharWidth, h = lines.Length * lineHeight;
            if (content?.image != null && imagePosition != ImagePosition.TextOnly)
            {
                float iw = content.image.width, ih = content.image.height;
                if (imagePosition == ImagePosition.ImageAbove) { w = Mathf.Max(w, iw); h += ih; }
                else if (imagePosition == ImagePosition.ImageOnly) { w = iw; h = ih; }
                else { w += iw; h = Mathf.Max(h, ih); }
            }
            return new Vector2(fixedWidth > 0 ? fixedWidth : w + padding.horizontal, fixedHeight > 0 ? fixedHeight : h + padding.vertical);
        }
        public float CalcHeight(GUIContent content, float width)
        {
            if (fixedHeight > 0) return fixedHeight;
            var lines = Lines(content);
            int count = lines.Length;
            if (wordWrap)
            {
                // Wrapping counts characters, not glyph widths. At 12pt, with a width of 100 and
                // 2+2 padding, (100-4)/7 gives 13 characters per line, so a 30-character line
                // takes 3 rows. Unity lays the text out with the font.
                int perLine = Mathf.Max(1, (int)((width - padding.horizontal) / CharWidth));
                count = lines.Sum(l => Mathf.Max(1, (l.Length + perLine - 1) / perLine));
            }
            float h = count * lineHeight;
            if (content?.image != null && imagePosition == ImagePosition.ImageAbove) h += content.image.height;
            return h + padding.vertical;
        }
        public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth)
        {
            maxWidth = CalcSize(content).x;
            minWidth = wordWrap ? Mathf.Min(maxWidth, Lines(content).SelectMany(l => l.Split(' ')).Max(s => s.Length) * CharWidth + padding.horizontal) : maxWidth;
        }
        public Vector2 CalcScreenSize(Vector2 contentSize) => new Vector2(fixedWidth > 0 ? fixedWidth : contentSize.x + padding.horizontal, fixedHeight > 0 ? fixedHeight : contentSize.y + padding.vertical);
        static string[] Lines(GUIContent content) => (content?.text ?? "").Split('\n');

        /// <summary>
        /// Every Draw overload here is empty and renders nothing; Unity paints the style's
        /// background and content.
        /// </summary>
        public void Draw(Rect position, bool isHover, bool isActive, bool on, bool hasKeyboardFocus) { }
        public void Draw(Rect position, string text, bool isHover, bool isActive, bool on, bool hasKeyboardFocus) { }
        public void Draw(Rect position, GUIContent content, bool isHover, bool isActive, bool on, bool hasKeyboardFocus) { }
        public void Draw(Rect position, GUIContent content, int controlID) { }
        public void Draw(Rect position, GUIContent content, int controlID, bool on) { }
        public void DrawCursor(Rect position, GUIContent content, int controlID, int character) { }
        public void DrawWithTextSelection(Rect position, GUIContent content, int controlID, int firstSelectedCharacter, int lastSelectedCharacter) { }
        public override string ToString() => $"GUIStyle '{name}'";
    }

    [Serializable]
    public sealed class GUISettings
    {
        public bool doubleClickSelectsWord { get; set; } = true;
        public bool tripleClickSelectsLine { get; set; } = true;
        public Color cursorColor { get; set; } = Color.white;
        public float cursorFlashSpeed { get; set; } = -1;
        public Color selectionColor { get; set; } = new Color(0.5f, 0.5f, 1f);
    }

    public sealed class GUISkin : ScriptableObject
    {
        public Font font { get; set; }
        public GUIStyle box { get; set; } = Make("box");
        public GUIStyle label { get; set; } = Make("label");
        public GUIStyle textField { get; set; } = Make("textfield");
        public GUIStyle textArea { get; set; } = Make("textarea", wrap: true);
        public GUIStyle button { get; set; } = Make("button", TextAnchor.MiddleCenter);
        public GUIStyle toggle { get; set; } = Make("toggle");
        public GUIStyle window { get; set; } = Make("window", TextAnchor.UpperCenter);
        public GUIStyle horizontalSlider { get; set; } = Make("horizontalslider");
        public GUIStyle horizontalSliderThumb { get; set; } = Make("horizontalsliderthumb");
        public GUIStyle verticalSlider { get; set; } = Make("verticalslider");
        public GUIStyle verticalSliderThumb { get; set; } = Make("verticalsliderthumb");
        public GUIStyle horizontalScrollbar { get; set; } = Make("horizontalscrollbar");
        public GUIStyle horizontalScrollbarThumb { get; set; } = Make("horizontalscrollbarthumb");
        public GUIStyle horizontalScrollbarLeftButton { get; set; } = Make("horizontalscrollbarleftbutton");
        public GUIStyle horizontalScrollbarRightButton { get; set; } = Make("horizontalscrollbarrightbutton");
        public GUIStyle verticalScrollbar { get; set; } = Make("verticalscrollbar");
        public GUIStyle verticalScrollbarThumb { get; set; } = Make("verticalscrollbarthumb");
        public GUIStyle verticalScrollbarUpButton { get; set; } = Make("verticalscrollbarupbutton");
        public GUIStyle verticalScrollbarDownButton { get; set; } = Make("verticalscrollbardownbutton");
        public GUIStyle scrollView { get; set; } = Make("scrollview");
        public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];
        public GUISettings settings { get; } = new GUISettings();

        static GUIStyle Make(string name, TextAnchor align = TextAnchor.MiddleLeft, bool wrap = false)
            => new GUIStyle { name = name, alignment = align, wordWrap = wrap, padding = new RectOffset(2, 2, 1, 1), normal = { textColor = new Color(0.824f, 0.824f, 0.824f) } };

        IEnumerable<GUIStyle> All() => new[] { box, label, textField, textArea, button, toggle, window, horizontalSlider, horizontalSliderThumb, verticalSlider, verticalSliderThumb,
            horizontalScrollbar, horizontalScrollbarThumb, horizontalScrollbarLeftButton, horizontalScrollbarRightButton, verticalScrollbar, verticalScrollbarThumb,
            verticalScrollbarUpButton, verticalScrollbarDownButton, scrollView }.Concat(customStyles ?? new GUIStyle[0]);
        public GUIStyle FindStyle(string styleName) => All().FirstOrDefault(s => s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase));
        /// <summary>The named style; the editor skin holds many built-in styles by name, so an unknown name gets a plain style of that name, kept in customStyles.</summary>
        public GUIStyle GetStyle(string styleName)
        {
            // For an unknown name, Unity instead logs a warning and returns the skin's error
            // style.
            var s = FindStyle(styleName);
            if (s != null) return s;
            s = new GUIStyle { name = styleName ?? "" };
            customStyles = (customStyles ?? new GUIStyle[0]).Append(s).ToArray();
            return s;
        }
        public IEnumerator<GUIStyle> GetEnumerator() => All().GetEnumerator();
    }
}
