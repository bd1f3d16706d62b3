/*
 * Gives `HRMImporter` assets a custom inspector with an interactive 3D preview of the imported
 * model. Polling from `HasPreviewGUI` starts an async load through `HEOPreview`, and the result is
 * placed in a `PreviewRenderUtility` scene. `Drag2D` turns mouse drags and scroll into orbit
 * angles and zoom held in `_drag`, or into a middle-button pan stored in `_offset`. `OnPreviewGUI`
 * rebuilds the camera from `_drag` on every repaint. The utility is created in `OnEnable` before
 * any load uses it, and it is torn down with the preview and model in `OnDisable`.
 */
using System;
using System.Threading.Tasks;
using ALVERIX.SolvaZo.FileManagement;
using ALVERIX.SolvaZo.Utilities;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(HRMImporter))]
    public class HRMImporterEditor : UnityEditor.Editor
    {
        private PreviewRenderUtility _previewRenderUtility;
        private GameObject _previewInstance;
        /// <summary>
        /// x and y hold orbit angles in degrees, and z holds zoom, kept within -15..-1 once the
        /// wheel is used.
        /// </summary>
        private Vector3 _drag = Vector3.zero;
        private Vector3 _offset;
        private HEOPreview _preview;
        /// <summary>
        /// Set only while a `ReadHEOFile` await is pending, so repeated polling cannot start
        /// overlapping loads.
        /// </summary>
        private bool _loading;
        public override bool HasPreviewGUI()
        {
            // The load is fire-and-forget: the call returns true immediately and the model appears
            // in a later repaint.
            LoadPreviewObject();
            return true;
        }
        private async Task<bool> LoadPreviewObject()
        {
            // A null result leaves `_previewInstance` empty and `_loading` false, so the next poll
            // retries.
            if (!_previewInstance && !_loading)
            {
                string path = AssetDatabase.GetAssetPath(target);
                // Any earlier `HEOPreview`, for example from a failed attempt, is disposed before
                // a new one replaces it.
                _preview?.Dispose();
                _preview = new HEOPreview();
                _loading = true;
                try
                {
                    _previewInstance = await _preview.ReadHEOFile(path);
                }
                finally
                {
                    // Cleared in `finally` so an exception from the read does not block every
                    // future attempt.
                    _loading = false;
                }
                if(_previewInstance == null) return false;
                _previewInstance.name = "VRM Preview";
                _previewRenderUtility.AddSingleGO(_previewInstance);
                var camera = _previewRenderUtility.camera;
                camera.transform.position = new Vector3(0, 0, -10);
                camera.farClipPlane = 30;
                // Colliders are stripped only after the model has been added to the preview scene.
                _preview.RemoveColliders();
            }

            return true;
        }
        
        
        public override void OnInspectorGUI()
        {
            base.OnInspectorGUI();
        }

        public override void OnPreviewGUI(Rect r, GUIStyle background)
        {
            // Drag handling runs for every event, while rendering is limited to Repaint.
            _drag = Drag2D(_drag, r);
            if (Event.current.type != EventType.Repaint)
            {
                return;
            }

            _previewRenderUtility.BeginPreview(r, background);
            var camera = _previewRenderUtility.camera;
            camera.transform.position = Vector2.zero;
            camera.transform.rotation = Quaternion.Euler(-_drag.y, -_drag.x, 0f);
            // The camera is reset to the origin, rotated by the drag angles, then moved back along
            // its forward axis by 5 minus z and up 0.7 units. For example, z = -1 places it 6
            // units out.
            camera.transform.position = camera.transform.forward * (_drag.z-5) + camera.transform.up * (0.7f);

            camera.Render();
            _previewRenderUtility.EndAndDrawPreview(r);
        }

        public override void OnPreviewSettings()
        {
            if (GUILayout.Button("Reset Camera", EditorStyles.whiteMiniLabel))
            {
                // Resets angles and zoom to zero; the pan offset is kept.
                _drag = Vector2.zero;
            }
        }
        
        public void OnEnable()
        {
            if (_previewRenderUtility == null)
            {
                _previewRenderUtility = new PreviewRenderUtility();
            }
        }
        
        private Vector3 Drag2D(Vector3 scrollPos, Rect position)
            {
                // Holding `hotControl` with this ID keeps delivering drag and mouse-up events
                // after the cursor leaves the preview.
                int id = GUIUtility.GetControlID("Slider".GetHashCode(), FocusType.Passive);
                var evt = Event.current;
                switch (evt.GetTypeForControl(id))
                {
                    case EventType.MouseDown:
                        // Dragging begins only for clicks inside a preview wider than 50 pixels.
                        if (position.Contains(evt.mousePosition)
                            && position.width > 50f)
                        {
                            GUIUtility.hotControl = id;
                            evt.Use();
                            // Lets the cursor wrap at screen edges during a drag.
                            EditorGUIUtility.SetWantsMouseJumping(1);
                        }

                        break;
                    case EventType.MouseUp:
                        if (GUIUtility.hotControl == id)
                            GUIUtility.hotControl = 0;
                        EditorGUIUtility.SetWantsMouseJumping(0);
                        break;
                    case EventType.MouseDrag:
                        if (GUIUtility.hotControl == id)
                        {
                            // Non-middle buttons orbit by delta × 140 ÷ the shorter side, or three
                            // times that with Shift. For example, 20 pixels in a 200-pixel rect
                            // turns the view 14 degrees.
                            if(evt.button != 2){
                                scrollPos -= (Vector3)(evt.delta *
                                             (evt.shift ? 3 : 1) / Mathf.Min(position.width, position.height) * 140.0f);
                                // Pitch is limited to straight up or straight down so the view
                                // cannot flip over.
                                scrollPos.y = Mathf.Clamp(scrollPos.y, -90, 90);
                                evt.Use();
                                GUI.changed = true;    
                            }
                            else
                            {
                                var camera = _previewRenderUtility.camera;
                                var move = evt.delta;
                                // Normalizes zoom from 1..15 into 0..1, giving a pan step between
                                // 0.005 and 0.01 per pixel. For example, z = -15 gives the full
                                // 0.01.
                                var lerpValue = (Mathf.Abs(scrollPos.z) - 1) / (15 - 1);
                                float deltaDistance = Mathf.Lerp(0.005f, 0.01f, lerpValue);
                                // The screen-space drag is converted into camera-relative world
                                // motion, with y flipped because GUI y points down.
                                _offset += camera.transform.TransformVector(new Vector3(move.x, -move.y, 0) * deltaDistance);
                                if (_previewInstance)
                                    _previewInstance.transform.position = _offset;
                                evt.Use();
                            }
                        }

                        break;
                    case EventType.ScrollWheel:
                        // A scroll delta of 3 moves z by about 1, then the clamp keeps it between
                        // -15 and -1.
                        scrollPos.z += evt.delta.y * (0.03333f / 0.1f);
                        scrollPos.z = Mathf.Clamp(scrollPos.z, -15f, -1f);
                        evt.Use();
                        GUI.changed = true;
                        break;
                }
            
                return scrollPos;
            }
        
        public void OnDisable()
        {
            // Teardown is skipped if `OnEnable` never created the utility.
            if (_previewRenderUtility != null)
            {
                _previewRenderUtility.Cleanup();
                _preview?.Dispose();
                DestroyImmediate(_previewInstance);
            }
        }
    }
}
