/*
 * Draws the inspector for HEOClickableUI, and shows only a login warning when the user is not
 * logged in. A toolbar sets `enable`; while it is on, the display options for `clickableItems`
 * appear, but only if auto-hide is set. A second toolbar then chooses between a single image with
 * position, rotation and scale, or an animated series of images edited in a reorderable list bound
 * to the `textures` array. OnEnable must run first: it looks up that array and builds the
 * HEOClickableUIPreview that each applied change is reported to. The reorderable list is built
 * lazily, the first time animation mode is drawn.
 */
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CanEditMultipleObjects]
    [CustomEditor(typeof(HEOClickableUI))]
    public class HEOClickableUIEditor : CustomBaseEditor
    {
        protected override string ComponentTitle
        {
            get { return TranslationDatabase.GetTranslation("HEOClickableUI_Title"); }
        }

        protected override string HelpButtonURL_Path
        {
            get { return "VKCComponents/VKCAttributeClickableUI"; }
        }

        protected override bool IsFooterButtonVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Stays null until animation mode is first drawn; after that it keeps editing the
        /// `textures` array found in OnEnable.
        /// </summary>
        private ReorderableList _reorderableList;
        /// <summary>
        /// Looked up once in OnEnable. This is the array the reorderable list edits.
        /// </summary>
        private SerializedProperty _texture;
        /// <summary>
        /// Built from this editor's serializedObject, so it reads the same serialized values that
        /// the inspector writes.
        /// </summary>
        private HEOClickableUIPreview _preview;

        private const string ClickImage = "ClickImages";

        /// <summary>
        /// 編集を終了してInspectorを開いたままだとプレビューが消えるため、
        /// 閉じていても強制的にプレビューを表示する処理
        /// </summary>
        public void ForceShowPreview()
        {
            // Throws if called before OnEnable has created the preview.
            _preview.ForceShow();
        }

        private void OnEnable()
        {
            // FindProperty matches serialized field names, so a renamed field on the component
            // makes this null.
            _texture = serializedObject.FindProperty("textures");
            _preview = new HEOClickableUIPreview(serializedObject);
        }

        protected override void DrawCustomInspector()
        {
            // When not logged in, nothing is read or written.
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }

            using (var scope = new EditorGUI.ChangeCheckScope())
            {
                //シリアライズデータを最新に更新
                serializedObject.Update();
                // When the component is left disabled, nothing else is drawn and this block's
                // apply and preview notification are skipped. The toolbar has already applied its
                // own change.
                if (!DrawEnableToolbar()) return;
                DrawClickableItemsProperty();

                //GUIで値が変更された場合は適用する
                if (scope.changed)
                {
                    serializedObject.ApplyModifiedProperties();
                    // Runs after the apply so the preview reads the updated serialized values.
                    _preview.OnChanged();
                }
            }
        }

        private bool DrawEnableToolbar()
        {
            SerializedProperty enable = serializedObject.FindProperty("enable");
            // Index 0 is the Disable label and index 1 is Enable, so the label array order must
            // match this mapping.
            int index = enable.boolValue ? 1 : 0;
            string[] controlLabel =
            {
                TranslationDatabase.GetTranslation("HEOClickableUI_Disable"),
                TranslationDatabase.GetTranslation("HEOClickableUI_Enable")
            };

            index = GUILayout.Toolbar(index, controlLabel);
            bool toEnable = index == 1;

            // Writes and applies only on a real switch, so an unchanged frame leaves the object
            // untouched.
            if (enable.boolValue != toEnable)
            {
                enable.boolValue = toEnable;
                serializedObject.ApplyModifiedProperties();
            }

            // Returns the value after any switch, so the caller hides or shows the item fields in
            // the same frame.
            return enable.boolValue;
        }

        private void DrawClickableItemsProperty()
        {
            SerializedProperty clickableItems = serializedObject.FindProperty("clickableItems");
            // DrawPropertyRelative hands back the property it drew, which lets its bool decide
            // whether the rest of the options appear.
            SerializedProperty autoHide = VKCEditorUIHelper.DrawPropertyRelative(clickableItems, "_autohide",
                "HEOClickableUI_AutoHide");
            if (!autoHide.boolValue) return;

            VKCEditorUIHelper.DrawPropertyRelative(clickableItems, "_billboard", "HEOClickableUI_Billboard");
            VKCEditorUIHelper.DrawPropertyRelative(clickableItems, "_alphablending", "HEOClickableUI_AlphaBlending");
            VKCEditorUIHelper.DrawPropertyRelative(clickableItems, "_doubleside", "HEOClickableUI_DoubleSide");
            VKCEditorUIHelper.DrawPropertyRelative(clickableItems, "_foregroundrendering",
                "HEOClickableUI_ForegroundRendering");
            VKCEditorUIHelper.DrawPropertyRelative(clickableItems, "_move", "HEOClickableUI_Move");
            VKCEditorUIHelper.DrawPropertyRelative(clickableItems, "_hiddentime", "HEOClickableUI_HiddenTime");
            // Unlike the options above, this one is read from the root object and not from
            // clickableItems.
            VKCEditorUIHelper.DrawProperty(serializedObject, "ScenePreview", "HEOClickableUI_Preview");

            // True selects animation mode: animation speed plus the image list. False selects the
            // single image fields taken from `singleTexture`.
            if (DrawViewModeToolbar(clickableItems))
            {
                VKCEditorUIHelper.DrawPropertyRelative(clickableItems, "_animatespeed", "HEOClickableUI_AnimateSpeed");
                // Built here instead of in OnEnable, so the list exists only once animation mode
                // has been shown.
                if (_reorderableList == null)
                {
                    InitializeReordableList();
                }

                _reorderableList.DoLayoutList();
            }
            else
            {
                SerializedProperty single = serializedObject.FindProperty("singleTexture");
                VKCEditorUIHelper.DrawPropertyRelative(single, "texture", "HEOClickableUI_ImageFile");
                VKCEditorUIHelper.DrawPropertyRelative(single, "pos", "HEOClickableUI_Pos");
                VKCEditorUIHelper.DrawPropertyRelative(single, "rotate", "HEOClickableUI_Rotate");
                VKCEditorUIHelper.DrawPropertyRelative(single, "scale", "HEOClickableUI_Scale");
            }
        }

        private bool DrawViewModeToolbar(SerializedProperty clickableItems)
        {
            // drawAnimationToggle
            SerializedProperty animation = clickableItems.FindPropertyRelative("_animation");
            // Index 0 is single image and index 1 is animation. This mirrors the enable toolbar's
            // mapping.
            int index = animation.boolValue ? 1 : 0;
            string[] controlLabel =
            {
                TranslationDatabase.GetTranslation("HEOClickableUI_SingleImage"),
                TranslationDatabase.GetTranslation("HEOClickableUI_Animation")
            };
            index = GUILayout.Toolbar(index, controlLabel);
            bool isAnimation = index == 1;

            if (animation.boolValue != isAnimation)
            {
                animation.boolValue = isAnimation;
                serializedObject.ApplyModifiedProperties();
            }

            return animation.boolValue;
        }

        private void InitializeReordableList()
        {
            // No remove callback is set, so the list's built-in removal handles deletions.
            _reorderableList = new ReorderableList(serializedObject, _texture)
            {
                drawHeaderCallback = DrawHeader,
                drawElementCallback = DrawElement,
                elementHeightCallback = ElementHeight,
                onAddCallback = OnAdd
            };
        }

        private void DrawHeader(Rect rect)
        {
            EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOClickableUI_AnimationTitle"));
        }

        private void DrawElement(Rect rect, int index, bool isActive, bool isFocused)
        {
            // Each call looks the array up again by name; index comes from the list.
            SerializedProperty element = serializedObject.FindProperty("textures").GetArrayElementAtIndex(index);
            SerializedProperty image = element.FindPropertyRelative("texture");
            SerializedProperty position = element.FindPropertyRelative("pos");
            SerializedProperty rotation = element.FindPropertyRelative("rotate");
            SerializedProperty scale = element.FindPropertyRelative("scale");

            // Stacks five one-line rows: a label and then four fields, each one line lower. For
            // example, with a line height of 18, the scale row starts 72 below rect.y.
            float spacer = EditorGUIUtility.singleLineHeight;
            Rect imageLabelRect = new Rect(rect.x, rect.y, rect.width, spacer);
            Rect imageFieldRect = new Rect(rect.x, rect.y + spacer, rect.width, spacer);
            Rect imagePosRect = new Rect(rect.x, rect.y + spacer * 2, rect.width, spacer);
            Rect imageRotRect = new Rect(rect.x, rect.y + spacer * 3, rect.width, spacer);
            Rect imageScaleRect = new Rect(rect.x, rect.y + spacer * 4, rect.width, spacer);

            EditorGUI.LabelField(imageLabelRect, TranslationDatabase.GetTranslation("HEOClickableUI_Image"));
            EditorGUI.PropertyField(imageFieldRect, image,
                new GUIContent(TranslationDatabase.GetTranslation("HEOClickableUI_ImageFile")));
            EditorGUI.PropertyField(imagePosRect, position,
                new GUIContent(TranslationDatabase.GetTranslation("HEOClickableUI_Pos")));
            EditorGUI.PropertyField(imageRotRect, rotation,
                new GUIContent(TranslationDatabase.GetTranslation("HEOClickableUI_Rotate")));
            EditorGUI.PropertyField(imageScaleRect, scale,
                new GUIContent(TranslationDatabase.GetTranslation("HEOClickableUI_Scale")));
        }

        private void DrawNoneList(Rect rect)
        {
            EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty"));
        }

        private float ElementHeight(int index)
        {
            // Must cover the five rows DrawElement stacks, or an element would overlap the next
            // one.
            return EditorGUIUtility.singleLineHeight * 5;
        }

        private void OnAdd(ReorderableList list)
        {
            // In Unity, growing the array copies the last element into the new slot, so a new
            // entry starts as a duplicate of the previous last entry.
            list.serializedProperty.arraySize += 1;
        }
    }
}
