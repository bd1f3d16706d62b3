/*
 * Holds a world's build settings on one component: a version number, physics and voice attenuation
 * options, world name and spatium code, feature flags, HeliScript and HCSL file lists, inspector
 * cache state and a deployment configuration. Each value lives in a private field that Unity
 * serializes and is reached through a public property. Properties marked JsonableProperty, most
 * under an explicit lowercase key, make up the JSON export, and those marked JsonIgnore stay out
 * of it. Reset restores only part of this state, and SetDefault switches voice attenuation on.
 */
#region

using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;
using ALVERIX.SolvaZo.Builder.Components;
using Object = System.Object;

#endregion

namespace ALVERIX.SolvaZo.Builder
{
    /// <summary>
    ///   ビルドに関する情報のコンポーネントです。
    /// </summary>
    [AddComponentMenu("")]
    [DisallowMultipleComponent]
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder", "ALVERIX.SolvaZo.Builder.Components")]
    public class BaseSetting : MonoBehaviour, Components.IJsonable
    {
        /// <summary>
        /// Starts at 0 and is left alone by Reset, so a reset component keeps whatever version it
        /// had.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        int _version = 0;
        [HideInInspector]
        [SerializeField]
        PhysicsEngine _physicEngine = new PhysicsEngine();
        [HideInInspector]
        [SerializeField]
        VoiceAttenuation _voiceAttenuation = new VoiceAttenuation();
        [HideInInspector]
        [SerializeField]
        string _worldName = "world";
        [HideInInspector]
        [SerializeField]
        string _spatiumCode = "default";
        [HideInInspector]
        [SerializeField]
        bool _debugMode = false;
        [HideInInspector]
        [SerializeField]
        bool _useAvatarClick = true;
        [HideInInspector]
        [SerializeField]
        bool _VRMDrop = false;
        [HideInInspector]
        [SerializeField]
        bool _occlusionCulling = false;
        [HideInInspector]
        [SerializeField]
        bool _isDirWorldName = false;
        [HideInInspector]
        [SerializeField]
        bool _useGamePad = false;
        /// <summary>
        /// Has no initializer, so it is null on a new component, and Reset sets it back to null.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        string _iconFieldPath;
        [HideInInspector]
        [SerializeField]
        List<TextAsset> _heoScripts = new List<TextAsset>();
        /// <summary>
        /// Reset does not clear this list, unlike the HeliScript list, and no property in this
        /// class exposes it.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        List<TextAsset> _hcslFiles = new List<TextAsset>();
        /// <summary>
        /// The inspector's HeliScript and HCSL list state: each list's size at the last draw and
        /// the component names its files declared.
        /// </summary>
        [HideInInspector] [SerializeField] int lastHSFileCount;
        [HideInInspector] [SerializeField] int lastHCSLFileCount;
        [HideInInspector] [SerializeField] List<string> hsFileCaches = new List<string>();
        [HideInInspector] [SerializeField] List<string> hcslCaches = new List<string>();

        [HideInInspector]
        [SerializeField] private FileDeploymentConfig _fileDeploymentConfig;
        /// <summary>
        /// Plain integer with default 0; Reset leaves it and the deployment configuration
        /// untouched.
        /// </summary>
        [HideInInspector]
        [SerializeField] private int _deploymentMode = 0;

        [JsonableProperty]
        public int version
        {
            get => _version;
            set => _version = value;
        }
        [JsonableProperty("physics")]
        public PhysicsEngine physicEngine
        {
            get => _physicEngine;
            set => _physicEngine = value;
        }
        [JsonableProperty("voiceattenuation")]
        public VoiceAttenuation voiceAttenuation
        {
            get => _voiceAttenuation;
            set => _voiceAttenuation = value;
        }
        [JsonableProperty("worldname")]
        public string worldName
        {
            get => _worldName;
            set => _worldName = value;
        }
        [JsonableProperty("spatiumcode")]
        public string spatiumCode
        {
            get => _spatiumCode;
            set => _spatiumCode = value;
        }
        [JsonableProperty]
        public bool debugmode
        {
            get => _debugMode;
            set => _debugMode = value;
        }
        [JsonableProperty("useavatarclick")]
        public bool useAvatarClick
        {
            get => _useAvatarClick;
            set => _useAvatarClick = value;
        }
        [JsonableProperty("vrmdrop")]
        public bool VRMDrop
        {
            get => _VRMDrop;
            set => _VRMDrop = value;
        }
        [JsonableProperty("occlusionculling")]
        public bool occlusionCulling
        {
            get => _occlusionCulling;
            set => _occlusionCulling = value;
        }
        public bool isDirWorldName
        {
            get => _isDirWorldName;
            set => _isDirWorldName = value;
        }
        [JsonableProperty("usegamepad")]
        public bool useGamePad
        {
            get => _useGamePad;
            set => _useGamePad = value;
        }
        [JsonIgnore]
        public string iconFieldPath
        {
            get => _iconFieldPath;
            set => _iconFieldPath = value;
        }
        public List<TextAsset> heoScripts
        {
            get => _heoScripts;
            set => _heoScripts = value;
        }
        [JsonIgnore]
        public FileDeploymentConfig fileDeploymentConfig
        {
            get => _fileDeploymentConfig;
            set => _fileDeploymentConfig = value;
        }
        [JsonIgnore]
        public int deploymentMode
        {
            get => _deploymentMode;
            set => _deploymentMode = value;
        }

        /// <summary>
        /// Serializable so Unity stores it inline with the component; its one public field defaults
        /// to false and Reset never changes it.
        /// </summary>
        [Serializable]
        public class PhysicsEngine
        {
            public bool use = false;
        }
        /// <summary>
        /// Keeps its state in private serialized fields and exposes lowercase properties over them,
        /// so Unity serializes the fields while code goes through the properties.
        /// </summary>
        [Serializable]
        public class VoiceAttenuation
        {
            public bool use
            {
                get => _use;
                set => _use = value;
            }
            public float maxdistance
            {
                get => _maxDistance;
                set => _maxDistance = value;
            }
            public float mindistance
            {
                get => _minDistance;
                set => _minDistance = value;
            }

            [SerializeField] bool _use = false;
            /// <summary>
            /// The defaults put the minimum distance at 5 and the maximum at 10; neither setter
            /// checks its value, so keeping the minimum below the maximum rests with the caller.
            /// </summary>
            [SerializeField] float _minDistance = 5;
            [SerializeField] float _maxDistance = 10;
        }

        /// <summary>
        /// Turns attenuation on and leaves both distances as they are, which for a new object means
        /// 5 and 10.
        /// </summary>
        public void SetDefault() { _voiceAttenuation.use = true; }

        #region IJsonable

        public void SetLatestJsonableValue(bool isUpload) { }

        #endregion

        /// <summary>
        /// Restores the world name, spatium code, flags, icon path and HeliScript list to their
        /// field initializer values. Version, physics, voice attenuation, the HCSL list, the
        /// inspector caches and the deployment fields keep their current values.
        /// </summary>
        void Reset()
        {
            _worldName = "world";
            _spatiumCode = "default";
            _debugMode = false;
            _useAvatarClick = true;
            _VRMDrop = false;
            _occlusionCulling = false;
            _isDirWorldName = false;
            _iconFieldPath = null;
            _useGamePad = false;
            // A new list replaces the old one instead of clearing it, so code still holding the
            // previous list keeps its contents.
            _heoScripts = new List<TextAsset>();
        }
    }
}
