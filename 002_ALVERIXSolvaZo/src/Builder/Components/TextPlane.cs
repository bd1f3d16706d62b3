using System;
using System.Collections.Generic;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// A text plane item. color is RGBA, texturesize width and height in pixels.
    /// </summary>
    [Serializable]
    public class TextPlane
    {
        public string name;
        public string type => "textplane";
        public string text = "";
        public int fontsize = 32;
        public float charaspace = 0f;
        public float linespace = 0f;
        public bool overflowwrap = true;
        public TextAlignment alignment = TextAlignment.CM;
        public float[] color = new float[4];
        public float[] texturesize = new float[2];
        public float[] pos = new float[3];
        public float[] rotate = new float[3];
        public float[] scale = new float[3];
        public bool billboard = false;
        public bool lookatcamera = false;
        [SerializeReference]
        public List<Dictionary<string, string>> properties = new List<Dictionary<string, string>>();
        public List<string> components = new List<string>();
        public bool showphotomode = true;
        public bool clickable = false;
        public bool autoloading = true;
        public bool show = true;
    }
}
