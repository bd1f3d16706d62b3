/*
 * Draws the HEOTextPlane inspector, with multi-object editing, gated by the login check. OnEnable
 * caches the nested _textPlane property, the scene preview helper, the override list and the
 * alignment icons; DrawCustomInspector then calls one draw method per field in a fixed order, each
 * writing through the serialized object. After any change the edits are applied and the scene
 * preview is created or destroyed to match the local preview toggle. Alignment lives in three
 * properties: two toolbar indices the user edits and an alignment enum rebuilt from them on every
 * draw.
 */
using System;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using TextAlignment = ALVERIX.SolvaZo.Builder.Components.TextAlignment;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CanEditMultipleObjects]
    [CustomEditor(typeof(HEOTextPlane))]
    public class HEOTextPlaneEditor : CustomBaseEditor
    {
        /// <summary>
        /// Editor icons for the two alignment toolbars, loaded once in OnEnable; their order in the
        /// toolbars fixes what each index means.
        /// </summary>
        private Texture2D _alignHorizontalLeftIcon;
        private Texture2D _alignHorizontalCenterIcon;
        private Texture2D _alignHorizontalRightIcon;
        private Texture2D _alignVerticalTopIcon;
        private Texture2D _alignVerticalCenterIcon;
        private Texture2D _alignVerticalBottomIcon;
        /// <summary>
        /// Scroll offset of the text box, carried between draws so the view keeps its place.
        /// </summary>
        private Vector2 _scrollPosition;
        /// <summary>
        /// The nested _textPlane serialized property; most fields drawn here are looked up relative
        /// to it.
        /// </summary>
        private SerializedProperty _textPlane;
        private ReorderableList _reoroderableList;

        private ScenePreviewHelper<HEOTextPlane> _helper;
        /// <summary>
        /// Local preview toggle, seeded from the helper in OnEnable; it only takes effect when some
        /// change is applied in DrawCustomInspector.
        /// </summary>
        private bool _showScenePreview;

        protected override string ComponentTitle => TranslationDatabase.GetTranslation("HEOTextPlane_Title");
        protected override string HelpButtonURL_Path => $"VKCComponents/VKCItemTextPlane";
        protected override bool IsCloneButtonVisible => true;

        /// <summary>
        /// Must run before the first draw, since the draw methods read _textPlane, the list and the
        /// icons set up here.
        /// </summary>
        public void OnEnable()
        {
            _textPlane = serializedObject.FindProperty("_textPlane");
            _helper = new ScenePreviewHelper<HEOTextPlane>(serializedObject);

            _showScenePreview = _helper.Show;

            var listHeader = TranslationDatabase.GetTranslation("Overrides_List_Header");
            SerializedProperty listProperty = _textPlane.FindPropertyRelative("_overrides");
            // The list edits _overrides in place; each row is 20 units high, and an empty list
            // shows a translated placeholder row.
            _reoroderableList = new ReorderableList(serializedObject, listProperty)
            {
                elementHeight = 20,
                drawElementCallback = DrawElement,
                drawNoneElementCallback = DrawNoneElement,
                drawHeaderCallback = rect => { EditorGUI.LabelField(rect, listHeader); }
            };
            //icons for auto align buttons
            _alignHorizontalLeftIcon = EditorGUIUtility.IconContent("align_horizontally_left_active").image as Texture2D;
            _alignHorizontalCenterIcon = EditorGUIUtility.IconContent("align_horizontally_center_active").image as Texture2D;
            _alignHorizontalRightIcon = EditorGUIUtility.IconContent("align_horizontally_right_active").image as Texture2D;
            _alignVerticalTopIcon = EditorGUIUtility.IconContent("align_vertically_top_active").image as Texture2D;
            _alignVerticalCenterIcon = EditorGUIUtility.IconContent("align_vertically_center_active").image as Texture2D;
            _alignVerticalBottomIcon = EditorGUIUtility.IconContent("align_vertically_bottom_active").image as Texture2D;
        }

        protected override void DrawCustomInspector()
        {
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }

            // Pulls the current component values before drawing so the fields show what is stored
            // now.
            serializedObject.Update();

            using (var change = new EditorGUI.ChangeCheckScope())
            {
                DrawShowProperty();
                DrawTextProperty();
                DrawScenePreviewProperty();
                DrawFontSizeProperty();
                DrawTextureSizeProperty();
                DrawTextAlignmentProperty();
                DrawTextColorProperty();
                DrawWrapTextProperty();
                DrawLookAtCameraProperty();
                DrawAlphaBlendingProperty();
                DrawAdvancedOptions();
                
                if (change.changed)
                {
                    serializedObject.ApplyModifiedProperties();
                    // The preview follows the local toggle, which DrawScenePreviewProperty forces
                    // off when the target's scene has no root objects.
                    if (_showScenePreview)
                    {
                        _helper.CreateScenePreview();
                    }
                    else
                    {
                        _helper.DestroyScenePreview();
                    }
                }
            }
        }
        private void DrawShowProperty()
        {
            VKCEditorUIHelper.DrawPropertyRelative(_textPlane, "_show", "HEOPlane_Show");
        }
        
        private void DrawTextProperty()
        {
            EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOTextPlane_Text"));

            var textProp = _textPlane.FindPropertyRelative("_text");
            var lineHeight = GUI.skin.textArea.lineHeight;
            // Height is one line per text line plus one spare, then clamped to 50..200; with a
            // line height of 15, three lines give 3*15+15 = 60, while an empty string still counts
            // as one line and gives 30, raised to 50.
            var textAreaHeight = (int)(Mathf.Max(1, textProp.stringValue.Split('\n').Length) * lineHeight + lineHeight);
            textAreaHeight = textAreaHeight < 50 ? 50 : textAreaHeight;
            textAreaHeight = 200 < textAreaHeight ? 200 : textAreaHeight;

            // Fixed-height scroll view around the text area, so long text scrolls instead of
            // stretching the inspector past 200.
            using var scrollScope = new EditorGUILayout.ScrollViewScope(_scrollPosition, GUILayout.Height(textAreaHeight));
            textProp.stringValue = EditorGUILayout.TextArea(
                textProp.stringValue,
                GUILayout.ExpandHeight(true)
            );
            _scrollPosition = scrollScope.scrollPosition;
        }

        private void DrawScenePreviewProperty()
        {
            var scenePreviewLabel = TranslationDatabase.GetTranslation("HEOPlane_Preview");
            // A target whose scene has no root objects counts as a prefab; with no HEOTextPlane
            // target the comparison against null is false and the toggle stays enabled.
            bool isPrefab = ((target as HEOTextPlane)?.gameObject.scene.rootCount == 0);
            using (new EditorGUI.DisabledScope(isPrefab))
            {
                if (isPrefab)
                {
                    // Forcing the value off before drawing means the disabled toggle always reads
                    // false, and the apply step then removes any preview.
                    _showScenePreview = false;
                }
                _showScenePreview = EditorGUILayout.Toggle(scenePreviewLabel, _showScenePreview);
            }
        }

        private void DrawFontSizeProperty()
        {
            VKCEditorUIHelper.DrawPropertyRelative(_textPlane, "_fontsize", "HEOTextPlane_FontSize");
        }

        private void DrawTextureSizeProperty()
        {
            // Texture size and colour are read from the component itself rather than from inside
            // _textPlane, so they are drawn from serializedObject.
            VKCEditorUIHelper.DrawProperty(serializedObject, "_texturesize", "HEOTextPlane_TextureSize");
        }

        private void DrawTextAlignmentProperty()
        {
            // alignment
            var horizontalAlignment = _textPlane.FindPropertyRelative("_horizontalToolbar");
            var verticalAlignment = _textPlane.FindPropertyRelative("_verticalToolbar");
            var alignment = _textPlane.FindPropertyRelative("_alignment");
            using (new EditorGUILayout.HorizontalScope())
            {
                EditorGUILayout.PrefixLabel(TranslationDatabase.GetTranslation("HEOTextPlane_TextAlignment"));
                // The toolbar index follows icon order: 0 left, 1 center, 2 right; the vertical
                // toolbar below uses 0 top, 1 center, 2 bottom.
                horizontalAlignment.intValue = GUILayout.Toolbar(horizontalAlignment.intValue,
                    new[]
                    {
                        new GUIContent(_alignHorizontalLeftIcon),
                        new GUIContent(_alignHorizontalCenterIcon),
                        new GUIContent(_alignHorizontalRightIcon),
                    }, GUILayout.Width(80), GUILayout.Height(15));

                verticalAlignment.intValue = GUILayout.Toolbar(verticalAlignment.intValue,
                    new[]
                    {
                        new GUIContent(_alignVerticalTopIcon),
                        new GUIContent(_alignVerticalCenterIcon),
                        new GUIContent(_alignVerticalBottomIcon),
                    }, GUILayout.Width(80), GUILayout.Height(15));
                EditorGUILayout.Space(20);
            }

            // Alignment is worked out again from both toolbars on every draw. For example,
            // toolbars (2,0) give RT.
            alignment.enumValueIndex = (int)GetAlignmentFromToolbars(horizontalAlignment.intValue, verticalAlignment.intValue);
        }

        private void DrawTextColorProperty()
        {
            VKCEditorUIHelper.DrawProperty(serializedObject, "_color", "HEOTextPlane_Color");
        }

        private void DrawWrapTextProperty()
        {
            VKCEditorUIHelper.DrawPropertyRelative(_textPlane, "_overflowwrap", "HEOTextPlane_OverflowWrap");
        }

        private void DrawLookAtCameraProperty()
        {
            VKCEditorUIHelper.DrawPropertyRelative(_textPlane, "_lookatcamera", "HEOTextPlane_LookAtCamera");
        }

        private void DrawAlphaBlendingProperty()
        {
            VKCEditorUIHelper.DrawPropertyRelative(_textPlane, "_alphablending", "HEOPlane_AlphaBlending");
        }

        private void DrawAdvancedOptions()
        {
            var advancedFold = serializedObject.FindProperty("_isAdvancedFoldout");
            // The old value is cached so the immediate apply below happens only when the user
            // actually flips the foldout.
            var cachedBool = advancedFold.boolValue;
            var newFold = EditorGUILayout.Foldout(cachedBool, TranslationDatabase.GetTranslation("HEOTextPlane_Advanced"));
            if (newFold != cachedBool)
            {
                // updated immediately so that providing modifier effect
                advancedFold.boolValue = newFold;
                // Applied here at once, so the stored open state does not wait on the outer change
                // check.
                serializedObject.ApplyModifiedProperties();
            }

            if (advancedFold.boolValue)
            {
                // Indents the advanced fields and the override list one level; the decrement below
                // must stay paired with this increment.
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

        private void DrawAutoLoadingProperty()
        {
            VKCEditorUIHelper.DrawPropertyRelative(_textPlane, "_autoloading", "HEOObject_AutoLoading");
        }

        private void DrawClickableProperty()
        {
            VKCEditorUIHelper.DrawPropertyRelative(_textPlane, "clickable", "HEOObject_Clickable");
        }

        private void DrawCharaSpaceProperty()
        {
            VKCEditorUIHelper.DrawPropertyRelative(_textPlane, "_charaspace", "HEOTextPlane_CharaSpace");
        }

        private void DrawLineSpaceProperty()
        {
            VKCEditorUIHelper.DrawPropertyRelative(_textPlane, "_linespace", "HEOTextPlane_LineSpace");
        }

        private void DrawZBiasProperty()
        {
            VKCEditorUIHelper.DrawPropertyRelative(_textPlane, "_zbias", "HEOPlane_ZBias");
        }

        private void DrawShowPhotoModeProperty()
        {
            VKCEditorUIHelper.DrawPropertyRelative(_textPlane, "_showphotomode", "HEOTextPlane_ShowPhotoMode");
        }

        private void DrawPriorityProperty()
        {
            // Same 0-or-more clamp on priority as the HEOSpot inspector uses.
            VKCEditorUIHelper.DrawLimitedIntProperty(serializedObject, "_Priority", "HEOItem_Priority",
                min: 0, max: int.MaxValue);
        }

        /// <summary>
        /// Draws one override row: the element's text field fills the row rect supplied by the list
        /// and carries a translated label.
        /// </summary>
        private void DrawElement(Rect rect, int index, bool isActive, bool isFocused)
        {
            var rectForText = rect;
            rect.height = 20f;
            // The element is looked up by index on each call, so rows stay in step after
            // reordering or removal.
            var element = _textPlane.FindPropertyRelative("_overrides").GetArrayElementAtIndex(index);

            var property = element.FindPropertyRelative("text");
            var label = TranslationDatabase.GetTranslation("HEOTextPlane_Override_Text");
            property.stringValue = EditorGUI.TextField(rectForText, label, property.stringValue);
        }
        
        private void DrawNoneElement(Rect rect)
        {
            var label = TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty");
            EditorGUI.LabelField(rect,label);
        }


        /// <summary>
        /// Combines the two toolbar indices into one of nine TextAlignment values, horizontal
        /// choosing L, C or R and vertical choosing T, M or B; for example (1,2) gives CB. Any
        /// index outside 0..2 throws.
        /// </summary>
        private TextAlignment GetAlignmentFromToolbars(int horizontal, int vertical)
        {
            return horizontal switch
            {
                0 => vertical switch
                {
                    0 => TextAlignment.LT,
                    1 => TextAlignment.LM,
                    2 => TextAlignment.LB,
                    _ => throw new Exception("Unexpected vertical toolbar index")
                },
                1 => vertical switch
                {
                    0 => TextAlignment.CT,
                    1 => TextAlignment.CM,
                    2 => TextAlignment.CB,
                    _ => throw new Exception("Unexpected vertical toolbar index")
                },
                2 => vertical switch
                {
                    0 => TextAlignment.RT,
                    1 => TextAlignment.RM,
                    2 => TextAlignment.RB,
                    _ => throw new Exception("Unexpected vertical toolbar index")
                },
                _ => throw new Exception("Unexpected horizontal toolbar index")
            };
        }
    }
}
