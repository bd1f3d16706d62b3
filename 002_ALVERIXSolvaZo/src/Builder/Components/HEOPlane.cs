/*
 * Attaches a textured plane item to a GameObject, with separate Japanese and English textures.
 * Before output, SetFilePath generates one path per texture into filename and filenameen, and
 * SetLatestInfo copies name, world position, Euler rotation, lossy scale and HEOProperty pairs
 * into the Plane object. In the editor the component also keeps a quad child as a preview. The
 * IScenePreviewHandler members create, redraw and destroy it, while the build hooks hide and
 * reshow it through methods found by name on the component's editor. Reset keeps the component
 * only when logged in.
 */
using Debug = UnityEngine.Debug;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Reflection;
using UnityEditor;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;
using static System.IO.Path;

namespace ALVERIX.SolvaZo.Builder.Components
{
    // VKC Item
    [AddComponentMenu("VKC Item/VKC Item Plane")]
    [ExecuteInEditMode]
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components", null)]
    public class HEOPlane : MonoBehaviour, IExportable, IItem, IPreview, ALVERIX.SolvaZo.Components.IScenePreviewHandler
    {
        [HideInInspector]
        [SerializeField]
        private Plane _plane = new Plane();

        [JsonableProperty]
        public Plane plane
        {
            get => _plane;
            set
            {
                _plane = value;
            }
        }

        [HideInInspector]
        [JsonIgnore]
        [ExportableField]
        public Texture2D textureInJP;
        
        [HideInInspector]
        [JsonIgnore]
        [ExportableField]
        public Texture2D textureInEN;

        [HideInInspector]
        [SerializeField]
        private int _Priority = 0;
        public int Priority {
            get => _Priority;
            set {
                _Priority = value < 0 ? 0 : value;
            }
        }
        [HideInInspector]
        [SerializeField]
        private bool _isAdvancedFoldout;
        [HideInInspector]
        public bool isAdvancedFoldout
        {
            get => _isAdvancedFoldout;
            set { _isAdvancedFoldout = value; }
        }

        [HideInInspector] public GameObject PreviewObject;
        [HideInInspector] public bool PreviewFlag = false;
        [HideInInspector] public bool Reshow = false;
        /// <summary>
        /// Picks which texture the preview shows: true uses textureInJP, false uses textureInEN.
        /// </summary>
        [HideInInspector] public bool JPLang = true;

        /* Build */
        void Reset()
        {
            var isLogin = ALVERIX.SolvaZo.Core.LoginManager.getLogin();
            if (!isLogin)
            {
                DestroyImmediate(this);
            }
            else
            {
                plane = new Plane();
            }
        }
        public void SetFilePath(bool isUpload)
        {
            plane.name = gameObject.name;
            // Throws if the scene has no DalnevikCloudSetting; the Japanese and English textures get
            // separate paths.
            DalnevikCloudSetting vkcSetting = FindObjectOfType<DalnevikCloudSetting>();
            if (vkcSetting.isDirWorldName)
            {
                plane.filename = ALVERIX.SolvaZo.Core.PathManager.GeneratePath(textureInJP, vkcSetting.worldname);
                plane.filenameen = ALVERIX.SolvaZo.Core.PathManager.GeneratePath(textureInEN, vkcSetting.worldname);
            }
            else
            {
                plane.filename = ALVERIX.SolvaZo.Core.PathManager.GeneratePath(textureInJP);
                plane.filenameen = ALVERIX.SolvaZo.Core.PathManager.GeneratePath(textureInEN);
            }
        }
        public void SetLatestInfo(bool isUpload)
        {
            plane.name = gameObject.name;
            plane.pos[0] = transform.position.x;
            plane.pos[1] = transform.position.y;
            plane.pos[2] = transform.position.z;
            plane.rotate[0] = transform.eulerAngles.x;
            plane.rotate[1] = transform.eulerAngles.y;
            plane.rotate[2] = transform.eulerAngles.z;
            // lossyScale is the world scale, so scaling a parent by 2 doubles these values even
            // when the plane's local scale is 1.
            plane.scale[0] = transform.lossyScale.x;
            plane.scale[1] = transform.lossyScale.y;
            plane.scale[2] = transform.lossyScale.z;

            HEOProperty heoProperty;
            // --- 属性データ --- //
            if (gameObject.TryGetComponent<HEOProperty>(out heoProperty))
            {
                // Cleared only when an HEOProperty exists; each pair becomes a one-entry
                // dictionary, so repeated keys are all kept.
                plane.properties.Clear();
                foreach (var property in heoProperty.properties)
                {
                    plane.properties.Add(new Dictionary<string, string> { { property.Key, property.Value } });
                }
            }
        }

        public List<string> GetComponentsInModel()
        {
            return _plane.components;
        }

        // ============================ GUI部分 ============================
        public void OnBuildingHidePreviewObject()
        {
            if (PreviewObject != null)
            {
                // CreateEditor builds the inspector editor registered for this component, and the
                // public instance method named PreivewHide is looked up on it and invoked with no
                // arguments. The name must match that editor's method exactly: if none is found,
                // GetMethod returns null and Invoke throws.
                var editorForCurrentTarget = UnityEditor.Editor.CreateEditor(this);
                var editorForCurrentTargetType = editorForCurrentTarget.GetType();
                var editorHideMethodInfo = editorForCurrentTargetType.GetMethod("PreivewHide", BindingFlags.Instance | BindingFlags.Public);
                editorHideMethodInfo.Invoke(editorForCurrentTarget, null);
            }
        }
        public void OnBuildShowPreviewObject()
        {
            // Unlike the hide hook, this runs even when PreviewObject is null, and calls the
            // editor's PreviewReshow in the same reflective way.
            var editorForCurrentTarget = UnityEditor.Editor.CreateEditor(this);
            var editorForCurrentTargetType = editorForCurrentTarget.GetType();
            var editorReShowMethodInfo = editorForCurrentTargetType.GetMethod("PreviewReshow", BindingFlags.Instance | BindingFlags.Public);
            editorReShowMethodInfo.Invoke(editorForCurrentTarget, null);
        }


        public void OnDestroy()
        {
            // With ExecuteInEditMode this also runs when the component is removed in the editor,
            // so the preview child goes with it.
            if (PreviewObject)
            {
                UnityEngine.Object.DestroyImmediate(PreviewObject);
            }
        }

        public void OnDrawGizmos()
        {
            GizmosHelper.DrawGizmosIcon(this, Priority);
        }

        /// <summary>
        /// The scene preview is a quad child kept in PreviewObject, showing the texture of the
        /// language JPLang picks.
        /// </summary>
        bool ALVERIX.SolvaZo.Components.IScenePreviewHandler.Drawing => PreviewObject != null;
        void ALVERIX.SolvaZo.Components.IScenePreviewHandler.CreateScenePreviewIfNeeded()
        {
            if (PreviewObject == null)
            {
                // CreatePrimitive gives a quad with a MeshRenderer, which ForceDrawScenePreview
                // relies on. Passing false to SetParent keeps its local transform at identity, so
                // it sits at this object's origin with its rotation and scale.
                PreviewObject = GameObject.CreatePrimitive(PrimitiveType.Quad);
                PreviewObject.name = "ScenePreview";
                PreviewObject.transform.SetParent(transform, false);
            }
            ((ALVERIX.SolvaZo.Components.IScenePreviewHandler)this).ForceDrawScenePreview();
        }
        void ALVERIX.SolvaZo.Components.IScenePreviewHandler.DestroyScenePreview()
        {
            if (PreviewObject != null) DestroyImmediate(PreviewObject);
            PreviewObject = null;
        }
        void ALVERIX.SolvaZo.Components.IScenePreviewHandler.ForceDrawScenePreview()
        {
            if (PreviewObject == null) return;
            // A new Unlit/Transparent material is made on every call, with the texture chosen by
            // JPLang; changing JPLang shows no effect until this runs again.
            PreviewObject.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent")) { mainTexture = JPLang ? textureInJP : textureInEN };
        }
    }

}
