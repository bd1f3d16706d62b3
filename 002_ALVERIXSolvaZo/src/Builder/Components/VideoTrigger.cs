using System;
using System.Collections.Generic;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// A clickable node that plays a video on the material named videomaterial. eventmap maps
    /// "N_1", "N_2", ... to four integers each.
    /// </summary>
    [Serializable]
    public class VideoTrigger
    {
        public string name;
        public string type => "videotrigger";
        public string videourl;
        public string videomaterial;
        [UnityEngine.SerializeField] private bool _enable = true;
        public bool enable { get => _enable; set => _enable = value; }
        /// <summary>Whether the video plays on an object named itemname rather than on this node.</summary>
        [UnityEngine.SerializeField] private bool _isVideoInHEOObject = false;
        [UnityEngine.SerializeField] private string _itemname;
        public string itemname { get => _itemname; set => _itemname = value; }
        [UnityEngine.SerializeField] private bool _autoplay = false;
        public bool autoplay { get => _autoplay; set => _autoplay = value; }
        [UnityEngine.SerializeField] private bool _loop = false;
        public bool loop { get => _loop; set => _loop = value; }
        [UnityEngine.SerializeField] private List<VideoOverrides> _overrides = new List<VideoOverrides>();
        public List<VideoOverrides> overrides { get => _overrides; set => _overrides = value; }
        public Dictionary<string, int[]> eventmap = new Dictionary<string, int[]>();
    }

    /// <summary>
    /// An action trigger and a video trigger on same-named nodes, written as one clickable node.
    /// </summary>
    [Serializable]
    public class VideoTriggerWithAction
    {
        public string name;
        public string type => "videotriggerwithaction";
        public bool enable = true;
        public List<IAction> actions = new List<IAction>();
        public string videourl;
        public string videomaterial;
        public string itemname;
        public bool autoplay = false;
    }
}
