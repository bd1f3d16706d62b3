/*
 * Shows an interactive 3D preview of an imported HEO asset in the inspector preview pane. The
 * asset file is loaded asynchronously into a preview scene the first time a preview is asked for.
 * After that, mouse input is turned into camera rotation, zoom and panning. OnEnable creates the
 * render utility that loading and drawing both depend on, and OnDisable releases it together with
 * the loaded instance.
 */
using System.Threading.Tasks;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(FileManagement.HEOImporter))]
    public class HEOImporterEditor : UnityEditor.Editor
    {
        private PreviewRenderUtility _previewRenderUtility;
        private GameObject _previewInstance;
        private Vector3 _offset = Vector3.zero;
        private Vector3 _drag = Vector3.zero;

        private FileManagement.HEOPreview _preview;
        private bool _isLoading;

        /// <summary>
        /// The load is started here without being awaited, so it runs in the background. The
        /// preview stays empty until the instance arrives.
        /// </summary>
        public override bool HasPreviewGUI()
        {
            LoadPreviewObject();
            return true;
        }

        /// <summary>
        /// Unity's object-to-bool conversion treats a missing or destroyed instance as false, and
        /// _isLoading stops a second read from starting while one is still pending. Returns false
        /// only when the read gave no object.
        /// </summary>
        private async Task<bool> LoadPreviewObject()
        {
            if (_previewInstance == false && !_isLoading)
            {
                _preview = new FileManagement.HEOPreview();
                var path = AssetDatabase.GetAssetPath(target);
                _isLoading = true;
                _previewInstance = await _preview.ReadHEOFile(path);
                _isLoading = false;

                if (_previewInstance == null)
                {
                    return false;
                }

                _previewInstance.name = "HEO Preview";
                _previewRenderUtility.AddSingleGO(_previewInstance);

                var cam = _previewRenderUtility.camera;
                // This starting camera placement is replaced on every repaint by the orbit
                // position worked out in OnPreviewGUI.
                cam.transform.position = new Vector3(0f, 0f, -10f);
                cam.farClipPlane = 30; 

                _preview.RemoveColliders();
            }

            return true;
        }

        public override void OnInspectorGUI()
        {
            base.OnInspectorGUI();
        }

        /// <summary>
        /// Input is handled on every event, but rendering happens only on Repaint.
        /// </summary>
        public override void OnPreviewGUI(Rect r, GUIStyle background)
        {
            _drag = Drag2D(_drag, r);
            if (Event.current.type == EventType.Repaint)
            {
                _previewRenderUtility.BeginPreview(r, background);

                var cam = _previewRenderUtility.camera;
                cam.transform.position = Vector2.zero;
                cam.transform.rotation = Quaternion.Euler(-_drag.y, -_drag.x, 0f);
                // The camera orbits the origin at distance 5 minus z along its forward axis,
                // raised 0.7 units. At the clamped range of z from -15 to -1, that distance runs
                // from 20 down to 6.
                cam.transform.position = cam.transform.forward * (_drag.z - 5) + cam.transform.up * 0.7f;

                cam.Render();

                _previewRenderUtility.EndAndDrawPreview(r);
            }
        }

        public override void OnPreviewSettings()
        {
            if (GUILayout.Button("Reset Camera", EditorStyles.whiteMiniLabel))
            {
                _drag = Vector2.zero;
                _offset = Vector3.zero;
            }
        }

        public void OnEnable()
        {
            if (_previewRenderUtility == null)
            {
                _previewRenderUtility = new PreviewRenderUtility();
            }
        }
        
        public void OnDisable()
        {
            if (_previewRenderUtility != null)
            {
                _previewRenderUtility.Cleanup();
                // A preview may not have been loaded, because _preview is created only in
                // LoadPreviewObject.
                _preview?.Dispose();
                DestroyImmediate(_previewInstance);
            }
        }

        /// <summary>
        /// Stores the orbit state in a Vector3: x is yaw, y is pitch and z is zoom. Middle-button
        /// drags pan the preview instance instead of rotating the camera.
        /// </summary>
        private Vector3 Drag2D(Vector3 scrollPos, Rect position)
        {
            int controlId = GUIUtility.GetControlID("Slider".GetHashCode(), FocusType.Passive);
            Event evt = Event.current;
            switch (evt.GetTypeForControl(controlId))
            {
                case EventType.MouseDown:
                    // Dragging begins only inside the preview rect and only when the preview is
                    // wider than 50 pixels. It then takes hot control and turns on mouse wrapping
                    // at screen edges.
                    if( position.Contains(evt.mousePosition) && position.width > 50f )
                    {
                        GUIUtility.hotControl = controlId;
                        evt.Use();
                        EditorGUIUtility.SetWantsMouseJumping (1);
                    }
                    break;
                case EventType.MouseUp:
                    if (GUIUtility.hotControl == controlId)
                    {
                        GUIUtility.hotControl = 0;
                    }
                    EditorGUIUtility.SetWantsMouseJumping(0);
                    break;
                
                case EventType.MouseDrag:
                    if (GUIUtility.hotControl == controlId)
                    {
                        if (evt.button != 2)
                        {
                            // Rotation scales with the drag relative to the smaller side of the
                            // preview, and holding Shift triples it. For example, a 10-pixel drag
                            // in a 200-pixel-high preview turns 7 degrees. Pitch is clamped to
                            // plus or minus 90 degrees.
                            scrollPos -= (Vector3)(evt.delta * (evt.shift ? 3 : 1) / Mathf.Min(position.width, position.height) * 140.0f);
                            scrollPos.y = Mathf.Clamp(scrollPos.y, -90, 90);
                            evt.Use();
                            GUI.changed = true;
                        }
                        else
                        {
                            Camera cam = _previewRenderUtility.camera;
                            Vector2 drag = evt.delta;
                            // deep maps zoom from -1 to -15 onto 0 to 1, so panning moves farther
                            // per pixel when zoomed out. At z = -8, deep is 0.5 and the factor is
                            // 0.0075.
                            var deep = (Mathf.Abs(scrollPos.z) - 1) / 14f;
                            var zoomValue = Mathf.Lerp(0.005f, 0.01f, deep);
                            _offset += cam.transform.TransformVector(new Vector3(drag.x,-drag.y, 0) * zoomValue);
                            if (_previewInstance != null)
                            {
                                _previewInstance.transform.position = _offset;
                            }
                            evt.Use();
                        }
                    }
                    break;
                case EventType.ScrollWheel:
                    // Each scroll step changes zoom by about a third of the wheel delta, and the
                    // result is clamped between -15 and -1.
                    scrollPos.z += evt.delta.y * 0.3333f;
                    scrollPos.z = Mathf.Clamp(scrollPos.z, -15, -1);
                    evt.Use();
                    GUI.changed = true;
                    break;
            }
            return scrollPos;
        }
    }
}
