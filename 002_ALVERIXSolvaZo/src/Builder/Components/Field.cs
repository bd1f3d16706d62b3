/*
 * Data record for a field object: its file, polymorphic overrides, property dictionaries,
 * component names, untyped lists of clickable nodes and objects, rendering and collision switches,
 * and a ClickableUI description. The constructor sets every member again, including name and
 * filename, which have no initializers, so no member starts null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    public class Field
    {
        public string name;
        public string type => "field";
        public string filename;
        [SerializeReference]
        public List<IOverRides> overrides;
        public List<Dictionary<string, string>> properties;

        /// <summary>
        /// Non-generic ArrayList, so elements can be of any type and Newtonsoft writes each one by
        /// its runtime type.
        /// </summary>
        public System.Collections.ArrayList clickablenodes = new System.Collections.ArrayList();
        public System.Collections.ArrayList objects = new System.Collections.ArrayList();

        public List<string> components = new List<string>();

        public bool autoloading = true;
        public bool lookatcamera = false;
        public bool alphaanim = false;
        public bool collisiondetection = true;
        public bool showphotomode = true;
        public bool forceraycastcheckcolliderdisable = false;
        public bool forcecolliderdisable = false;
        public bool forcedrawshadowonly = false;
        public bool occlusion = false;
        public bool clickable = false;
        public bool show = true;
        public ClickableUI clickableui;

        public Field()
        {
            name = string.Empty;
            filename = string.Empty;
            clickablenodes = new System.Collections.ArrayList();
            objects = new System.Collections.ArrayList();
            components = new List<string>();
            overrides = new List<IOverRides>();
            autoloading = true;
            lookatcamera = false;
            properties = new List<Dictionary<string, string>>();
            alphaanim = false;
            collisiondetection = true;
            showphotomode = true;
            forceraycastcheckcolliderdisable = false;
            forcecolliderdisable = false;
            forcedrawshadowonly = false;
            occlusion = false;
            show = true;
            clickable = false;
            clickableui = new ClickableUI();
        }
    }
}
