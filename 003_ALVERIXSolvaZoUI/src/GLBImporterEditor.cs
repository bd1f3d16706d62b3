/*
 * Adds an interactive 3D preview to the inspector for GLB importer assets. HasPreviewGUI starts an
 * asynchronous load of the asset into a preview scene owned by a PreviewRenderUtility, which
 * OnEnable creates and OnDisable cleans up. OnPreviewGUI passes mouse input through Drag2D into
 * orbit angles and a zoom stored in _drag, then renders the camera on repaint. A middle-button
 * drag pans the loaded object through _offset, and Reset Camera clears the orbit and zoom.
 */
using System.Threading.Tasks;
using ALVERIX.SolvaZo.FileManagement;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(GLBImporter))]
    public class GLBImporterEditor : UnityEditor.Editor
    {
        /// <summary>
        /// x and y are orbit angles in degrees and z is the zoom, kept between -15 and -1 once the
        /// wheel has been used.
        /// </summary>
        private Vector3 _drag = Vector3.zero;
        private PreviewRenderUtility _previewRenderUtility;
        private GameObject _previewInstance;
        private Vector3 _offset;
        private HEOPreview _preview;
        private bool _loading;

        public override bool HasPreviewGUI()
        {
            // The editor calls this repeatedly. The load starts without being awaited, and the
            // guard inside stops it running twice, so the preview is reported as available even
            // while loading.
            LoadPreviewObject();
            return true;
        }

        private async Task<bool> LoadPreviewObject()
        {
           // Returns at once if an object is already loaded or a load is still running.
           if (_previewInstance || _loading)
            {
                return true;
            }
           
           _loading = true;
           var path = AssetDatabase.GetAssetPath(target);
           // Captured so the method can tell whether OnDisable replaced the render utility while
           // the file was being read.
           var renderUtility = _previewRenderUtility;
           _preview?.Dispose();
           _preview = new HEOPreview();
           _previewInstance = await _preview.ReadHEOFile(path);
           _loading = false;
           if (_previewInstance == null)
           {
               return false;
           }
           // A different utility means the old preview scene was cleaned up during the await, so
           // the loaded object is destroyed instead of added.
           if (renderUtility != _previewRenderUtility)
           {
               DestroyImmediate(_previewInstance);
               _previewInstance = null;
               return false;
           }
           _previewInstance.name = "GLB Preview";
           _previewRenderUtility.AddSingleGO(_previewInstance);

           var camera = _previewRenderUtility.camera;
           camera.transform.position = new Vector3(0, 0, -10);
           camera.farClipPlane = 30;
                            
           _preview.RemoveColliders();

           return true;
        }
        
        public override void OnInspectorGUI()
        {
            base.OnInspectorGUI();
        }

        public override void OnPreviewGUI(Rect r, GUIStyle background)
        {
            _drag = Drag2D(_drag, r);
            if(Event.current.type == EventType.Repaint)
            {
                _previewRenderUtility.BeginPreview(r, background);
                var camera = _previewRenderUtility.camera;
                camera.transform.position = Vector2.zero;
                camera.transform.rotation = Quaternion.Euler(-_drag.y, -_drag.x, 0);
                // The camera starts at the origin, takes the negated drag angles, and is then
                // moved along its forward axis by z minus 5 and raised 0.7. At z = -1 it sits 6
                // units out; at z = -15 it sits 20.
                camera.transform.position = camera.transform.forward * (_drag.z - 5) + camera.transform.up * 0.7f;
                camera.Render();
                _previewRenderUtility.EndAndDrawPreview(r);
            }
        }

        public override void OnPreviewSettings()
        {
            if (GUILayout.Button("Reset Camera", EditorStyles.whiteMiniLabel))
            {
                // The Vector2 widens to a Vector3 with z = 0, so the zoom returns to its initial
                // 5-unit distance. The pan offset is left unchanged.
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
            // A passive control ID ties the drag to this preview; after MouseDown, hotControl
            // routes later events to it.
            int controlID = GUIUtility.GetControlID("Slider".GetHashCode(), FocusType.Passive);
            Event current = Event.current;
            switch (current.GetTypeForControl(controlID))
            {
                case EventType.MouseDown:
                    // Only presses inside a preview wider than 50 pixels are captured. Mouse
                    // jumping lets the drag continue past the screen edges.
                    if (position.Contains(current.mousePosition) && position.width > 50.0)
                    {
                        GUIUtility.hotControl = controlID;
                        current.Use();
                        EditorGUIUtility.SetWantsMouseJumping(1);
                    }

                    break;
                case EventType.MouseDrag:
                    if (GUIUtility.hotControl == controlID)
                    {
                        // The middle button pans instead of orbiting.
                        if (current.button == 2)
                        {
                            Camera camera = _previewRenderUtility.camera;
                            Vector2 delta = current.delta;
                            // t maps zoom from -1..-15 onto 0..1, so the pan speed runs from 0.005
                            // to 0.01 units per pixel. At z = -8, t = 0.5 and the speed is 0.0075.
                            float t = (Mathf.Abs(scrollPos.z) - 1f) / 14f;
                            float num = Mathf.Lerp(0.005f, 0.01f, t);
                            // The motion is converted from camera space to world space so the
                            // object follows the cursor at any orbit angle.
                            _offset += camera.transform.TransformVector(new Vector3(delta.x, -delta.y, 0.0f) * num);
                            if (_previewInstance)
                                _previewInstance.transform.position = _offset;
                            current.Use();
                        }
                        else
                        {
                            // Other buttons orbit. The pixel delta is scaled by 140 over the
                            // preview's shorter side and tripled with Shift, so a 30-pixel drag on
                            // a 300-pixel side turns 14 degrees.
                            scrollPos -= (Vector3) (current.delta * (!current.shift ? 1f : 3f)/ Mathf.Min(position.width, position.height) * 140.0f);
                            // Pitch is limited to looking straight up or straight down.
                            scrollPos.y = Mathf.Clamp(scrollPos.y, -90f, 90f);
                            current.Use();
                            GUI.changed = true;
                        }
                    }

                    break;
                case EventType.MouseUp:
                    if (GUIUtility.hotControl == controlID)
                        GUIUtility.hotControl = 0;
                    // Mouse jumping is switched off on every mouse-up, even when another control
                    // held the mouse.
                    EditorGUIUtility.SetWantsMouseJumping(0);
                    break;
                case EventType.ScrollWheel:
                    // Each wheel step moves the zoom by a third of its delta. The clamp keeps the
                    // camera between 6 and 20 units from the origin.
                    scrollPos.z += current.delta.y * 0.3333f;
                    scrollPos.z = Mathf.Clamp(scrollPos.z, -15f, -1f);
                    current.Use();
                    GUI.changed = true;
                    break;
            }

            return scrollPos;
        }
        
        public void OnDisable()
        {
            if (_previewRenderUtility != null)
            {
                // Cleanup frees the preview scene. The field is nulled so a later OnEnable builds
                // a fresh utility and any load still running sees the change.
                _previewRenderUtility.Cleanup();
                _previewRenderUtility = null;
                _preview?.Dispose();
                DestroyImmediate(_previewInstance);
            }
        }
    }
}
