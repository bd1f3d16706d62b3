/*
 * Holds one plane item as plain serialized data for the world JSON, with the type property always
 * "plane". Drawing options and a list of overrides sit next to the usual transform arrays and
 * shared item flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// A textured plane item; filename is the Japanese texture, filenameen the English one.
    /// </summary>
    [Serializable]
    public class Plane
    {
        public string name;
        public string type => "plane";
        public string filename;
        public string filenameen;
        public float[] pos = new float[3];
        public float[] rotate = new float[3];
        /// <summary>
        /// The three-component arrays start at zero; scale is not preset to one.
        /// </summary>
        public float[] scale = new float[3];
        public bool alphablending = false;
        public bool lookatcamera = false;
        /// <summary>
        /// Integer depth bias, 0 by default.
        /// </summary>
        public int zbias = 0;
        public bool doubleside = false;
        /// <summary>
        /// Starts empty, so a new plane has no overrides.
        /// </summary>
        public List<PlaneOverrides> overrides = new List<PlaneOverrides>();
        [SerializeReference]
        public List<Dictionary<string, string>> properties = new List<Dictionary<string, string>>();
        public List<string> components = new List<string>();
        public bool showphotomode = true;
        public bool clickable = false;
        public bool autoloading = true;
        public bool show = true;
    }
}
