/*
 * Audio item component that keeps an Audio data object ready for export. SetFilePath fills its
 * filename from the audio clip, putting it under the world name when the scene's
 * DalnevikCloudSetting asks for that. SetLatestInfo copies the type string, the object name and
 * any HEOProperty pairs into the same Audio object. GetComponentsInModel hands that object's
 * component list to the exporter. Reset removes the component when no one is logged in, and
 * OnDrawGizmos draws an icon that depends on Priority.
 */
using ALVERIX.SolvaZo.Core;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.Scripting.APIUpdating;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [MovedFromAttribute(false, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components")]
    [AddComponentMenu("VKC Item/VKC Item Audio")]
    [System.Serializable]
    public class HEOAudio : MonoBehaviour, IExportable, IItem
    {
        public enum AudioType
        {
            BGM,
            SE
        }

        [JsonableProperty]
        public Audio Audio
        {
            get => _audio;
            set => _audio = value;
        }

        public AudioType audioType
        {
            get => _audioType;
            set => _audioType = value;
        }

        [HideInInspector, SerializeField]
        private Audio _audio = new Audio();

        [HideInInspector, SerializeField]
        private bool _isAdvancedFoldout;

        [HideInInspector, SerializeField]
        private AudioType _audioType = AudioType.BGM;


        [ExportableField, HideInInspector]
        public AudioClip audioClip;

        [HideInInspector, SerializeField]
        private int _Priority = 0;

        [HideInInspector]
        public bool isAdvancedFoldout
        {
            get => _isAdvancedFoldout;
            set => _isAdvancedFoldout = value;
        }

        public int Priority
        {
            get
            {
                return _Priority;
            }

            set
            {
                // Negative values are clamped, so setting -3 stores 0, and 5 stores 5.
                this._Priority = (value < 0) ? 0 : value;
            }
        }


        /// <summary>
        /// Unity calls Reset when the component is first added or reset from the menu. When the
        /// user is logged in, Audio is replaced with a fresh instance, which drops any earlier
        /// data.
        /// </summary>
        void Reset()
        {
            //コンポーネントがついた瞬間にログインしてなかったら除去 
            if (!LoginManager.getLogin())
            {
                DestroyImmediate(this);
            }
            Audio = new Audio();
        }

        public void SetFilePath(bool isUpload)
        {
            // Expects a DalnevikCloudSetting in the scene; without one, settings is null and reading
            // worldname throws.
            DalnevikCloudSetting settings = FindObjectOfType<DalnevikCloudSetting>();
            var worldname = settings.worldname;
            // With isDirWorldName set, the world name goes into the generated path; otherwise only
            // the clip decides the path.
            if (settings.isDirWorldName)
                this.Audio.filename = PathManager.GeneratePath(audioClip, worldname);
            else
                this.Audio.filename = PathManager.GeneratePath(audioClip);
        }

        public void SetLatestInfo(bool isUpload)
        {
            // The enum maps to the lowercase strings "bgm" and "se". Any other value leaves the
            // previous type string unchanged.
            switch (audioType)
            {
                case AudioType.BGM:
                    this.Audio.type = "bgm";
                    break;
                case AudioType.SE:
                    this.Audio.type = "se";
                    break;
                default:
                    break;
            }
            this.Audio.name = gameObject.name;
            // Properties are rebuilt only when a HEOProperty sits on the same object; without one,
            // the earlier list is kept. Each key/value pair becomes its own one-entry dictionary,
            // so the list keeps the order in which prop.properties enumerates.
            if (gameObject.TryGetComponent<HEOProperty>(out HEOProperty prop))
            {
                this.Audio.properties.Clear();
                foreach (var item in prop.properties)
                {
                    this.Audio.properties.Add(new Dictionary<string, string>() { { item.Key, item.Value } });
                }
            }
        }

        #region interface IExportable の実装
        public List<string> GetComponentsInModel()
        {
            // Returns the Audio object's own list rather than a copy, so callers that change it
            // change the exported data.
            return _audio.components;
        }
        #endregion


        public void OnDrawGizmos()
        {
            GizmosHelper.DrawGizmosIcon(this, Priority);
        }

    }
}
