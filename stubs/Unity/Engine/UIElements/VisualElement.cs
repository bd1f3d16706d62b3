// Stand-in for Unity's UIElements (VisualElement and the controls the SDK builds): an element tree with styles kept as given, no layout or pixels.
// A shown tree adds its lines to the screen being drawn (label, button, toggle, text field, image; IMGUIContainer runs its handler there).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UIElements
{
    public class VisualElement
    {
        readonly List<VisualElement> children = new List<VisualElement>();
        readonly Style style_ = new Style();

        public string name { get; set; } = "";
        public IStyle style => style_;
        public VisualElement parent { get; private set; }

        public void Add(VisualElement child)
        {
            if (child == null) return;
            child.parent?.children.Remove(child);
            child.parent = this;
            children.Add(child);
        }

        /// <summary>The first element of this subtree (itself included) of the type, with the name if one is given.</summary>
        public VisualElement Q(string name = null) => Q<VisualElement>(name);
        public T Q<T>(string name = null) where T : VisualElement => SelfAndDescendants().OfType<T>().FirstOrDefault(e => name == null || e.name == name);

        /// <summary>No pixels are drawn, so there is nothing to repaint.</summary>
        public void MarkDirtyRepaint() { }

        /// <summary>There is no layout: the size is the style's width and height (percent of the parent), else the parent's.</summary>
        public Rect contentRect => new Rect(0, 0, Resolve(style_.width, p => p.contentRect.width), Resolve(style_.height, p => p.contentRect.height));
        float Resolve(StyleLength s, Func<VisualElement, float> ofParent)
        {
            float whole = parent == null ? 0f : ofParent(parent);
            if (s.keyword != StyleKeyword.Undefined) return whole;
            return s.value.unit == LengthUnit.Percent ? whole * s.value.value / 100f : s.value.value;
        }

        internal IEnumerable<VisualElement> SelfAndDescendants()
        {
            yield return this;
            foreach (var c in children.ToArray())
                foreach (var d in c.SelfAndDescendants()) yield return d;
        }

        /// <summary>Adds this subtree's lines to the screen being drawn; queued clicks and values reach its controls.</summary>
        internal virtual void Record()
        {
            foreach (var c in children.ToArray()) c.Record();
        }
    }

    public class TextElement : VisualElement
    {
        public virtual string text { get; set; } = "";
    }

    public class Label : TextElement
    {
        public Label() { }
        public Label(string text) { this.text = text ?? ""; }
        internal override void Record() { GUIRecorder.Line("label", text); base.Record(); }
    }

    public class Button : TextElement
    {
        public event Action clicked;
        public Button() { }
        public Button(Action clickEvent) { clicked += clickEvent; }

        /// <summary>Presses the button, as a click on it would.</summary>
        internal void Click() => clicked?.Invoke();
        internal override void Record()
        {
            if (GUIRecorder.Click("button", text)) Click();
            base.Record();
        }
    }

    public class Toggle : VisualElement
    {
        public string label { get; set; } = "";
        public bool value { get; set; }
        public Toggle() { }
        public Toggle(string label) { this.label = label ?? ""; }
        internal override void Record() { value = GUIRecorder.Value("toggle", label, value); base.Record(); }
    }

    public class TextField : VisualElement
    {
        public string label { get; set; } = "";
        public string value { get; set; } = "";
        public TextField() { }
        public TextField(string label) { this.label = label ?? ""; }
        internal override void Record() { value = GUIRecorder.Value("text field", label, value ?? ""); base.Record(); }
    }

    public class Image : VisualElement
    {
        public Texture image { get; set; }
        public ScaleMode scaleMode { get; set; } = ScaleMode.ScaleAndCrop;
        internal override void Record() { GUIRecorder.Line("image", null, (object)image ?? "None"); base.Record(); }
    }

    /// <summary>Runs its IMGUI handler into the screen being drawn.</summary>
    public class IMGUIContainer : VisualElement
    {
        public Action onGUIHandler { get; set; }
        public IMGUIContainer() { }
        public IMGUIContainer(Action onGUIHandler) { this.onGUIHandler = onGUIHandler; }
        internal override void Record()
        {
            try { onGUIHandler?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            base.Record();
        }
    }
}
