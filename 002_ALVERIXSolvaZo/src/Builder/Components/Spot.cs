/*
 * A serializable spot entry with the fixed type "spot", three-element position and rotation
 * arrays, free-form property dictionaries and component names. By default it is shown, autoloads,
 * appears in photo mode and is not clickable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    public class Spot
    {
        public string name;
        public string type => "spot";
        public float[] pos = new float[3];
        public float[] rotate = new float[3];
        [SerializeReference]
        public List<Dictionary<string, string>> properties = new List<Dictionary<string, string>>();
        public List<string> components = new List<string>();
        public bool showphotomode = true;
        public bool clickable = false;
        public bool autoloading = true;
        public bool show = true;
    }
}
