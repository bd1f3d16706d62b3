/*
 * Data record for a camera placement with three-float position and rotation arrays, visibility
 * flags, component names and properties, serialized as type camera. Inside this namespace, Camera
 * names this class rather than UnityEngine.Camera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    public class Camera
    {
        public string name;
        public string type => "camera"; 
        public float[] pos;
        public float[] rotate;
        public List<string> components = new List<string>();
        [SerializeReference]
        public List<Dictionary<string, string>> properties;
        public bool showphotomode = true;
        public bool clickable = false;
        public bool autoloading = true;
        public bool show = true;

        public Camera()
        {
            pos = new float[3];
            rotate = new float[3];
            properties = new List<Dictionary<string, string>>();
        }
    }
}
