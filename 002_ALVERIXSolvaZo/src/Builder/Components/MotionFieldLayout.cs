/*
 * Editor drawing helpers for lists of motion and emotion entries. ShowVariableMotionField edits a
 * plain List directly, with add and remove-last buttons. InitialzeMotionList and
 * InitializeEmotionList build ReorderableLists over a SerializedObject array and wire header,
 * empty, height, draw and add callbacks. Motion rows show name, hem, loop, use-action, shadow and
 * collision, while emotion rows show hem, loop and use-action. Each height callback must add up
 * the same fields its draw callback stacks, or rows overlap. The static isEmotion flag records
 * which kind of list was built last, and ActionSelected is raised whenever either list changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEditor;
using ALVERIX.SolvaZo.Builder.Model;
using ALVERIX.SolvaZo.Core;
using UnityEditorInternal;

namespace ALVERIX.SolvaZo.Builder.Components
{
    public class MotionFieldLayout : MonoBehaviour
    {
        private static class LayoutComponent
        {
            /// <summary>
            /// Width kept free to the right of the hem field for the Select button; the button
            /// itself is one spacing narrower so a gap remains.
            /// </summary>
            public static readonly float SELECT_BUTTON_WIDTH = 60f;
            /// <summary>
            /// Width taken from the use-action toggle for the Setting button, again less one
            /// spacing for the gap.
            /// </summary>
            public static readonly float SETTING_BUTTON_WIDTH = 58f;
            public static readonly float ACTION_HEIGHT = 200f;

        }
        /// <summary>
        /// Set to true by InitializeEmotionList and to false by InitialzeMotionList, so it reflects
        /// whichever list was initialized last.
        /// </summary>
        public static bool isEmotion;
        public delegate void ActionSelectedDelegate();
        /// <summary>
        /// Static, so subscribers stay attached across every list built here; both lists raise it
        /// from onChangedCallback, which ReorderableList calls on add, remove and reorder.
        /// </summary>
        public static event ActionSelectedDelegate ActionSelected;

        private static void OnActionSelected()
        {
            ActionSelected?.Invoke();
        }

        /// <summary>
        /// Works on the List object itself rather than a SerializedProperty; each row draws inside
        /// a boxed vertical group.
        /// </summary>
        public static void ShowVariableMotionField(List<MotionBlock> motions)
        {
            for (int i = 0; i < motions.Count; i++)
            {
                EditorGUILayout.BeginVertical(GUI.skin.box);
                motions[i].ShowComponentLayout();
                EditorGUILayout.EndVertical();
            }

            //Window Controll
            EditorGUILayout.BeginHorizontal();

            //Add Button
            if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Add")))
            {
                motions.Add(new MotionBlock());
            }

            //Delete Button
            using (new EditorGUI.DisabledGroupScope(motions.Count < 1))
            {
                if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Delete")))
                {
                    motions.RemoveAt(motions.Count - 1);
                }
            }

            EditorGUILayout.EndHorizontal();
        }

        public static void InitializeEmotionList(out ReorderableList listEmotion, SerializedObject serObj)
        {
            // The array name is fixed here, unlike the motion list; FindProperty gives null if the
            // target has no such field.
            var emotionsProp = serObj.FindProperty("emotions");

            // The four flags turn on dragging, the header, the add button and the remove button.
            ReorderableList emotionList = new ReorderableList(serObj, emotionsProp, true, true, true, true);
            emotionList.drawHeaderCallback = (Rect rect) =>
            {
                EditorGUI.LabelField(rect, new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Emotion")));
            };

            emotionList.drawNoneElementCallback = (Rect rect) =>
            {
                EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty"));
            };

            emotionList.elementHeightCallback = (index) => EmotionBlockHeightCallBack(index, emotionsProp);
            
            emotionList.drawElementCallback = (rect, index, selected, focused) =>
                EmotionBlockDrawCallback(rect, index, serObj, emotionsProp);

            // Replaces the default add so the new row starts from reset values.
            emotionList.onAddCallback = onAddEmotion;

            emotionList.onChangedCallback = (list) =>
            {
                OnActionSelected();
            };

            listEmotion = emotionList;
            isEmotion = true;
        }
        /// <summary>
        /// Raising arraySize copies the last element's values into the new slot, so each shown
        /// field is reset; shadow and collision go back to true, as in MotionBlock's field
        /// defaults.
        /// </summary>
        private static void onAddMotion(ReorderableList list)
        {
            var serObj = list.serializedProperty.serializedObject;
            var arrayProp = list.serializedProperty;

            ++arrayProp.arraySize;
            var itemProp = arrayProp.GetArrayElementAtIndex(arrayProp.arraySize - 1);
            itemProp.FindPropertyRelative("hem").objectReferenceValue = null;
            itemProp.FindPropertyRelative("loop").boolValue = false;
            itemProp.FindPropertyRelative("isUseAction").boolValue = false;
            itemProp.FindPropertyRelative("drawcircleshadow").boolValue = true;
            itemProp.FindPropertyRelative("collisiondetection").boolValue = true;
            // Emptied so the new row does not start with the previous row's actions.
            itemProp.FindPropertyRelative("actions").ClearArray();

            // Writes the new element back to the target object straight away, since this runs
            // outside the draw callback's change check.
            serObj.ApplyModifiedProperties();
        }
        /// <summary>
        /// Same reset as onAddMotion minus shadow and collision, which emotion rows never show.
        /// </summary>
        private static void onAddEmotion(ReorderableList list)
        {
            var serObj = list.serializedProperty.serializedObject;
            var arrayProp = list.serializedProperty;

            ++arrayProp.arraySize;
            var itemProp = arrayProp.GetArrayElementAtIndex(arrayProp.arraySize - 1);
            itemProp.FindPropertyRelative("hem").objectReferenceValue = null;
            itemProp.FindPropertyRelative("loop").boolValue = false;
            itemProp.FindPropertyRelative("isUseAction").boolValue = false;
            itemProp.FindPropertyRelative("actions").ClearArray();

            serObj.ApplyModifiedProperties();
        }

        /// <summary>
        /// motionPropName lets another array with the same element fields be listed; the dialog
        /// lambda below still reads file.motions.
        /// </summary>
        public static void InitialzeMotionList(out ReorderableList listMotion, SerializedObject serObj, string motionPropName = "motions")
        {
            var motionsProp = serObj.FindProperty(motionPropName);
            
            ReorderableList list = new ReorderableList(serObj, motionsProp, true, true, true, true);
            list.drawHeaderCallback = (Rect rect) =>
            {
                EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Motion"));
            };

            list.drawNoneElementCallback = (Rect rect) =>
            {
                EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty"));
            };

            list.elementHeightCallback = (index) => MotionBlockHeightCallBack(index, motionsProp);
            
            list.drawElementCallback = (rect, index, selected, focused) =>
                MotionBlockDrawCallback(rect, index, serObj, motionsProp);

            list.onAddCallback = onAddMotion;

            list.onChangedCallback = (changedList)=>
            {
                OnActionSelected();
            };

            listMotion = list;
            isEmotion = false;
        }

        private static void EmotionBlockDrawCallback(Rect rect, int index, SerializedObject serObj, SerializedProperty prop)
        {
            EditorGUI.BeginChangeCheck();
            var itemProp = prop.GetArrayElementAtIndex(index);

            // Width shrinks by SELECT_BUTTON_WIDTH so DrawHemPropertyWithButton can place its
            // button in the space left.
            var hemRect = DrawHemPropertyWithButton(serObj,
                itemProp,
                rect.x,
                rect.y + EditorGUIUtility.standardVerticalSpacing,
                rect.width - LayoutComponent.SELECT_BUTTON_WIDTH);

            var loopRect = DrawPropertyField(itemProp,
                "loop",
                rect.x,
                hemRect.yMax + EditorGUIUtility.standardVerticalSpacing,
                rect.width,
                "HEOWorldSetting_Avatars_MotionLoop");

            // The dialog gets the action list from the target object itself, by row index, so
            // serObj's target must be an AvatarFile or the cast gives null.
            var useActionRect = DrawUseActionPropertyWithButton(rect, index, serObj, itemProp, loopRect, () =>
            {
                var file = serObj.targetObject as AvatarFile;
                MotionActionDialog.OpenDialog(file.emotions[index].actions);
            });

            // Applied only when a field in this row changed during this draw.
            if (EditorGUI.EndChangeCheck())
            {
                serObj.ApplyModifiedProperties();
            }
        }

        private static void MotionBlockDrawCallback(Rect rect, int index, SerializedObject serObj, SerializedProperty prop)
        {
            EditorGUI.BeginChangeCheck();
            var itemProp = prop.GetArrayElementAtIndex(index);
            // Each row starts one spacing below the previous rect's yMax, so the order here must
            // match MotionBlockHeightCallBack.
            var nameRect = DrawPropertyField(itemProp,
                "motionName",
                rect.x,
                rect.y + EditorGUIUtility.standardVerticalSpacing,
                rect.width,
                "HEOWorldSetting_Avatars_MotionName");

            var hemRect = DrawHemPropertyWithButton(serObj,
                itemProp,
                rect.x,
                nameRect.yMax + EditorGUIUtility.standardVerticalSpacing,
                rect.width - LayoutComponent.SELECT_BUTTON_WIDTH);

            var loopRect = DrawPropertyField(itemProp,
                "loop",
                rect.x,
                hemRect.yMax + EditorGUIUtility.standardVerticalSpacing,
                rect.width,
                "HEOWorldSetting_Avatars_MotionLoop");

            var useActionRect = DrawUseActionPropertyWithButton(rect, index, serObj, itemProp, loopRect, () =>
            {
                var file = serObj.targetObject as AvatarFile;
                MotionActionDialog.OpenDialog(file.motions[index].actions);
            });

            var drawCircleShadowRect = DrawPropertyField(itemProp,
                "drawcircleshadow",
                rect.x,
                useActionRect.yMax + EditorGUIUtility.standardVerticalSpacing,
                rect.width,
                "HEOWorldSetting_Avatars_DrawCircleShadow");

            var collisionDetectionRect = DrawPropertyField(itemProp,
                "collisiondetection",
                rect.x,
                drawCircleShadowRect.yMax + EditorGUIUtility.standardVerticalSpacing,
                rect.width,
                "HEOWorldSetting_Avatars_CollisionDetection");

            if (EditorGUI.EndChangeCheck())
            {
                serObj.ApplyModifiedProperties();
            }
            
        }

        /// <summary>
        /// Six field heights plus seven spacings: six gaps go above the fields and one pads the
        /// bottom. With 18-pixel fields and 2-pixel spacing that is 6*18 + 7*2 = 122.
        /// </summary>
        private static float MotionBlockHeightCallBack(int index, SerializedProperty prop)
        {
            var itemProp = prop.GetArrayElementAtIndex(index);

            var height = 0f;
            height += EditorGUI.GetPropertyHeight(itemProp.FindPropertyRelative("motionName"));
            height += EditorGUI.GetPropertyHeight(itemProp.FindPropertyRelative("hem"));
            height += EditorGUI.GetPropertyHeight(itemProp.FindPropertyRelative("loop"));
            height += EditorGUI.GetPropertyHeight(itemProp.FindPropertyRelative("isUseAction"));
            height += EditorGUI.GetPropertyHeight(itemProp.FindPropertyRelative("drawcircleshadow"));
            height += EditorGUI.GetPropertyHeight(itemProp.FindPropertyRelative("collisiondetection"));
            height += EditorGUIUtility.standardVerticalSpacing * 7;

            return height;
        }

        /// <summary>
        /// Three fields and four spacings, matching the three rows EmotionBlockDrawCallback stacks;
        /// 3*18 + 4*2 = 62 at default sizes.
        /// </summary>
        private static float EmotionBlockHeightCallBack(int index, SerializedProperty prop)
        {
            var itemProp = prop.GetArrayElementAtIndex(index);

            var height = 0f;
            height += EditorGUI.GetPropertyHeight(itemProp.FindPropertyRelative("hem"));
            height += EditorGUI.GetPropertyHeight(itemProp.FindPropertyRelative("loop"));
            height += EditorGUI.GetPropertyHeight(itemProp.FindPropertyRelative("isUseAction"));
            height += EditorGUIUtility.standardVerticalSpacing * 4;

            return height;
        }

        /// <summary>
        /// Returns the rect used so callers can chain the next row from its yMax; the label comes
        /// from TranslationDatabase.
        /// </summary>
        private static Rect DrawPropertyField(SerializedProperty sp, string relativePropertyPath, float x, float y, float width, string translationItemName)
        {
            var prop = sp.FindPropertyRelative(relativePropertyPath);

            var height = EditorGUI.GetPropertyHeight(prop);
            var rect = new Rect(x, y, width, height);
            EditorGUI.PropertyField(rect, prop, new GUIContent(TranslationDatabase.GetTranslation(translationItemName)));
           
            return rect;
        }

        private static Rect DrawUseActionPropertyWithButton(
            Rect rect,
            int index,
            SerializedObject serObj,
            SerializedProperty itemProp,
            Rect loopRect,
            System.Action callback)
        {
            var useActionProp = itemProp.FindPropertyRelative("isUseAction");

            //初期
            var height = EditorGUI.GetPropertyHeight(useActionProp);
            // The toggle is narrowed by SETTING_BUTTON_WIDTH so the Setting button fits at the
            // right edge.
            var useActionRect = new Rect(rect.x,
                loopRect.yMax + EditorGUIUtility.standardVerticalSpacing,
                rect.width - LayoutComponent.SETTING_BUTTON_WIDTH,
                height);
            EditorGUI.PropertyField(useActionRect, useActionProp, new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionUseAction")));

            // Reads boolValue after PropertyField, so ticking the toggle enables the button on the
            // same repaint.
            using (var disableScope = new EditorGUI.DisabledGroupScope(! useActionProp.boolValue))
            {
                var settingBtnRect = new Rect(rect.xMax - LayoutComponent.SETTING_BUTTON_WIDTH, useActionRect.yMin, LayoutComponent.SETTING_BUTTON_WIDTH - EditorGUIUtility.standardVerticalSpacing, useActionRect.height);
                if (GUI.Button(settingBtnRect, TranslationDatabase.GetTranslation("General_Setting")))
                {
                    // Runs only on a click; the caller chooses which action list the dialog opens.
                    callback();
                }
            }
            return useActionRect;
        }

          /// <summary>
          /// Draws the hem object field and a Select button that opens a FilteredObjectSelector
          /// limited to names ending in ".hem".
          /// </summary>
          private static Rect DrawHemPropertyWithButton(SerializedObject serObj,
            SerializedProperty itemProp,
            float x,
            float y,
            float width)
        {
            var hemProp = itemProp.FindPropertyRelative("hem");

            //初期
            var height = EditorGUI.GetPropertyHeight(hemProp);
            var hemRect = new Rect(x,
                y,
                width,
                height);

            var selectButtonRect = new Rect(
                hemRect.xMax + EditorGUIUtility.standardVerticalSpacing,
                y,
                LayoutComponent.SELECT_BUTTON_WIDTH - EditorGUIUtility.standardVerticalSpacing,
                height);

            EditorGUI.PropertyField(hemRect, hemProp, new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionHEM")));
            if(GUI.Button(selectButtonRect,  new GUIContent(TranslationDatabase.GetTranslation("General_Select"))))
            {
                // GetWindow reuses an already open selector of this type; true makes it a utility
                // window titled with the Select label.
                FilteredObjectSelector selector = (FilteredObjectSelector)EditorWindow.GetWindow(typeof(FilteredObjectSelector), true, TranslationDatabase.GetTranslation("General_Select"));
                   
                selector.Set(s => s.EndsWith(".hem"), asset =>
                {
                    // This delegate writes the chosen asset into this row's hem and applies it at
                    // once, since the pick happens in another window after this draw has ended.
                    hemProp.objectReferenceValue = asset;
                    serObj.ApplyModifiedProperties();
                });
            }

            return hemRect;
        }

    }
}
