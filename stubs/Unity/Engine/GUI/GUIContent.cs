// Stand-in for Unity's GUIContent: the text, image and tooltip a control shows.
namespace UnityEngine
{
    public class GUIContent
    {
        public string text { get; set; } = "";
        public Texture image { get; set; }
        public string tooltip { get; set; } = "";
        public static GUIContent none = new GUIContent("");

        public GUIContent() { }
        public GUIContent(string text) { this.text = text ?? ""; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text ?? ""; this.image = image; }
        public GUIContent(string text, string tooltip) { this.text = text ?? ""; this.tooltip = tooltip ?? ""; }
        public GUIContent(Texture image, string tooltip) { this.image = image; this.tooltip = tooltip ?? ""; }
        public GUIContent(string text, Texture image, string tooltip) { this.text = text ?? ""; this.image = image; this.tooltip = tooltip ?? ""; }
        public GUIContent(GUIContent src) { if (src != null) { text = src.text; image = src.image; tooltip = src.tooltip; } }

        /// <summary>The words a control with this content is known by: its text, else its tooltip, else its image's name.</summary>
        internal string Label => !string.IsNullOrEmpty(text) ? text : !string.IsNullOrEmpty(tooltip) ? tooltip : image ? image.name : "";
        /// <summary>
        /// Temp here builds a new GUIContent on each call, unlike Unity, whose Temp reuses one
        /// shared static instance and overwrites its text.
        /// </summary>
        internal static GUIContent Temp(string t) => new GUIContent(t);
        internal static GUIContent Temp(Texture i) => new GUIContent(i);
        internal static GUIContent[] Temp(string[] texts) => System.Array.ConvertAll(texts ?? new string[0], t => new GUIContent(t));
        internal static GUIContent[] Temp(Texture[] images) => System.Array.ConvertAll(images ?? new Texture[0], t => new GUIContent(t));
        public override string ToString() => text;
    }
}
