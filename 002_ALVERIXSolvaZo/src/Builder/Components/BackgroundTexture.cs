/*
 * Data record for a background texture: its file name, component names, property dictionaries and
 * visibility flags, serialized with the fixed type bgtexture. The constructor supplies the
 * properties list, which has no field initializer.
 */
using System;
using UnityEngine;
using ALVERIX.SolvaZo.Core;
using System.Collections.Generic;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    public class BackgroundTexture
    {
        public string name;
        public string type => "bgtexture";
        public string filename;
        public List<string> components = new List<string>();
        [SerializeReference]
        public List<Dictionary<string, string>> properties;
        public bool showphotomode = true;
        public bool clickable = false;
        public bool autoloading = true;
        public bool show = true;

        public BackgroundTexture()
        {
            properties = new List<Dictionary<string, string>>();
        }
    }
}
