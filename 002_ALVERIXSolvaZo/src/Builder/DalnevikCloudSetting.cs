/*
 * A MonoBehaviour facade at the root of the world settings. Each accessor looks up its setting
 * component among this object and its children, inactive ones included, on every access, with no
 * caching. Reads and writes go to that component, so the values are stored on the children;
 * AdvancedMode and _pagetitle are the only fields of its own. Members tagged [JsonableProperty],
 * some with an explicit key, make up the world JSON, and the child accessors carry [JsonIgnore].
 */
using System.Collections.Generic;
using ALVERIX.SolvaZo.Builder.Components;
using Newtonsoft.Json;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder
{
    /// <summary>
    /// The scene's world settings root. Its values live in the setting objects below it
    /// (BasicSettings, AvatarSettings, CameraSettings, RenderingSettings, MyAvatarsSettings,
    /// PlayerSettings, DalnevikCloudScriptSettings); the members here read and write those, and the
    /// [JsonableProperty] ones make up the world JSON.
    /// </summary>
    [AddComponentMenu("")]
    [DisallowMultipleComponent]
    public class DalnevikCloudSetting : MonoBehaviour
    {
        /// <summary>
        /// The inspector's mode: false shows the basic settings only, true all setting objects.
        /// </summary>
        [HideInInspector] public bool AdvancedMode = false;

        /// <summary>
        /// Stored on this component itself and exposed through pagetitle, which has no
        /// [JsonableProperty].
        /// </summary>
        [HideInInspector] [SerializeField] private string _pagetitle = "";

        /// <summary>
        /// Returns the first match, or null when no such child exists. Most forwarding members
        /// dereference the result unchecked and throw NullReferenceException without that child;
        /// player and Reset are the only members that check for it.
        /// </summary>
        private T Child<T>() where T : Component => GetComponentInChildren<T>(true);

        [JsonIgnore] public BaseSetting BaseSetting => Child<BaseSetting>();
        [JsonIgnore] public AvatarSetting AvatarSetting => Child<AvatarSetting>();
        [JsonIgnore] public WorldCameraSetting CameraSetting => Child<WorldCameraSetting>();
        [JsonIgnore] public RenderingSetting RenderingSetting => Child<RenderingSetting>();
        [JsonIgnore] public MyAvatarsSetting MyAvatarsSetting => Child<MyAvatarsSetting>();
        [JsonIgnore] public PlayerSetting PlayerSetting => Child<PlayerSetting>();
        [JsonIgnore] public ScriptManager ScriptManager => Child<ScriptManager>();

        /// <summary>
        /// The JSON-facing names here are lower-case, while the BaseSetting members behind them are
        /// spelled differently (useAvatarClick, VRMDrop, physicEngine).
        /// </summary>
        [JsonableProperty]
        public int version { get => BaseSetting.version; set => BaseSetting.version = value; }
        [JsonableProperty]
        public bool debugmode { get => BaseSetting.debugmode; set => BaseSetting.debugmode = value; }
        [JsonableProperty]
        public bool useavatarclick { get => BaseSetting.useAvatarClick; set => BaseSetting.useAvatarClick = value; }
        [JsonableProperty]
        public bool vrmdrop { get => BaseSetting.VRMDrop; set => BaseSetting.VRMDrop = value; }
        [JsonableProperty]
        public bool occlusionculling { get => BaseSetting.occlusionCulling; set => BaseSetting.occlusionCulling = value; }
        [JsonableProperty]
        public bool usegamepad { get => BaseSetting.useGamePad; set => BaseSetting.useGamePad = value; }
        [JsonableProperty]
        public string worldname { get => BaseSetting.worldName; set => BaseSetting.worldName = value; }
        /// <summary>
        /// The attribute carries the lower-case key "spatiumcode" for this camel-cased member;
        /// voiceattenuation and camera below also take their keys from the attribute.
        /// </summary>
        [JsonableProperty("spatiumcode")]
        public string spatiumCode { get => BaseSetting.spatiumCode; set => BaseSetting.spatiumCode = value; }
        [JsonableProperty]
        public BaseSetting.PhysicsEngine physics { get => BaseSetting.physicEngine; set => BaseSetting.physicEngine = value; }
        [JsonableProperty("voiceattenuation")]
        public BaseSetting.VoiceAttenuation voiceAttenuation { get => BaseSetting.voiceAttenuation; set => BaseSetting.voiceAttenuation = value; }
        /// <summary>
        /// isDirWorldName and icoFilePath also forward to BaseSetting but have no
        /// [JsonableProperty]; icoFilePath maps to iconFieldPath.
        /// </summary>
        public bool isDirWorldName { get => BaseSetting.isDirWorldName; set => BaseSetting.isDirWorldName = value; }
        public string icoFilePath { get => BaseSetting.iconFieldPath; set => BaseSetting.iconFieldPath = value; }

        [JsonableProperty("camera")]
        public WorldCameraSetting.CameraSetting cameraSetting { get => CameraSetting.cameraSetting; set => CameraSetting.cameraSetting = value; }
        [JsonableProperty]
        public float raycastmaxdistance { get => CameraSetting.raycastmaxdistance; set => CameraSetting.raycastmaxdistance = value; }

        [JsonableProperty]
        public Rendering rendering { get => RenderingSetting.rendering; set => RenderingSetting.rendering = value; }
        /// <summary>
        /// Editor-only lighting values with no [JsonableProperty], forwarded to RenderingSetting;
        /// lightdirInEditor maps to LightColorDir.
        /// </summary>
        public Light LightInEditor { get => RenderingSetting.LightInEditor; set => RenderingSetting.LightInEditor = value; }
        public Color lightcolorInEditor { get => RenderingSetting.LightColor; set => RenderingSetting.LightColor = value; }
        public Vector3 lightdirInEditor { get => RenderingSetting.LightColorDir; set => RenderingSetting.LightColorDir = value; }

        /// <summary>
        /// The avatar lists live on AvatarSetting, while myavatar below lives on MyAvatarsSetting.
        /// </summary>
        [JsonableProperty]
        public List<Model.DummyAvatar> dummyavatars { get => AvatarSetting.dummyavatars; set => AvatarSetting.dummyavatars = value; }
        [JsonableProperty]
        public List<Components.AvatarFile> avatars { get => AvatarSetting.avatars; set => AvatarSetting.avatars = value; }
        [JsonableProperty]
        public MyAvatar myavatar { get => MyAvatarsSetting.myavatar; set => MyAvatarsSetting.myavatar = value; }

        /// <summary>
        /// Read-only, and null rather than throwing when no PlayerSetting child exists.
        /// </summary>
        [JsonableProperty]
        public Player player => PlayerSetting == null ? null : PlayerSetting.player;

        public string pagetitle { get => _pagetitle; set => _pagetitle = value; }

        /// <summary>
        /// The world's main HeliScript, kept by the script settings object.
        /// </summary>
        private TextAsset _heliScript { get => ScriptManager.HeliScript; set => ScriptManager.HeliScript = value; }

        /// <summary>
        /// Adds the script of a scene HEOScript to the world's scripts, once.
        /// </summary>
        public void AddHeliScript(HEOScript script)
        {
            // The Contains check keeps heoScripts free of duplicates, so adding the same script
            // twice leaves one entry.
            if (!BaseSetting.heoScripts.Contains(script.heliScript))
                BaseSetting.heoScripts.Add(script.heliScript);
        }

        /// <summary>
        /// Puts the setting objects below to their defaults; called once they all exist.
        /// </summary>
        public void Reset()
        {
            // Unity also calls a method named Reset when the component is added or reset from the
            // inspector, possibly before the children exist. In that case the null check makes the
            // call do nothing.
            if (BaseSetting != null) BaseSetting.SetDefault();
        }
    }
}
