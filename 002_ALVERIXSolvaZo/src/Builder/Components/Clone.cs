using System;
using System.Collections.Generic;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// A clone item: a copy of the item named by clonesource at this position.
    /// </summary>
    [Serializable]
    public class Clone
    {
        public string name;
        public string type => "clone";
        public string clonesource;
        public float[] pos = new float[3];
        public float[] rotate = new float[3];
        public float[] scale = new float[3];
        public List<string> components = new List<string>();
    }
}
