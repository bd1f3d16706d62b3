/*
 * Draws the inspector for HEOInfo components as a reorderable list of blend shape name pairs, each
 * pairing a source name with a destination name. The list is built once in OnEnable on top of the
 * serialized array. It is drawn and applied through serializedObject only after a login check
 * passes. When anything changes, the first target's table is assigned to every selected HEOInfo.
 */
using System.Linq;
using heliodor;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CanEditMultipleObjects, CustomEditor(typeof(HEOInfo))]
    public class HEOInfoEditor : CustomBaseEditor
    {
        private ReorderableList reorderableList;

        protected override string ComponentTitle => TranslationDatabase.GetTranslation("HEOInfo_Title");
        protected override string HelpButtonURL_Path => "VKCComponents/VKCNodeBlendShapeTranslator";
        protected override bool IsFooterButtonVisible => false;

        /// <summary>
        /// The list works on the serialized property, so reordering, adding and removing go through
        /// Unity's serialization system.
        /// </summary>
        private void OnEnable()
        {
            var propTable = serializedObject.FindProperty("blendShapeTransNameTable");

            reorderableList = new ReorderableList(serializedObject, propTable)
            {
                drawHeaderCallback = rect => {
                    EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOInfo_BlendShapeTransNameTable"));
                },
                drawElementCallback = (rect, index, isActive, isFocused) =>
                    {
                        var element = propTable.GetArrayElementAtIndex(index);
                        var srcProp = element.FindPropertyRelative("SrcName");
                        var destProp = element.FindPropertyRelative("DestName");

                        var rectHeight = EditorGUIUtility.singleLineHeight;
                        var srcRect = new Rect(rect.x, rect.y, rect.width, rectHeight);
                        var destRect = new Rect(rect.x, rect.y + rectHeight, rect.width, rectHeight);
                        EditorGUI.PropertyField(srcRect, srcProp);
                        EditorGUI.PropertyField(destRect, destProp);
                    },
                elementHeightCallback = index =>
                    {
                        // Two single-line rows, one for the source name and one below it for the
                        // destination name, plus 4 pixels of spacing.
                        return EditorGUIUtility.singleLineHeight * 2 + 4;
                    },
                onAddCallback = list =>
                    {
                        // Appends at the end, selects the new entry, and sets both names to empty
                        // so the entry starts blank.
                        var index = list.serializedProperty.arraySize;
                        list.serializedProperty.arraySize++;
                        list.index = index;

                        var element = list.serializedProperty.GetArrayElementAtIndex(index);
                        element.FindPropertyRelative("SrcName").stringValue = "";
                        element.FindPropertyRelative("DestName").stringValue = "";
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

            var script = (target as HEOInfo)!;
            EditorGUI.BeginChangeCheck();
            
            // Update loads the current component state before drawing, and ApplyModifiedProperties
            // writes the list edits back to it.
            serializedObject.Update();
            reorderableList.DoLayoutList();
            serializedObject.ApplyModifiedProperties();

            Undo.RecordObject(script, "Set value");
            if (EditorGUI.EndChangeCheck())
            {
                EditorUtility.SetDirty(script);
                // Hands the first target's table to each selected HEOInfo.
                foreach (var heoInfo in targets.OfType<HEOInfo>())
                {
                    heoInfo.blendShapeTransNameTable = script.blendShapeTransNameTable;
                }
            }
        }
    }
}
