/*
 * Draws a custom inspector for HEMImporter assets that plays the imported motion on a humanoid
 * model in the preview area. The first HasPreviewGUI call starts LoadPreviewObject. That method
 * creates a PreviewRenderUtility, loads a default model located by GUID through HEOPreview, builds
 * an Animator with DecodeHEM from the importer's asset path, and gives it a humanoid Avatar from
 * matching bone names. OnPreviewGUI turns mouse input into orbit, pan and zoom through Drag2D,
 * renders the camera, and plays or scrubs the first decoded clip with a play button and slider.
 * OnPreviewSettings resets the camera or swaps in another .vrm or .heo model, and OnDestroy frees
 * the preview objects.
 */
using System.Linq;
using System.Threading.Tasks;
using ALVERIX.SolvaZo.AssetGenerator;
using ALVERIX.SolvaZo.Builder;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.FileManagement;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(HEMImporter))]
    public class HEMImporterEditor : UnityEditor.Editor
    {
        /// <summary>
        /// x and y are orbit angles in degrees and z is the zoom, which Drag2D keeps between -15
        /// and -1.
        /// </summary>
        private Vector3 _drag = Vector3.zero;
        
        private PreviewRenderUtility _previewRenderUtility;
        private GameObject _previewInstance;

        private HEOPreview _heoPreview;
        private DecodeHEM _decodeHEM;

        private AnimationClip _selectedClip;
        private Animator _anim;
        private float _previewSliderValue;
        /// <summary>
        /// The pan offset accumulates here and is applied to the preview root's position.
        /// </summary>
        private Vector3 _offset;

        private bool _isPlaying;

        /// <summary>
        /// Editor time of the previous playback step, used to measure each frame's elapsed time.
        /// </summary>
        private double _lastTime;
        /// <summary>
        /// GUID of the default preview model asset, turned into a path when the preview is first
        /// built.
        /// </summary>
        private static readonly string s_dalnevikChanVRMGUID = "92fe38359ad0bda4da1e7936a7b39996";
        
        public override bool HasPreviewGUI()
        {
            // Returning true keeps the preview area visible. Loading happens only once, because
            // LoadPreviewObject checks _previewRenderUtility.
            LoadPreviewObject();
            return true;
        }
        
        private async Task<bool> LoadPreviewObject()
        {
            // The utility is assigned before the first await, so repeated HasPreviewGUI calls
            // during a slow load don't start a second load.
            if (_previewRenderUtility is null)
            {
                _previewRenderUtility = new PreviewRenderUtility();
                _previewInstance = new GameObject("PreviewObjectRoot");
                var camera = _previewRenderUtility.camera;
                camera.transform.position = new Vector3(0, 0, 10f);
                camera.farClipPlane = 30;
                
                var path = AssetDatabase.GUIDToAssetPath(s_dalnevikChanVRMGUID);
                await InitObject(path);
                // The root is added after the model has been attached under it, so the model is
                // part of the preview scene.
                _previewRenderUtility.AddSingleGO(_previewInstance);
            }
            return true;
        }
        
        private async Task InitObject(string path)
        {
            _heoPreview = new HEOPreview();
            var rootObject = await _heoPreview.ReadHEOFile(path);
            // If the file can't be read, nothing is attached and _anim and _selectedClip stay
            // unset, so OnPreviewGUI skips playback.
            if (rootObject == null)
            {
                return;
            }
            rootObject.transform.SetParent(_previewInstance.transform);
            rootObject.name = "HEO Preview";
            _heoPreview.RemoveColliders();

            
            // DecodeHEM receives the importer's own asset path to build the clips for this asset.
            var assetPath = AssetDatabase.GetAssetPath(target);
            var animator = _previewInstance.GetComponentInChildren<Animator>();
            // An existing Animator on the model is used when there is one; otherwise DecodeHEM
            // creates one on the root and it is looked up afterwards.
            if (animator != null)
            {
                _anim = animator;
                _decodeHEM = new DecodeHEM(animator.gameObject);
                _decodeHEM.CreateAnimator(animator.gameObject, assetPath);
            }
            else
            {
                _decodeHEM = new DecodeHEM(rootObject);
                _decodeHEM.CreateAnimator(rootObject, assetPath);
                _anim = _previewInstance.GetComponentInChildren<Animator>();
            }
            // Only the first decoded clip is previewed.
            _selectedClip = _decodeHEM.Clips[0];
            var humanDescription = new HumanDescription
            {
                human = CreateHuman()
            };
            // A humanoid Avatar is built at runtime so the humanoid clip can drive this model.
            _anim.avatar = AvatarBuilder.BuildHumanAvatar(_anim.gameObject, humanDescription);
        }
        
        private HumanBone[] CreateHuman()
        {
            // Maps every transform under the animator by name.
            var transformsByName = _anim.transform.GetComponentsInChildren<Transform>().ToDictionary(transform => transform.name);
            var humanBones = System.Enum.GetValues(typeof(HumanBodyBones)).Cast<HumanBodyBones>()
                .Select(humanBodyBone =>
                {
                    // A bone is kept only when a transform's name exactly matches the enum member,
                    // such as "Hips" or "LeftUpperArm". Other bones become null and the Where
                    // below drops them.
                    if (!transformsByName.TryGetValue(humanBodyBone.ToString(), out var transform)) return (HumanBone?)null;
                    return new HumanBone
                    {
                        boneName = transform.name,
                        humanName = transform.name,
                        limit = {useDefaultValues = true}
                    };
                })
                .Where(humanBone => humanBone.HasValue)
                .Cast<HumanBone>()
                .ToArray();

            return humanBones;
        }
        
        public override void OnPreviewGUI(Rect r, GUIStyle background)
        {
            base.OnPreviewGUI(r, background);

            var e = Event.current;
            var playIcon = EditorGUIUtility.FindTexture("Animation.Play");
            var pauseIcon = EditorGUIUtility.FindTexture("d_PauseButton");

            var adjustedRect = r;
            // The top 22 pixels hold the toolbar strip with the play button and slider, so
            // dragging and drawing use the area below it.
            adjustedRect.y = r.y + 22;
            adjustedRect.height -= 22;
            _drag = Drag2D(_drag, adjustedRect);
            if (e.type == EventType.Repaint)
            {
                if (_previewRenderUtility != null)
                {
                    
                    _previewRenderUtility.BeginPreview(r, background);

                    var camera = _previewRenderUtility.camera;
                    // The camera orbits the origin. It is rotated by the drag angles, then moved
                    // back along its forward axis by z-5 and raised by 0.7. For example, z = -1
                    // puts it 6 units back, and z = -15 puts it 20 units back.
                    camera.transform.SetPositionAndRotation(Vector3.zero, Quaternion.Euler(-_drag.y,-_drag.x,0));
                    camera.transform.position = camera.transform.forward * (_drag.z - 5f) + camera.transform.up * 0.7f;
                    camera.Render();

                    _previewRenderUtility.EndAndDrawPreview(adjustedRect);
                }
            }
            
            var playPauseContent = new GUIContent
            {
                image = _isPlaying ? pauseIcon : playIcon
            };
            
            EditorGUI.LabelField(new Rect(r.x, r.y-1, r.width,22), "", EditorStyles.helpBox);
            if (GUI.Button(new Rect(r.x, r.y, 30, 20), playPauseContent, EditorStyles.toolbarButton))
            {
                if (!_isPlaying)
                {
                    // The clock is reset when playback resumes so the paused time isn't added as
                    // one large step.
                    _lastTime = EditorApplication.timeSinceStartup;
                }
                _isPlaying = !_isPlaying;
            }

            // Playback and sampling wait until both the model and the clip are loaded.
            if (_selectedClip == null || _anim == null)
            {
                return;
            }

            if (_isPlaying)
            {
                var currentTime = EditorApplication.timeSinceStartup;
                var deltaTime = currentTime - _lastTime;
                _lastTime = currentTime;

                var updatedValue = _previewSliderValue + (float)deltaTime;
                // The time wraps around to loop the clip. For example, a 2-second clip with
                // updatedValue 5 gives loopCount 2.5, so the new value is 2 × 0.5 = 1.
                if (updatedValue > _selectedClip.length)
                {
                    var loopCount = updatedValue / _selectedClip.length;
                    _previewSliderValue = _selectedClip.length * (loopCount - (int)loopCount);
                }
                else
                {
                    _previewSliderValue = updatedValue;
                }
                // Asks for another repaint so the animation keeps advancing.
                Repaint();
            }
            
            var availableWidth = r.width - 32;
            var xOffset = 32;
            // The slider starts 32 pixels in, after the 30-wide play button.
            _previewSliderValue = EditorGUI.Slider(new Rect(xOffset, r.y, availableWidth, 20), _previewSliderValue, 0, _selectedClip.length);
            // The pose is sampled at the slider time on every GUI event, so scrubbing while paused
            // also moves the model.
            _selectedClip.SampleAnimation(_anim.gameObject, _previewSliderValue);
        }
        
        public override void OnPreviewSettings()
        {

            if (GUILayout.Button("Reset camera", EditorStyles.toolbarButton))
            {
                // Clears the orbit angles and zoom. The pan in _offset is left unchanged.
                _drag = Vector3.zero;
            }
            
            if (GUILayout.Button("Select Model", EditorStyles.toolbarButton))
            {
                FilteredObjectSelector window = EditorWindow.GetWindow(typeof(FilteredObjectSelector), false, TranslationDatabase.GetTranslation("General_Select")) as FilteredObjectSelector;
                // Only paths ending in .vrm or .heo can be picked.
                window.Set((s) => s.EndsWith(".vrm") || s.EndsWith(".heo"), (obj) =>
                {
                    ShowObject(obj);
                });
            }
        }

        public void OnDestroy()
        {
            // Cleanup runs only if the preview was ever created.
            if (_previewRenderUtility != null)
            {
                _previewRenderUtility.Cleanup();
                _previewRenderUtility = null;
                DestroyImmediate(_previewInstance);

                _decodeHEM.Dispose();
                _heoPreview.Dispose();
            }
        }

        private void ShowObject(Object obj)
        {
            // The old model is destroyed and its HEOPreview disposed before the new one is loaded.
            if (_previewInstance != null)
            {
                DestroyImmediate(_previewInstance);
                _heoPreview.Dispose();
                _anim = null;
            }
            _previewInstance = new GameObject("HEO Preview");
            InitObject(AssetDatabase.GetAssetPath(obj));
            
            _previewRenderUtility.AddSingleGO(_previewInstance);
            _previewRenderUtility.camera.transform.position = new Vector3(0, 0, -10f);
        }
        private Vector3 Drag2D(Vector3 scrollPos, Rect position)
        {
            // This control id lets the drag keep receiving events through hotControl after the
            // mouse leaves the rect.
            int id = GUIUtility.GetControlID("Slider".GetHashCode(), FocusType.Passive);
            Event current = Event.current;
            switch(current.GetTypeForControl(id))
            {
                case EventType.MouseDown: {
                        // A drag starts only inside the rect, and only if the rect is wider than
                        // 50 pixels. Mouse jumping lets the cursor wrap at the screen edges while
                        // dragging.
                        if( position.Contains( current.mousePosition ) && position.width > 50.0 ) {
                            GUIUtility.hotControl = id;
                            current.Use();
                            EditorGUIUtility.SetWantsMouseJumping( 1 );
                        }
                        break;
                    }
                case EventType.MouseUp: {
                    if (GUIUtility.hotControl == id)
                        GUIUtility.hotControl = 0;
                    EditorGUIUtility.SetWantsMouseJumping( 0 );
                    break;
                }
                case EventType.MouseDrag: {
                    if (GUIUtility.hotControl != id)
                        break;
                    // Any button except the middle one (button 2) orbits, and the middle button
                    // pans.
                    if (current.button != 2)
                    {
                        // Pixels become degrees as 140 / min(width, height), tripled when shift is
                        // held. For example, a 10-pixel drag in a 300×200 rect turns the view by
                        // 10/200 × 140 = 7 degrees.
                        scrollPos -=
                            (Vector3)current.delta * (current.shift ? 3f : 1f) / Mathf.Min(position.width, position.height) *
                            140f;
                        // Pitch is held between -90 and 90 degrees so the view can't flip over the
                        // poles.
                        scrollPos.y = Mathf.Clamp(scrollPos.y, -90f, 90f);
                        current.Use();
                        GUI.changed = true;  
                    }
                    else
                    {
                        var camera = _previewRenderUtility.camera;
                        var delta = current.delta;

                        // Maps zoom 1..15 to 0..1, so the pan speed runs from 0.005 to 0.01 per
                        // pixel. For example, z = -8 gives x = 0.5 and scl = 0.0075, so the model
                        // moves faster when the camera is farther away.
                        float x = (Mathf.Abs(scrollPos.z) - 1) / (15 - 1);
                        float scl = Mathf.Lerp(0.005f, 0.01f, x);
                        // The pan is applied along the camera's axes, so the model follows the
                        // mouse on screen.
                        _offset +=
                            camera.transform.TransformVector(new Vector3(delta.x, -delta.y, 0) * scl);
                        _previewInstance.transform.position = _offset;
                        current.Use();
                    }

                    break;
                }
                case EventType.ScrollWheel:
                    // Each wheel step moves the zoom by about a third of its delta, and the result
                    // is held between -15 and -1.
                    scrollPos.z += current.delta.y * 0.3333f;
                    scrollPos.z = Mathf.Clamp(scrollPos.z, -15, -1);
                    current.Use();
                    GUI.changed = true;
                    break;
            }
            return scrollPos;
        }
    }
}
