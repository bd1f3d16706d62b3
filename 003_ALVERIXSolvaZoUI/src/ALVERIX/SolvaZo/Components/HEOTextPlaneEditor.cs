/*
 * Custom Unity inspector for `HEOTextPlane` components. `OnEnable` caches the nested `_textPlane`
 * property, builds a reorderable list over its `_overrides` array and loads built-in alignment
 * icons. `DrawCustomInspector` shows only a login alert when the user is not logged in. Otherwise
 * it refreshes the serialized object and draws every field inside one change check. On any change
 * it applies the edits and creates or destroys the scene preview to match the toggle. Alignment is
 * stored as two toolbar indices, and the derived enum is rewritten on every draw; the advanced
 * options sit behind a foldout whose state is itself a serialized field.
 */
using System;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.UI;
using UnityEditor;
using UnityEngine;
using UnityEditorInternal;
using TextAlignment = ALVERIX.SolvaZo.Builder.Components.TextAlignment;

namespace ALVERIX.SolvaZo.Components
{
    /// <summary>
    /// With several objects selected, the prefab check in `DrawScenePreviewProperty` reads only
    /// `serializedObject.targetObject`, the first target.
    /// </summary>
    [CanEditMultipleObjects()]
    [CustomEditor(typeof(HEOTextPlane))]
    public class HEOTextPlaneEditor: CustomBaseEditor
    {
        /// <summary>
        /// Filled in `OnEnable` from editor built-in icons; the `as` cast leaves a field null if
        /// the icon's image is not a `Texture2D`.
        /// </summary>
        private Texture2D _alignHorizontalLeftIcon;
        private Texture2D _alignHorizontalCenterIcon;
        private Texture2D _alignHorizontalRightIcon;
        private Texture2D _alignVerticalTopIcon;
        private Texture2D _alignVerticalCenterIcon;
        private Texture2D _alignVerticalBottomIcon;
        /// <summary>
        /// Kept between repaints so the text area's scroll view does not jump back to the top.
        /// </summary>
        private Vector2 _scrollPosition;
        /// <summary>
        /// Nested property holding most text settings; texture size, color, priority and the
        /// advanced foldout flag are read from the root serialized object instead.
        /// </summary>
        private SerializedProperty _textPlane;
        private ReorderableList _reoroderableList;
        private ScenePreviewHelper<HEOTextPlane> _helper;
        /// <summary>
        /// Editor-side copy of the preview state, seeded from `_helper.Show`; it only reaches the
        /// helper when the change check fires.
        /// </summary>
        private bool _showScenePreview;
        protected override string ComponentTitle => TranslationDatabase.GetTranslation("HEOTextPlane_Title");

        protected override string HelpButtonURL_Path => "VKCComponents/VKCItemTextPlane";

        public void OnEnable()
        {
            // Must be found before the override list lookup below, which is relative to it.
            _textPlane = serializedObject.FindProperty("_textPlane");
            _helper = new ScenePreviewHelper<HEOTextPlane>(serializedObject);
            _showScenePreview = _helper.Show;

            var label = TranslationDatabase.GetTranslation("Overrides_List_Header");
            var override_List = _textPlane.FindPropertyRelative("_overrides");
            // Row height 20 matches the height `DrawElement` sets; the header label is translated
            // once here and captured by the lambda.
            _reoroderableList = new ReorderableList(serializedObject , override_List)
            {
                elementHeight = 20f ,
                drawElementCallback = DrawElement ,
                drawNoneElementCallback = DrawNoneElement ,
                drawHeaderCallback = rect => EditorGUI.LabelField(rect , label)
            };

            _alignHorizontalLeftIcon = EditorGUIUtility.IconContent("align_horizontally_left_active").image as Texture2D;
            _alignHorizontalCenterIcon = EditorGUIUtility.IconContent("align_horizontally_center_active").image as Texture2D;
            _alignHorizontalRightIcon = EditorGUIUtility.IconContent("align_horizontally_right_active").image as Texture2D;
            _alignVerticalTopIcon = EditorGUIUtility.IconContent("align_vertically_top_active").image as Texture2D;
            _alignVerticalCenterIcon = EditorGUIUtility.IconContent("align_vertically_center_active").image as Texture2D;
            _alignVerticalBottomIcon = EditorGUIUtility.IconContent("align_vertically_bottom_active").image as Texture2D;
        }

        protected override void DrawCustomInspector()
        {
            // When not logged in, nothing is updated, drawn or applied.
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }
            // Pulls current component values so the fields reflect edits made elsewhere, such as
            // undo.
            serializedObject.Update();

            // One scope spans all fields, so an edit to any of them, including the preview toggle,
            // triggers the apply and preview refresh below.
            using (var ccs = new EditorGUI.ChangeCheckScope())
            {
                DrawShowProperty();
                DrawTextProperty();
                DrawScenePreviewProperty();
                DrawFontSizeProperty();
                DrawFontWeightProperty();
                DrawTextureSizeProperty();
                DrawTextAlignmentProperty();
                DrawTextColorProperty();
                DrawWrapTextProperty();
                DrawLookAtCameraProperty();
                DrawAlphaBlendingProperty();
                DrawAdvancedOptions();

                // The preview is rebuilt or removed only here, so toggling it takes effect in the
                // same frame as any other edit.
                if (ccs.changed)
                {
                    serializedObject.ApplyModifiedProperties();
                    if (_showScenePreview)
                        _helper.CreateScenePreview();
                    else
                        _helper.DestroyScenePreview();
                }
            }
        }

        private void DrawShowProperty() => VKCEditorUIHelper.DrawPropertyRelative(_textPlane , "_show" , "HEOPlane_Show");

        private void DrawTextProperty()
        {
            EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOTextPlane_Text"));
            var _PText = _textPlane.FindPropertyRelative("_text");
            // Height is one extra line above the line count, clamped to 50..200 and truncated to
            // int; with a line height of 15, three lines give 60, one line gives 30 → 50, and
            // twenty lines give 315 → 200.
            var lines = _PText.stringValue.Split('\n').Length;
            var height = (int)(lines * GUI.skin.textArea.lineHeight + GUI.skin.textArea.lineHeight);
            height = height < 50 ? 50 : height;
            height = 200 < height ? 200 : height;
            _scrollPosition = EditorGUILayout.BeginScrollView(_scrollPosition , GUILayout.Height(height));
            // `ExpandHeight` makes the text area fill the scroll view; text taller than 200 pixels
            // scrolls instead of growing the inspector.
            _PText.stringValue = EditorGUILayout.TextArea(_PText.stringValue , GUILayout.ExpandHeight(true));
            EditorGUILayout.EndScrollView();
        }

        private void DrawScenePreviewProperty()
        {
            var previewString = TranslationDatabase.GetTranslation("HEOPlane_Preview");
            // A target whose scene has no root objects is treated as a prefab.
            var targetIsPrefab = ((HEOTextPlane)serializedObject.targetObject).gameObject.scene.rootCount == 0;
            // A using declaration, so the disabled scope lasts to the end of the method and covers
            // the toggle.
            using var ds = new EditorGUI.DisabledScope(targetIsPrefab);
            // Forcing false means the next detected change destroys any existing preview for such
            // a target.
            if (targetIsPrefab)
                _showScenePreview = false;
            _showScenePreview = EditorGUILayout.Toggle(previewString , _showScenePreview);
        }

        private void DrawFontSizeProperty() => VKCEditorUIHelper.DrawPropertyRelative(_textPlane , "_fontsize" , "HEOTextPlane_FontSize");

        private void DrawFontWeightProperty() => VKCEditorUIHelper.DrawPropertyRelative(_textPlane , "_fontweight" , "HEOTextPlane_FontWeight");

        private void DrawTextureSizeProperty() => VKCEditorUIHelper.DrawProperty(serializedObject , "_texturesize" , "HEOTextPlane_TextureSize");

        private void DrawTextAlignmentProperty()
        {
            // Each toolbar has three buttons; the horizontal index 0..2 means left/center/right
            // and the vertical index 0..2 means top/middle/bottom.
            var horizontalToolbar = _textPlane.FindPropertyRelative("_horizontalToolbar");
            var verticalToolbar = _textPlane.FindPropertyRelative("_verticalToolbar");
            var textAlignment = _textPlane.FindPropertyRelative("_alignment");

            using (new EditorGUILayout.HorizontalScope())
            {
                var TextAlignment = TranslationDatabase.GetTranslation("HEOTextPlane_TextAlignment");
                EditorGUILayout.PrefixLabel(TextAlignment);
                horizontalToolbar.intValue = GUILayout.Toolbar(horizontalToolbar.intValue ,
                    new GUIContent[] { new GUIContent(_alignHorizontalLeftIcon) , new GUIContent(_alignHorizontalCenterIcon) , new GUIContent(_alignHorizontalRightIcon) },
                    GUILayout.Width(80) ,
                    GUILayout.Height(15)
                );
                verticalToolbar.intValue = GUILayout.Toolbar(verticalToolbar.intValue ,
                    new GUIContent[] { new GUIContent(_alignVerticalTopIcon) , new GUIContent(_alignVerticalCenterIcon) , new GUIContent(_alignVerticalBottomIcon) },
                    GUILayout.Width(80) ,
                    GUILayout.Height(15)
                );
                // Trailing space after the two 80-pixel toolbars.
                EditorGUILayout.Space(20);
            }

            // Recomputed on every draw from the two indices; for example, horizontal 2 with
            // vertical 1 gives `MiddleRight`, cast to int and stored as the enum index.
            textAlignment.enumValueIndex = (int)GetAlignmentFromToolbars(horizontalToolbar.intValue , verticalToolbar.intValue);
        }

        private void DrawTextColorProperty() => VKCEditorUIHelper.DrawProperty(serializedObject , "_color" , "HEOTextPlane_Color");

        private void DrawWrapTextProperty() => VKCEditorUIHelper.DrawPropertyRelative(_textPlane , "_overflowwrap" , "HEOTextPlane_OverflowWrap");

        private void DrawLookAtCameraProperty() => VKCEditorUIHelper.DrawPropertyRelative(_textPlane , "_lookatcamera" , "HEOTextPlane_LookAtCamera");

        private void DrawAlphaBlendingProperty() => VKCEditorUIHelper.DrawPropertyRelative(_textPlane , "_alphablending" , "HEOPlane_AlphaBlending");

        private void DrawAdvancedOptions()
        {
            // Stored on the component itself, so the expanded state persists with the object.
            var isAdvanceFoldout = serializedObject.FindProperty("_isAdvancedFoldout");
            var before = isAdvanceFoldout.boolValue;
            var after = EditorGUILayout.Foldout(before , TranslationDatabase.GetTranslation("HEOTextPlane_Advanced"));
            if (after != before)
            {
                isAdvanceFoldout.boolValue = after;
                // Applied at once so opening or closing the section is saved independently of the
                // outer change check.
                serializedObject.ApplyModifiedProperties();
            }

            if (isAdvanceFoldout.boolValue)
            {
                // Indents the advanced fields under the foldout; it is undone after the list so
                // later fields keep their level.
                EditorGUI.indentLevel++;
                DrawAutoLoadingProperty();
                DrawClickableProperty();
                DrawCharaSpaceProperty();
                DrawLineSpaceProperty();
                DrawZBiasProperty();
                DrawShowPhotoModeProperty();
                DrawPriorityProperty();
                _reoroderableList.DoLayoutList();
                EditorGUI.indentLevel--;
            }
        }

        private void DrawAutoLoadingProperty() => VKCEditorUIHelper.DrawPropertyRelative(_textPlane , "_autoloading" , "HEOObject_AutoLoading");

        private void DrawClickableProperty() => VKCEditorUIHelper.DrawPropertyRelative(_textPlane , "clickable" , "HEOObject_Clickable");

        private void DrawCharaSpaceProperty() => VKCEditorUIHelper.DrawPropertyRelative(_textPlane , "_charaspace" , "HEOTextPlane_CharaSpace");

        private void DrawLineSpaceProperty() => VKCEditorUIHelper.DrawPropertyRelative(_textPlane , "_linespace" , "HEOTextPlane_LineSpace");

        private void DrawZBiasProperty() => VKCEditorUIHelper.DrawPropertyRelative(_textPlane , "_zbias" , "HEOPlane_ZBias");

        private void DrawShowPhotoModeProperty() => VKCEditorUIHelper.DrawPropertyRelative(_textPlane , "_showphotomode" , "HEOTextPlane_ShowPhotoMode");

        /// <summary>
        /// Priority is clamped to 0..`int.MaxValue`, read from the root rather than `_textPlane`.
        /// </summary>
        private void DrawPriorityProperty() => VKCEditorUIHelper.DrawLimitedIntProperty(serializedObject , "_Priority" , "HEOItem_Priority" , 0 , int.MaxValue);

        /// <summary>
        /// Called by the reorderable list for each row; it looks up the override array again by
        /// index and edits only the element's `text` child.
        /// </summary>
        private void DrawElement(Rect rect , int index , bool isActive , bool isFocused)
        {
            var originalPos = rect;
            rect.height = 20;
            var override_List = _textPlane.FindPropertyRelative("_overrides");
            var element = override_List.GetArrayElementAtIndex(index);
            var textProp = element.FindPropertyRelative("text");
            var label = TranslationDatabase.GetTranslation("HEOTextPlane_Override_Text");
            textProp.stringValue = EditorGUI.TextField(originalPos , label , textProp.stringValue);
        }

        /// <summary>
        /// Drawn in place of rows when the override list is empty, reusing the `HEOActionTrigger`
        /// empty-list text.
        /// </summary>
        private void DrawNoneElement(Rect rect)
        {
            var label = TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty");
            EditorGUI.LabelField(rect , label);
        }

        /// <summary>
        /// Maps a (horizontal, vertical) toolbar pair to one of nine alignments, column by
        /// horizontal and row by vertical; (0, 2) gives `LowerLeft`. Any index outside 0..2 throws,
        /// which aborts the inspector draw.
        /// </summary>
        private TextAlignment GetAlignmentFromToolbars(int horizontal , int vertical)
        {
            return horizontal switch
            {
                0 => vertical switch
                {
                    0 => TextAlignment.UpperLeft ,
                    1 => TextAlignment.MiddleLeft ,
                    2 => TextAlignment.LowerLeft ,
                    _ => throw new Exception("Unexpected vertical toolbar index")
                } ,
                1 => vertical switch
                {
                    0 => TextAlignment.UpperCenter ,
                    1 => TextAlignment.MiddleCenter ,
                    2 => TextAlignment.LowerCenter ,
                    _ => throw new Exception("Unexpected vertical toolbar index")
                } ,
                2 => vertical switch
                {
                    0 => TextAlignment.UpperRight ,
                    1 => TextAlignment.MiddleRight ,
                    2 => TextAlignment.LowerRight ,
                    _ => throw new Exception("Unexpected vertical toolbar index")
                } ,
                _ => throw new Exception("Unexpected horizontal toolbar index")
            };
        }
    }
}
