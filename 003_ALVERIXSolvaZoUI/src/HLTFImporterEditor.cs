/*
 * Gives `HLTFImporter` assets a custom inspector with a 3D preview that can be orbited, zoomed and
 * panned. The first time Unity asks whether a preview exists, the model is loaded asynchronously
 * from the asset's path through an `HEOPreview`. The loaded model is then placed in a
 * `PreviewRenderUtility` scene, whose camera is rebuilt on every repaint from the `_drag` vector.
 * `Drag2D` turns mouse input either into that vector or into a pan offset applied to the model.
 * The render utility must exist (created in `OnEnable`) before the load finishes, and `OnDisable`
 * releases the utility, the preview and the loaded object.
 */
using System;
using System.Threading.Tasks;
using ALVERIX.SolvaZo.FileManagement;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(HLTFImporter))]
    public class HLTFImporterEditor : UnityEditor.Editor
    {
        private PreviewRenderUtility _previewRenderUtility;
        private GameObject _previewInstance;
        /// <summary>
        /// x and y are orbit angles in degrees, and y is clamped to -90..90 while dragging. z is a
        /// zoom term that the scroll wheel keeps within -15..-1; it starts at 0 until the first
        /// scroll.
        /// </summary>
        private Vector3 _drag = Vector3.zero;
        /// <summary>
        /// Accumulated pan position, written to the preview model on middle-button drags.
        /// </summary>
        private Vector3 _offset;
        private HEOPreview _preview;
        /// <summary>
        /// Stops a second load from starting while an await is still pending, since Unity calls
        /// `HasPreviewGUI` repeatedly.
        /// </summary>
        private bool _loading;
        public override bool HasPreviewGUI()
        {
            // The returned task is not awaited, so the preview reports as available at once and
            // renders an empty scene until the model arrives.
            LoadPreviewObject();
            return true;
        }
        
        private async Task<bool> LoadPreviewObject()
        {
            // A load that returns null leaves both checks open, so the next `HasPreviewGUI` call
            // tries again.
            if (!_previewInstance && !_loading)
            {
                _loading = true;
                _preview = new HEOPreview();
                string path = AssetDatabase.GetAssetPath(target);
                try
                {
                    _previewInstance = await _preview.ReadHEOFile(path);
                }
                finally
                {
                    // Runs even if `ReadHEOFile` throws, so a later call can retry instead of
                    // being blocked.
                    _loading = false;
                }
                if(_previewInstance == null) return false;
                _previewInstance.name = "VRM Preview";
                _previewRenderUtility.AddSingleGO(_previewInstance);
                var camera = _previewRenderUtility.camera;
                // This placement only lasts until the next repaint, because `OnPreviewGUI`
                // recomputes the camera pose every frame.
                camera.transform.position = new Vector3(0, 0, -10);
                camera.farClipPlane = 30;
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
            // Input is processed for every event type, but drawing happens only on Repaint.
            _drag = Drag2D(_drag, r);
            if (Event.current.type != EventType.Repaint)
            {
                return;
            }

            _previewRenderUtility.BeginPreview(r, background);
            var camera = _previewRenderUtility.camera;
            camera.transform.position = Vector2.zero;
            camera.transform.rotation = Quaternion.Euler(-_drag.y, -_drag.x, 0f);
            // The camera is rotated about the origin, then pulled back along its view axis by 5
            // minus z and raised 0.7 units. For example, z = -3 puts it 8 units behind the origin.
            camera.transform.position = camera.transform.forward * (_drag.z - 5) + camera.transform.up * 0.7f;

            camera.Render();
            _previewRenderUtility.EndAndDrawPreview(r);
        }

        public override void OnPreviewSettings()
        {
            if (GUILayout.Button("Reset Camera", EditorStyles.whiteMiniLabel))
            {
                // `Vector2.zero` widens to `Vector3.zero`, clearing both angles and zoom;
                // `_offset` and the model position are left as they are.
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
            // While this ID holds `hotControl`, drag and release events keep reaching this control
            // even after the cursor leaves the rect.
            int id = GUIUtility.GetControlID("Slider".GetHashCode(), FocusType.Passive);
            var evt = Event.current;
            switch (evt.GetTypeForControl(id))
            {
                case EventType.MouseDown:
                    // A drag starts only inside the preview and only when it is wider than 50
                    // pixels.
                    if (position.Contains(evt.mousePosition)
                        && position.width > 50f)
                    {
                        GUIUtility.hotControl = id;
                        evt.Use();
                        // Mouse jumping lets the cursor wrap at screen edges so a long orbit is
                        // not cut off.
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
                        // Buttons other than middle orbit the view, scaled by 140 over the rect's
                        // shorter side and tripled with Shift. For example, a 10-pixel drag in a
                        // 100-pixel preview subtracts 14 degrees.
                        if(evt.button != 2){
                            scrollPos -= (Vector3)(evt.delta *
                                         (evt.shift ? 3 : 1) / Mathf.Min(position.width, position.height) * 140.0f);
                            scrollPos.y = Mathf.Clamp(scrollPos.y, -90, 90);
                            evt.Use();
                            GUI.changed = true;    
                        }
                        else
                        {
                            var camera = _previewRenderUtility.camera;
                            var move = evt.delta;
                            // Maps |z| from 1..15 onto 0..1, so pan speed rises from 0.005 to 0.01
                            // units per pixel as the camera moves away. For example, z = -8 gives
                            // 0.5, which is 0.0075.
                            var lerpValue = (Mathf.Abs(scrollPos.z) - 1) / (15 - 1);
                            float deltaDistance = Mathf.Lerp(0.005f, 0.01f, lerpValue);
                            // y is negated because GUI y grows downward, and `TransformVector`
                            // makes the pan follow the camera's current orientation.
                            _offset += camera.transform.TransformVector(new Vector3(move.x, -move.y, 0) * deltaDistance);
                            if (_previewInstance)
                                _previewInstance.transform.position = _offset;
                            evt.Use();
                        }
                    }

                    break;
                case EventType.ScrollWheel:
                    // Each unit of scroll delta adds about 0.333 to z.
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
            if (_previewRenderUtility != null)
            {
                _previewRenderUtility.Cleanup();
                _preview?.Dispose();
                DestroyImmediate(_previewInstance);
            }
        }
    }
}
