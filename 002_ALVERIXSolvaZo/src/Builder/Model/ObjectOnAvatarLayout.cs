/*
 * Builds the reorderable list that edits the objectOnAvatars array of a serialized object in the
 * inspector. InitialObjectOnAvatarList hooks four callbacks onto one ReorderableList.
 * ElementCallBack draws each entry and HeightCallback sizes it, while OnAdd and OnRemove change
 * the array size and apply at once. Each entry holds a display name, an object type, a file field
 * that depends on the type, a position, a rotation and a target. For the .heo and .hep types, a
 * Select button opens FilteredObjectSelector limited by file extension, and that window's callback
 * later writes the chosen asset back into the entry.
 */
using System;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;

namespace ALVERIX.SolvaZo.Builder.Model
{
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder.Model", "ALVERIX.SolvaZo.Builder.Components")]
    public class ObjectOnAvatarLayout
    {
        /// <summary>
        /// Width in pixels taken from the file field for the Select button drawn beside it.
        /// </summary>
        public static readonly float SELECT_BUTTON_WIDTH = 60;
        public static void InitialObjectOnAvatarList(out ReorderableList list, SerializedObject serializedObject)
        {
            // The edited object must have an array named objectOnAvatars; the draw and height
            // callbacks below capture this same property.
            var objProp = serializedObject.FindProperty("objectOnAvatars");
            
            list = new ReorderableList(serializedObject, objProp)
            {
                drawElementCallback = (rect, index, selected, focused) => ElementCallBack(rect, index, objProp, serializedObject),
                drawNoneElementCallback = (rect) =>
                {
                    EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty"));
                },
                elementHeightCallback = (index) => HeightCallback(index, objProp),
                onAddCallback = OnAdd,
                onRemoveCallback = OnRemove
            };
        }

        private static void OnAdd(ReorderableList list)
        {
            // Adds one entry at the end of the array and applies right away, so the new entry is
            // saved without waiting for another inspector change.
            list.serializedProperty.arraySize++;
            list.serializedProperty.serializedObject.ApplyModifiedProperties();
        }
        
        /// <summary>
        /// Drops the selected element and applies at once so the change is saved.
        /// </summary>
        private static void OnRemove(ReorderableList list)
        {
            list.serializedProperty.DeleteArrayElementAtIndex(list.index);
            // Removing the last entry would leave the selection past the end, so it is moved back.
            // With 3 items and index 2 selected, removal leaves 2 items and index 1; removing the
            // only item leaves index -1.
            if (list.index >= list.serializedProperty.arraySize) list.index = list.serializedProperty.arraySize - 1;
            list.serializedProperty.serializedObject.ApplyModifiedProperties();
        }
        
        /// <summary>
        /// Must add up the same rows that ElementCallBack draws, or entries overlap or leave gaps.
        /// Those rows are the name, the type, one file field chosen by type, the position, the
        /// rotation and the target, plus seven standard spacings.
        /// </summary>
        private static float HeightCallback(int index, SerializedProperty objProp)
        {
            SerializedProperty element = objProp.GetArrayElementAtIndex(index);

            float height = 0;
            height += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("name"));
            var typeProp = element.FindPropertyRelative("objecttype");
            height += EditorGUI.GetPropertyHeight(typeProp);
            // Reads the enum from the stored index, the same index that the type popup writes.
            ObjectType type = (ObjectType)typeProp.enumValueIndex;

            // Clipを選択するフィールドの高さ
            if (type == ObjectType.heo || type == ObjectType.hep)
            {
                height += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("heoOrHep"));
            }
            else
            {
                // Every type other than heo and hep uses the audio clip field.
                height += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("audioClip"));
            }

            height += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("posInEditor"));
            height += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("rotateInEditor"));
            height += EditorGUI.GetPropertyHeight(element.FindPropertyRelative("target"));

            // GUIの間隔の高さ
            height += EditorGUIUtility.standardVerticalSpacing * 7;
            
            
            return height;
        }
        
        private static void ElementCallBack(Rect rect, int index, SerializedProperty objProp, SerializedObject serializedObject)
        {
            // Opens one change check around all fields of the entry, so a change in any of them
            // applies the serialized object at the end.
            EditorGUI.BeginChangeCheck();
            SerializedProperty element = objProp.GetArrayElementAtIndex(index);

            // 表示名選択
            var objNameProp = element.FindPropertyRelative("name");
            // Each row is placed at the previous row's yMax plus one standard spacing, so row
            // heights follow the same property heights that HeightCallback adds up.
            Rect objNamePropRect = new Rect(rect.x, rect.y + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorGUI.GetPropertyHeight(objNameProp));
            EditorGUI.PropertyField(objNamePropRect, objNameProp, new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Name")));

            // Labels for the type popup. The chosen position is stored directly as the enum index,
            // so the label at each position stands for the enum value with that index.
            string[] itemPopResource = new[] { "Heo (.heo)", "Hep (.hep)" , "Audio (.mp3)"};

            // 読み込み元を選択するフィールド
            var objectTypeProp = element.FindPropertyRelative("objecttype");
            Rect objectTypeRect = new Rect(rect.x, objNamePropRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorGUI.GetPropertyHeight(objectTypeProp));
            // The label takes 45% of the width and the popup the remaining 55%, so a 300 pixel row
            // splits into 135 and 165 pixels.
            Rect objectRectLabel = new Rect(objectTypeRect.x, objectTypeRect.y, objectTypeRect.width * 0.45f, objectTypeRect.height);
            Rect objectRectPopup = new Rect(objectTypeRect.x + objectRectLabel.width, objectTypeRect.y, objectTypeRect.width * 0.55f, objectTypeRect.height);
            EditorGUI.LabelField(objectRectLabel, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_ObjectType"));
            var oldType = objectTypeProp.enumValueIndex;
            var newType = EditorGUI.Popup(objectRectPopup, oldType, itemPopResource);
            // A new type is written and applied right away, and the type read just below then
            // picks the file field for the new choice in this same draw.
            if (newType != oldType)
            {
                objectTypeProp.enumValueIndex = newType;
                objectTypeProp.serializedObject.ApplyModifiedProperties();
            }

            ObjectType type = (ObjectType)objectTypeProp.enumValueIndex;

            // ヘッダーに表示するClipフィールドの高さが異なるため分岐して設定する
            Rect objectFiledRect;
            if (type == ObjectType.heo)
            {
                var heoProp = element.FindPropertyRelative("heoOrHep");
                // The file field gives up SELECT_BUTTON_WIDTH for the button, which starts past
                // the field's right edge and is one object-field line high.
                objectFiledRect = new Rect(rect.x, objectRectPopup.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width - SELECT_BUTTON_WIDTH, EditorGUI.GetPropertyHeight(heoProp));
                Rect selectButtonRect = new Rect(objectFiledRect.xMax + EditorGUIUtility.standardVerticalSpacing, objectFiledRect.y, SELECT_BUTTON_WIDTH, EditorStyles.objectField.lineHeight);
                EditorGUI.ObjectField(objectFiledRect, heoProp, new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_File")));
                if (GUI.Button(selectButtonRect, new GUIContent(TranslationDatabase.GetTranslation("General_Select"))))
                {
                    // GetWindow with utility set to true reuses an open selector window or opens a
                    // new floating one.
                    var window = EditorWindow.GetWindow<FilteredObjectSelector>(true, TranslationDatabase.GetTranslation("General_Select"));
                    // Lists only paths ending in .heo. The callback runs later, once the user
                    // picks an entry, and stores the asset only if it loaded as a TextAsset. It
                    // then applies through the captured serialized object.
                    window.Set(new FileNameFilter(s => s.EndsWith(".heo")), asset =>
                    {
                        if (asset is TextAsset heoFile)
                        {
                            heoProp.objectReferenceValue = heoFile;
                            serializedObject.ApplyModifiedProperties();
                        }
                    });
                }
            }
            else if (type == ObjectType.hep)
            {
                var hepProp = element.FindPropertyRelative("heoOrHep");
                objectFiledRect = new Rect(rect.x, objectRectPopup.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width - SELECT_BUTTON_WIDTH, EditorGUI.GetPropertyHeight(hepProp));
                Rect selectButtonRect = new Rect(objectFiledRect.xMax + EditorGUIUtility.standardVerticalSpacing, objectFiledRect.y, SELECT_BUTTON_WIDTH, EditorStyles.objectField.lineHeight);
                EditorGUI.ObjectField(objectFiledRect, hepProp, new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_File")));
                if (GUI.Button(selectButtonRect, new GUIContent(TranslationDatabase.GetTranslation("General_Select"))))
                {
                    var window = EditorWindow.GetWindow<FilteredObjectSelector>(true, TranslationDatabase.GetTranslation("General_Select"));
                    // Same flow as the .heo branch, but filtering on paths that end in .hep.
                    window.Set(new FileNameFilter(s => s.EndsWith(".hep")), asset =>
                    {
                        if (asset is TextAsset hepFile)
                        {
                            hepProp.objectReferenceValue = hepFile;
                            serializedObject.ApplyModifiedProperties();
                        }
                    });
                }
            }
            else
            {
                var audioClipProp = element.FindPropertyRelative("audioClip");
                // The audio field has no Select button, so it spans the full row width.
                objectFiledRect = new Rect(rect.x, objectRectPopup.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorGUI.GetPropertyHeight(audioClipProp));
                EditorGUI.ObjectField(objectFiledRect, audioClipProp, new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_File")));
            }
            
            var posProp = element.FindPropertyRelative("posInEditor");
            Rect posRects = new Rect(rect.x, objectFiledRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorGUI.GetPropertyHeight(posProp));
            EditorGUI.PropertyField(posRects, posProp, new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Pos")));
            
            var rotateProp = element.FindPropertyRelative("rotateInEditor");
            Rect rotateRect = new Rect(rect.x, posRects.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorGUI.GetPropertyHeight(rotateProp));
            EditorGUI.PropertyField(rotateRect, rotateProp, new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Rotate")));

            var targetProp = element.FindPropertyRelative("target");
            Rect TargetRect = new Rect(rect.x, rotateRect.yMax + EditorGUIUtility.standardVerticalSpacing, rect.width, EditorGUI.GetPropertyHeight(targetProp));
            EditorGUI.PropertyField(TargetRect, targetProp, new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects_Target")));

            if (EditorGUI.EndChangeCheck())
            {
                serializedObject.ApplyModifiedProperties();
            }
        }
    }
}
