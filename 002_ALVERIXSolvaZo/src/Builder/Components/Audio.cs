/*
 * Data record for one audio entry: its file, loop and autoplay switches (both on by default),
 * visibility flags, overrides, property dictionaries and component names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    public class Audio
    {
        public string name;
        /// <summary>
        /// Unlike the other records, type is a settable field with no default, so it stays null
        /// until set.
        /// </summary>
        public string type;
        public string filename;
        public bool loop = true;
        public bool autoplay = true;
        public List<AudioOverrides> overrides;
        [SerializeReference]
        public List<Dictionary<string, string>> properties;
        public bool showphotomode = true;
        public bool clickable = false;
        public bool autoloading = true;
        public bool show = true;
        public List<string> components = new List<string>();

        public Audio()
        {
            overrides = new List<AudioOverrides>();
            properties = new List<Dictionary<string, string>>();
        }
    }
}
