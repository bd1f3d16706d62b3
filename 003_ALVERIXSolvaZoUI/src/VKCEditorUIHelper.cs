/*
 * Shared inspector drawing helpers that fetch labels through TranslationDatabase and write edits
 * into serialized properties. The ChangelessButton overloads close the caller's open change check
 * before drawing a button and reopen it afterwards, so a click never counts as an edit; the
 * file-picker rows build on them to report text edits through GUI.changed. Callers must already be
 * inside EditorGUI.BeginChangeCheck when a ChangelessButton is drawn.
 */
using System;
using System.Linq;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;
using ALVERIX.SolvaZo.Pipeline;
using Object = UnityEngine.Object;
using System.IO;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// Handler of redundant process
    /// </summary>
    public static class VKCEditorUIHelper
    {
        /// <summary>
        /// Built once when the type initializes, so the translated Select label keeps the language
        /// in effect at that moment.
        /// </summary>
        static readonly GUIContent defaultContent = new GUIContent(TranslationDatabase.GetTranslation("General_Select"));

        /// <summary>
        /// Shared across calls; it holds whichever content the last call to the third overload
        /// drew.
        /// </summary>
        private static GUIContent applyContent;

        /// <summary>
        /// Button width used by both TextFieldWithFileDialogButton overloads; because it is a
        /// mutable static, changing it affects every caller.
        /// </summary>
        public static float BUTTON_WIDTH = 60f;




        /// <summary>
        /// selectイベントをchanglessで行うためのボタン
        /// </summary>
        public static bool ChangelessButton(Rect rect, Action onChanged = null)
        {
            // Closes the caller's check first. If fields drawn before the button changed,
            // onChanged reports it, since that result would otherwise be lost when the check is
            // reopened below.
            if (EditorGUI.EndChangeCheck() && onChanged != null)
            {
                onChanged();
            }

            var r = GUI.Button(rect, TranslationDatabase.GetTranslation("General_Select"));
            // Reopens a check so the caller's later EndChangeCheck stays balanced and sees only
            // changes made after the button.
            EditorGUI.BeginChangeCheck();
            return r;
        }


        public static bool ChangelessButton(GUIContent content, params GUILayoutOption[] options)
        {
            // The closed check's result is dropped here, so edits drawn before the button are not
            // returned by the caller's own EndChangeCheck.
            EditorGUI.EndChangeCheck();
            var result = GUILayout.Button(content ?? GUIContent.none, options);
            EditorGUI.BeginChangeCheck();
            return result;
        }

        public static bool ChangelessButton(Action onChanged, GUIContent content = null,
            params GUILayoutOption[] option)
        {
            if (EditorGUI.EndChangeCheck())
            {
                onChanged();
            }

            // A null content falls back to the translated Select label.
            applyContent = content == null ? defaultContent : content;
            var result = GUILayout.Button(applyContent, option);
            EditorGUI.BeginChangeCheck();
            return result;
        }


        public static string TextFieldWithFileDialogButton(string label, string filePath, string title, string ext)
        {
            var path = string.Empty;
            using (new EditorGUILayout.HorizontalScope())
            {
                path = EditorGUILayout.TextField(label, filePath);
                var changed = false;
                // The text field drawn just above sits inside the caller's check. If it was
                // edited, for example by typing one character, the callback sets changed before
                // the button is drawn.
                if (ChangelessButton(() => changed = true, new GUIContent(""), GUILayout.Width(BUTTON_WIDTH)))
                {
                    // The panel opens at the current path when it names an existing file,
                    // otherwise at the project's Assets folder. A cancelled panel returns an empty
                    // string, so the old path is kept.
                    var directory = File.Exists(path) ? path : Application.dataPath;
                    directory = EditorUtility.OpenFilePanel(title, directory, ext);
                    if (!string.IsNullOrEmpty(directory))
                        path = directory;
                }
                // Re-raises the edit after ChangelessButton reset GUI.changed for its new check,
                // so the caller still sees the text change.
                if (changed) GUI.changed = true;
            }

            return path;
        }



        public static string TextFieldWithFileDialogButton(Rect rect, string label, string filePath, string title,
            string ext)
        {
            // The label is drawn in labelRect, followed by the text field and the button inside rect.
            var labelRect = new Rect(rect.x, rect.y, EditorGUIUtility.labelWidth, rect.height);
            // With width 300, label width 150, spacing 2 and BUTTON_WIDTH 60, the text field spans
            // 152 to 240 and the button 242 to 300, so the row fills rect exactly.
            var textRect = new Rect(labelRect.xMax + EditorGUIUtility.standardVerticalSpacing, rect.y,
                rect.width - labelRect.width - BUTTON_WIDTH - EditorGUIUtility.standardVerticalSpacing, rect.height);
            var buttonRect = new Rect(textRect.xMax + EditorGUIUtility.standardVerticalSpacing, rect.y,
                BUTTON_WIDTH - EditorGUIUtility.standardVerticalSpacing, rect.height);

            EditorGUI.LabelField(labelRect, label);
            var path = EditorGUI.TextField(textRect, filePath);
            // The button is placed by buttonRect, next to the text field above.
            var changed = false;
            if (ChangelessButton(buttonRect, () => changed = true))
            {
                var directory = File.Exists(path) ? path : Application.dataPath;
                directory = EditorUtility.OpenFilePanel(title, directory, ext);
                if (!string.IsNullOrEmpty(directory))
                    path = directory;
            }
            if (changed) GUI.changed = true;

            return path;
        }


        public static void DrawLimitedIntProperty(SerializedObject serializedObject, string propertyName,
            string translateName, int min = int.MinValue, int max = int.MaxValue)
        {
            var p = serializedObject.FindProperty(propertyName);
            var label = new GUIContent(TranslationDatabase.GetTranslation(translateName));
            EditorGUILayout.PropertyField(p, label);
            // Clamps after drawing, so a typed value outside min..max is corrected in the same
            // frame; with the default bounds nothing is clamped. Applying the modified properties
            // is left to the caller.
            if (p.intValue < min)
                p.intValue = min;
            else if (p.intValue > max)
                p.intValue = max;
        }

        public static void DrawLimitedIntPropertyRelative(SerializedProperty serializedProperty, string translateName,
            int min = int.MinValue, int max = int.MaxValue)
        {
            var label = new GUIContent(TranslationDatabase.GetTranslation(translateName));
            EditorGUILayout.PropertyField(serializedProperty, label);
            if (serializedProperty.intValue < min)
                serializedProperty.intValue = min;
            else if (serializedProperty.intValue > max)
                serializedProperty.intValue = max;
        }

        public static SerializedProperty DrawProperty(SerializedObject serializedObject, string propertyName,
            string translateName)
        {
            var property = serializedObject.FindProperty(propertyName);
            var label = new GUIContent(TranslationDatabase.GetTranslation(translateName));
            // PropertyField's return value is written back to isExpanded, so the caller can test
            // the returned property's isExpanded before drawing its children.
            property.isExpanded = EditorGUILayout.PropertyField(property, label);
            return property;
        }

        public static SerializedProperty DrawPropertyRelative(SerializedProperty serializedProperty, string propertyName,
            string translateName)
        {
            var property = serializedProperty.FindPropertyRelative(propertyName);
            var label = new GUIContent(TranslationDatabase.GetTranslation(translateName));
            property.isExpanded = EditorGUILayout.PropertyField(property, label);
            return property;
        }

        public static void DrawSelectButton(OnSelectFile onSelectFile, FileNameFilter onFileNameFilter,
            Action onCompleted = null)
        {
            var buttonContent = TranslationDatabase.GetTranslation("General_Select");
            if (GUILayout.Button(buttonContent, GUILayout.Width(60f)))
            {
                ((FilteredObjectSelector) EditorWindow.GetWindow(typeof(FilteredObjectSelector), true,
                    buttonContent)).Set(onFileNameFilter, onSelectFile);
                // onCompleted runs right after the selector window is opened and configured, not
                // when a file is picked; the pick arrives later through onSelectFile.
                if (onCompleted != null)
                {
                    onCompleted();
                }
            }
        }

        /// <summary>
        /// 拡張子を指定してボタン(拡張子はorで動作します)
        /// </summary>
        public static void DrawSelectTextAssetButton(OnSelectFile onSelectFile, Action onCompleted = null,
            params string[] extensions)
        {
            DrawSelectButton(onSelectFile, ExtensionFilter(extensions), onCompleted);
        }

        /// <summary>
        /// Fileに対するFilterを作成.
        /// </summary>
        static FileNameFilter ExtensionFilter(params string[] extensions) =>
            (path) => extensions.Any(extension => path.EndsWith(extension));


        /// <summary>
        /// Draws three fields in the same row for values x, y and z of a Vector3. See also EditorGUI.Vector3Field.
        /// </summary>
        public static SerializedProperty DrawAsVector3Field(SerializedProperty property, string propertyName,
            string translateName)
        {
            var vector3Property = property.FindPropertyRelative(propertyName);
            // Requires an array of at least three elements; otherwise nothing is drawn, no line is
            // reserved, and the parent property is returned unchanged.
            if (vector3Property == null || !vector3Property.isArray || vector3Property.arraySize < 3)
            {
                return property;

            }

            var position = EditorGUILayout.GetControlRect();
            var label = new GUIContent(TranslationDatabase.GetTranslation(translateName));
            // PrefixLabel draws the label and returns the remaining rect to its right, which the
            // three fields share.
            position = EditorGUI.PrefixLabel(position, label);

            var indent = EditorGUI.indentLevel;
            // Indent and label width are zeroed and narrowed so single-letter labels fit, then
            // restored below so later controls are unaffected.
            EditorGUI.indentLevel = 0;

            var labelWidth = EditorGUIUtility.labelWidth;
            EditorGUIUtility.labelWidth = 13;

            // Each field gets a third of the remaining width; for 240 pixels, X starts at offset
            // 0, Y at 80 and Z at 160 from position.x.
            var fieldWidth = position.width / 3f;
            DrawElement(vector3Property, 0, "X", position.x, position.y, fieldWidth, position.height);
            DrawElement(vector3Property, 1, "Y", position.x, position.y, fieldWidth, position.height);
            DrawElement(vector3Property, 2, "Z", position.x, position.y, fieldWidth, position.height);

            EditorGUIUtility.labelWidth = labelWidth;
            EditorGUI.indentLevel = indent;
            return property;
        }

        private static void DrawElement(SerializedProperty property, int index, string label, float x, float y,
            float fieldWidth, float height)
        {
            var rect = new Rect(x + (fieldWidth * index), y, fieldWidth, height);
            var element = property.GetArrayElementAtIndex(index);
            // Elements are read and written as floats, so the array must hold float values.
            element.floatValue = EditorGUI.FloatField(rect, label, element.floatValue);
        }
    }
}
