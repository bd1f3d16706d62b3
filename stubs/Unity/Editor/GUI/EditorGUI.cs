// Stand-in for Unity's EditorGUI: Rect-placed editor controls record their lines and take the host's queued input; change checks and disabled groups work on GUI.changed and GUI.enabled as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public sealed partial class EditorGUI
    {
        static readonly Stack<bool> changeStack = new Stack<bool>();
        static readonly Stack<bool> disabledStack = new Stack<bool>();

        /// <summary>Indentation of the lines drawn, as in the inspector.</summary>
        public static int indentLevel { get => GUIRecorder.indent; set => GUIRecorder.indent = Math.Max(0, value); }
        public static bool showMixedValue { get; set; }
        /// <summary>
        /// Always false here, while Unity gives true while Ctrl, or Command on macOS, is held down.
        /// </summary>
        public static bool actionKey => false;
        public static bool isInspector => true;

        public static void BeginChangeCheck() { changeStack.Push(GUI.changed); GUI.changed = false; }
        public static bool EndChangeCheck()
        {
            bool changed = GUI.changed;
            GUI.changed = (changeStack.Count > 0 && changeStack.Pop()) | changed;
            return changed;
        }
        public static void BeginDisabledGroup(bool disabled) { disabledStack.Push(GUI.enabled); GUI.enabled &= !disabled; }
        public static void EndDisabledGroup() { GUI.enabled = disabledStack.Count == 0 || disabledStack.Pop(); }
        public static void FocusTextInControl(string name) { GUI.FocusControl(name); }
        public static bool CanCacheInspectorGUI(SerializedProperty property) => true;

        public struct DisabledScope : IDisposable
        {
            bool open;
            public DisabledScope(bool disabled) { open = true; BeginDisabledGroup(disabled); }
            public void Dispose() { if (open) { open = false; EndDisabledGroup(); } }
        }
        public class DisabledGroupScope : GUI.Scope
        {
            public DisabledGroupScope(bool disabled) { BeginDisabledGroup(disabled); }
            protected override void CloseScope() => EndDisabledGroup();
        }
        public class ChangeCheckScope : GUI.Scope
        {
            bool closed, changed_;
            public bool changed { get { if (!closed) { closed = true; changed_ = EndChangeCheck(); } return changed_; } }
            public ChangeCheckScope() { BeginChangeCheck(); }
            protected override void CloseScope() { if (!closed) { closed = true; changed_ = EndChangeCheck(); } }
        }
        public class IndentLevelScope : GUI.Scope
        {
            readonly int increment;
            public IndentLevelScope() : this(1) { }
            public IndentLevelScope(int increment) { this.increment = increment; indentLevel += increment; }
            protected override void CloseScope() { indentLevel -= increment; }
        }
        public class PropertyScope : GUI.Scope
        {
            public GUIContent content { get; }
            public PropertyScope(Rect totalPosition, GUIContent label, SerializedProperty property) { content = BeginProperty(totalPosition, label, property); }
            protected override void CloseScope() => EndProperty();
        }

        internal static string L(GUIContent c) => c?.text ?? "";
        static T F<T>(string kind, string label, T value) => GUIControls.Field(kind, label, value);

        // Drawing (nothing to draw)
        public static void DrawRect(Rect rect, Color color) { }
        public static void DrawPreviewTexture(Rect position, Texture image) { }
        public static void DrawPreviewTexture(Rect position, Texture image, Material mat) { }
        public static void DrawPreviewTexture(Rect position, Texture image, Material mat, ScaleMode scaleMode) { }
        public static void DrawPreviewTexture(Rect position, Texture image, Material mat, ScaleMode scaleMode, float imageAspect) { }
        public static void DrawPreviewTexture(Rect position, Texture image, Material mat, ScaleMode scaleMode, float imageAspect, float mipLevel) { }
        public static void DrawTextureAlpha(Rect position, Texture image) { }
        public static void DrawTextureAlpha(Rect position, Texture image, ScaleMode scaleMode) { }
        public static void DrawTextureTransparent(Rect position, Texture image) { }
        public static void DrawTextureTransparent(Rect position, Texture image, ScaleMode scaleMode) { }
        public static void ProgressBar(Rect position, float value, string text) => GUIRecorder.Line("progress bar", text, value);

        // Labels
        public static void LabelField(Rect position, string label) => GUIControls.Text("label", new GUIContent(label));
        /// <summary>
        /// Here the style and the position of these label calls are ignored, while Unity uses both
        /// to place and draw the label.
        /// </summary>
        public static void LabelField(Rect position, string label, GUIStyle style) => GUIControls.Text("label", new GUIContent(label));
        public static void LabelField(Rect position, GUIContent label) => GUIControls.Text("label", label);
        public static void LabelField(Rect position, GUIContent label, GUIStyle style) => GUIControls.Text("label", label);
        public static void LabelField(Rect position, string label, string label2) => Label2(label, label2);
        public static void LabelField(Rect position, string label, string label2, GUIStyle style) => Label2(label, label2);
        public static void LabelField(Rect position, GUIContent label, GUIContent label2) => Label2(L(label), L(label2));
        public static void LabelField(Rect position, GUIContent label, GUIContent label2, GUIStyle style) => Label2(L(label), L(label2));
        internal static void Label2(string label, string label2)
        {
            if (string.IsNullOrEmpty(label)) GUIControls.Text("label", new GUIContent(label2));
            else GUIRecorder.Line("label", label, label2 ?? "");
        }
        /// <summary>
        /// Recorded as a plain label here, while Unity lets the user select and copy the text.
        /// </summary>
        public static void SelectableLabel(Rect position, string text) => GUIControls.Text("label", new GUIContent(text));
        public static void SelectableLabel(Rect position, string text, GUIStyle style) => GUIControls.Text("label", new GUIContent(text));
        public static void DropShadowLabel(Rect position, string text) => GUIControls.Text("label", new GUIContent(text));
        public static void DropShadowLabel(Rect position, GUIContent content) => GUIControls.Text("label", content);
        public static void DropShadowLabel(Rect position, string text, GUIStyle style) => GUIControls.Text("label", new GUIContent(text));
        public static void DropShadowLabel(Rect position, GUIContent content, GUIStyle style) => GUIControls.Text("label", content);
        public static void HandlePrefixLabel(Rect totalPosition, Rect labelPosition, GUIContent label) => GUIControls.Text("label", label);
        public static void HandlePrefixLabel(Rect totalPosition, Rect labelPosition, GUIContent label, int id) => GUIControls.Text("label", label);
        public static void HandlePrefixLabel(Rect totalPosition, Rect labelPosition, GUIContent label, int id, GUIStyle style) => GUIControls.Text("label", label);
        /// <summary>Shows the label and names the next unlabelled control after it; returns the rect right of the label.</summary>
        public static Rect PrefixLabel(Rect totalPosition, GUIContent label) => PrefixLabel(totalPosition, 0, label, null);
        public static Rect PrefixLabel(Rect totalPosition, GUIContent label, GUIStyle style) => PrefixLabel(totalPosition, 0, label, style);
        public static Rect PrefixLabel(Rect totalPosition, int id, GUIContent label) => PrefixLabel(totalPosition, id, label, null);
        public static Rect PrefixLabel(Rect totalPosition, int id, GUIContent label, GUIStyle style)
        {
            GUIControls.Text("label", label);
            if (!string.IsNullOrEmpty(label?.text)) GUIControls.nextControlName = label.text;
            var w = EditorGUIUtility.labelWidth;
            return new Rect(totalPosition.x + w, totalPosition.y, Mathf.Max(0, totalPosition.width - w), totalPosition.height);
        }
        public static void HelpBox(Rect position, string message, MessageType type) => GUIRecorder.Line("help box", message);
        public static void HelpBox(Rect position, GUIContent content) => GUIRecorder.Line("help box", L(content));

        // Buttons
        public static bool DropdownButton(Rect position, GUIContent content, FocusType focusType) => GUIControls.Button("button", content);
        public static bool DropdownButton(Rect position, GUIContent content, FocusType focusType, GUIStyle style) => GUIControls.Button("button", content);
        public static bool LinkButton(Rect position, string label) => GUIControls.Button("button", new GUIContent(label));
        public static bool LinkButton(Rect position, GUIContent label) => GUIControls.Button("button", label);

        // Text and number fields
        public static string TextField(Rect position, string text) => F("text field", "", text ?? "");
        public static string TextField(Rect position, string text, GUIStyle style) => F("text field", "", text ?? "");
        public static string TextField(Rect position, string label, string text) => F("text field", label, text ?? "");
        public static string TextField(Rect position, string label, string text, GUIStyle style) => F("text field", label, text ?? "");
        public static string TextField(Rect position, GUIContent label, string text) => F("text field", L(label), text ?? "");
        public static string TextField(Rect position, GUIContent label, string text, GUIStyle style) => F("text field", L(label), text ?? "");
        /// <summary>
        /// The delayed fields return the queued value at once, as the plain fields do, while Unity
        /// returns a new value only after Enter is pressed or the field loses focus.
        /// </summary>
        public static string DelayedTextField(Rect position, string text) => F("text field", "", text ?? "");
        public static string DelayedTextField(Rect position, string text, GUIStyle style) => F("text field", "", text ?? "");
        public static string DelayedTextField(Rect position, string label, string text) => F("text field", label, text ?? "");
        public static string DelayedTextField(Rect position, string label, string text, GUIStyle style) => F("text field", label, text ?? "");
        public static string DelayedTextField(Rect position, GUIContent label, string text) => F("text field", L(label), text ?? "");
        public static string DelayedTextField(Rect position, GUIContent label, string text, GUIStyle style) => F("text field", L(label), text ?? "");
        public static void DelayedTextField(Rect position, SerializedProperty property) => DelayedTextField(position, property, null);
        public static void DelayedTextField(Rect position, SerializedProperty property, GUIContent label)
        {
            BeginChangeCheck();
            var v = F("text field", label != null ? L(label) : property.displayName, property.stringValue ?? "");
            if (EndChangeCheck()) property.stringValue = v;
        }
        public static string TextArea(Rect position, string text) => F("text area", "", text ?? "");
        public static string TextArea(Rect position, string text, GUIStyle style) => F("text area", "", text ?? "");
        public static string PasswordField(Rect position, string password) => F("password field", "", password ?? "");
        public static string PasswordField(Rect position, string password, GUIStyle style) => F("password field", "", password ?? "");
        public static string PasswordField(Rect position, string label, string password) => F("password field", label, password ?? "");
        public static string PasswordField(Rect position, string label, string password, GUIStyle style) => F("password field", label, password ?? "");
        public static string PasswordField(Rect position, GUIContent label, string password) => F("password field", L(label), password ?? "");
        public static string PasswordField(Rect position, GUIContent label, string password, GUIStyle style) => F("password field", L(label), password ?? "");
        public static int IntField(Rect position, int value) => F("int field", "", value);
        public static int IntField(Rect position, int value, GUIStyle style) => F("int field", "", value);
        public static int IntField(Rect position, string label, int value) => F("int field", label, value);
        public static int IntField(Rect position, string label, int value, GUIStyle style) => F("int field", label, value);
        public static int IntField(Rect position, GUIContent label, int value) => F("int field", L(label), value);
        public static int IntField(Rect position, GUIContent label, int value, GUIStyle style) => F("int field", L(label), value);
        public static int DelayedIntField(Rect position, int value) => F("int field", "", value);
        public static int DelayedIntField(Rect position, int value, GUIStyle style) => F("int field", "", value);
        public static int DelayedIntField(Rect position, string label, int value) => F("int field", label, value);
        public static int DelayedIntField(Rect position, string label, int value, GUIStyle style) => F("int field", label, value);
        public static int DelayedIntField(Rect position, GUIContent label, int value) => F("int field", L(label), value);
        public static int DelayedIntField(Rect position, GUIContent label, int value, GUIStyle style) => F("int field", L(label), value);
        public static long LongField(Rect position, long value) => F("long field", "", value);
        public static long LongField(Rect position, string label, long value) => F("long field", label, value);
        public static long LongField(Rect position, GUIContent label, long value) => F("long field", L(label), value);
        public static float FloatField(Rect position, float value) => F("float field", "", value);
        public static float FloatField(Rect position, float value, GUIStyle style) => F("float field", "", value);
        public static float FloatField(Rect position, string label, float value) => F("float field", label, value);
        public static float FloatField(Rect position, string label, float value, GUIStyle style) => F("float field", label, value);
        public static float FloatField(Rect position, GUIContent label, float value) => F("float field", L(label), value);
        public static float FloatField(Rect position, GUIContent label, float value, GUIStyle style) => F("float field", L(label), value);
        public static float DelayedFloatField(Rect position, float value) => F("float field", "", value);
        public static float DelayedFloatField(Rect position, float value, GUIStyle style) => F("float field", "", value);
        public static float DelayedFloatField(Rect position, string label, float value) => F("float field", label, value);
        public static float DelayedFloatField(Rect position, string label, float value, GUIStyle style) => F("float field", label, value);
        public static float DelayedFloatField(Rect position, GUIContent label, float value) => F("float field", L(label), value);
        public static float DelayedFloatField(Rect position, GUIContent label, float value, GUIStyle style) => F("float field", L(label), value);
        public static double DoubleField(Rect position, double value) => F("double field", "", value);
        public static double DoubleField(Rect position, string label, double value) => F("double field", label, value);
        public static double DoubleField(Rect position, GUIContent label, double value) => F("double field", L(label), value);

        // Sliders
        public static float Slider(Rect position, float value, float leftValue, float rightValue) => Slide("", value, leftValue, rightValue);
        public static float Slider(Rect position, string label, float value, float leftValue, float rightValue) => Slide(label, value, leftValue, rightValue);
        public static float Slider(Rect position, GUIContent label, float value, float leftValue, float rightValue) => Slide(L(label), value, leftValue, rightValue);
        public static void Slider(Rect position, SerializedProperty property, float leftValue, float rightValue) => Slider(position, property, leftValue, rightValue, (GUIContent)null);
        public static void Slider(Rect position, SerializedProperty property, float leftValue, float rightValue, string label) => Slider(position, property, leftValue, rightValue, new GUIContent(label));
        public static void Slider(Rect position, SerializedProperty property, float leftValue, float rightValue, GUIContent label)
        {
            BeginChangeCheck();
            var v = Slide(label != null ? L(label) : property.displayName, property.floatValue, leftValue, rightValue);
            if (EndChangeCheck()) property.floatValue = v;
        }
        public static int IntSlider(Rect position, int value, int leftValue, int rightValue) => IntSlide("", value, leftValue, rightValue);
        public static int IntSlider(Rect position, string label, int value, int leftValue, int rightValue) => IntSlide(label, value, leftValue, rightValue);
        public static int IntSlider(Rect position, GUIContent label, int value, int leftValue, int rightValue) => IntSlide(L(label), value, leftValue, rightValue);
        public static void IntSlider(Rect position, SerializedProperty property, int leftValue, int rightValue) => IntSlider(position, property, leftValue, rightValue, (GUIContent)null);
        public static void IntSlider(Rect position, SerializedProperty property, int leftValue, int rightValue, string label) => IntSlider(position, property, leftValue, rightValue, new GUIContent(label));
        public static void IntSlider(Rect position, SerializedProperty property, int leftValue, int rightValue, GUIContent label)
        {
            BeginChangeCheck();
            var v = IntSlide(label != null ? L(label) : property.displayName, property.intValue, leftValue, rightValue);
            if (EndChangeCheck()) property.intValue = v;
        }
        public static void MinMaxSlider(Rect position, ref float minValue, ref float maxValue, float minLimit, float maxLimit) => MinMax("", ref minValue, ref maxValue, minLimit, maxLimit);
        public static void MinMaxSlider(Rect position, string label, ref float minValue, ref float maxValue, float minLimit, float maxLimit) => MinMax(label, ref minValue, ref maxValue, minLimit, maxLimit);
        public static void MinMaxSlider(Rect position, GUIContent label, ref float minValue, ref float maxValue, float minLimit, float maxLimit) => MinMax(L(label), ref minValue, ref maxValue, minLimit, maxLimit);
        internal static float Slide(string label, float value, float a, float b) => GUIControls.Field("slider", label, value, v => Mathf.Clamp(v, Mathf.Min(a, b), Mathf.Max(a, b)));
        internal static int IntSlide(string label, int value, int a, int b) => GUIControls.Field("int slider", label, value, v => Mathf.Clamp(v, Math.Min(a, b), Math.Max(a, b)));
        internal static void MinMax(string label, ref float minValue, ref float maxValue, float minLimit, float maxLimit)
        {
            var v = GUIControls.Field("min max slider", label, new Vector2(minValue, maxValue), r => { var lo = Mathf.Clamp(r.x, minLimit, maxLimit); return new Vector2(lo, Mathf.Clamp(r.y, lo, maxLimit)); });
            minValue = v.x; maxValue = v.y;
        }

        // Toggles and foldouts
        public static bool Toggle(Rect position, bool value) => GUIControls.Toggle("toggle", "", value);
        public static bool Toggle(Rect position, bool value, GUIStyle style) => GUIControls.Toggle("toggle", "", value);
        public static bool Toggle(Rect position, string label, bool value) => GUIControls.Toggle("toggle", label, value);
        public static bool Toggle(Rect position, string label, bool value, GUIStyle style) => GUIControls.Toggle("toggle", label, value);
        public static bool Toggle(Rect position, GUIContent label, bool value) => GUIControls.Toggle("toggle", L(label), value);
        public static bool Toggle(Rect position, GUIContent label, bool value, GUIStyle style) => GUIControls.Toggle("toggle", L(label), value);
        public static bool ToggleLeft(Rect position, string label, bool value) => GUIControls.Toggle("toggle", label, value);
        public static bool ToggleLeft(Rect position, string label, bool value, GUIStyle labelStyle) => GUIControls.Toggle("toggle", label, value);
        public static bool ToggleLeft(Rect position, GUIContent label, bool value) => GUIControls.Toggle("toggle", L(label), value);
        public static bool ToggleLeft(Rect position, GUIContent label, bool value, GUIStyle labelStyle) => GUIControls.Toggle("toggle", L(label), value);
        public static bool Foldout(Rect position, bool foldout, string content) => GUIControls.Toggle("foldout", content, foldout);
        public static bool Foldout(Rect position, bool foldout, string content, GUIStyle style) => GUIControls.Toggle("foldout", content, foldout);
        /// <summary>
        /// toggleOnLabelClick is ignored here, while in Unity false means a click on the label does
        /// not toggle the foldout.
        /// </summary>
        public static bool Foldout(Rect position, bool foldout, string content, bool toggleOnLabelClick) => GUIControls.Toggle("foldout", content, foldout);
        public static bool Foldout(Rect position, bool foldout, string content, bool toggleOnLabelClick, GUIStyle style) => GUIControls.Toggle("foldout", content, foldout);
        public static bool Foldout(Rect position, bool foldout, GUIContent content) => GUIControls.Toggle("foldout", L(content), foldout);
        public static bool Foldout(Rect position, bool foldout, GUIContent content, GUIStyle style) => GUIControls.Toggle("foldout", L(content), foldout);
        public static bool Foldout(Rect position, bool foldout, GUIContent content, bool toggleOnLabelClick) => GUIControls.Toggle("foldout", L(content), foldout);
        public static bool Foldout(Rect position, bool foldout, GUIContent content, bool toggleOnLabelClick, GUIStyle style) => GUIControls.Toggle("foldout", L(content), foldout);
        /// <summary>
        /// The style, menu action and menu icon are ignored here, so no menu button is offered,
        /// while Unity draws one that calls menuAction.
        /// </summary>
        public static bool BeginFoldoutHeaderGroup(Rect position, bool foldout, string content, GUIStyle style = null, Action<Rect> menuAction = null, GUIStyle menuIcon = null) => GUIControls.Toggle("foldout", content, foldout);
        public static bool BeginFoldoutHeaderGroup(Rect position, bool foldout, GUIContent content, GUIStyle style = null, Action<Rect> menuAction = null, GUIStyle menuIcon = null) => GUIControls.Toggle("foldout", L(content), foldout);
        public static void EndFoldoutHeaderGroup() { }

        // Popups
        public static int Popup(Rect position, int selectedIndex, string[] displayedOptions) => Choose("", selectedIndex, displayedOptions);
        public static int Popup(Rect position, int selectedIndex, string[] displayedOptions, GUIStyle style) => Choose("", selectedIndex, displayedOptions);
        public static int Popup(Rect position, int selectedIndex, GUIContent[] displayedOptions) => Choose("", selectedIndex, Texts(displayedOptions));
        public static int Popup(Rect position, int selectedIndex, GUIContent[] displayedOptions, GUIStyle style) => Choose("", selectedIndex, Texts(displayedOptions));
        public static int Popup(Rect position, string label, int selectedIndex, string[] displayedOptions) => Choose(label, selectedIndex, displayedOptions);
        public static int Popup(Rect position, string label, int selectedIndex, string[] displayedOptions, GUIStyle style) => Choose(label, selectedIndex, displayedOptions);
        public static int Popup(Rect position, GUIContent label, int selectedIndex, GUIContent[] displayedOptions) => Choose(L(label), selectedIndex, Texts(displayedOptions));
        public static int Popup(Rect position, GUIContent label, int selectedIndex, GUIContent[] displayedOptions, GUIStyle style) => Choose(L(label), selectedIndex, Texts(displayedOptions));
        public static int IntPopup(Rect position, int selectedValue, string[] displayedOptions, int[] optionValues) => IntChoose("", selectedValue, displayedOptions, optionValues);
        public static int IntPopup(Rect position, int selectedValue, string[] displayedOptions, int[] optionValues, GUIStyle style) => IntChoose("", selectedValue, displayedOptions, optionValues);
        public static int IntPopup(Rect position, int selectedValue, GUIContent[] displayedOptions, int[] optionValues) => IntChoose("", selectedValue, Texts(displayedOptions), optionValues);
        public static int IntPopup(Rect position, int selectedValue, GUIContent[] displayedOptions, int[] optionValues, GUIStyle style) => IntChoose("", selectedValue, Texts(displayedOptions), optionValues);
        public static int IntPopup(Rect position, string label, int selectedValue, string[] displayedOptions, int[] optionValues) => IntChoose(label, selectedValue, displayedOptions, optionValues);
        public static int IntPopup(Rect position, string label, int selectedValue, string[] displayedOptions, int[] optionValues, GUIStyle style) => IntChoose(label, selectedValue, displayedOptions, optionValues);
        public static int IntPopup(Rect position, GUIContent label, int selectedValue, GUIContent[] displayedOptions, int[] optionValues) => IntChoose(L(label), selectedValue, Texts(displayedOptions), optionValues);
        public static int IntPopup(Rect position, GUIContent label, int selectedValue, GUIContent[] displayedOptions, int[] optionValues, GUIStyle style) => IntChoose(L(label), selectedValue, Texts(displayedOptions), optionValues);
        public static Enum EnumPopup(Rect position, Enum selected) => EnumChoose("", selected);
        public static Enum EnumPopup(Rect position, Enum selected, GUIStyle style) => EnumChoose("", selected);
        public static Enum EnumPopup(Rect position, string label, Enum selected) => EnumChoose(label, selected);
        public static Enum EnumPopup(Rect position, string label, Enum selected, GUIStyle style) => EnumChoose(label, selected);
        public static Enum EnumPopup(Rect position, GUIContent label, Enum selected) => EnumChoose(L(label), selected);
        public static Enum EnumPopup(Rect position, GUIContent label, Enum selected, GUIStyle style) => EnumChoose(L(label), selected);
        /// <summary>
        /// checkEnabled and includeObsolete are ignored here, so every value can be chosen, while
        /// Unity greys out the values checkEnabled rejects and leaves out obsolete ones unless
        /// includeObsolete is set.
        /// </summary>
        public static Enum EnumPopup(Rect position, GUIContent label, Enum selected, Func<Enum, bool> checkEnabled, bool includeObsolete = false, GUIStyle style = null) => EnumChoose(L(label), selected);
        public static Enum EnumFlagsField(Rect position, Enum enumValue) => Flags("", enumValue);
        public static Enum EnumFlagsField(Rect position, Enum enumValue, GUIStyle style) => Flags("", enumValue);
        public static Enum EnumFlagsField(Rect position, string label, Enum enumValue) => Flags(label, enumValue);
        public static Enum EnumFlagsField(Rect position, string label, Enum enumValue, GUIStyle style) => Flags(label, enumValue);
        public static Enum EnumFlagsField(Rect position, GUIContent label, Enum enumValue) => Flags(L(label), enumValue);
        public static Enum EnumFlagsField(Rect position, GUIContent label, Enum enumValue, GUIStyle style) => Flags(L(label), enumValue);
        /// <summary>
        /// includeObsolete is ignored here, while Unity leaves out obsolete values unless it is
        /// set.
        /// </summary>
        public static Enum EnumFlagsField(Rect position, GUIContent label, Enum enumValue, bool includeObsolete, GUIStyle style = null) => Flags(L(label), enumValue);
        public static int MaskField(Rect position, int mask, string[] displayedOptions) => Mask("", mask, displayedOptions);
        public static int MaskField(Rect position, int mask, string[] displayedOptions, GUIStyle style) => Mask("", mask, displayedOptions);
        public static int MaskField(Rect position, string label, int mask, string[] displayedOptions) => Mask(label, mask, displayedOptions);
        public static int MaskField(Rect position, string label, int mask, string[] displayedOptions, GUIStyle style) => Mask(label, mask, displayedOptions);
        public static int MaskField(Rect position, GUIContent label, int mask, string[] displayedOptions) => Mask(L(label), mask, displayedOptions);
        public static int MaskField(Rect position, GUIContent label, int mask, string[] displayedOptions, GUIStyle style) => Mask(L(label), mask, displayedOptions);

        internal static string[] Texts(GUIContent[] contents) => Array.ConvertAll(contents ?? new GUIContent[0], c => c?.text ?? "");
        internal static int Choose(string label, int selected, string[] options) => GUIControls.Choice("popup", label, selected, options);
        internal static int IntChoose(string label, int selectedValue, string[] options, int[] values)
        {
            values ??= Enumerable.Range(0, options?.Length ?? 0).ToArray();
            var i = GUIControls.Choice("popup", label, Array.IndexOf(values, selectedValue), options);
            return i >= 0 && i < values.Length ? values[i] : selectedValue;
        }
        internal static Enum EnumChoose(string label, Enum selected)
        {
            if (selected == null) throw new ArgumentNullException(nameof(selected));
            var t = selected.GetType();
            var values = Enum.GetValues(t);
            var names = Enum.GetNames(t);
            var i = GUIControls.Choice("popup", label, Array.IndexOf(values, selected), names.Select(SerializedProperty.Nicify).ToArray(), false, names);
            return i >= 0 ? (Enum)values.GetValue(i) : selected;
        }
        internal static Enum Flags(string label, Enum value)
        {
            var t = value.GetType();
            label = GUIControls.Name(label);
            var key = GUIControls.Key(label);
            if (GUI.enabled && GUIRecorder.values.TryGetValue(key, out var text))
            {
                GUIRecorder.values.Remove(key);
                try
                {
                    if (long.TryParse(text, out var n)) value = (Enum)Enum.ToObject(t, n);
                    else if (text == "Nothing" || text == "") value = (Enum)Enum.ToObject(t, 0);
                    else if (text == "Everything") value = (Enum)Enum.ToObject(t, Enum.GetValues(t).Cast<object>().Aggregate(0L, (a, v) => a | Convert.ToInt64(v)));
                    else value = (Enum)Enum.Parse(t, text, true);
                    GUI.changed = true;
                }
                catch (ArgumentException) { }
            }
            GUIRecorder.Line("enum flags field", label, Convert.ToInt64(value) == 0 ? "Nothing" : value.ToString());
            return value;
        }
        internal static int Mask(string label, int mask, string[] options)
        {
            options ??= new string[0];
            label = GUIControls.Name(label);
            var key = GUIControls.Key(label);
            if (GUI.enabled && GUIRecorder.values.TryGetValue(key, out var text))
            {
                GUIRecorder.values.Remove(key);
                if (int.TryParse(text, out var n)) mask = n;
                else if (text == "Everything") mask = -1;
                else
                {
                    mask = 0;
                    foreach (var part in text.Split(',').Select(s => s.Trim()).Where(s => s != "" && s != "Nothing"))
                    {
                        var i = GUIControls.Pick(part, options);
                        if (i >= 0 && i < 32) mask |= 1 << i;
                    }
                }
                GUI.changed = true;
            }
            var set = options.Where((o, i) => i < 32 && (mask & (1 << i)) != 0).ToArray();
            GUIRecorder.Line("mask field", label, (mask == 0 ? "Nothing" : mask == -1 || set.Length == options.Length && options.Length > 0 ? "Everything" : string.Join(", ", set)) + " [" + string.Join(" | ", options) + "]");
            return mask;
        }

        // Object and value fields
        public static Object ObjectField(Rect position, Object obj, Type objType, bool allowSceneObjects) => ObjectPick("", obj, objType, allowSceneObjects);
        /// <summary>
        /// targetBeingEdited is ignored here and scene objects are always allowed, while Unity uses
        /// that target to decide whether scene objects may be assigned.
        /// </summary>
        public static Object ObjectField(Rect position, Object obj, Type objType, Object targetBeingEdited) => ObjectPick("", obj, objType, true);
        public static Object ObjectField(Rect position, Object obj, Type objType) => ObjectPick("", obj, objType, true);
        public static Object ObjectField(Rect position, string label, Object obj, Type objType, bool allowSceneObjects) => ObjectPick(label, obj, objType, allowSceneObjects);
        public static Object ObjectField(Rect position, string label, Object obj, Type objType) => ObjectPick(label, obj, objType, true);
        public static Object ObjectField(Rect position, GUIContent label, Object obj, Type objType, bool allowSceneObjects) => ObjectPick(L(label), obj, objType, allowSceneObjects);
        public static Object ObjectField(Rect position, GUIContent label, Object obj, Type objType) => ObjectPick(L(label), obj, objType, true);
        public static Object ObjectField(Rect position, GUIContent label, Object obj, Type objType, Object targetBeingEdited) => ObjectPick(L(label), obj, objType, true);
        public static void ObjectField(Rect position, SerializedProperty property) => ObjectField(position, property, null, null);
        public static void ObjectField(Rect position, SerializedProperty property, GUIContent label) => ObjectField(position, property, null, label);
        public static void ObjectField(Rect position, SerializedProperty property, Type objType) => ObjectField(position, property, objType, null);
        public static void ObjectField(Rect position, SerializedProperty property, Type objType, GUIContent label)
        {
            BeginChangeCheck();
            var v = ObjectPick(label != null ? L(label) : property.displayName, property.objectReferenceValue, objType ?? property.Current.type, true);
            if (EndChangeCheck()) property.objectReferenceValue = v;
        }
        /// <summary>An object field takes a typed asset path or scene object name, or "None".</summary>
        internal static Object ObjectPick(string label, Object obj, Type objType, bool allowSceneObjects)
        {
            objType ??= typeof(Object);
            label = GUIControls.Name(label);
            var key = GUIControls.Key(label);
            if (GUI.enabled && GUIRecorder.values.TryGetValue(key, out var text))
            {
                GUIRecorder.values.Remove(key);
                if (text == "" || text == "None") { obj = null; GUI.changed = true; }
                else if (GUIRecorder.Parse(text, objType, null) is Object found && (allowSceneObjects || !SceneObject(found))) { obj = found; GUI.changed = true; }
                else Debug.LogWarning($"object field \"{label}\": no {objType.Name} at or named {text}");
            }
            GUIRecorder.Line("object field", label, obj ? obj.name : "None");
            return obj;
        }
        static bool SceneObject(Object o) => o is GameObject g && g.scene.IsValid() || o is Component c && c.gameObject.scene.IsValid();

        public static Color ColorField(Rect position, Color value) => F("color field", "", value);
        public static Color ColorField(Rect position, string label, Color value) => F("color field", label, value);
        public static Color ColorField(Rect position, GUIContent label, Color value) => F("color field", L(label), value);
        /// <summary>
        /// showEyedropper, showAlpha and hdr are ignored here, while Unity uses them to show or
        /// hide the eyedropper and alpha and to allow HDR colours.
        /// </summary>
        public static Color ColorField(Rect position, GUIContent label, Color value, bool showEyedropper, bool showAlpha, bool hdr) => F("color field", L(label), value);
        public static Vector2 Vector2Field(Rect position, string label, Vector2 value) => F("vector2 field", label, value);
        public static Vector2 Vector2Field(Rect position, GUIContent label, Vector2 value) => F("vector2 field", L(label), value);
        public static Vector3 Vector3Field(Rect position, string label, Vector3 value) => F("vector3 field", label, value);
        public static Vector3 Vector3Field(Rect position, GUIContent label, Vector3 value) => F("vector3 field", L(label), value);
        public static Vector4 Vector4Field(Rect position, string label, Vector4 value) => F("vector4 field", label, value);
        public static Vector4 Vector4Field(Rect position, GUIContent label, Vector4 value) => F("vector4 field", L(label), value);
        public static Vector2Int Vector2IntField(Rect position, string label, Vector2Int value) => F("vector2 int field", label, value);
        public static Vector2Int Vector2IntField(Rect position, GUIContent label, Vector2Int value) => F("vector2 int field", L(label), value);
        public static Vector3Int Vector3IntField(Rect position, string label, Vector3Int value) => F("vector3 int field", label, value);
        public static Vector3Int Vector3IntField(Rect position, GUIContent label, Vector3Int value) => F("vector3 int field", L(label), value);
        public static Rect RectField(Rect position, Rect value) => F("rect field", "", value);
        public static Rect RectField(Rect position, string label, Rect value) => F("rect field", label, value);
        public static Rect RectField(Rect position, GUIContent label, Rect value) => F("rect field", L(label), value);
        public static Bounds BoundsField(Rect position, Bounds value) => F("bounds field", "", value);
        public static Bounds BoundsField(Rect position, string label, Bounds value) => F("bounds field", label, value);
        public static Bounds BoundsField(Rect position, GUIContent label, Bounds value) => F("bounds field", L(label), value);

        // Serialized properties
        public static bool PropertyField(Rect position, SerializedProperty property) => PropertyGUI.Field(position, property, null, false);
        public static bool PropertyField(Rect position, SerializedProperty property, bool includeChildren) => PropertyGUI.Field(position, property, null, includeChildren);
        public static bool PropertyField(Rect position, SerializedProperty property, GUIContent label) => PropertyGUI.Field(position, property, label, false);
        public static bool PropertyField(Rect position, SerializedProperty property, GUIContent label, bool includeChildren) => PropertyGUI.Field(position, property, label, includeChildren);
        public static float GetPropertyHeight(SerializedProperty property) => PropertyGUI.Height(property, null, true);
        public static float GetPropertyHeight(SerializedProperty property, bool includeChildren) => PropertyGUI.Height(property, null, includeChildren);
        public static float GetPropertyHeight(SerializedProperty property, GUIContent label) => PropertyGUI.Height(property, label, true);
        public static float GetPropertyHeight(SerializedProperty property, GUIContent label, bool includeChildren) => PropertyGUI.Height(property, label, includeChildren);
        public static float GetPropertyHeight(SerializedPropertyType type, GUIContent label)
            => type == SerializedPropertyType.Vector3 || type == SerializedPropertyType.Vector2 || type == SerializedPropertyType.Vector4 ? (EditorGUIUtility.wideMode ? 18f : 38f)
            : type == SerializedPropertyType.Rect ? 38f : type == SerializedPropertyType.Bounds ? 38f : 18f;
        /// <summary>
        /// Returns only the label, or the display name when the label is null, while Unity's
        /// BeginProperty also marks prefab overrides in bold and sets up the property's context
        /// menu.
        /// </summary>
        public static GUIContent BeginProperty(Rect totalPosition, GUIContent label, SerializedProperty property) => label ?? new GUIContent(property?.displayName ?? "");
        public static void EndProperty() { }
    }
}
