using System.Collections.Generic;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// An area collider item: runs its actions when the player enters the area and its leave
    /// actions when the player leaves it.
    /// </summary>
    [AddComponentMenu("VKC Item/VKC Item Area Collider")]
    [DisallowMultipleComponent]
    public class HEOAreacollider : MonoBehaviour, IItem, IExportProcessEndHandler, IExportProcessFailHandler
    {
        [HideInInspector] [SerializeField] private AreaCollider _areacollider = new AreaCollider();
        [HideInInspector] [SerializeField] private int _priority = 0;

        [JsonableProperty]
        public AreaCollider areacollider
        {
            get => _areacollider;
            set => _areacollider = value;
        }

        public int Priority { get => _priority; set => _priority = value; }

        /// <summary>
        /// Names the entry after the GameObject and splits the enable/disable node actions into
        /// the actions the world runs; the export end or failure puts the lists back.
        /// </summary>
        public void SetLatestInfo(bool isUpload)
        {
            areacollider.name = gameObject.name;
            if (isUpload) areacollider.UploadExport();
            else areacollider.BuildExport();
        }

        public List<string> GetComponentsInModel()
        {
            return areacollider.components;
        }

        public void OnExportProcessEnd()
        {
            areacollider.RevertBackActions();
        }

        public void OnExportProcessFail()
        {
            areacollider.RevertBackActions();
        }
    }
}
