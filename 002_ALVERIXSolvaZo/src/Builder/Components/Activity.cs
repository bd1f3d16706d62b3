/*
 * Describes one placed activity for export: its file, position and rotation as three-float arrays,
 * visibility and interaction flags, property dictionaries and component names. Editor-side
 * overrides sit in a polymorphic list that JSON output skips, while the exported overrides are
 * plain item/key/value records.
 */
using System;
using System.Collections.Generic;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    public class Activity
    {
        public string name;
        /// <summary>
        /// Get-only, yet Newtonsoft still writes public read-only properties, so every serialized
        /// activity carries type activity.
        /// </summary>
        public string type => "activity";
        public string filename;
        public float[] pos = new float[3];
        public float[] rotate = new float[3];
        public bool autoloading = true;
        [JsonIgnore]
        [SerializeReference]
        public List<IOverRides> overridesInEditor = new List<IOverRides>();
        /// <summary>
        /// Not initialized here or in the constructor, so overrides reads null until something
        /// assigns it.
        /// </summary>
        private List<ActivityOverride> _overrides;

        [SerializeField]
        public List<ActivityOverride> overrides
        {
            get
            {
                return _overrides;
            }
            set
            {
                _overrides = value;
            }
        }
        public List<Dictionary<string, string>> properties = new List<Dictionary<string, string>>();
        public bool showphotomode = true;
        public bool forceraycastcheckcolliderdisable;
        public bool collisiondetection = true;
        public bool clickable = false;
        public bool show = true;
        public List<string> components = new List<string>();

        public Activity()
        {
            pos = new float[3];
            rotate = new float[3];
            overridesInEditor = new List<IOverRides>();
            properties = new List<Dictionary<string, string>>();
        }
    }

    [Serializable]
    public class ActivityOverride
    {
        /// <summary>
        /// Each override names one item and sets key to value; all three default to empty strings,
        /// not null.
        /// </summary>
        public string type => "property";
        public string itemname = "";
        public string key = "";
        public string value = "";
    }
}
