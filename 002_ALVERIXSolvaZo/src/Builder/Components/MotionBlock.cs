/*
 * Holds one motion entry: a .hem text asset, flags for loop, circle shadow and collision, and an
 * optional list of actions. Unity serializes the marked fields, and JSON serialization skips the
 * JsonIgnore members, so the file path goes out only through the computed filename property. That
 * property rebuilds the path through PathManager, adding the world name when the scene's
 * DalnevikCloudSetting asks for it. SetFilePath empties the action list when actions are off, and
 * SetActionField builds its layout over that same list.
 */
using System;
using System.Collections.Generic;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    public class MotionBlock : IMotion, IExportable
    {
        // HEM
        [JsonIgnore]
        [SerializeField] 
        [ExportableField]
        public TextAsset hem;
        
        /// <summary>
        /// Looked up in the scene on each read, not cached, so a missing DalnevikCloudSetting fails
        /// here as well.
        /// </summary>
        [JsonIgnore]
        [SerializeField] 
        private string worldname => GameObject.FindObjectOfType<DalnevikCloudSetting>().worldname;

        // ファイル名（アップロード後のファイル名が変わるため、ここには毎回格納し直す。）
        [SerializeField]
        public string filename
        {
            get
            {
                // The stored name is rebuilt from the asset on every read, so a value given
                // through the setter is overwritten the next time the getter runs. The scene needs
                // a DalnevikCloudSetting, or this getter throws.
                _filename = GameObject.FindObjectOfType<DalnevikCloudSetting>().isDirWorldName ? ALVERIX.SolvaZo.Core.PathManager.GeneratePath(hem, worldname) :　ALVERIX.SolvaZo.Core.PathManager.GeneratePath(hem);
                return _filename;
            }

            set { _filename = value; }
        }

        // アニメーション名
        [JsonIgnore]
        [SerializeField]
        public string motionName;

        // ループ
        [SerializeField]
        public bool loop;

        // アクションで再生するかどうか
        [JsonIgnore]
        [SerializeField]
        public bool isUseAction;

        /// <summary>
        /// Backing store only; JsonIgnore keeps it out of JSON so the recomputed filename property
        /// is what gets exported.
        /// </summary>
        [JsonIgnore]
        [SerializeField]
        private string _filename = string.Empty;

        [JsonIgnore]
        public ActionFieldLayout acField;

        /// <summary>
        /// SerializeReference lets Unity keep the concrete type of each IAction element, which
        /// plain field serialization cannot do for an interface-typed list.
        /// </summary>
        [SerializeReference]
        public List<IAction> actions = new List<IAction>();

        /// <summary>
        /// Defaults to true, the same value onAddMotion writes into rows added in the editor.
        /// </summary>
        [SerializeField]
        public bool drawcircleshadow = true;

        [SerializeField]
        public bool collisiondetection = true;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MotionBlock()
        {
            actions = new List<IAction>();
        }

        /// <summary>
        /// 生成コンストラクタ
        /// </summary>
        /// <param name="asset"></param>
        /// <param name="fileName"></param>
        /// <param name="loopBool"></param>
        public MotionBlock(TextAsset asset, string fileName, bool loopBool, bool drawCircleShadow,
            bool collisionDetection)
        {
            hem = asset; 
            filename = fileName; 
            loop = loopBool;
            drawcircleshadow = drawCircleShadow;
            collisiondetection = collisionDetection;
        }

        public void SetActionField()
        {
            // Built only once; later calls keep the existing layout.
            if (acField == null)
            {
                acField = new ActionFieldLayout(actions);
            }
        }

        public void SetFilePath(bool isUpload)
        {
            // Only the action list is touched: when isUseAction is false the list ends empty and
            // non-null.
            if (!isUseAction)
            {
                if (actions != null)
                {
                    // Cleared in place so an acField built earlier over this list still sees the
                    // same instance.
                    actions.Clear();
                }
                else
                {
                    actions = new List<IAction>();
                }
            }
        }
        
        public void ShowComponentLayout()
        {
        }
    }
}
