using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// A clickable node that runs its actions when clicked.
    /// </summary>
    [AddComponentMenu("VKC Node/VKC Node Action Trigger")]
    [DisallowMultipleComponent]
    public class HEOActionTrigger : MonoBehaviour, IClickable, IExportProcessEndHandler, IExportProcessFailHandler
    {
        [HideInInspector] [SerializeField] private ActionTrigger _actionTrigger;

        // The click guide of earlier versions; the editor's upgrade moves it to an HEOClickguide.
        [HideInInspector] [SerializeField] private GameObject areacollider;
        [HideInInspector] [SerializeField] private GameObject guideframe;

        /// <summary>
        /// Made on first use, since the trigger takes its name from the GameObject.
        /// </summary>
        public ActionTrigger actionTrigger
        {
            get => _actionTrigger ??= new ActionTrigger(gameObject);
            set => _actionTrigger = value;
        }

        public void SetLatestInfo(bool isUpload)
        {
            actionTrigger.name = gameObject.name;
            if (isUpload) actionTrigger.UploadExport();
            else actionTrigger.BuildExport();
        }

        public object GetContents()
        {
            return actionTrigger;
        }

        public void OnExportProcessEnd()
        {
            actionTrigger.RevertBackActions();
        }

        public void OnExportProcessFail()
        {
            actionTrigger.RevertBackActions();
        }
    }
}
