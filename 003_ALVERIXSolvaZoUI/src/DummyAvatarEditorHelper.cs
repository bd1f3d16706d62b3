/*
 * Builds ReorderableList controls over the dummyavatars list of an AvatarSetting or an
 * HEOWorldSetting, and both overloads build the same list. Add appends a DummyAvatar created with
 * null, and remove uses the default behaviour. Because the list wraps setting.dummyavatars
 * directly, adding, removing and reordering change that list itself. Each row shows an object
 * field with the element's heo TextAsset next to a fixed-width button. The button opens a
 * FilteredObjectSelector limited to paths ending in ".heo", stores the chosen object on the
 * element, and raises the static FileSelected event so listeners can respond.
 */
using System;
using ALVERIX.SolvaZo.Builder;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using DummyAvatar = ALVERIX.SolvaZo.Builder.Model.DummyAvatar;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// ダミーアバターの選択リストを表示するためのヘルパー
    /// </summary>
    public static class DummyAvatarEditorHelper
    {
        /// <summary>
        /// アバター選択状態変更時のコールバック
        /// </summary>
        public delegate void FileSelectedDelegate();

        /// <summary>
        /// This width is kept free on the right of each row for the select button, and the object
        /// field takes the rest.
        /// </summary>
        private const float BUTTON_WIDTH = 120f;

        /// <summary>
        /// The event is static, so one set of subscribers hears selections from every list built by
        /// either overload.
        /// </summary>
        public static event FileSelectedDelegate FileSelected;
        private static void OnFileSelected() => FileSelected?.Invoke();
        
        public static ReorderableList InitialDummyAvatarList(AvatarSetting setting)
        {
            // The four bools are draggable, display header, display add button and display remove
            // button.
            ReorderableList dummyavatarList = new ReorderableList(setting.dummyavatars, typeof(DummyAvatar), true,
                true, true, true)
            {
                drawHeaderCallback = (Rect rect) =>
                {
                    EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOWorldSttting_Avatars_DummyAvatar"));
                },
                onAddCallback = list => list.list.Add(new DummyAvatar(null)),
                onRemoveCallback = list => ReorderableList.defaultBehaviours.DoRemoveButton(list)
            };

            dummyavatarList.drawElementCallback =
                delegate (Rect rect, int index, bool isActive, bool isFocus) {

                    var dummy = (DummyAvatar) dummyavatarList.list[index];

                    // For example, with a 400-wide row and spacing 2, the field is 400-120-2 = 278
                    // wide and the button starts 280 from the row's left edge.
                    Rect fieldRect = new Rect(rect.x, rect.y + EditorGUIUtility.standardVerticalSpacing,
                        rect.width - BUTTON_WIDTH - EditorGUIUtility.standardVerticalSpacing,
                        rect.height - EditorGUIUtility.standardVerticalSpacing);
                    // The label ends with the element index, for example "_0" for the first row.
                    var asset = EditorGUI.ObjectField(fieldRect,
                    $"{TranslationDatabase.GetTranslation("HEOWorldSttting_Avatars_DummyAvatar")}_{index}", dummy.heo,
                    typeof(TextAsset), true) as TextAsset;

                    
                    Rect btnRect = new Rect(fieldRect.xMax + EditorGUIUtility.standardVerticalSpacing,
                        rect.y + EditorGUIUtility.standardVerticalSpacing, BUTTON_WIDTH, rect.height - EditorGUIUtility.standardVerticalSpacing);
                    if (VKCEditorUIHelper.ChangelessButton(btnRect))
                    {
                        // Passing true asks for a utility window, and GetWindow reuses an already
                        // open FilteredObjectSelector.
                        FilteredObjectSelector window = EditorWindow.GetWindow(typeof(FilteredObjectSelector), true, TranslationDatabase.GetTranslation("General_Select")) as FilteredObjectSelector;
                        // Set takes a path filter and a callback. The callback captures this row's
                        // dummy, so the element is updated later, when the user picks an object,
                        // and not during this draw.
                        window.Set((s) => s.EndsWith(".heo"), (obj) =>
                        {
                            asset = obj as TextAsset;
                            dummy.heo = asset;
                            OnFileSelected();
                        });
                    }

                };

            // Every row has the same height, one line plus the standard spacing.
            dummyavatarList.elementHeightCallback =
                (index) => EditorGUIUtility.singleLineHeight + EditorGUIUtility.standardVerticalSpacing;

            return dummyavatarList;
        }

        [Obsolete]
        public static ReorderableList InitialDummyAvatarList(HEOWorldSetting setting)
        {
            // Built exactly like the AvatarSetting overload but bound to
            // HEOWorldSetting.dummyavatars.
            ReorderableList dummyavatarList = new ReorderableList(setting.dummyavatars, typeof(DummyAvatar), true,
                true, true, true)
            {
                drawHeaderCallback = (Rect rect) =>
                {
                    EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOWorldSttting_Avatars_DummyAvatar"));
                },
                onAddCallback = list => list.list.Add(new DummyAvatar(null)),
                onRemoveCallback = list => ReorderableList.defaultBehaviours.DoRemoveButton(list)
            };

            dummyavatarList.drawElementCallback =
                delegate (Rect rect, int index, bool isActive, bool isFocus) {

                    var dummy = (DummyAvatar) dummyavatarList.list[index];

                    Rect fieldRect = new Rect(rect.x, rect.y + EditorGUIUtility.standardVerticalSpacing,
                        rect.width - BUTTON_WIDTH - EditorGUIUtility.standardVerticalSpacing,
                        rect.height - EditorGUIUtility.standardVerticalSpacing);
                    var asset = EditorGUI.ObjectField(fieldRect,
                    $"{TranslationDatabase.GetTranslation("HEOWorldSttting_Avatars_DummyAvatar")}_{index}", dummy.heo,
                    typeof(TextAsset), true) as TextAsset;

                    
                    Rect btnRect = new Rect(fieldRect.xMax + EditorGUIUtility.standardVerticalSpacing,
                        rect.y + EditorGUIUtility.standardVerticalSpacing, BUTTON_WIDTH, rect.height - EditorGUIUtility.standardVerticalSpacing);
                    if (VKCEditorUIHelper.ChangelessButton(btnRect))
                    {
                        FilteredObjectSelector window = EditorWindow.GetWindow(typeof(FilteredObjectSelector), true, TranslationDatabase.GetTranslation("General_Select")) as FilteredObjectSelector;
                        window.Set((s) => s.EndsWith(".heo"), (obj) =>
                        {
                            asset = obj as TextAsset;
                            dummy.heo = asset;
                            OnFileSelected();
                        });
                    }
                };

            dummyavatarList.elementHeightCallback =
                (index) => EditorGUIUtility.singleLineHeight + EditorGUIUtility.standardVerticalSpacing;

            return dummyavatarList;
        }
    }
}
