/*
 * Draws the inspector for HEOMirror components and manages their live mirror previews in the Scene
 * view. Previews are built for each target whose ScenePreview flag is set. Every editor tick they
 * are updated from the last active Scene view camera. They are torn down before play mode starts
 * and rebuilt on return to edit mode. Toggling ScenePreview in the inspector creates or destroys
 * them straight away.
 */
using System.Linq;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CanEditMultipleObjects, CustomEditor(typeof(heliodor.HEOMirror))]
    public class HEOMirrorEditor : CustomBaseEditor
    {
        private FileManagement.ScenePreviewMirror _preview = new FileManagement.ScenePreviewMirror();

        protected override string ComponentTitle => TranslationDatabase.GetTranslation("HEOMirror_Title");
        protected override string HelpButtonURL_Path => "VKCComponents/VKCNodeMirror";
        protected override bool IsFooterButtonVisible => false;

        /// <summary>
        /// Subscribes to editor events. OnDisable removes both handlers, so they do not outlive the
        /// inspector.
        /// </summary>
        private void OnEnable()
        {
            EditorApplication.update += EditorUpdate;
            EditorApplication.playModeStateChanged += OnPlayModeStateChanged;
            
            CreatePreview();
        }

        private void OnDisable()
        {
            EditorApplication.update -= EditorUpdate;
            EditorApplication.playModeStateChanged -= OnPlayModeStateChanged;

            _preview.DestroyPreview(targets);
        }

        private void CreatePreview()
        {
            if (Application.isPlaying)
            {
                return;
            }

            // Reads each target's ScenePreview flag through its own SerializedObject and keeps the
            // target's index. A preview is then created only for the flagged targets, using the
            // last active Scene view camera.
            targets.Select(x => new SerializedObject(x))
                .Select(x => x.FindProperty("ScenePreview").boolValue)
                .ToArray()
                .Select((flag, index) => (flag, index))
                .Where(x => x.flag)
                .ToList()
                .ForEach(x =>
                {
                    var sceneview = SceneView.lastActiveSceneView;
                    var camera = sceneview.camera;
                    _preview.CreatePreview(camera, targets[x.index]);
                });
        }
        
        /// <summary>
        /// Runs every editor tick while the inspector is open. It skips play mode and any moment
        /// when no Scene view exists.
        /// </summary>
        private void EditorUpdate()
        {
            if (Application.isPlaying)
            {
                return;
            }
            
            var sceneview = SceneView.lastActiveSceneView;
            if (sceneview == null)
            {
                return;
            }
            var camera = sceneview.camera;
            _preview.UpdatePreviews(camera);
        }
        
        private void OnPlayModeStateChanged(PlayModeStateChange state)
        {
            // Previews are destroyed when leaving edit mode and built again once edit mode is
            // entered.
            if (state == PlayModeStateChange.EnteredEditMode) 
            {
                CreatePreview();
            }
            else if (state == PlayModeStateChange.ExitingEditMode) 
            {
                _preview.DestroyPreview(targets);
            }
        }

        protected override void DrawCustomInspector()
        {
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }

            serializedObject.Update();
            
            using (var cs = new EditorGUI.ChangeCheckScope())
            {
                var enableMirrorText = new GUIContent(TranslationDatabase.GetTranslation("HEOMirror_EnableMirror"));
                EditorGUILayout.PropertyField(serializedObject.FindProperty("enableMirror"), enableMirrorText);
                
                var scenePreviewText = new GUIContent(TranslationDatabase.GetTranslation("HEOPlane_Preview"));
                var scenePreviewProp = serializedObject.FindProperty("ScenePreview");
                EditorGUILayout.PropertyField(scenePreviewProp, scenePreviewText);
                // A change to either property triggers the update. Previews follow the new
                // ScenePreview value for all targets, and then the edits are applied to the
                // components.
                if (cs.changed)
                {
                    if (scenePreviewProp.boolValue)
                    {
                        _preview.CreatePreview(SceneView.lastActiveSceneView.camera, targets);
                    }
                    else
                    {
                        _preview.DestroyPreview(targets);
                    }
                    serializedObject.ApplyModifiedProperties();
                }
            }
        }
    }
}
