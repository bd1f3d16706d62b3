/*
 * Draws the HEOUVScroller inspector, with multi-object editing, behind the login check. Wait time,
 * scroll time and the preview toggle are read from and written to the first target directly, with
 * undo recorded for all targets, while the StepUVList of Vector2 steps is edited through a
 * reorderable list on the serialized object. When anything changes, the first target's values are
 * pushed to every selected target and each one's scene preview is created or destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using ALVERIX.SolvaZo.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using heliodor;

namespace ALVERIX.SolvaZo.UI
{
    [CanEditMultipleObjects]
    [CustomEditor(typeof(HEOUVScroller))]
    public class HEOUVScrollerEditor : CustomBaseEditor
    {
        /// <summary>
        /// Built in OnEnable over StepUVList and laid out on every draw in DrawCustomInspector.
        /// </summary>
        ReorderableList reorderableList;

        protected override string ComponentTitle => TranslationDatabase.GetTranslation("HEOUVScroller_Title");
        protected override string HelpButtonURL_Path => $"VKCComponents/VKCNodeVideoTrigger";
        protected override bool IsFooterButtonVisible => false;

        private void OnEnable()
        {
            var stepUVListProperty = serializedObject.FindProperty("StepUVList");
            reorderableList = new ReorderableList(serializedObject, stepUVListProperty)
            {
                drawHeaderCallback = (Rect rect) =>
                {
                    EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOUVScroller_Step"));
                },
                drawElementCallback = (Rect rect, int index, bool isActive, bool isFocused) =>
                {
                    var element = stepUVListProperty.GetArrayElementAtIndex(index);
                    // Two units of top padding; together with the four extra units in the row
                    // height this leaves space between rows.
                    rect.y += 2;

                    var uVX = element.FindPropertyRelative("x");
                    var uVY = element.FindPropertyRelative("y");

                    var lineHeight = EditorGUIUtility.singleLineHeight;
                    var lineRect1 = new Rect(rect.x, rect.y, rect.width, lineHeight);
                    var lineRect2 = new Rect(rect.x, rect.y + lineHeight, rect.width, lineHeight);
                    uVX.floatValue = EditorGUI.FloatField(lineRect1, "X:", uVX.floatValue);
                    uVY.floatValue = EditorGUI.FloatField(lineRect2, "Y:", uVY.floatValue);
                },
                elementHeightCallback = (int index) =>
                {
                    // Two stacked float fields plus four units of padding per row.
                    return (EditorGUIUtility.singleLineHeight * 2) + 4;
                },
                onAddCallback = list =>
                {
                    // The new index equals the old size, so growing the array by one makes the new
                    // step the last element, which is then selected and set to (0,0).
                    var index = list.serializedProperty.arraySize;
                    list.serializedProperty.arraySize++;
                    list.index = index;
                    list.serializedProperty.GetArrayElementAtIndex(index).vector2Value = Vector2.zero;
                }
            };
        }

        protected override void DrawCustomInspector()
        {
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }

            var _script = target as HEOUVScroller;

            // Recorded before any field writes so the direct assignments to the targets below can
            // be undone.
            Undo.RecordObjects(targets, "Set value");
            EditorGUI.BeginChangeCheck();
            _script.WaitTime = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOUVScroller_WaitTime"), _script.WaitTime);
            _script.ScrollTime = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOUVScroller_ScrollTime"), _script.ScrollTime);
            var showPreviewLabel = TranslationDatabase.GetTranslation("HEOObject_ShowPreview");
            _script.ScenePreview = EditorGUILayout.Toggle(showPreviewLabel, _script.ScenePreview);

            // Update runs after the direct writes so the list draws the current StepUVList, and
            // the apply stores list edits before the change check is read.
            serializedObject.Update();
            reorderableList.DoLayoutList();
            serializedObject.ApplyModifiedProperties();

            if (EditorGUI.EndChangeCheck())
            {
                EditorUtility.SetDirty(_script);
                // Copies the values from the first target to every selected target. Each gets its
                // own copy of StepUVList. Each target's scene preview then follows its own Show
                // Preview.
                foreach (HEOUVScroller script in this.targets.OfType<HEOUVScroller>())
                {
                    script.WaitTime = _script.WaitTime;
                    script.ScrollTime = _script.ScrollTime;
                    script.StepUVList = new List<Vector2>(_script.StepUVList);
                    EditorUtility.SetDirty(script);
                    if (script.ScenePreview) ((IScenePreviewHandler)script).CreateScenePreviewIfNeeded();
                    else ((IScenePreviewHandler)script).DestroyScenePreview();
                }
            }
        }
    }
}
