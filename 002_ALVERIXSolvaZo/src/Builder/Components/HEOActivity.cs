/*
 * Places a packaged activity in the scene and writes it to the world JSON through the activity
 * property. On export SetLatestInfo copies the GameObject's name, position, rotation and any
 * HEOProperty pairs into the activity, and SetFilePath fills in its file name from the json asset.
 * The preview hooks ask this component's custom editor, found by reflection, to remove the scene
 * preview before a build and rebuild it afterwards.
 */
using System.Collections.Generic;
using System.Reflection;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// An activity item: a packaged activity (its JSON, HeliScripts and motions) placed in the
    /// world. The inspector builds the scene preview under PreviewObjectRoot.
    /// </summary>
    [AddComponentMenu("VKC Item/VKC Item Activity")]
    [DisallowMultipleComponent]
    public class HEOActivity : MonoBehaviour, IItem, IExportable, IPreview
    {
        [HideInInspector] [SerializeField] private Activity _activity = new Activity();
        [HideInInspector] [SerializeField] private int _Priority = 0;
        [HideInInspector] [SerializeField] private bool _isAdvancedFoldout = false;

        [JsonableProperty]
        public Activity activity
        {
            get => _activity;
            set => _activity = value;
        }

        /// <summary>
        /// The asset path of this TextAsset becomes activity.filename in SetFilePath; the field
        /// itself is kept out of the JSON.
        /// </summary>
        [JsonIgnore] [ExportableField] [HideInInspector] public TextAsset json;
        [JsonIgnore] [HideInInspector] public List<TextAsset> HeliScripts = new List<TextAsset>();
        [JsonIgnore] [HideInInspector] public List<MotionBlock> Motions = new List<MotionBlock>();

        [HideInInspector] public GameObject PreviewObjectRoot;
        [HideInInspector] public bool ScenePreview = false;
        [HideInInspector] public bool RePreview = false;
        [HideInInspector] public bool IsEditting = false;
        [HideInInspector] public TextAsset CurrentShowJson;

        public int Priority { get => _Priority; set => _Priority = value; }

        /// <summary>
        /// isUpload is not read; build and upload take the same values.
        /// </summary>
        public void SetLatestInfo(bool isUpload)
        {
            activity.name = gameObject.name;
            activity.pos[0] = transform.position.x;
            activity.pos[1] = transform.position.y;
            activity.pos[2] = transform.position.z;
            // Euler angles come back from Unity in 0 to 360, so a rotation of -90 on y is stored
            // as 270.
            activity.rotate[0] = transform.eulerAngles.x;
            activity.rotate[1] = transform.eulerAngles.y;
            activity.rotate[2] = transform.eulerAngles.z;

            // Without an HEOProperty component the earlier property list is left as it was rather
            // than cleared.
            if (gameObject.TryGetComponent(out HEOProperty heoProperty))
            {
                activity.properties.Clear();
                foreach (var property in heoProperty.properties)
                {
                    // Each pair becomes its own one-entry dictionary, so properties {a:1, b:2}
                    // give [{a:1}, {b:2}].
                    activity.properties.Add(new Dictionary<string, string> { { property.Key, property.Value } });
                }
            }
        }

        public void SetFilePath(bool isUpload)
        {
            var setting = FindObjectOfType<DalnevikCloudSetting>();
            // With isDirWorldName set, the world name is passed to GeneratePath as well.
            activity.filename = setting.isDirWorldName ? PathManager.GeneratePath(json, setting.worldname) : PathManager.GeneratePath(json);
        }

        public List<string> GetComponentsInModel()
        {
            return activity.components;
        }

        public void OnBuildingHidePreviewObject()
        {
            // A temporary editor is made only when a preview exists; if the editor type has no
            // public DeletePreviewObject the call is skipped.
            if (PreviewObjectRoot != null)
            {
                var editor = UnityEditor.Editor.CreateEditor(this);
                var method = editor.GetType().GetMethod("DeletePreviewObject", BindingFlags.Public | BindingFlags.Instance);
                method?.Invoke(editor, null);
            }
        }

        public void OnBuildShowPreviewObject()
        {
            // Unlike hiding, showing always creates an editor and calls ShowPreviewObject if that
            // method exists.
            var editor = UnityEditor.Editor.CreateEditor(this);
            var method = editor.GetType().GetMethod("ShowPreviewObject", BindingFlags.Public | BindingFlags.Instance);
            method?.Invoke(editor, null);
        }

        public void OnDrawGizmos()
        {
            GizmosHelper.DrawGizmosIcon(this, Priority);
        }
    }
}
