/*
 * Shows an inspector for HEOPlane components once the login check passes. It covers show, Japanese
 * and English textures, a scene preview toggle, and rendering flags. An advanced foldout adds
 * autoloading, clickable, priority, photo mode and a reorderable list of material/texture
 * overrides. OnEnable builds the list and a ScenePreviewHelper. Each pass refreshes
 * serializedObject and draws everything inside a change check; on a change it applies the edits,
 * then creates or destroys the scene preview according to the toggle. Every pass ends by copying
 * each target's position, Euler rotation and local scale into its "_plane" arrays.
 */
using System.Linq;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(HEOPlane))]
    [CanEditMultipleObjects]
    public class HEOPlaneEditor : CustomBaseEditor
    {
        /// <summary>
        /// Holds the serialized "_plane" field, whose relative children carry most of the settings
        /// drawn here.
        /// </summary>
        private SerializedProperty _plane;
        private ReorderableList _reorderableList;
        private ScenePreviewHelper<HEOPlane> _helper;
        /// <summary>
        /// The preview toggle's state. It starts from the helper's Show value and only has an
        /// effect in a pass where some control changed.
        /// </summary>
        private bool _showScenePreview;

        protected override string ComponentTitle => TranslationDatabase.GetTranslation("HEOPlane_Title");
        protected override string HelpButtonURL_Path => "VKCComponents/VKCItemPlane";
        protected override bool IsCloneButtonVisible => true;

        private void OnEnable()
        {
            _plane = serializedObject.FindProperty("_plane");

            // The list edits the "overrides" array inside _plane through the editor's own
            // serializedObject, so its edits are applied together with the other fields.
            SerializedProperty listProperty = _plane.FindPropertyRelative("overrides");
            // Captured once at enable, so the header keeps this text until the editor is enabled
            // again.
            string headerLabel = TranslationDatabase.GetTranslation("Overrides_List_Header");

            _reorderableList = new ReorderableList(serializedObject, listProperty)
            {
                elementHeight = 20,
                elementHeightCallback = (index) =>
                {
                    // 80 covers the 20-high name row plus the 60-high texture field that
                    // DrawElement stacks, and the two spacings give room around them. With a
                    // spacing of 2, each element is 84 high, which overrides the fixed
                    // elementHeight above.
                    return 80 + EditorGUIUtility.standardVerticalSpacing * 2;
                },

                drawElementCallback = DrawElement,

                drawNoneElementCallback = DrawNoneElement,

                drawHeaderCallback = (Rect rect) =>
                {
                    EditorGUI.LabelField(rect, headerLabel);
                }
            };

            _helper = new ScenePreviewHelper<HEOPlane>(serializedObject);
            _showScenePreview = _helper.Show;
        }

        protected override void DrawCustomInspector()
        {
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }

            // Reloads the serialized copy from the components before drawing, so values changed
            // outside this inspector show up.
            serializedObject.Update();

            using (var changed = new EditorGUI.ChangeCheckScope())
            {
                DrawShowProperty();
                DrawTextureProperty();
                DrawPreview();
                DrawLookAtCameraProperty();
                DrawAlphaBlendingProperty();
                DrawZBiasProperty();
                DrawDoublesideProperty();

                DrawAdvancedOptions();

                if (changed.changed)
                {
                    serializedObject.ApplyModifiedProperties();

                    // The preview is created or destroyed only in a pass with a detected change;
                    // the toggle sits inside the scope, so flipping it counts as one.
                    if (_showScenePreview)
                    {
                        _helper.CreateScenePreview();
                    }
                    else
                    {
                        _helper.DestroyScenePreview();
                    }
                }
                // Runs on every pass, outside the changed branch, so transforms are copied even
                // when nothing was edited.
                SyncTransforms();
            }
        }

        private void DrawShowProperty()
        {
            VKCEditorUIHelper.DrawPropertyRelative(_plane, "show", "HEOPlane_Show");
        }

        private void DrawTextureProperty()
        {
            // Both texture fields are top-level on the component, not under _plane.
            var textureInJP = serializedObject.FindProperty("textureInJP");
            var textureInEN = serializedObject.FindProperty("textureInEN");
            string textureJP_Label = TranslationDatabase.GetTranslation("HEOPlane_TextureInJP");
            string textureEN_Label = TranslationDatabase.GetTranslation("HEOPlane_TextureInEN");

            // allowSceneObjects is false, so only Texture2D assets can be assigned.
            textureInJP.objectReferenceValue = EditorGUILayout.ObjectField(textureJP_Label, textureInJP.objectReferenceValue,
                                                                           typeof(Texture2D), false);

            textureInEN.objectReferenceValue = EditorGUILayout.ObjectField(textureEN_Label, textureInEN.objectReferenceValue,
                                                                           typeof(Texture2D), false);
        }

        private void DrawLookAtCameraProperty()
        {
            VKCEditorUIHelper.DrawPropertyRelative(_plane, "lookatcamera", "HEOPlane_LookAtCamera");
        }

        private void DrawAlphaBlendingProperty()
        {
            VKCEditorUIHelper.DrawPropertyRelative(_plane, "alphablending", "HEOPlane_AlphaBlending");
        }

        private void DrawZBiasProperty()
        {
            VKCEditorUIHelper.DrawPropertyRelative(_plane, "zbias", "HEOPlane_ZBias");
        }

        private void DrawDoublesideProperty()
        {
            VKCEditorUIHelper.DrawPropertyRelative(_plane, "doubleside", "HEOPlane_DoubleSide");
        }

        private void DrawAdvancedOptions()
        {
            var isAdvancedFoldout = serializedObject.FindProperty("_isAdvancedFoldout");
            string advancedLabel = TranslationDatabase.GetTranslation("HEOTextPlane_Advanced");

            // Draw foldout for advanced settings.
            if (isAdvancedFoldout.boolValue = EditorGUILayout.Foldout(isAdvancedFoldout.boolValue, advancedLabel))
            {
                EditorGUI.indentLevel++;

                DrawAutoLoadingProperty();
                DrawClickableProperty();
                DrawPriorityProperty();
                DrawShowPhotoModeProperty();

                // The overrides list is only drawn while the advanced foldout is open.
                _reorderableList.DoLayoutList();
                EditorGUI.indentLevel--;
            }
        }

        private void DrawAutoLoadingProperty()
        {
            VKCEditorUIHelper.DrawPropertyRelative(_plane, "autoloading", "HEOObject_AutoLoading");
        }

        private void DrawClickableProperty()
        {
            VKCEditorUIHelper.DrawPropertyRelative(_plane, "clickable", "HEOObject_Clickable");
        }

        private void DrawPriorityProperty()
        {
            // Clamps the top-level "_Priority" to the range 0 to int.MaxValue.
            VKCEditorUIHelper.DrawLimitedIntProperty(serializedObject, "_Priority", "HEOItem_Priority", 0, int.MaxValue);
        }

        private void DrawShowPhotoModeProperty()
        {
            VKCEditorUIHelper.DrawPropertyRelative(_plane, "showphotomode", "HEOItem_ShowPhotoMode");
        }


        /// <summary>
        /// Draws each element in the list.
        /// </summary>
        /// <param name="rect">The rectangle to draw the element in.</param>
        /// <param name="index">The index of the element.</param>
        /// <param name="isActive">Whether the element is active.</param>
        /// <param name="isFocused">Whether the element is focused.</param>
        private void DrawElement(Rect rect, int index, bool isActive, bool isFocused)
        {
            // Lays out a 20-high name field, one spacing, then a 60-high texture field. With
            // rect.y = 100 and a spacing of 2, the texture field starts at y = 122.
            Rect materialRect = rect;
            materialRect.height = 20;

            string materialLabel = TranslationDatabase.GetTranslation("HEOPlane_Override_Material");
            // Looks up the overrides array on every call and takes the element at the list index.
            var element = _plane.FindPropertyRelative("overrides").GetArrayElementAtIndex(index);

            var material = element.FindPropertyRelative("materialname");
            material.stringValue = EditorGUI.TextField(materialRect, materialLabel, material.stringValue);

            Rect textureRect = rect;
            textureRect.y += materialRect.height + EditorGUIUtility.standardVerticalSpacing;
            textureRect.height = 60;

            string textureLabel = TranslationDatabase.GetTranslation("HEOPlane_Override_Textuer");
            var texture = element.FindPropertyRelative("texture");

            texture.objectReferenceValue = EditorGUI.ObjectField(textureRect, textureLabel, texture.objectReferenceValue, typeof(Texture2D), false);
        }


        /// <summary>
        /// Draws an element in the list when the list is empty.
        /// </summary>
        /// <param name="rect">The rectangle to draw the element in.</param>
        private void DrawNoneElement(Rect rect)
        {
            string noneElementLabel = TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty");
            EditorGUI.LabelField(rect, noneElementLabel);
        }

        /// <summary>
        /// Each plane gets its own SerializedObject so it receives its own transform. The pos,
        /// rotate and scale arrays each need at least three elements.
        /// </summary>
        private void SyncTransforms()
        {
            foreach (var item in targets.OfType<HEOPlane>())
            {
                var so = new SerializedObject(item);
                var serializedProperty = so.FindProperty("_plane");
                SetVector3PropertyRelative(serializedProperty, "pos", item.transform.position);
                SetVector3PropertyRelative(serializedProperty, "rotate", item.transform.eulerAngles);
                SetVector3PropertyRelative(serializedProperty, "scale", item.transform.localScale);
                so.ApplyModifiedProperties();
            }
        }

        private static void SetVector3PropertyRelative(SerializedProperty serializedProperty,
                                                       string propertyName, Vector3 transform)
        {
            // Only the values are set; applying them is left to the caller.
            var posRelative = serializedProperty.FindPropertyRelative(propertyName);
            posRelative.GetArrayElementAtIndex(0).floatValue = transform.x;
            posRelative.GetArrayElementAtIndex(1).floatValue = transform.y;
            posRelative.GetArrayElementAtIndex(2).floatValue = transform.z;
        }

        /// <summary>
        /// Called by HEOPlane through reflection before a build: takes the preview down and marks
        /// it to be shown again.
        /// </summary>
        public void PreivewHide()
        {
            var plane = (HEOPlane)target;
            // Reshow is set before the preview is torn down, so PreviewReshow knows afterwards to
            // rebuild it.
            plane.Reshow = true;
            ((ALVERIX.SolvaZo.Components.IScenePreviewHandler)plane).DestroyScenePreview();
        }

        /// <summary>
        /// Called by HEOPlane through reflection after a build and when play mode starts: shows the
        /// preview again when it was marked.
        /// </summary>
        public void PreviewReshow()
        {
            var plane = (HEOPlane)target;
            // Does nothing unless an earlier hide set the mark. Clearing it before rebuilding
            // means repeated calls rebuild only once.
            if (!plane.Reshow) return;
            plane.Reshow = false;
            ((ALVERIX.SolvaZo.Components.IScenePreviewHandler)plane).CreateScenePreviewIfNeeded();
        }

        private void DrawPreview()
        {
            // The toggle is greyed out whenever the plane's scene reports no root objects.
            bool isDisabled = ((HEOPlane)serializedObject.targetObject).gameObject.scene.rootCount == 0;
            // The using declaration keeps the disabled scope open until the method ends, so it
            // covers the toggle below.
            using var disabled = new EditorGUI.DisabledScope(isDisabled);

            if (isDisabled)
            {
                // Forcing the toggle off means the next detected change destroys the preview
                // instead of creating it.
                _showScenePreview = false;
            }
            string previewLabel = TranslationDatabase.GetTranslation("HEOPlane_Preview");
            _showScenePreview = EditorGUILayout.Toggle(previewLabel, _showScenePreview);
        }
    }
}
