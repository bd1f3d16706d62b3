using System;
using System.Collections.Generic;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// One emotion of an avatar: a motion file played as a gesture, with optional actions.
    /// </summary>
    [Serializable]
    public class EmotionBlock : IMotion, IExportable
    {
        [JsonIgnore]
        [SerializeField]
        [ExportableField]
        public TextAsset hem;

        [SerializeField]
        public string filename;

        [SerializeField]
        public bool loop;

        [JsonIgnore]
        [SerializeField]
        public bool isUseAction;

        [SerializeReference]
        public List<IAction> actions = new List<IAction>();

        /// <summary>
        /// Sets the motion file's path, under the world folder when the scene asks for it; actions
        /// are dropped when they are turned off.
        /// </summary>
        public void SetFilePath(bool isUpload)
        {
            var setting = GameObject.FindObjectOfType<DalnevikCloudSetting>();
            filename = setting.isDirWorldName ? PathManager.GeneratePath(hem, setting.worldname) : PathManager.GeneratePath(hem);
            if (!isUseAction)
            {
                if (actions != null) actions.Clear(); else actions = new List<IAction>();
            }
        }

        public void ShowComponentLayout()
        {
        }
    }
}
