/*
 * Adds Unity editor GUI helpers: buttons that sit outside the caller's change check, a path field
 * with a file-picker button, and integer fields clamped to a range. The ChangelessButton overloads
 * close the caller's open EditorGUI.BeginChangeCheck, draw the button, and then open a new check.
 * Because of this, a click is not counted by the caller's next EndChangeCheck, and any edits made
 * before the button are passed on only through the onChanged callback. Both path helpers use this
 * to turn text edits into GUI.changed. The button labels come from TranslationDatabase.
 */
using UnityEngine;
using UnityEditor;
using ALVERIX.SolvaZo.Core;

public static class GUIExtention
{
    /// <summary>
    /// Translated once, in the static initializer, so later calls keep the text that was read the
    /// first time.
    /// </summary>
    private static readonly GUIContent defaultContent = new GUIContent(TranslationDatabase.GetTranslation("General_Select"));
    /// <summary>
    /// Public and static, so setting it changes the button width for every later call in both path
    /// helpers.
    /// </summary>
    public static float BUTTON_WIDTH = 60;
    /// <summary>
    /// The caller must already have called BeginChangeCheck, because this closes that scope first;
    /// the scope it reopens is closed by the caller's own EndChangeCheck.
    /// </summary>
    public static bool ChangelessButton(Rect rect, System.Action onChanged = null) {
        if (EditorGUI.EndChangeCheck())
        {
            onChanged?.Invoke();
        }
        var isClick = GUI.Button(rect, TranslationDatabase.GetTranslation("General_Select"));
        EditorGUI.BeginChangeCheck();
        return isClick; 
    }
    public static bool ChangelessButton(GUIContent content, params GUILayoutOption[] options) {
        // Unlike the other overloads, this one throws away the result of EndChangeCheck, so edits
        // made before the button are not reported back to the caller.
        EditorGUI.EndChangeCheck();
        var isClick = GUILayout.Button(content ?? GUIContent.none, options);
        EditorGUI.BeginChangeCheck();
        return isClick;
    }
    public static bool ChangelessButton(System.Action onChanged, GUIContent content = null, params GUILayoutOption[] option) {
        // onChanged has no null check here, so callers must pass a delegate.
        if (EditorGUI.EndChangeCheck()) onChanged();
        GUIContent applyContent = content == null ? defaultContent : content;
        bool isClick = GUILayout.Button(applyContent, option);
        EditorGUI.BeginChangeCheck();
        return isClick;
    }
    /// <summary>
    /// Returns the typed text, or the file chosen in the dialog; cancelling the dialog returns an
    /// empty string, so the typed text is kept.
    /// </summary>
    public static string TextFieldWithFileDialogButton(string label, string filePath, string title, string ext)
    {
        string pickedFilePath = string.Empty;
        using (new EditorGUILayout.HorizontalScope())
        {
            bool changed = false;
            pickedFilePath = EditorGUILayout.TextField(label, filePath);
            if (GUIExtention.ChangelessButton(() => changed = true, new GUIContent(""), GUILayout.Width(BUTTON_WIDTH)))
            {
                // The dialog opens at the typed path if that file exists, otherwise at the
                // project's Assets folder.
                string folderPath = System.IO.File.Exists(pickedFilePath) ? pickedFilePath : Application.dataPath;
                folderPath = EditorUtility.OpenFilePanel(title, folderPath, ext);
                if (!string.IsNullOrEmpty(folderPath))
                {
                    pickedFilePath = folderPath;
                }
            }
            // Set after ChangelessButton has reopened the check, so a text edit still reaches the
            // caller's EndChangeCheck; a path picked from the dialog does not set the flag by
            // itself.
            if (changed) GUI.changed = true;
        }
        return pickedFilePath;
    }
    public static string TextFieldWithFileDialogButton(Rect rect, string label, string filePath, string title, string ext)
    {
        var labelRect = new Rect(rect.x, rect.y, EditorGUIUtility.labelWidth, rect.height);
        // With a 400-wide rect, label width 150, spacing 2 and button width 60: the label covers
        // 0–150, the text field starts at 152 with width 400-150-60-2=188 and ends at 340, and the
        // button runs from 342 with width 58 to 400.
        var contentRect = new Rect(labelRect.xMax + EditorGUIUtility.standardVerticalSpacing, rect.y, rect.width - labelRect.width - BUTTON_WIDTH - EditorGUIUtility.standardVerticalSpacing, rect.height);
        var buttonRect = new Rect(contentRect.xMax + EditorGUIUtility.standardVerticalSpacing, rect.y, BUTTON_WIDTH - EditorGUIUtility.standardVerticalSpacing, rect.height);

        // The label, text field and button are drawn in their computed rects.
        bool changed = false;
        EditorGUI.LabelField(labelRect, label);
        string pickedFilePath = EditorGUI.TextField(contentRect, filePath);
        if (GUIExtention.ChangelessButton(buttonRect, () => changed = true))
        {
            string folderPath = System.IO.File.Exists(pickedFilePath) ? pickedFilePath : Application.dataPath;
            folderPath = EditorUtility.OpenFilePanel(title, folderPath, ext);
            if (!string.IsNullOrEmpty(folderPath))
            {
                pickedFilePath = folderPath;
            }
        }
        if (changed) GUI.changed = true;
        return pickedFilePath;
    }
    /// <summary>
    /// Clamps after drawing, so an out-of-range value is corrected in the same frame; the defaults
    /// allow the whole int range, which means no clamping. The caller still has to apply the
    /// changes to the SerializedObject.
    /// </summary>
    public static void DrawLimitedIntProperty(SerializedObject serializedObject, string propertyName, string tranlateName, int min = int.MinValue, int max = int.MaxValue)
    {
        var property = serializedObject.FindProperty(propertyName);
        var label = new GUIContent(TranslationDatabase.GetTranslation(tranlateName));
        EditorGUILayout.PropertyField(property, label);
        // For example, with min 1, max 10 and 15 typed in, the value becomes 10.
        if (property.intValue < min)
        {
            property.intValue = min;
        }
        else if (property.intValue > max)
        {
            property.intValue = max;
        }
    }
    public static void DrawLimitedIntProperty(SerializedProperty serializedProperty, string tranlateName, int min = int.MinValue, int max = int.MaxValue)
    {
        var label = new GUIContent(TranslationDatabase.GetTranslation(tranlateName));
        EditorGUILayout.PropertyField(serializedProperty, label);
        if (serializedProperty.intValue < min)
        {
            serializedProperty.intValue = min;
        }
        else if (serializedProperty.intValue > max)
        {
            serializedProperty.intValue = max;
        }
    }
}
