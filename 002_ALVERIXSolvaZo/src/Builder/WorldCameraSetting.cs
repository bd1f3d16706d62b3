/*
 * A scene component that stores world camera options for JSON export: a nested `CameraSetting`
 * under the JSON name "camera" and a raycast maximum distance. `CameraSetting` keeps third-person
 * camera values as plain fields. It stores its default camera type as an integer, which it
 * converts to and from the strings "left", "center" and "right" for JSON.
 */
using System;
using UnityEngine.Scripting.APIUpdating;
using UnityEngine;
using ALVERIX.SolvaZo.Builder.Components;
using Newtonsoft.Json;

namespace ALVERIX.SolvaZo.Builder
{
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder", "ALVERIX.SolvaZo.Builder.Components")]
    [AddComponentMenu("")]
    [DisallowMultipleComponent]
    public class WorldCameraSetting :
        MonoBehaviour,
        IJsonable
    {
        [SerializeField] [HideInInspector] private CameraSetting _cameraSetting = new CameraSetting();
        [JsonableProperty("camera")]
        public CameraSetting cameraSetting
        {
            get => _cameraSetting;
            set => _cameraSetting = value;
        }

        /// <summary>
        /// Defaults to 50 until it is changed in the component or through the property.
        /// </summary>
        [SerializeField] [HideInInspector] private float _raycastmaxdistance = 50;
        [JsonableProperty]
        public float raycastmaxdistance
        {
            get => _raycastmaxdistance;
            set => _raycastmaxdistance = value;
        }

        public void SetLatestJsonableValue(bool isUpload)
        {
        }

        [Serializable]
        public class CameraSetting
        {
            private string _defaulttpsadjusttype;
            /// <summary>
            /// Newtonsoft.Json skips the integer form; the string property `defaulttpsadjusttype`
            /// carries the same choice in JSON.
            /// </summary>
            [JsonIgnore]
            public int DefaultCameraType
            {
                get => _defaultCameraType;
                set => _defaultCameraType = value;
            }
            public string defaulttpsadjusttype
            {
                get
                {
                    // The result is built from `_defaultCameraType`. For example, 2 gives "right",
                    // and any value outside 0–2 falls back to "left".
                    switch (_defaultCameraType)
                    {
                        case 0: return "left";
                        case 1: return "center";
                        case 2: return "right";
                        default: return "left";
                    }
                }
                set
                {
                    // Strings other than the three names store the raw text but leave
                    // `_defaultCameraType` unchanged, so the getter keeps returning the earlier
                    // choice.
                    _defaulttpsadjusttype = value;
                    switch (value)
                    {
                        case "left": _defaultCameraType = 0; break;
                        case "center": _defaultCameraType = 1; break;
                        case "right": _defaultCameraType = 2; break;
                    }
                }
            }
            public float tpsnearoffsety = 0f;
            public float tpsfaroffsety = 0f;
            public bool smoothing = false;
            /// <summary>
            /// Starts at 1, so a new setting reports "center" until it is set otherwise.
            /// </summary>
            [SerializeField] private int _defaultCameraType = 1;
            public float photoradius = 20;
            public float tpspitchmaxangle = 6f;
            public float tpsmaxdistance = 10f;
            public bool tpsxrotateenable = true;
            public bool xrotatereverse = false;
            public bool yrotatereverse = false;
            public float cameraspeed = 1f;
            /// <summary>
            /// The row of the default TPS camera position (0 top, 1 middle, 2 bottom); its column
            /// is _defaultCameraType.
            /// </summary>
            [SerializeField] private int _defaultTpsCamerApiTchangleType = 0;
        }
    }
}
