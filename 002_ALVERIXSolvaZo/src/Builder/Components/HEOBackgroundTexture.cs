/*
 * Background texture component, limited to one per object, that keeps a BackgroundTexture data
 * object for export. SetFilePath sets its name and a filename built from the texture, placing it
 * under the world name when DalnevikCloudSetting has isDirWorldName set. SetLatestInfo refreshes
 * the name and copies HEOProperty pairs into it. Priority starts at -1, and its setter stores any
 * value unchanged.
 */
using ALVERIX.SolvaZo.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEditor;
using Newtonsoft.Json;
using UnityEngine.Scripting.APIUpdating;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [MovedFromAttribute(false, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components")]
    [AddComponentMenu("VKC Item/VKC Item Background Texture")]
    [DisallowMultipleComponent]
    public class HEOBackgroundTexture : MonoBehaviour, IExportable, IItem
    {
        [HideInInspector]
        [JsonableProperty]
        public BackgroundTexture backgroundTexture
        {
            get => _backgroundTexture;
            set => _backgroundTexture = value;
        }

        [HideInInspector, SerializeField]
        private BackgroundTexture _backgroundTexture = new BackgroundTexture();

        /// <summary>
        /// The texture is left out of JSON; only the filename derived from it reaches the data
        /// object.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore, ExportableField, HideInInspector]
        public Texture2D texture;

        [HideInInspector, SerializeField]
        private bool _isAdvancedFoldout;

        [HideInInspector, SerializeField]
        private int _Priority = -1;

        // --- Interface IItem
        public int Priority
        {
            get => _Priority;
            set => _Priority = value;
        }
        [HideInInspector]
        public bool isAdvancedFoldout
        {
            get => _isAdvancedFoldout;
            set => _isAdvancedFoldout = value;
        }

        void Reset()
        {
            //コンポーネントがついた瞬間にログインしてなかったら除去 
            if (!LoginManager.getLogin())
            {
                // When the user is not logged in, the component removes itself as soon as it is
                // added.
                DestroyImmediate(this);
            }
        }
        #region interface IExportable の実装
        /// <summary>
        /// Sets the name as well as the path, so the name is correct even if SetLatestInfo is not
        /// called. Requires a DalnevikCloudSetting in the scene.
        /// </summary>
        public void SetFilePath(bool isUpload)
        {
            backgroundTexture.name = gameObject.name;
            DalnevikCloudSetting settings = FindObjectOfType<DalnevikCloudSetting>();
            if (settings.isDirWorldName)
            {
                backgroundTexture.filename = PathManager.GeneratePath(texture, settings.worldname);
            }
            else
            {
                backgroundTexture.filename = PathManager.GeneratePath(texture);
            }
        }

        public void SetLatestInfo(bool isUpload)
        {
            backgroundTexture.name = gameObject.name;
            // Properties are cleared and refilled only when a HEOProperty exists, one single-entry
            // dictionary per pair. Otherwise the old entries remain.
            if (gameObject.TryGetComponent<HEOProperty>(out HEOProperty prop))
            {
                backgroundTexture.properties.Clear();
                foreach (var item in prop.properties)
                {
                    backgroundTexture.properties.Add(new Dictionary<string, string>() { { item.Key, item.Value } });
                }
            }
        }

        public List<string> GetComponentsInModel()
        {
            // Gives out the live components list of the background data, not a copy.
            return _backgroundTexture.components;
        }
        #endregion
    }
}
