/*
 * A serializable text plane entry with the fixed type "textplane". Most settings sit in private
 * [SerializeField] backing fields, which Unity's serializer stores, and public properties under
 * lower-case names wrap those fields. The alignment property carries the JSON key "textalignment".
 * Defaults are font size 32, centre alignment, wrapping on, shown and autoloading.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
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
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        [SerializeField] private string _text = "";
        public string text { get => _text; set => _text = value; }
        [SerializeField] private int _fontsize = 32;
        public int fontsize { get => _fontsize; set => _fontsize = value; }
        [SerializeField] private float _charaspace = 0f;
        public float charaspace { get => _charaspace; set => _charaspace = value; }
        [SerializeField] private float _linespace = 0f;
        public float linespace { get => _linespace; set => _linespace = value; }
        [SerializeField] private bool _overflowwrap = true;
        public bool overflowwrap { get => _overflowwrap; set => _overflowwrap = value; }
        /// <summary>
        /// CM agrees with both alignment toolbars starting at 1 (centre).
        /// </summary>
        [SerializeField] private TextAlignment _alignment = TextAlignment.CM;
        [JsonProperty("textalignment")]
        public TextAlignment alignment { get => _alignment; set => _alignment = value; }
        /// <summary>The inspector's alignment toolbars (0 left/top, 1 centre, 2 right/bottom); alignment is worked out from them.</summary>
        [SerializeField] private int _horizontalToolbar = 1, _verticalToolbar = 1;
        /// <summary>
        /// Every component starts at 0. Read as RGBA, the default colour is black with zero alpha,
        /// and texturesize likewise starts at 0 by 0 until it is set.
        /// </summary>
        public float[] color = new float[4];
        public float[] texturesize = new float[2];
        public float[] pos = new float[3];
        public float[] rotate = new float[3];
        /// <summary>
        /// Scale starts at 0 on all three axes, not 1.
        /// </summary>
        public float[] scale = new float[3];
        public bool billboard = false;
        [SerializeField] private bool _lookatcamera = false;
        public bool lookatcamera { get => _lookatcamera; set => _lookatcamera = value; }
        [SerializeField] private bool _alphablending = false;
        public bool alphablending { get => _alphablending; set => _alphablending = value; }
        [SerializeField] private int _zbias = 0;
        public int zbias { get => _zbias; set => _zbias = value; }
        /// <summary>
        /// Starts as an empty list, so it is null only if the setter is given null.
        /// </summary>
        [SerializeField] private List<TextOverrides> _overrides = new List<TextOverrides>();
        public List<TextOverrides> overrides { get => _overrides; set => _overrides = value; }
        [SerializeReference]
        public List<Dictionary<string, string>> properties = new List<Dictionary<string, string>>();
        public List<string> components = new List<string>();
        [SerializeField] private bool _showphotomode = true;
        public bool showphotomode { get => _showphotomode; set => _showphotomode = value; }
        public bool clickable = false;
        [SerializeField] private bool _autoloading = true;
        public bool autoloading { get => _autoloading; set => _autoloading = value; }
        [SerializeField] private bool _show = true;
        public bool show { get => _show; set => _show = value; }
    }
}
