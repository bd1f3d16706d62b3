/*
 * Describes an object item for export: a serializable Object on this component is filled in before
 * it is written out. SetFilePath sets the name, chooses which file fields to fill from fileMode
 * (heo, vrm, hrm or glb), then sets motion paths in pose or motion mode; SetLatestInfo copies the
 * transform, the editor-side circle-shadow and pick-item values and any properties into the same
 * Object. The path helpers read the scene's DalnevikCloudSetting to decide whether paths are
 * separated by world name, with fallbacks when none exists. Preview handling reaches the
 * component's inspector through reflection, and the preview child is destroyed with the component.
 */
using System;
using System.IO;
using System.Reflection;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// オブジェクト設定読み取りのためのクラス
    /// </summary>
    [ExecuteInEditMode]
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components", null)]
    [AddComponentMenu("VKC Item/VKC Item Object")]
    public class HEOObject : MonoBehaviour, IItem, IExportable, IPreview
    {
        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor; without a login
        /// the component removes itself and stops there.
        /// </summary>
        void Reset()
        {
            if (LoginManager.getLogin() == false)
            {
                DestroyImmediate(this);
                return;
            }

            // A fresh Object replaces the old one, and a child named PreviewObjectRoot is
            // destroyed so no preview built from the earlier settings stays in the scene.
            @object = new Object();
            Transform previewObjectRoot = transform.Find("PreviewObjectRoot");
            if (previewObjectRoot != null)
            {
                DestroyImmediate(previewObjectRoot.gameObject);
            }
        }

        [JsonableProperty]
        public Object @object
        {
            get => _object;
            set => _object = value;
        }

        [HideInInspector] [SerializeField] private Object _object;


        /// <summary>
        /// 読み込むファイルの形式
        /// </summary>
        [HideInInspector]
        public int fileMode = 0;

        [HideInInspector]
        public FileModeType fileModeTypeValue = FileModeType.heo;

        [JsonIgnore]
        public bool AutoShowHEO
        {
            get => _autoShowHEO;
            set => _autoShowHEO = value;
        }

        [HideInInspector] [SerializeField] private bool _autoShowHEO;
        [HideInInspector] [SerializeField] private readonly bool _autoShowHEM;

        /// <summary>
        /// Holds the preview model; OnDestroy removes it with the component, and
        /// OnBuildingHidePreviewObject does nothing while it is null.
        /// </summary>
        [HideInInspector] public GameObject PreviewObjectRoot;
        [HideInInspector] public TextAsset CurrentShowFile;
        [HideInInspector] public Avatar TempAvatar;

        /// <summary>
        /// Source assets per file mode: heoOrVrm for heo, vrm for vrm, glb for glb and the three
        /// hrm textures for hrm; hem supplies the motion in pose mode.
        /// </summary>
        [HideInInspector] [ExportableField] [SerializeField] public TextAsset heoCircleShadow;
        [HideInInspector] [ExportableField] [SerializeField] public TextAsset heoOrVrm;
        [HideInInspector] [ExportableField] [SerializeField] public TextAsset vrm;
        [HideInInspector] [ExportableField] [SerializeField] public UnityEngine.Object glb;
        [HideInInspector] [ExportableField] [SerializeField] public TextAsset hem;
        [HideInInspector] [ExportableField] [SerializeField] public UnityEngine.Object hrmPng;
        [HideInInspector] [ExportableField] [SerializeField] public UnityEngine.Object hrmAstc;
        [HideInInspector] [ExportableField] [SerializeField] public UnityEngine.Object hrmEtc2;
        [HideInInspector] [ExportableField] [SerializeField] public UnityEngine.Object hrmDxt;
        
        [HideInInspector] [SerializeField] private bool _isBeginactionsFoldout = false;

        public bool isBeginactionsFoldout
        {
            get => _isBeginactionsFoldout;
            set => _isBeginactionsFoldout = value;
        }

        [HideInInspector] [SerializeField] private bool _isEndactionsFoldout = false;

        public bool isEndactionsFoldout
        {
            get => _isEndactionsFoldout;
            set => _isEndactionsFoldout = value;
        }

        [HideInInspector] [SerializeField] private ObjectMode _objectMode;

        public ObjectMode objectMode
        {
            get => _objectMode;
            set => _objectMode = value;
        }

        [HideInInspector] [SerializeField] private bool _isComponentsFoldout = false;

        public bool isComponentsFoldout
        {
            get => _isComponentsFoldout;
            set => _isComponentsFoldout = value;
        }

        [HideInInspector] [SerializeField] private bool _isAdvancedFoldout = false;

        public bool isAdvancedFoldout
        {
            get => _isAdvancedFoldout;
            set => _isAdvancedFoldout = value;
        }

        /// <summary>
        /// Works in three steps: the name, the file fields chosen by fileMode, then the motion
        /// paths in pose or motion mode.
        /// </summary>
        public void SetFilePath(bool isUpload)
        {
            @object.name = gameObject.name;
            //0-3 のいずれか
            var fileFlagSetterDict = new System.Collections.Generic.Dictionary<int, Action>()
            {
                { (int)FileModeType.heo, SetFilePathHeo },
                { (int)FileModeType.vrm, () => SetFilePathVrm(isUpload ) },
                { (int)FileModeType.hrm, SetFilePathHrm },
                { (int)FileModeType.glb, SetFilePathGlb },
            };

            // fileMode is looked up in a table keyed by the FileModeType values; a number matching
            // none of the four throws ArgumentOutOfRangeException before motions are touched. The
            // table is built on each call so the vrm entry captures this call's isUpload.
            if(fileFlagSetterDict.TryGetValue(fileMode, out var setter)) setter();
            else throw new ArgumentOutOfRangeException();
            
            
            // Pose mode keeps exactly one motion: the list is cleared and one MotionBlock for hem
            // is added, its path separated by world name when the scene setting asks for it.
            if (objectMode == ObjectMode.Pose) {
                @object.motions.Clear();
                if (GetIsDirWorldName())
                {
                    @object.motions.Add(new MotionBlock(hem,
                                                        PathManager.GeneratePath(hem, GetWorldName()),
                                                        true,
                                                        true,
                                                        true));
                }
                else
                {
                    @object.motions.Add(new MotionBlock(hem, PathManager.GeneratePath(hem), true, true, true));
                }
            }
            
            // Motion mode keeps the existing motions; in both modes each block then sets its own
            // path for the same upload mode.
            if (objectMode == ObjectMode.Pose || objectMode == ObjectMode.Motion) {
                foreach (MotionBlock motion in @object.motions)
                    motion.SetFilePath(isUpload);
            }
        }

        /// <summary>
        /// The path comes from heoOrVrm, and the three texture variants are nulled so only filename
        /// is exported.
        /// </summary>
        private void SetFilePathHeo()
        {
            if (GetIsDirWorldName())
            {
                @object.filename = PathManager.GeneratePath(heoOrVrm, GetWorldName());
            }
            else
            {
                @object.filename = PathManager.GeneratePath(heoOrVrm);
            }

            @object.filename_png = null;
            @object.filename_astc = null;
            @object.filename_etc2 = null;
        }

        private void SetFilePathVrm(bool isUpload)
        {
            var worldName = GetWorldName();
            // The custom-files flag in PlayerPrefs being 1, or an upload, switches to three
            // prebuilt hrm files; otherwise the vrm asset's own path is used and the variants are
            // nulled. Both operands of | are evaluated.
            if (PlayerPrefs.GetInt("VKETCLOUD_CUSTOM_VRM_FILES", 0) == 1 | isUpload)
            {

                // Example: a vrm asset Hero.vrm gives relName Hero and the files Hero_png.hrm,
                // Hero_astc.hrm and Hero_etc2.hrm under the avatar folder, inside a worldName
                // subfolder when folders are separated by world. The ?? keeps relName a string if
                // the call gives null.
                var relName = Path.GetFileNameWithoutExtension(AssetDatabase.GetAssetPath(vrm)) ?? "";
                if (GetIsDirWorldName())
                {
                    // NOTE: `WorldDir/public/WorldName_png.hrm`
                    @object.filename = null;
                    // Path.Combine joins the avatar folder, while the world name and file name are
                    // joined with a forward slash.
                    @object.filename_png =
                        Path.Combine(PathManager.GetAvaterFolderRelativePath, worldName + "/" + relName + "_png.hrm");
                    @object.filename_astc =
                        Path.Combine(PathManager.GetAvaterFolderRelativePath, worldName + "/" + relName + "_astc.hrm");
                    @object.filename_etc2 =
                        Path.Combine(PathManager.GetAvaterFolderRelativePath, worldName + "/" + relName + "_etc2.hrm");
                }
                else
                {
                    // NOTE: `public/world_png.hrm``
                    @object.filename = null;
                    @object.filename_png = Path.Combine(PathManager.GetAvaterFolderRelativePath, relName + "_png.hrm");
                    @object.filename_astc = Path.Combine(PathManager.GetAvaterFolderRelativePath, relName + "_astc.hrm");
                    @object.filename_etc2 = Path.Combine(PathManager.GetAvaterFolderRelativePath, relName + "_etc2.hrm");
                }
            }
            else
            {
                @object.filename = GetIsDirWorldName()
                    ? PathManager.GeneratePath(vrm, worldName)
                    : PathManager.GeneratePath(vrm);
                @object.filename_png = null;
                @object.filename_astc = null;
                @object.filename_etc2 = null;
            }
        }

        /// <summary>
        /// filename is nulled and each texture variant gets its own path; a variant whose asset is
        /// not set becomes null through GeneratePath. The world name is read even when folders are
        /// not separated by world, and then goes unused.
        /// </summary>
        private void SetFilePathHrm()
        {
            @object.filename = null;
            var worldName = GetWorldName();
            @object.filename_png = GeneratePath(hrmPng, worldName);
            @object.filename_astc = GeneratePath(hrmAstc, worldName);
            @object.filename_etc2 = GeneratePath(hrmEtc2, worldName);

        }

        /// <summary>
        /// Same layout as SetFilePathHeo, using the glb asset.
        /// </summary>
        private void SetFilePathGlb()
        {
            if (GetIsDirWorldName())
            {
                @object.filename = PathManager.GeneratePath(glb, GetWorldName());
            }
            else
            {
                @object.filename = PathManager.GeneratePath(glb);
            }

            @object.filename_png = null;
            @object.filename_astc = null;
            @object.filename_etc2 = null;
        }

        /// <summary>
        /// フォルター名で区別するかどうか
        /// </summary>
        /// <param name="asset"></param>
        /// <param name="worldName"></param>
        /// <returns></returns>
        private string GeneratePath(UnityEngine.Object asset, string worldName)
        {
            // A missing asset yields null instead of a path, which keeps an unset hrm variant
            // empty in the export.
            if (asset == null) return null;
            return GetIsDirWorldName() ? PathManager.GeneratePath(asset, worldName) : PathManager.GeneratePath(asset);
        }
        /// <summary>
        /// 直下がworldのプロジェクトで作った場合フォルダを分けるかどうか
        /// </summary>
        /// <returns></returns>
        private bool GetIsDirWorldName()
        {
            // The flag is read from BaseSetting; with no setting in the scene, paths are not
            // separated by world.
            DalnevikCloudSetting setting = FindObjectOfType<DalnevikCloudSetting>();
            if (setting == null) return false;
            return setting.BaseSetting.isDirWorldName;
        }

        private string GetWorldName()
        {
            DalnevikCloudSetting setting = FindObjectOfType<DalnevikCloudSetting>();
            // Without a setting the world name falls back to "world".
            if (setting == null) return "world";
            return setting.worldname;
        }
        /// <summary>
        /// this method will call automatically when exporting.
        /// Update jsonable field values before converts to json data.
        /// </summary>
        public void SetLatestInfo(bool isUpload)
        {
            // Position and lossyScale are taken in world space, and the rotation comes from
            // RotateTransformHelper rather than the transform's own Euler angles.
            @object.name = gameObject.name;

            //transformの設置
            Vector3 position = transform.position;
            @object.pos[0] = position.x;
            @object.pos[1] = position.y;
            @object.pos[2] = position.z;

            Vector3 eular = RotateTransformHelper.GetDalnevikCloudEuler(transform);
            @object.rotate[0] = eular.x;
            @object.rotate[1] = eular.y;
            @object.rotate[2] = eular.z;

            @object.scale[0] = transform.lossyScale.x;
            @object.scale[1] = transform.lossyScale.y;
            @object.scale[2] = transform.lossyScale.z;

            //円影とjsonの同期
            if (@object.circleshadow != null)
            {
                // The editor-side vectors are copied only when their block exists and is enabled;
                // otherwise the exported values stay as they were. With the defaults, an enabled
                // shadow exports scale [0.6, 0.6, 0.6].
                if (@object.circleshadow.use)
                {
                    @object.circleshadow.scale[0] = _circleShadowScaleInEditor.x;
                    @object.circleshadow.scale[1] = _circleShadowScaleInEditor.y;
                    @object.circleshadow.scale[2] = _circleShadowScaleInEditor.z;
                }
            }

            //拾うアイテムとjsonの同期
            if (@object.pickitem != null)
            {
                if (@object.pickitem.pickable)
                {
                    @object.pickitem.offsetpos[0] = _pickItemOffsetPosInEditor.x;
                    @object.pickitem.offsetpos[1] = _pickItemOffsetPosInEditor.y;
                    @object.pickitem.offsetpos[2] = _pickItemOffsetPosInEditor.z;

                    @object.pickitem.offsetrotate[0] = _pickItemOffsetRotateInEditor.x;
                    @object.pickitem.offsetrotate[1] = _pickItemOffsetRotateInEditor.y;
                    @object.pickitem.offsetrotate[2] = _pickItemOffsetRotateInEditor.z;

                    @object.pickitem.offsetscale[0] = _pickItemOffsetScaleInEditor.x;
                    @object.pickitem.offsetscale[1] = _pickItemOffsetScaleInEditor.y;
                    @object.pickitem.offsetscale[2] = _pickItemOffsetScaleInEditor.z;
                }
            }
            
            //後方互換性のため
            if (@object.filename_png == "" || @object.filename_png == null)
            {
                @object.filename_png = null;
            }
            else if (@object.filename_astc == "" || @object.filename_astc == null)
            {
                @object.filename_astc = null;
            }
            else if (@object.filename_etc2 == "" || @object.filename_etc2 == null)
            {
                @object.filename_etc2 = null;
            }

            //Property
            if (gameObject.TryGetComponent(out HEOProperty heoProperty))
            {
                // As in the field component: rebuilt only when HEOProperty is present, each pair
                // becoming its own one-entry dictionary.
                @object.properties.Clear();
                foreach (var property in heoProperty.properties)
                {
                    @object.properties.Add(new System.Collections.Generic.Dictionary<string, string> {{property.Key, property.Value}});
                }
            }
        }

        #region build processor

        [HideInInspector] [SerializeField] public bool _buildingShow = false;

        #endregion

        /// <summary>
        /// Returns the Object's own components list, not a copy, so a caller's changes reach the
        /// export.
        /// </summary>
        public System.Collections.Generic.List<string> GetComponentsInModel()
        {
            return @object.components;
        }


        /// <summary>
        /// Editor-side values that SetLatestInfo copies into the export; their properties are
        /// JsonIgnore, so only the copied values reach the JSON. Defaults: shadow scale 0.6, pick
        /// offsets zero, pick scale 1.
        /// </summary>
        [HideInInspector][SerializeField] private Vector3 _circleShadowScaleInEditor = new Vector3(0.6f, 0.6f, 0.6f);
        [HideInInspector][SerializeField] private Vector3 _pickItemOffsetPosInEditor = new Vector3(0, 0, 0);
        [HideInInspector][SerializeField] private Vector3 _pickItemOffsetRotateInEditor = new Vector3(0, 0, 0);
        [HideInInspector][SerializeField] private Vector3 _pickItemOffsetScaleInEditor = new Vector3(1, 1, 1);

        [JsonIgnore]
        public Vector3 circleShadowScaleInEditor
        {
            get => _circleShadowScaleInEditor;
            set => _circleShadowScaleInEditor = value;
        }

        [JsonIgnore]
        public Vector3 pickItemOffsetPosInEditor
        {
            get => _pickItemOffsetPosInEditor;
            set => _pickItemOffsetPosInEditor = value;
        }

        [JsonIgnore]
        public Vector3 pickItemOffsetRotateInEditor
        {
            get => _pickItemOffsetRotateInEditor;
            set => _pickItemOffsetRotateInEditor = value;
        }

        [JsonIgnore]
        public Vector3 pickItemOffsetScaleInEditor
        {
            get => _pickItemOffsetScaleInEditor;
            set => _pickItemOffsetScaleInEditor = value;
        }
        
        /// <summary>
        /// Any value is stored, negatives included, unlike the clamped priority on the field
        /// component.
        /// </summary>
        public int Priority { get => _Priority; set => _Priority = value; }

        [HideInInspector]
        [SerializeField]
        private int _Priority = 0;

        /// <summary>
        /// Invokes on the `IBuildProcessInitHandler` implementation.
        /// </summary>
        public void OnBuildProcessInit()
        {
            // Clears every component name collected for this object.
            @object.components.Clear();
        }

        public void OnBuildingHidePreviewObject()
        {
            // Runs only when a preview exists: an inspector is created for this component, and its
            // public parameterless DeletePreviewObject is found by name through reflection and
            // invoked.
            if (PreviewObjectRoot != null)
            {
                var editor = UnityEditor.Editor.CreateEditor(this);
                Type type = editor.GetType();
                var method = type.GetMethod("DeletePreviewObject",
                                            BindingFlags.Public | BindingFlags.Instance,
                                            null,
                                            CallingConventions.Any,
                                            new Type[] { },
                                            null);
                method.Invoke(editor, null);
            }
        }

        public void OnBuildShowPreviewObject()
        {
            // Runs without a preview check: the inspector's public ShowPreviewObject is found by
            // name and invoked on it.
            var editor = UnityEditor.Editor.CreateEditor(this);
            Type type = editor.GetType();
            var method = type.GetMethod("ShowPreviewObject", BindingFlags.Public | BindingFlags.Instance);
            method.Invoke(editor, null);
        }
        

        public void OnDestroy()
        {
            // Destroys the preview GameObject along with this component; Unity's null check skips
            // this when there is none or it is already destroyed.
            if (PreviewObjectRoot)
            {
                DestroyImmediate(PreviewObjectRoot);
            }
        }

        public void OnDrawGizmos()
        {
            GizmosHelper.DrawGizmosIcon(this, Priority);
        }
    }
}
