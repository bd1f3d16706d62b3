/*
 * Holds a VideoTrigger data object for export and fills it from fields set in the editor.
 * SetLatestInfo writes the object name and material name. SetFilePath chooses the video URL:
 * either a generated path for the attached clip, which can include the world name, or the typed
 * URL. Reset loads a default material, sample clip and textures from the asset folders and puts
 * the material on a Renderer if there is one. Hiding the preview calls into this component's
 * custom editor by reflection.
 */
using System;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.Components;
using UnityEditor;
using UnityEngine;
using UnityEngine.Video;
namespace ALVERIX.SolvaZo.Builder.Components
{
    [DisallowMultipleComponent]
    [AddComponentMenu("VKC Node/VKC Node Video Trigger")]
    [UnityEngine.Scripting.APIUpdating.MovedFrom(false, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components",null)] //for keeping reference
    [System.Serializable]
    public class HEOVideoTrigger : MonoBehaviour, IClickable, IExportable, IPreview
    {
        /// <summary>
        /// The inspector edits these public fields; SetLatestInfo and SetFilePath copy them into
        /// videoTrigger, which is what gets exported.
        /// </summary>
        [HideInInspector][Newtonsoft.Json.JsonIgnore] public Material videoMaterial;
        /// <summary>
        /// Chooses the video source: true uses the generated path of the videoClip asset, false
        /// uses videoURL as typed.
        /// </summary>
        [HideInInspector][Newtonsoft.Json.JsonIgnore] public bool isVideoClipAttachable;
        [ExportableField]
        [HideInInspector][Newtonsoft.Json.JsonIgnore] public VideoClip videoClip;
        [HideInInspector][Newtonsoft.Json.JsonIgnore] public string videoURL;
        [HideInInspector][Newtonsoft.Json.JsonIgnore] public Texture2D thumbnailTexture;
        [HideInInspector][Newtonsoft.Json.JsonIgnore] public Texture2D playbuttonTexture;

        /// <summary>
        /// Serialized store for the exported trigger data, reached in JSON through the videoTrigger
        /// property.
        /// </summary>
        [SerializeField][HideInInspector] private VideoTrigger _videoTrigger;
        [SerializeField][HideInInspector] private readonly Material _videoMaterial;
        [SerializeField][HideInInspector] private readonly bool _isVideoClipAttachable;
        [SerializeField][HideInInspector] private readonly VideoClip _videoClip;
        [SerializeField][HideInInspector] private readonly string _videoURL;
        [SerializeField][Newtonsoft.Json.JsonIgnore] private bool _foldAdvancedOptions=false;
        [HideInInspector][JsonableProperty] public VideoTrigger videoTrigger
        {
            get => _videoTrigger;
            set => _videoTrigger = value;
        }
        [SerializeField][HideInInspector]public bool _preview=false;
        /// <summary>
        /// The event map's areas (x, y, z, w) in order: the first is eventmap key N_1, the next N_2.
        /// </summary>
        [HideInInspector][Newtonsoft.Json.JsonIgnore] public System.Collections.Generic.List<Vector4> eventMapCoordsList = new System.Collections.Generic.List<Vector4>();
        /// <summary>
        /// Hands out the live trigger object, not a copy.
        /// </summary>
        public object GetContents()
        {
            return videoTrigger;
        }
        public void SetLatestInfo(bool isClick)
        {
            videoTrigger.name = gameObject.name;
            // Only the material's asset name is stored; with no material it becomes an empty
            // string.
            videoTrigger.videomaterial = videoMaterial != null ? videoMaterial.name : "";
        }
        public void SetFilePath(bool isUpload)
        {
            // Takes the first cloud setting object in the scene; only the clip branch reads it, so
            // that branch needs such an object to exist.
            var setting = FindObjectOfType<DalnevikCloudSetting>();
            if (isVideoClipAttachable)
            {
                // With isDirWorldName set, the world name is passed in so the generated path
                // includes it.
                if(setting.isDirWorldName)
                    videoTrigger.videourl = PathManager.GeneratePath(videoClip,setting.worldname);
                else
                    videoTrigger.videourl = PathManager.GeneratePath(videoClip);
            }
            else
                videoTrigger.videourl = videoURL;
        }

        private void Reset()
        {
            if (!ALVERIX.SolvaZo.Core.LoginManager.getLogin())
            {
                DestroyImmediate(this);
            }
            else
            {
                // The default assets are loaded only while videoMaterial is unset.
                if (videoMaterial == null)
                {
                    // Each path is the folder string plus a file name, so the folder strings must
                    // end with a path separator.
                    var matpath = PathManager.GetImageFolderPath + "VideoPlayer.mat";
                    var videopath = PathManager.GetVideoFolderPath + "SampleVideo.mp4";
                    var thumbnailpath = PathManager.GetImageFolderPath + "thumbnail.png";
                    var playbuttonpath = PathManager.GetImageFolderPath + "playbutton.png";
                    videoMaterial = AssetDatabase.LoadAssetAtPath(matpath, typeof(Material)) as Material;
                    isVideoClipAttachable = true;
                    videoClip = AssetDatabase.LoadAssetAtPath(videopath, typeof(VideoClip)) as VideoClip;
                    thumbnailTexture = AssetDatabase.LoadAssetAtPath(thumbnailpath, typeof(Texture2D)) as Texture2D;
                    playbuttonTexture = AssetDatabase.LoadAssetAtPath(playbuttonpath, typeof(Texture2D)) as Texture2D;
                    // A Renderer is optional; without one the material is only kept in the field.
                    if (TryGetComponent(out Renderer renderer)) {
                        renderer.material=videoMaterial;
                    }
                }
            }
        }

        public void OnBuildingHidePreviewObject()
        {
            // Creates an editor instance for this component and calls its public instance method
            // DeletePreviewObject by name through reflection, so renaming that method breaks this
            // call only at run time.
            var editor=UnityEditor.Editor.CreateEditor(this);
            var type=editor.GetType();
            var method=type.GetMethod("DeletePreviewObject",System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance);
            method.Invoke(editor,null);
        }

        public void OnBuildShowPreviewObject()
        {

        }
    }
}
