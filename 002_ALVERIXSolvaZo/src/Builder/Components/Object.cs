/*
 * Holds one object item as plain serialized data for the world JSON, with two nested groups for
 * the circle shadow and pick-up settings. The type property always returns "object" and needs no
 * storage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// An object item (HEO, VRM, HRM or GLB model). filename_png/_astc/_etc2 are the HRM texture
    /// variants; motions are the model's motions, pose the pose motion file.
    /// </summary>
    [Serializable]
    public class Object
    {
        [Serializable]
        public class CircleShadow
        {
            public bool use = false;
            /// <summary>
            /// Three components, all zero until set.
            /// </summary>
            public float[] scale = new float[3];
        }

        [Serializable]
        public class PickItem
        {
            public bool pickable = false;
            public float[] offsetpos = new float[3];
            public float[] offsetrotate = new float[3];
            /// <summary>
            /// Offsets for a picked item, each holding three components and starting at zero.
            /// </summary>
            public float[] offsetscale = new float[3];
        }

        public string name;
        public string type => "object";
        public string filename;
        public string filename_png;
        public string filename_astc;
        public string filename_etc2;
        public string pose;
        public float[] pos = new float[3];
        public float[] rotate = new float[3];
        /// <summary>
        /// Unlike a Unity transform, scale starts at zeros, not ones, until it is filled in.
        /// </summary>
        public float[] scale = new float[3];
        public List<MotionBlock> motions = new List<MotionBlock>();
        public CircleShadow circleshadow = new CircleShadow();
        public PickItem pickitem = new PickItem();
        /// <summary>
        /// Each entry is a one-pair dictionary, the same shape HEOActivity builds from HEOProperty.
        /// </summary>
        [SerializeReference]
        public List<Dictionary<string, string>> properties = new List<Dictionary<string, string>>();
        public List<string> components = new List<string>();
        public bool showphotomode = true;
        /// <summary>
        /// New objects are shown, loaded automatically and visible in photo mode, but not
        /// clickable.
        /// </summary>
        public bool clickable = false;
        public bool autoloading = true;
        public bool show = true;
    }
}
