using System;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// A placeholder avatar given as a single heo asset. Its path is worked out on every read from
    /// the scene's DalnevikCloudSetting, so it follows world-name changes without a SetFilePath step.
    /// </summary>
    [Serializable]
    [MovedFrom(true, "ALVERIX.SolvaZo.Builder.Model", "ALVERIX.SolvaZo.Builder.Components")]
    public class DummyAvatar : IExportable
    {
        [JsonIgnore] [ExportableField] public TextAsset heo;
        [JsonIgnore] private string worldname => UnityEngine.Object.FindObjectOfType<DalnevikCloudSetting>().worldname;

        public DummyAvatar(TextAsset _heo)
        {
            this.heo = _heo;
        }

        /// <summary>
        /// Needs a DalnevikCloudSetting in the open scene; without one the lookup returns null and this
        /// throws.
        /// </summary>
        public string filename => UnityEngine.Object.FindObjectOfType<DalnevikCloudSetting>().isDirWorldName
            ? PathManager.GeneratePath(this.heo, worldname)
            : PathManager.GeneratePath(this.heo);

        public void SetFilePath(bool isUpload)
        {
        }

        public void ShowComponentLayout()
        {
            heo = EditorGUILayout.ObjectField(TranslationDatabase.GetTranslation("HEOWorldSttting_Avatars_DummyAvatar"),
                heo, typeof(TextAsset), allowSceneObjects: true) as TextAsset;
        }
    }
}
