/*
 * Holds a serializable text-plane description, keeps it in step with its GameObject's transform,
 * colour, texture size and optional key/value properties, and shows the text in the scene through
 * a ScenePreviewTextPlane on a child object. Start either creates that child (play mode) or only
 * picks up one that already exists (editor), and Update then redraws each frame while a preview is
 * cached. The preview-handler methods let other code create, force-draw or destroy the preview.
 * Every draw packs the current fields into a Data value through CollectData. Reset restores
 * defaults, or removes the component when LoginManager.getLogin returns false.
 */
using System.Collections.Generic;
using ALVERIX.SolvaZo.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;
namespace ALVERIX.SolvaZo.Builder.Components
{
    [ExecuteAlways]
    [AddComponentMenu("VKC Item/VKC Item Text Plane")]
    [UnityEngine.Scripting.APIUpdating.MovedFrom(false, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components",null)] //for keeping reference
    [System.Serializable]
    public class HEOTextPlane : MonoBehaviour, IItem, IScenePreviewHandler
    {
        /// <summary>
        /// Maps the plane's alignment codes to Unity anchors for the preview; CollectData indexes
        /// it directly, so an alignment value not listed here throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<TextAlignment, TextAnchor> _anchorMap = new()
        {
            { TextAlignment.LT, TextAnchor.UpperLeft },
            { TextAlignment.LM, TextAnchor.MiddleLeft },
            { TextAlignment.LB, TextAnchor.LowerLeft },
            { TextAlignment.CT, TextAnchor.UpperCenter },
            { TextAlignment.CM, TextAnchor.MiddleCenter},
            { TextAlignment.CB, TextAnchor.LowerCenter },
            { TextAlignment.RT, TextAnchor.UpperRight },
            { TextAlignment.RM, TextAnchor.MiddleRight },
            { TextAlignment.RB, TextAnchor.LowerRight },
        };

        [SerializeField][HideInInspector] private TextPlane _textPlane = new();
        /// <summary>
        /// The data object that is exported as JSON; SetLatestInfo writes into its arrays in place,
        /// so assigning a new object through this setter changes what gets exported.
        /// </summary>
        [JsonableProperty] public TextPlane textPlane { get => _textPlane; set => _textPlane = value; }
        [SerializeField][HideInInspector] private Color _color = Color.white;
        /// <summary>
        /// Colour and texture size are kept out of the JSON here and reach it only through the
        /// arrays that SetLatestInfo fills in textPlane.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore] public Color color { get => _color; set => _color = value; }
        [SerializeField][HideInInspector] private Vector2 _texturesize = new Vector2(512, 512);
        [Newtonsoft.Json.JsonIgnore] public Vector2 texturesize { get => _texturesize;  set => _texturesize = value; }
        [SerializeField][HideInInspector]private int _Priority=0;
        /// <summary>
        /// Negative values are clamped, so setting -3 stores 0; the same value sets how the gizmo
        /// icon is drawn.
        /// </summary>
        public int Priority { get => _Priority; set => _Priority = value <0? 0:value; }
        [SerializeField][HideInInspector] private bool _isAdvancedFoldout;
        [HideInInspector] public bool isAdvancedFoldout
        {
            get => _isAdvancedFoldout;
            set => _isAdvancedFoldout = value;
        }
        /// <summary>
        /// Scans the children each time instead of trusting the cached _scenePreview, so the answer
        /// matches the actual hierarchy.
        /// </summary>
        bool IScenePreviewHandler.Drawing => FindScenePreviewTextPlane() != null;
        public List<string> GetComponentsInModel()
        {
            // Returns the live list, so a caller's edits change textPlane directly.
            return _textPlane.components;
        }

        public void OnDrawGizmos()
        {
            GizmosHelper.DrawGizmosIcon(this, Priority);
        }
        /// <summary>
        /// Writes world position, Euler rotation and lossy (world) scale into fixed slots, so pos,
        /// rotate and scale need three entries, color four and texturesize two.
        /// </summary>
        public void SetLatestInfo(bool isUpload)
        {
            textPlane.name = gameObject.name;
            textPlane.pos[0] = gameObject.transform.position.x;
            textPlane.pos[1] = gameObject.transform.position.y;
            textPlane.pos[2] = gameObject.transform.position.z;
            textPlane.rotate[0] = gameObject.transform.eulerAngles.x;
            textPlane.rotate[1] = gameObject.transform.eulerAngles.y;
            textPlane.rotate[2] = gameObject.transform.eulerAngles.z;
            textPlane.scale[0] = gameObject.transform.lossyScale.x;
            textPlane.scale[1] = gameObject.transform.lossyScale.y;
            textPlane.scale[2] = gameObject.transform.lossyScale.z;
            textPlane.color[0] = color.r;
            textPlane.color[1] = color.g;
            textPlane.color[2] = color.b;
            textPlane.color[3] = color.a;
            textPlane.texturesize[0] = texturesize.x;
            textPlane.texturesize[1] = texturesize.y;

            // Properties are rebuilt only when an HEOProperty component is present; otherwise the
            // earlier list stays. Each key/value pair becomes its own one-entry dictionary.
            if (gameObject.TryGetComponent(out HEOProperty heoproperty))
            {
                textPlane.properties.Clear();
                foreach (var prop in heoproperty.properties)
                {
                    textPlane.properties.Add(new Dictionary<string, string> { { prop.Key, prop.Value } });
                }
            }
        }

        void IScenePreviewHandler.CreateScenePreviewIfNeeded() => CreateDrawerIfNeededInternal();
        void IScenePreviewHandler.DestroyScenePreview()
        {
            var scenePreviewTextPlane = FindScenePreviewTextPlane();
            if (scenePreviewTextPlane == null) return;
            // DestroyImmediate is used because the preview also has to be removed outside play
            // mode.
            DestroyImmediate(scenePreviewTextPlane.gameObject);
            _scenePreview = null;
        }
        void IScenePreviewHandler.ForceDrawScenePreview()
        {
            // Draws only when a preview has already been found or created; it never creates one.
            if (_scenePreview == null) return;
            _scenePreview.ForceDraw(CollectData());
        }

        /// <summary>
        /// Cached preview child; while it is null, Update and ForceDrawScenePreview skip drawing.
        /// </summary>
        private ScenePreviewTextPlane _scenePreview;
        /// <summary>
        /// Reuses an existing preview child, or adds a child named "ScenePreview" that carries the
        /// drawer, then draws once.
        /// </summary>
        private void CreateDrawerIfNeededInternal()
        {
            _scenePreview = FindScenePreviewTextPlane();
            if (_scenePreview == null)
            {
                var container = new GameObject("ScenePreview");
                container.transform.SetParent(transform);
                _scenePreview = container.AddComponent<ScenePreviewTextPlane>();
            }
            Draw();
        }

        private void Start()
        {
            // In play mode a preview is always made; in the editor an existing child is only
            // adopted, so a new editor preview appears only after CreateScenePreviewIfNeeded.
            if (Application.isPlaying) StartOnPlay();
            else StartOnEditor();
        }

        private void StartOnPlay()
        {
            CreateDrawerIfNeededInternal();
        }
        private void StartOnEditor()
        {
            _scenePreview = FindScenePreviewTextPlane();
            if (_scenePreview != null) Draw();
        }

        /// <summary>
        /// Returns the first direct child that has a ScenePreviewTextPlane; grandchildren are not
        /// searched.
        /// </summary>
        private ScenePreviewTextPlane FindScenePreviewTextPlane()
        {
            var childCount = transform.childCount;
            for (var i = 0; i < childCount; ++i)
            {
                var child = transform.GetChild(i);
                if (child.TryGetComponent(out ScenePreviewTextPlane drawer)) return drawer;
            }
            return null;
        }

        private void Update()
        {
            // ExecuteAlways makes this run in the editor too, so edits to the fields show in the
            // preview right away.
            if (_scenePreview == null) return;
            Draw();
        }
        private void Draw()
        {
            _scenePreview.Draw(CollectData());
        }

        private ScenePreviewTextPlane.Data CollectData()
        {
            // For example, alignment CM becomes TextAnchor.MiddleCenter.
            var anchor = _anchorMap[_textPlane.alignment];
            return new ScenePreviewTextPlane.Data(
                _textPlane.text,
                _color,
                _textPlane.fontsize,
                _textPlane.charaspace,
                _textPlane.linespace,
                _textPlane.overflowwrap,
                anchor,
                _texturesize
            );
        }

        private void Reset()
        {
            // Reset runs when the component is added or reset; without a login the component
            // deletes itself.
            if (!ALVERIX.SolvaZo.Core.LoginManager.getLogin())
            {
                DestroyImmediate(this);
            }
            else
            {
                textPlane = new TextPlane();
                color = Color.white;
                texturesize = new Vector2(512, 512);
            }
        }

        /// <summary>
        /// After scripts recompile, copies billboard into lookatcamera on every text plane found in
        /// the loaded scenes.
        /// </summary>
        [UnityEditor.Callbacks.DidReloadScripts]
        private static void OnScriptsReloaded()
        {
            foreach (var textplane in FindObjectsOfType<HEOTextPlane>())
            {
                textplane.textPlane.lookatcamera = textplane.textPlane.billboard;
            }
        }
    }
}
