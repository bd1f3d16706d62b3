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
        public string itemname;
        public bool autoplay = false;
        public List<VideoOverrides> overrides = new List<VideoOverrides>();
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
