using System;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// Show conditions of a node; showFlags holds HEOShowFlag.Condition names, one per slot.
    /// </summary>
    [Serializable]
    public class ShowFlag
    {
        public string name;
        public bool show = true;
        public bool zwriteenable = true;
        public bool alphablendtoopaque = false;
        public string[] showFlags = new string[9]
        {
            "True", "True", "True", "True", "True", "True", "True", "True", "True"
        };
    }
}
