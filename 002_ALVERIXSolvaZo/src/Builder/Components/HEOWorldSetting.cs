/*
 * Keeps every world value of older scenes as public serialized fields, with no behaviour of its
 * own. Unity stores these values with the scene so that other code can read them and carry them
 * over.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// The legacy world setting: one component holding every world value. Scenes that still have
    /// one are moved to DalnevikCloudSetting by WorldSettingVersionHelper.
    /// </summary>
    [Obsolete("Use DalnevikCloudSetting instead of HEOWorldSetting")]
    [AddComponentMenu("VKC Legacy/HEO World Setting (Legacy)")]
    [DisallowMultipleComponent]
    public class HEOWorldSetting : MonoBehaviour
    {
        public int version = 0;
        public bool debugmode = false;
        public bool useavatarclick = true;
        public bool vrmdrop = false;
        public bool occlusionculling = false;
        public bool isDirWorldName = false;
        public bool usegamepad = false;
        public string worldname = "world";
        public string spatiumCode = "default";
        public string pagetitle = "";
        public string icoFilePath;
        public BaseSetting.PhysicsEngine physics = new BaseSetting.PhysicsEngine();
        public BaseSetting.VoiceAttenuation voiceAttenuation = new BaseSetting.VoiceAttenuation();
        public WorldCameraSetting.CameraSetting cameraSetting = new WorldCameraSetting.CameraSetting();
        /// <summary>
        /// The raycast reach, 50 by default.
        /// </summary>
        public float raycastmaxdistance = 50;
        public Rendering rendering = new Rendering();
        public List<Model.DummyAvatar> dummyavatars = new List<Model.DummyAvatar>();
        public List<AvatarFile> avatars = new List<AvatarFile>();
        /// <summary>
        /// Avatar blocks in the older format kept alongside the current avatars list.
        /// </summary>
        public List<Model.AvatarBlock> Oldavatars_3_6 = new List<Model.AvatarBlock>();
        public MyAvatar myavatar = new MyAvatar();
        /// <summary>
        /// The editor-only light and the colour and direction it uses; by default the direction is
        /// (-1, -2, -1).
        /// </summary>
        public Light LightInEditor;
        public Color lightcolorInEditor = Color.white;
        public Vector3 lightdirInEditor = new Vector3(-1, -2, -1);
        /// <summary>
        /// Hidden from the inspector but still serialized, so the assigned script asset stays with
        /// the scene.
        /// </summary>
        [HideInInspector] public TextAsset _heliScript;

        /// <summary>
        /// Private but marked SerializeField, so Unity still keeps their stored values in the scene
        /// data.
        /// </summary>
        [HideInInspector] [SerializeField] private string _iconFieldPath;
        [HideInInspector] [SerializeField] private List<TextAsset> _heoScripts = new List<TextAsset>();
    }
}
