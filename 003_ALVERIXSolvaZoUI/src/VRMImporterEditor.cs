/*
 * Gives VRMImporter assets an inspector preview: the object read from the asset is added to a
 * PreviewRenderUtility scene and rendered by an orbit camera that the mouse drives. HasPreviewGUI
 * starts the load, and the _loading flag keeps loads to one at a time. Drag2D turns drags and
 * scrolls into _drag angles and zoom, or pans the object through _offset, and OnPreviewGUI
 * rebuilds the camera from _drag on each repaint. OnEnable creates the render utility the load
 * adds to, and OnDisable releases it.
 */
using System.Linq;
using System.Threading.Tasks;
using ALVERIX.SolvaZo.FileManagement;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(VRMImporter))]
        public class VRMImporterEditor : UnityEditor.Editor
        {
            Vector3 _drag = Vector3.zero;

            PreviewRenderUtility _previewRenderUtility;

            GameObject _previewInstance;

            Vector3 _offset;

            HEOPreview _preview;

            bool _loading;

            public override bool HasPreviewGUI()
            {
                // The task is not awaited, so the preview renders without the object until the
                // load completes and a later repaint draws it.
                LoadPreviewObject();
                return true;
            }

            private async Task<bool> LoadPreviewObject()
            {

                // A null result leaves _previewInstance empty, so the next call retries with a new
                // HEOPreview.
                if (!_previewInstance && !_loading)
                {
                    _loading = true;
                    _preview = new HEOPreview();
                    var path = AssetDatabase.GetAssetPath(target);
                    try
                    {
                        _previewInstance = await _preview.ReadHEOFile(path);
                    }
                    finally
                    {
                        // Cleared even when the read throws, so a failed load does not block later
                        // attempts.
                        _loading = false;
                    }
                    if (_previewInstance == null)
                        return false;
                    _previewInstance.name = "VRM Preview";
                    _previewRenderUtility.AddSingleGO(_previewInstance);

                    var cam = _previewRenderUtility.camera;
                    // OnPreviewGUI replaces this position on every repaint. The 30-unit far clip
                    // stays and covers the farthest zoom, which is 20 units out.
                    cam.transform.position = new Vector3(0, 0, -10);
                    cam.farClipPlane = 30f;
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

                _drag = Drag2D(_drag, r);

                if (Event.current.type == EventType.Repaint)
                {
                    _previewRenderUtility.BeginPreview(r, background);
                    var cam = _previewRenderUtility.camera;
                    cam.transform.position = Vector2.zero;
                    cam.transform.rotation = Quaternion.Euler(-_drag.y, -_drag.x, 0f);

                    // The camera backs off along its own forward by 5 minus the zoom: a zero _drag
                    // puts it at (0, 0.7, -5), and z = -15 puts it 20 units from the origin.
                    cam.transform.position = (cam.transform.forward * (_drag.z - 5f)) + (cam.transform.up * 0.7f);

                    cam.Render();
                    _previewRenderUtility.EndAndDrawPreview(r);
                }
            }

            public override void OnPreviewSettings()
            {
                if (GUILayout.Button("Reset Camera", EditorStyles.whiteMiniLabel))
                {
                    // Only the angles and zoom reset; a pan stored in _offset stays on the object.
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
            Vector3 Drag2D(Vector3 scrollPos, Rect position)
            {
                int id = GUIUtility.GetControlID("Slider".GetHashCode(), FocusType.Passive);
                Event evt = Event.current;

                switch (evt.GetTypeForControl(id))
                {
                    case EventType.MouseDown:
                        // Drags start only inside the preview and when it is wider than 50 pixels;
                        // mouse jumping lets a drag continue past the screen edge.
                        if (position.Contains(evt.mousePosition) && position.width > 50f)
                        {
                            GUIUtility.hotControl = id;
                            evt.Use();
                            EditorGUIUtility.SetWantsMouseJumping(1);
                        }
                        break;
                    case EventType.MouseUp:
                        if (GUIUtility.hotControl == id)
                        {
                            GUIUtility.hotControl = 0;
                        }
                        EditorGUIUtility.SetWantsMouseJumping(0);
                        break;
                    case EventType.MouseDrag:
                        if (GUIUtility.hotControl != id)
                        {
                            break;
                        }
                        if (evt.button != 2)
                        {
                            // Orbit: the delta is scaled to the rect's smaller side, so a 10-pixel
                            // drag in a 200 by 300 rect turns 7 degrees, or 21 with Shift. Pitch
                            // is then held within ±90.
                            scrollPos -= (Vector3)(evt.delta * (evt.shift ? 3 : 1) / Mathf.Min(position.width, position.height) * 140.0f);
                            scrollPos.y = Mathf.Clamp(scrollPos.y, -90, 90);
                         
                            evt.Use();
                            GUI.changed = true;
                        }
                        else
                        {
                            var cam = _previewRenderUtility.camera;

                            var evtDelta = evt.delta;

                            // Pan speed grows with zoom distance: z = -1 gives 0.005 per pixel and
                            // z = -15 gives 0.01. Lerp clamps t, so the initial z of 0 also gives
                            // 0.005.
                            var zoomFraction = (Mathf.Abs(scrollPos.z) - 1) / (15 - 1);
                            var panSpeed = Mathf.Lerp(0.005f, 0.001f * 10f, zoomFraction);
                            _offset += cam.transform.TransformVector(new Vector3(evtDelta.x, -evtDelta.y, 0) * panSpeed);
                            if (_previewInstance)
                                _previewInstance.transform.position = _offset;
                            evt.Use();
                        }
                        
                        break;
                    case EventType.ScrollWheel:
                        // A wheel delta of 3 moves the zoom by about one unit. The clamp keeps it
                        // between -15 and -1, so the first scroll also moves it off the initial 0.
                        scrollPos.z += evt.delta.y * 0.3333f;
                        scrollPos.z = Mathf.Clamp(scrollPos.z, -15, -1);
                        evt.Use();
                        GUI.changed = true;
                        break;
                }
                return scrollPos;
            }

            public void OnDisable()
            {
                // Dispose and destroy run only when the render utility exists, which OnEnable
                // ensures.
                if (_previewRenderUtility != null)
                {
                    _previewRenderUtility.Cleanup();
                    _preview?.Dispose();
                    DestroyImmediate(_previewInstance);
                }
            }
        }

}
