// Stand-in for Unity's EditorGUILayout and its scopes: the layout forms of the EditorGUI controls, placed in plain rects; groups record nothing.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public sealed class EditorGUILayout
    {
        static Rect R(GUILayoutOption[] options) => GUILayoutUtility.Next(null, options, EditorGUIUtility.singleLineHeight);
        /// <summary>
        /// Each overload that takes a style passes it only here, to the layout call that sizes the
        /// rect, and not to the EditorGUI control. Unity draws the control with that style, so here
        /// the style never changes how a control looks.
        /// </summary>
        static Rect R(GUIStyle style, GUILayoutOption[] options) => GUILayoutUtility.Next(style, options, EditorGUIUtility.singleLineHeight);
        static string L(GUIContent c) => EditorGUI.L(c);

        // Labels and boxes
        public static void LabelField(string label, params GUILayoutOption[] options) => EditorGUI.LabelField(R(options), label);
        public static void LabelField(string label, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.LabelField(R(style, options), label);
        public static void LabelField(GUIContent label, params GUILayoutOption[] options) => EditorGUI.LabelField(R(options), label);
        public static void LabelField(GUIContent label, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.LabelField(R(style, options), label);
        public static void LabelField(string label, string label2, params GUILayoutOption[] options) => EditorGUI.LabelField(R(options), label, label2);
        public static void LabelField(string label, string label2, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.LabelField(R(style, options), label, label2);
        public static void LabelField(GUIContent label, GUIContent label2, params GUILayoutOption[] options) => EditorGUI.LabelField(R(options), label, label2);
        public static void LabelField(GUIContent label, GUIContent label2, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.LabelField(R(style, options), label, label2);
        public static void SelectableLabel(string text, params GUILayoutOption[] options) => EditorGUI.SelectableLabel(R(options), text);
        public static void SelectableLabel(string text, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.SelectableLabel(R(style, options), text);
        public static void PrefixLabel(string label) => EditorGUI.PrefixLabel(R(null), new GUIContent(label));
        /// <summary>
        /// The followingStyle and labelStyle arguments are ignored in this stub, and each
        /// PrefixLabel overload draws with default styling. Unity uses these styles to draw the
        /// label and to match it to the control that follows.
        /// </summary>
        public static void PrefixLabel(string label, GUIStyle followingStyle) => EditorGUI.PrefixLabel(R(null), new GUIContent(label));
        public static void PrefixLabel(string label, GUIStyle followingStyle, GUIStyle labelStyle) => EditorGUI.PrefixLabel(R(null), new GUIContent(label));
        public static void PrefixLabel(GUIContent label) => EditorGUI.PrefixLabel(R(null), label);
        public static void PrefixLabel(GUIContent label, GUIStyle followingStyle) => EditorGUI.PrefixLabel(R(null), label);
        public static void PrefixLabel(GUIContent label, GUIStyle followingStyle, GUIStyle labelStyle) => EditorGUI.PrefixLabel(R(null), label);
        public static void HelpBox(string message, MessageType type) => EditorGUI.HelpBox(R(null), message, type);
        /// <summary>
        /// The wide flag is ignored in this stub. In Unity, false makes the box start after the
        /// label width instead of using the full width.
        /// </summary>
        public static void HelpBox(string message, MessageType type, bool wide) => EditorGUI.HelpBox(R(null), message, type);
        public static void HelpBox(GUIContent content, bool wide = true) => EditorGUI.HelpBox(R(null), content);
        public static bool LinkButton(string label, params GUILayoutOption[] options) => EditorGUI.LinkButton(R(options), label);
        public static bool LinkButton(GUIContent label, params GUILayoutOption[] options) => EditorGUI.LinkButton(R(options), label);
        public static bool DropdownButton(GUIContent content, FocusType focusType, params GUILayoutOption[] options) => EditorGUI.DropdownButton(R(options), content, focusType);
        public static bool DropdownButton(GUIContent content, FocusType focusType, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.DropdownButton(R(style, options), content, focusType);

        // Text and number fields
        public static string TextField(string text, params GUILayoutOption[] options) => EditorGUI.TextField(R(options), text);
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.TextField(R(style, options), text);
        public static string TextField(string label, string text, params GUILayoutOption[] options) => EditorGUI.TextField(R(options), label, text);
        public static string TextField(string label, string text, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.TextField(R(style, options), label, text);
        public static string TextField(GUIContent label, string text, params GUILayoutOption[] options) => EditorGUI.TextField(R(options), label, text);
        public static string TextField(GUIContent label, string text, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.TextField(R(style, options), label, text);
        public static string DelayedTextField(string text, params GUILayoutOption[] options) => EditorGUI.DelayedTextField(R(options), text);
        public static string DelayedTextField(string text, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.DelayedTextField(R(style, options), text);
        public static string DelayedTextField(string label, string text, params GUILayoutOption[] options) => EditorGUI.DelayedTextField(R(options), label, text);
        public static string DelayedTextField(string label, string text, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.DelayedTextField(R(style, options), label, text);
        public static string DelayedTextField(GUIContent label, string text, params GUILayoutOption[] options) => EditorGUI.DelayedTextField(R(options), label, text);
        public static string DelayedTextField(GUIContent label, string text, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.DelayedTextField(R(style, options), label, text);
        public static void DelayedTextField(SerializedProperty property, params GUILayoutOption[] options) => EditorGUI.DelayedTextField(R(options), property);
        public static void DelayedTextField(SerializedProperty property, GUIContent label, params GUILayoutOption[] options) => EditorGUI.DelayedTextField(R(options), property, label);
        /// <summary>
        /// The rect uses the default single-line height. Unity's layout TextArea grows to fit its
        /// text.
        /// </summary>
        public static string TextArea(string text, params GUILayoutOption[] options) => EditorGUI.TextArea(R(options), text);
        public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.TextArea(R(style, options), text);
        public static string PasswordField(string password, params GUILayoutOption[] options) => EditorGUI.PasswordField(R(options), password);
        public static string PasswordField(string password, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.PasswordField(R(style, options), password);
        public static string PasswordField(string label, string password, params GUILayoutOption[] options) => EditorGUI.PasswordField(R(options), label, password);
        public static string PasswordField(string label, string password, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.PasswordField(R(style, options), label, password);
        public static string PasswordField(GUIContent label, string password, params GUILayoutOption[] options) => EditorGUI.PasswordField(R(options), label, password);
        public static string PasswordField(GUIContent label, string password, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.PasswordField(R(style, options), label, password);
        public static int IntField(int value, params GUILayoutOption[] options) => EditorGUI.IntField(R(options), value);
        public static int IntField(int value, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.IntField(R(style, options), value);
        public static int IntField(string label, int value, params GUILayoutOption[] options) => EditorGUI.IntField(R(options), label, value);
        public static int IntField(string label, int value, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.IntField(R(style, options), label, value);
        public static int IntField(GUIContent label, int value, params GUILayoutOption[] options) => EditorGUI.IntField(R(options), label, value);
        public static int IntField(GUIContent label, int value, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.IntField(R(style, options), label, value);
        public static int DelayedIntField(int value, params GUILayoutOption[] options) => EditorGUI.DelayedIntField(R(options), value);
        public static int DelayedIntField(string label, int value, params GUILayoutOption[] options) => EditorGUI.DelayedIntField(R(options), label, value);
        public static int DelayedIntField(GUIContent label, int value, params GUILayoutOption[] options) => EditorGUI.DelayedIntField(R(options), label, value);
        public static long LongField(long value, params GUILayoutOption[] options) => EditorGUI.LongField(R(options), value);
        public static long LongField(string label, long value, params GUILayoutOption[] options) => EditorGUI.LongField(R(options), label, value);
        public static long LongField(GUIContent label, long value, params GUILayoutOption[] options) => EditorGUI.LongField(R(options), label, value);
        public static float FloatField(float value, params GUILayoutOption[] options) => EditorGUI.FloatField(R(options), value);
        public static float FloatField(float value, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.FloatField(R(style, options), value);
        public static float FloatField(string label, float value, params GUILayoutOption[] options) => EditorGUI.FloatField(R(options), label, value);
        public static float FloatField(string label, float value, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.FloatField(R(style, options), label, value);
        public static float FloatField(GUIContent label, float value, params GUILayoutOption[] options) => EditorGUI.FloatField(R(options), label, value);
        public static float FloatField(GUIContent label, float value, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.FloatField(R(style, options), label, value);
        public static float DelayedFloatField(float value, params GUILayoutOption[] options) => EditorGUI.DelayedFloatField(R(options), value);
        public static float DelayedFloatField(string label, float value, params GUILayoutOption[] options) => EditorGUI.DelayedFloatField(R(options), label, value);
        public static float DelayedFloatField(GUIContent label, float value, params GUILayoutOption[] options) => EditorGUI.DelayedFloatField(R(options), label, value);
        public static double DoubleField(double value, params GUILayoutOption[] options) => EditorGUI.DoubleField(R(options), value);
        public static double DoubleField(string label, double value, params GUILayoutOption[] options) => EditorGUI.DoubleField(R(options), label, value);
        public static double DoubleField(GUIContent label, double value, params GUILayoutOption[] options) => EditorGUI.DoubleField(R(options), label, value);

        // Sliders
        public static float Slider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => EditorGUI.Slider(R(options), value, leftValue, rightValue);
        public static float Slider(string label, float value, float leftValue, float rightValue, params GUILayoutOption[] options) => EditorGUI.Slider(R(options), label, value, leftValue, rightValue);
        public static float Slider(GUIContent label, float value, float leftValue, float rightValue, params GUILayoutOption[] options) => EditorGUI.Slider(R(options), label, value, leftValue, rightValue);
        public static void Slider(SerializedProperty property, float leftValue, float rightValue, params GUILayoutOption[] options) => EditorGUI.Slider(R(options), property, leftValue, rightValue);
        public static void Slider(SerializedProperty property, float leftValue, float rightValue, string label, params GUILayoutOption[] options) => EditorGUI.Slider(R(options), property, leftValue, rightValue, label);
        public static void Slider(SerializedProperty property, float leftValue, float rightValue, GUIContent label, params GUILayoutOption[] options) => EditorGUI.Slider(R(options), property, leftValue, rightValue, label);
        public static int IntSlider(int value, int leftValue, int rightValue, params GUILayoutOption[] options) => EditorGUI.IntSlider(R(options), value, leftValue, rightValue);
        public static int IntSlider(string label, int value, int leftValue, int rightValue, params GUILayoutOption[] options) => EditorGUI.IntSlider(R(options), label, value, leftValue, rightValue);
        public static int IntSlider(GUIContent label, int value, int leftValue, int rightValue, params GUILayoutOption[] options) => EditorGUI.IntSlider(R(options), label, value, leftValue, rightValue);
        public static void IntSlider(SerializedProperty property, int leftValue, int rightValue, params GUILayoutOption[] options) => EditorGUI.IntSlider(R(options), property, leftValue, rightValue);
        public static void IntSlider(SerializedProperty property, int leftValue, int rightValue, string label, params GUILayoutOption[] options) => EditorGUI.IntSlider(R(options), property, leftValue, rightValue, label);
        public static void IntSlider(SerializedProperty property, int leftValue, int rightValue, GUIContent label, params GUILayoutOption[] options) => EditorGUI.IntSlider(R(options), property, leftValue, rightValue, label);
        public static void MinMaxSlider(ref float minValue, ref float maxValue, float minLimit, float maxLimit, params GUILayoutOption[] options) => EditorGUI.MinMaxSlider(R(options), ref minValue, ref maxValue, minLimit, maxLimit);
        public static void MinMaxSlider(string label, ref float minValue, ref float maxValue, float minLimit, float maxLimit, params GUILayoutOption[] options) => EditorGUI.MinMaxSlider(R(options), label, ref minValue, ref maxValue, minLimit, maxLimit);
        public static void MinMaxSlider(GUIContent label, ref float minValue, ref float maxValue, float minLimit, float maxLimit, params GUILayoutOption[] options) => EditorGUI.MinMaxSlider(R(options), label, ref minValue, ref maxValue, minLimit, maxLimit);

        // Toggles and foldouts
        public static bool Toggle(bool value, params GUILayoutOption[] options) => EditorGUI.Toggle(R(options), value);
        public static bool Toggle(bool value, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.Toggle(R(style, options), value);
        public static bool Toggle(string label, bool value, params GUILayoutOption[] options) => EditorGUI.Toggle(R(options), label, value);
        public static bool Toggle(string label, bool value, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.Toggle(R(style, options), label, value);
        public static bool Toggle(GUIContent label, bool value, params GUILayoutOption[] options) => EditorGUI.Toggle(R(options), label, value);
        public static bool Toggle(GUIContent label, bool value, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.Toggle(R(style, options), label, value);
        public static bool ToggleLeft(string label, bool value, params GUILayoutOption[] options) => EditorGUI.ToggleLeft(R(options), label, value);
        /// <summary>
        /// In this stub labelStyle only sizes the rect and is not passed to ToggleLeft. Unity draws
        /// the label with it.
        /// </summary>
        public static bool ToggleLeft(string label, bool value, GUIStyle labelStyle, params GUILayoutOption[] options) => EditorGUI.ToggleLeft(R(labelStyle, options), label, value);
        public static bool ToggleLeft(GUIContent label, bool value, params GUILayoutOption[] options) => EditorGUI.ToggleLeft(R(options), label, value);
        public static bool ToggleLeft(GUIContent label, bool value, GUIStyle labelStyle, params GUILayoutOption[] options) => EditorGUI.ToggleLeft(R(labelStyle, options), label, value);
        public static bool Foldout(bool foldout, string content) => EditorGUI.Foldout(R(null), foldout, content);
        public static bool Foldout(bool foldout, string content, GUIStyle style) => EditorGUI.Foldout(R(style, null), foldout, content);
        /// <summary>
        /// toggleOnLabelClick is ignored in this stub. In Unity, setting it lets a click on the
        /// label text open or close the foldout.
        /// </summary>
        public static bool Foldout(bool foldout, string content, bool toggleOnLabelClick) => EditorGUI.Foldout(R(null), foldout, content);
        public static bool Foldout(bool foldout, string content, bool toggleOnLabelClick, GUIStyle style) => EditorGUI.Foldout(R(style, null), foldout, content);
        public static bool Foldout(bool foldout, GUIContent content) => EditorGUI.Foldout(R(null), foldout, content);
        public static bool Foldout(bool foldout, GUIContent content, GUIStyle style) => EditorGUI.Foldout(R(style, null), foldout, content);
        public static bool Foldout(bool foldout, GUIContent content, bool toggleOnLabelClick) => EditorGUI.Foldout(R(null), foldout, content);
        public static bool Foldout(bool foldout, GUIContent content, bool toggleOnLabelClick, GUIStyle style) => EditorGUI.Foldout(R(style, null), foldout, content);
        /// <summary>
        /// style, menuAction and menuIcon are ignored in this stub, so no menu icon is drawn and
        /// menuAction is never called. Unity draws the icon and calls menuAction with its rect when
        /// it is clicked.
        /// </summary>
        public static bool BeginFoldoutHeaderGroup(bool foldout, string content, GUIStyle style = null, Action<Rect> menuAction = null, GUIStyle menuIcon = null) => EditorGUI.BeginFoldoutHeaderGroup(R(null), foldout, content);
        public static bool BeginFoldoutHeaderGroup(bool foldout, GUIContent content, GUIStyle style = null, Action<Rect> menuAction = null, GUIStyle menuIcon = null) => EditorGUI.BeginFoldoutHeaderGroup(R(null), foldout, content);
        /// <summary>
        /// Does nothing in this stub, because BeginFoldoutHeaderGroup opens nothing here that needs
        /// closing.
        /// </summary>
        public static void EndFoldoutHeaderGroup() { }
        public static bool BeginToggleGroup(string label, bool toggle) => BeginToggleGroup(new GUIContent(label), toggle);
        public static bool BeginToggleGroup(GUIContent label, bool toggle)
        {
            toggle = EditorGUI.Toggle(R(null), label, toggle);
            EditorGUI.BeginDisabledGroup(!toggle);
            return toggle;
        }
        public static void EndToggleGroup() => EditorGUI.EndDisabledGroup();
        /// <summary>
        /// This stub only returns whether value is above zero, for example 0.5 gives true and 0
        /// gives false. It opens no layout group and fades or clips nothing, so any value above
        /// zero counts as fully shown. Unity opens a group that reveals its content in proportion
        /// to value.
        /// </summary>
        public static bool BeginFadeGroup(float value) => value > 0;
        public static void EndFadeGroup() { }

        // Popups
        public static int Popup(int selectedIndex, string[] displayedOptions, params GUILayoutOption[] options) => EditorGUI.Popup(R(options), selectedIndex, displayedOptions);
        public static int Popup(int selectedIndex, string[] displayedOptions, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.Popup(R(style, options), selectedIndex, displayedOptions);
        public static int Popup(int selectedIndex, GUIContent[] displayedOptions, params GUILayoutOption[] options) => EditorGUI.Popup(R(options), selectedIndex, displayedOptions);
        public static int Popup(int selectedIndex, GUIContent[] displayedOptions, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.Popup(R(style, options), selectedIndex, displayedOptions);
        public static int Popup(string label, int selectedIndex, string[] displayedOptions, params GUILayoutOption[] options) => EditorGUI.Popup(R(options), label, selectedIndex, displayedOptions);
        public static int Popup(string label, int selectedIndex, string[] displayedOptions, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.Popup(R(style, options), label, selectedIndex, displayedOptions);
        public static int Popup(GUIContent label, int selectedIndex, string[] displayedOptions, params GUILayoutOption[] options) => EditorGUI.Popup(R(options), L(label), selectedIndex, displayedOptions);
        public static int Popup(GUIContent label, int selectedIndex, GUIContent[] displayedOptions, params GUILayoutOption[] options) => EditorGUI.Popup(R(options), label, selectedIndex, displayedOptions);
        public static int Popup(GUIContent label, int selectedIndex, GUIContent[] displayedOptions, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.Popup(R(style, options), label, selectedIndex, displayedOptions);
        public static int IntPopup(int selectedValue, string[] displayedOptions, int[] optionValues, params GUILayoutOption[] options) => EditorGUI.IntPopup(R(options), selectedValue, displayedOptions, optionValues);
        public static int IntPopup(int selectedValue, string[] displayedOptions, int[] optionValues, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.IntPopup(R(style, options), selectedValue, displayedOptions, optionValues);
        public static int IntPopup(int selectedValue, GUIContent[] displayedOptions, int[] optionValues, params GUILayoutOption[] options) => EditorGUI.IntPopup(R(options), selectedValue, displayedOptions, optionValues);
        public static int IntPopup(string label, int selectedValue, string[] displayedOptions, int[] optionValues, params GUILayoutOption[] options) => EditorGUI.IntPopup(R(options), label, selectedValue, displayedOptions, optionValues);
        public static int IntPopup(string label, int selectedValue, string[] displayedOptions, int[] optionValues, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.IntPopup(R(style, options), label, selectedValue, displayedOptions, optionValues);
        public static int IntPopup(GUIContent label, int selectedValue, GUIContent[] displayedOptions, int[] optionValues, params GUILayoutOption[] options) => EditorGUI.IntPopup(R(options), label, selectedValue, displayedOptions, optionValues);
        public static int IntPopup(GUIContent label, int selectedValue, GUIContent[] displayedOptions, int[] optionValues, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.IntPopup(R(style, options), label, selectedValue, displayedOptions, optionValues);
        public static Enum EnumPopup(Enum selected, params GUILayoutOption[] options) => EditorGUI.EnumPopup(R(options), selected);
        public static Enum EnumPopup(Enum selected, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.EnumPopup(R(style, options), selected);
        public static Enum EnumPopup(string label, Enum selected, params GUILayoutOption[] options) => EditorGUI.EnumPopup(R(options), label, selected);
        public static Enum EnumPopup(string label, Enum selected, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.EnumPopup(R(style, options), label, selected);
        public static Enum EnumPopup(GUIContent label, Enum selected, params GUILayoutOption[] options) => EditorGUI.EnumPopup(R(options), label, selected);
        public static Enum EnumPopup(GUIContent label, Enum selected, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.EnumPopup(R(style, options), label, selected);
        /// <summary>
        /// checkEnabled and includeObsolete are ignored in this stub, so no entry is disabled or
        /// hidden. In Unity, checkEnabled decides which entries can be picked and includeObsolete
        /// decides whether obsolete values are listed.
        /// </summary>
        public static Enum EnumPopup(GUIContent label, Enum selected, Func<Enum, bool> checkEnabled, bool includeObsolete, params GUILayoutOption[] options) => EditorGUI.EnumPopup(R(options), label, selected);
        public static Enum EnumFlagsField(Enum enumValue, params GUILayoutOption[] options) => EditorGUI.EnumFlagsField(R(options), enumValue);
        public static Enum EnumFlagsField(Enum enumValue, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.EnumFlagsField(R(style, options), enumValue);
        public static Enum EnumFlagsField(string label, Enum enumValue, params GUILayoutOption[] options) => EditorGUI.EnumFlagsField(R(options), label, enumValue);
        public static Enum EnumFlagsField(string label, Enum enumValue, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.EnumFlagsField(R(style, options), label, enumValue);
        public static Enum EnumFlagsField(GUIContent label, Enum enumValue, params GUILayoutOption[] options) => EditorGUI.EnumFlagsField(R(options), label, enumValue);
        public static Enum EnumFlagsField(GUIContent label, Enum enumValue, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.EnumFlagsField(R(style, options), label, enumValue);
        /// <summary>
        /// includeObsolete is ignored in this stub.
        /// </summary>
        public static Enum EnumFlagsField(GUIContent label, Enum enumValue, bool includeObsolete, params GUILayoutOption[] options) => EditorGUI.EnumFlagsField(R(options), label, enumValue);
        public static int MaskField(int mask, string[] displayedOptions, params GUILayoutOption[] options) => EditorGUI.MaskField(R(options), mask, displayedOptions);
        public static int MaskField(int mask, string[] displayedOptions, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.MaskField(R(style, options), mask, displayedOptions);
        public static int MaskField(string label, int mask, string[] displayedOptions, params GUILayoutOption[] options) => EditorGUI.MaskField(R(options), label, mask, displayedOptions);
        public static int MaskField(string label, int mask, string[] displayedOptions, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.MaskField(R(style, options), label, mask, displayedOptions);
        public static int MaskField(GUIContent label, int mask, string[] displayedOptions, params GUILayoutOption[] options) => EditorGUI.MaskField(R(options), label, mask, displayedOptions);
        public static int MaskField(GUIContent label, int mask, string[] displayedOptions, GUIStyle style, params GUILayoutOption[] options) => EditorGUI.MaskField(R(style, options), label, mask, displayedOptions);

        // Object and value fields
        public static Object ObjectField(Object obj, Type objType, bool allowSceneObjects, params GUILayoutOption[] options) => EditorGUI.ObjectField(R(options), obj, objType, allowSceneObjects);
        public static Object ObjectField(Object obj, Type objType, params GUILayoutOption[] options) => EditorGUI.ObjectField(R(options), obj, objType, true);
        public static Object ObjectField(string label, Object obj, Type objType, bool allowSceneObjects, params GUILayoutOption[] options) => EditorGUI.ObjectField(R(options), label, obj, objType, allowSceneObjects);
        public static Object ObjectField(string label, Object obj, Type objType, params GUILayoutOption[] options) => EditorGUI.ObjectField(R(options), label, obj, objType, true);
        public static Object ObjectField(GUIContent label, Object obj, Type objType, bool allowSceneObjects, params GUILayoutOption[] options) => EditorGUI.ObjectField(R(options), label, obj, objType, allowSceneObjects);
        public static Object ObjectField(GUIContent label, Object obj, Type objType, params GUILayoutOption[] options) => EditorGUI.ObjectField(R(options), label, obj, objType, true);
        public static void ObjectField(SerializedProperty property, params GUILayoutOption[] options) => EditorGUI.ObjectField(R(options), property);
        public static void ObjectField(SerializedProperty property, GUIContent label, params GUILayoutOption[] options) => EditorGUI.ObjectField(R(options), property, label);
        public static void ObjectField(SerializedProperty property, Type objType, params GUILayoutOption[] options) => EditorGUI.ObjectField(R(options), property, objType);
        public static void ObjectField(SerializedProperty property, Type objType, GUIContent label, params GUILayoutOption[] options) => EditorGUI.ObjectField(R(options), property, objType, label);
        public static Color ColorField(Color value, params GUILayoutOption[] options) => EditorGUI.ColorField(R(options), value);
        public static Color ColorField(string label, Color value, params GUILayoutOption[] options) => EditorGUI.ColorField(R(options), label, value);
        public static Color ColorField(GUIContent label, Color value, params GUILayoutOption[] options) => EditorGUI.ColorField(R(options), label, value);
        public static Color ColorField(GUIContent label, Color value, bool showEyedropper, bool showAlpha, bool hdr, params GUILayoutOption[] options) => EditorGUI.ColorField(R(options), label, value, showEyedropper, showAlpha, hdr);
        public static Vector2 Vector2Field(string label, Vector2 value, params GUILayoutOption[] options) => EditorGUI.Vector2Field(R(options), label, value);
        public static Vector2 Vector2Field(GUIContent label, Vector2 value, params GUILayoutOption[] options) => EditorGUI.Vector2Field(R(options), label, value);
        public static Vector3 Vector3Field(string label, Vector3 value, params GUILayoutOption[] options) => EditorGUI.Vector3Field(R(options), label, value);
        public static Vector3 Vector3Field(GUIContent label, Vector3 value, params GUILayoutOption[] options) => EditorGUI.Vector3Field(R(options), label, value);
        public static Vector4 Vector4Field(string label, Vector4 value, params GUILayoutOption[] options) => EditorGUI.Vector4Field(R(options), label, value);
        public static Vector4 Vector4Field(GUIContent label, Vector4 value, params GUILayoutOption[] options) => EditorGUI.Vector4Field(R(options), label, value);
        public static Vector2Int Vector2IntField(string label, Vector2Int value, params GUILayoutOption[] options) => EditorGUI.Vector2IntField(R(options), label, value);
        public static Vector2Int Vector2IntField(GUIContent label, Vector2Int value, params GUILayoutOption[] options) => EditorGUI.Vector2IntField(R(options), label, value);
        public static Vector3Int Vector3IntField(string label, Vector3Int value, params GUILayoutOption[] options) => EditorGUI.Vector3IntField(R(options), label, value);
        public static Vector3Int Vector3IntField(GUIContent label, Vector3Int value, params GUILayoutOption[] options) => EditorGUI.Vector3IntField(R(options), label, value);
        public static Rect RectField(Rect value, params GUILayoutOption[] options) => EditorGUI.RectField(R(options), value);
        public static Rect RectField(string label, Rect value, params GUILayoutOption[] options) => EditorGUI.RectField(R(options), label, value);
        public static Rect RectField(GUIContent label, Rect value, params GUILayoutOption[] options) => EditorGUI.RectField(R(options), label, value);
        public static Bounds BoundsField(Bounds value, params GUILayoutOption[] options) => EditorGUI.BoundsField(R(options), value);
        public static Bounds BoundsField(string label, Bounds value, params GUILayoutOption[] options) => EditorGUI.BoundsField(R(options), label, value);
        public static Bounds BoundsField(GUIContent label, Bounds value, params GUILayoutOption[] options) => EditorGUI.BoundsField(R(options), label, value);

        // Serialized properties
        public static bool PropertyField(SerializedProperty property, params GUILayoutOption[] options) => EditorGUI.PropertyField(R(options), property, false);
        public static bool PropertyField(SerializedProperty property, GUIContent label, params GUILayoutOption[] options) => EditorGUI.PropertyField(R(options), property, label, false);
        public static bool PropertyField(SerializedProperty property, bool includeChildren, params GUILayoutOption[] options) => EditorGUI.PropertyField(R(options), property, includeChildren);
        public static bool PropertyField(SerializedProperty property, GUIContent label, bool includeChildren, params GUILayoutOption[] options) => EditorGUI.PropertyField(R(options), property, label, includeChildren);

        // Spacing, rects and groups (record nothing)
        public static void Space() => GUILayout.Space(6f);
        public static void Space(float width) => GUILayout.Space(width);
        /// <summary>
        /// expand is ignored in this stub. In Unity, true lets the space grow to fill the free
        /// room.
        /// </summary>
        public static void Space(float width, bool expand) => GUILayout.Space(width);
        public static void Separator() => GUILayout.Space(6f);
        public static Rect GetControlRect(params GUILayoutOption[] options) => R(options);
        /// <summary>
        /// hasLabel is ignored in this stub. Unity uses it to set a minimum width that leaves room
        /// for a label.
        /// </summary>
        public static Rect GetControlRect(bool hasLabel, params GUILayoutOption[] options) => R(options);
        public static Rect GetControlRect(bool hasLabel, float height, params GUILayoutOption[] options) => GUILayoutUtility.Next(null, options, height);
        public static Rect GetControlRect(bool hasLabel, float height, GUIStyle style, params GUILayoutOption[] options) => GUILayoutUtility.Next(style, options, height);
        /// <summary>
        /// No horizontal group is opened in this stub, so the controls drawn after this call are
        /// laid out as if no group existed. Unity starts a row that places them side by side and
        /// returns that group's rect. This stub returns only the last layout rect.
        /// </summary>
        public static Rect BeginHorizontal(params GUILayoutOption[] options) => GUILayoutUtility.GetLastRect();
        public static Rect BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) => GUILayoutUtility.GetLastRect();
        public static void EndHorizontal() { }
        /// <summary>
        /// No vertical group is opened in this stub. The rect returned is the last layout rect, not
        /// the group's rect as in Unity.
        /// </summary>
        public static Rect BeginVertical(params GUILayoutOption[] options) => GUILayoutUtility.GetLastRect();
        public static Rect BeginVertical(GUIStyle style, params GUILayoutOption[] options) => GUILayoutUtility.GetLastRect();
        public static void EndVertical() { }
        /// <summary>
        /// No scroll view is opened in this stub, and scrollPosition is returned as given. Content
        /// is not clipped or scrolled, and the scroll position never changes from user input.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) => scrollPosition;
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) => scrollPosition;
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) => scrollPosition;
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, GUIStyle background, params GUILayoutOption[] options) => scrollPosition;
        /// <summary>
        /// Does nothing in this stub, because BeginScrollView opens nothing here that needs
        /// closing.
        /// </summary>
        public static void EndScrollView() { }

        public class HorizontalScope : GUI.Scope
        {
            public Rect rect { get; protected set; }
            /// <summary>
            /// rect gets the value BeginHorizontal returns, which in this stub is the last layout
            /// rect and not the rect of a row.
            /// </summary>
            public HorizontalScope(params GUILayoutOption[] options) { rect = BeginHorizontal(options); }
            public HorizontalScope(GUIStyle style, params GUILayoutOption[] options) { rect = BeginHorizontal(style, options); }
            protected override void CloseScope() => EndHorizontal();
        }
        public class VerticalScope : GUI.Scope
        {
            public Rect rect { get; protected set; }
            public VerticalScope(params GUILayoutOption[] options) { rect = BeginVertical(options); }
            public VerticalScope(GUIStyle style, params GUILayoutOption[] options) { rect = BeginVertical(style, options); }
            protected override void CloseScope() => EndVertical();
        }
        public class ScrollViewScope : GUI.Scope
        {
            public Vector2 scrollPosition { get; private set; }
            /// <summary>
            /// Stored but read by nothing in this stub. Unity uses it to decide whether the scroll
            /// view reacts to the mouse wheel.
            /// </summary>
            public bool handleScrollWheel { get; set; } = true;
            /// <summary>
            /// Each ScrollViewScope constructor stores the position unchanged and calls no
            /// BeginScrollView. The scope therefore scrolls nothing, and scrollPosition always
            /// equals the value passed in. Unity opens a scroll view here and updates the position
            /// from user input.
            /// </summary>
            public ScrollViewScope(Vector2 scrollPosition, params GUILayoutOption[] options) { this.scrollPosition = scrollPosition; }
            public ScrollViewScope(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { this.scrollPosition = scrollPosition; }
            public ScrollViewScope(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) { this.scrollPosition = scrollPosition; }
            public ScrollViewScope(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) { this.scrollPosition = scrollPosition; }
            public ScrollViewScope(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, GUIStyle background, params GUILayoutOption[] options) { this.scrollPosition = scrollPosition; }
            protected override void CloseScope() => EndScrollView();
        }
        public class ToggleGroupScope : GUI.Scope
        {
            public bool enabled { get; protected set; }
            /// <summary>
            /// Unlike the other scopes here, this one keeps Unity's pairing: BeginToggleGroup opens
            /// a disabled group, and CloseScope ends it through EndToggleGroup.
            /// </summary>
            public ToggleGroupScope(string label, bool toggle) { enabled = BeginToggleGroup(label, toggle); }
            public ToggleGroupScope(GUIContent label, bool toggle) { enabled = BeginToggleGroup(label, toggle); }
            protected override void CloseScope() => EndToggleGroup();
        }
        public class FadeGroupScope : GUI.Scope
        {
            public bool visible { get; protected set; }
            /// <summary>
            /// visible follows the stub's BeginFadeGroup, so it is true for any value above zero
            /// and nothing is faded.
            /// </summary>
            public FadeGroupScope(float value) { visible = BeginFadeGroup(value); }
            protected override void CloseScope() => EndFadeGroup();
        }
    }
}
