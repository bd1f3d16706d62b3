using System;
using UnityEditorInternal;
using UnityEngine;
using ALVERIX.SolvaZo.AssetGenerator;
using ALVERIX.SolvaZo.Builder;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.FileManagement;

#if UNITY_EDITOR
using UnityEditor;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(HEOWorldSetting))]
    [Obsolete]
    public class HEOWorldSettingEditor : UnityEditor.Editor
    {
        #region private member
        
        [HideInInspector] private static readonly string LOGO_NAME = "DalnevikCloudLarge.png";

        [HideInInspector] private Texture2D logoLarge;

        [HideInInspector] private const float BUTTON_WIDTH = 120;

        [HideInInspector] private int _toolbarSelectedIndex = 0;

        private static class TabStyles
        {
            private static GUIContent[] _tabToggles = null;

            public static GUIContent[] TabToggles
            {
                get
                {
                    if (_tabToggles == null)
                    {
                        _tabToggles = new GUIContent[Enum.GetValues(typeof(Tab)).Length];
                        for (int i = 0; i < _tabToggles.Length; i++)
                        {
                            _tabToggles[i] = new GUIContent(Enum.GetName(typeof(Tab), i));
                        }
                    }
                    _tabToggles[(int)Tab.BasicInfo].text = TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo");
                    _tabToggles[(int)Tab.Camera].text    = TranslationDatabase.GetTranslation("HEOWorldSetting_Camera");
                    _tabToggles[(int)Tab.Rendering].text = TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering");
                    _tabToggles[(int)Tab.Avatars].text   = TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars");
                    _tabToggles[(int)Tab.MyAvatars].text = TranslationDatabase.GetTranslation("HEOWorldSetting_MyAvatars");
                    return _tabToggles;
                }
            }
            
            public static readonly GUIStyle TabButtonStyle = "LargeButton"; // Styles

            public static readonly GUI.ToolbarButtonSize TabButtonSize = GUI.ToolbarButtonSize.Fixed;
            
            private static GUIContent[] _cameraTPSType = null;
            
            public static GUIContent[] CameraTPSType
            {
                get
                {
                    if (_cameraTPSType == null)
                    {
                        _cameraTPSType = new GUIContent[Enum.GetValues(typeof(TPSType)).Length];
                        for (int i = 0; i < _cameraTPSType.Length; i++)
                        {
                            _cameraTPSType[i] = new GUIContent(Enum.GetName(typeof(TPSType), i));
                        }
                    }
                    _cameraTPSType[(int)TPSType.TPSLeft].text = TranslationDatabase.GetTranslation("HEOWorldSetting_Camera_TPSLeft");
                    _cameraTPSType[(int)TPSType.TPSCenter].text = TranslationDatabase.GetTranslation("HEOWorldSetting_Camera_TPSCenter");
                    _cameraTPSType[(int)TPSType.TPSRight].text = TranslationDatabase.GetTranslation("HEOWorldSetting_Camera_TPSRight");
                    return _cameraTPSType;
                }
            }
        }
        
        enum Tab
        {
            BasicInfo,
            Camera,
            Rendering,
            Avatars,
            MyAvatars
        }

        enum TPSType
        {
            TPSLeft,    //0
            TPSCenter,  //1
            TPSRight    //2
        }

        [HideInInspector] private static readonly string faviconFolderPath = PathManager.GetFaviconFolderPath;

        [HideInInspector] private static readonly string[] MipmapSize = { "512", "256", "128", "64" };

        [HideInInspector] private static string[] displayTypes         = { "Round", "Normal Shadow Map" };
        [HideInInspector] private static readonly string[] shadowType = { "round", "normalshadowmap" };

        [HideInInspector] private static readonly Light dirLight;


        private ReorderableList
            _motionList, _emotionList, _objectAvatarList, _hsList;  
        private Tab _tab;
        private ReorderableList _iblDiffuseList, _iblSpecularList;
        private ReorderableList _avatarFileList;
        [HideInInspector] private int _itemSelectedIndex = -1;

        private ReorderableList _dummyAvatarList;

        #endregion

        private void Awake()
        {
            logoLarge = AssetDatabase.LoadAssetAtPath(PathManager.GetIconFolderPath + LOGO_NAME, typeof(Texture2D)) as Texture2D;
            _hsList = WorldSettingHSHelper.InitList(serializedObject, "_heoScripts", "lastHSFileCount", "hsFileCaches");
        }

        public void OnEnable()
        {
            MyAvatar.FileSelected += SetFileDirty;
            DummyAvatarEditorHelper.FileSelected += SetFileDirty;
        }

        public void OnDisable()
        {
            MyAvatar.FileSelected -= SetFileDirty;
            DummyAvatarEditorHelper.FileSelected -= SetFileDirty;
            
        }
        
        public void SetFileDirty()
        {
            EditorUtility.SetDirty(target);
        }

        #region Inspector

        /// <summary>
        ///     インスペクタ拡張
        /// </summary>
        public override void OnInspectorGUI()
        {
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }
            var worldSetting = target as HEOWorldSetting;
            // Undo用
            Undo.RecordObject(worldSetting, "Set value");

            EditorGUI.BeginChangeCheck();

            using (new EditorGUILayout.HorizontalScope())
            {
                GUILayout.FlexibleSpace();
                EditorGUILayout.LabelField(new GUIContent(logoLarge), GUILayout.Height(100), GUILayout.Width(300));
                GUILayout.FlexibleSpace();
            }

            using (new EditorGUILayout.HorizontalScope())
            {
                GUILayout.FlexibleSpace();
                _tab = (Tab)GUILayout.Toolbar((int)_tab, TabStyles.TabToggles, TabStyles.TabButtonStyle,
                                              TabStyles.TabButtonSize);
                GUILayout.FlexibleSpace();
            }

            switch (_tab)
            {
                case Tab.BasicInfo:
                    ShowBasicInfoField(worldSetting);
                    break;
                case Tab.Camera:
                    ShowCameraField(worldSetting);
                    break;
                case Tab.Rendering:
                    ShowRenderingField(worldSetting);
                    break;
                case Tab.Avatars:
                    ShowAvatarsField(worldSetting);
                    break;
                case Tab.MyAvatars:
                    ShowMyAvatarsSettign(worldSetting);
                    break;
            }

            Settingsvalidation(worldSetting);
            if (EditorGUI.EndChangeCheck()) EditorUtility.SetDirty(worldSetting);
        }

        /// <summary>
        ///    ワールド情報入力欄
        /// </summary>
        /// <param name="worldSetting"></param>
        private void ShowBasicInfoField(HEOWorldSetting worldSetting)
        {
            worldSetting.worldname =
                EditorGUILayout.TextField(TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo_WorldName"), worldSetting.worldname);
            worldSetting.spatiumCode =
                 EditorGUILayout.TextField(TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo_SpatiumCode"), worldSetting.spatiumCode);

            worldSetting.debugmode =
                EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo_DebugMode"), worldSetting.debugmode);

            worldSetting.useavatarclick = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo_UseAvatarClick"), worldSetting.useavatarclick);
            worldSetting.vrmdrop        = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo_VRMDrop"), worldSetting.vrmdrop);
            worldSetting.occlusionculling =
                EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo_OcclusionCulling"), worldSetting.occlusionculling);
            worldSetting.isDirWorldName =
                EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo_WorldNameDirectory"), worldSetting.isDirWorldName);
            worldSetting.usegamepad     = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo_UseGamepad"), worldSetting.usegamepad);
            
            worldSetting.physics.use    = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo_UsePhysics"), worldSetting.physics.use);
            
            // Favicon Setting
            using (new EditorGUILayout.HorizontalScope())
            {
                worldSetting.icoFilePath = EditorGUILayout.TextField(TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo_Favicon"), worldSetting.icoFilePath);
                if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Select"), GUILayout.Width(60)))
                {
                    worldSetting.icoFilePath = EditorUtility.OpenFilePanel(TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo_Favicon_SelectICO"), "", "ico");
                    if (String.IsNullOrEmpty(worldSetting.icoFilePath))
                    {
                        EditorUtility.DisplayDialog(TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo_Favicon_NoICO"),TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo_Favicon_PleaseSelect"), "OK");
                    }
                }
            }

            worldSetting.voiceAttenuation.use = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo_VoiceAttenuation"), worldSetting.voiceAttenuation.use);
            using (new EditorGUI.IndentLevelScope())
            {
                if (worldSetting.voiceAttenuation.use)
                {
                    worldSetting.voiceAttenuation.mindistance = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo_VoiceAttenuation_MinDistance"), worldSetting.voiceAttenuation.mindistance);
                    if (worldSetting.voiceAttenuation.mindistance < 0)
                    {
                        worldSetting.voiceAttenuation.mindistance = 0;
                    }
                    // 最大距離は最小距離より下にしない
                    if(worldSetting.voiceAttenuation.maxdistance < worldSetting.voiceAttenuation.mindistance)
                    {
                        worldSetting.voiceAttenuation.mindistance = worldSetting.voiceAttenuation.maxdistance;
                    }
                    worldSetting.voiceAttenuation.maxdistance = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo_VoiceAttenuation_MaxDistance"), worldSetting.voiceAttenuation.maxdistance);
                    if (worldSetting.voiceAttenuation.maxdistance < worldSetting.voiceAttenuation.mindistance)
                    {
                        worldSetting.voiceAttenuation.maxdistance = worldSetting.voiceAttenuation.mindistance;
                    }
                }
            }

            // スクリプトリスト
            using (var c = new EditorGUI.ChangeCheckScope())
            {
                _hsList.DoLayoutList();
                if (c.changed)
                {
                    serializedObject.ApplyModifiedProperties();
                }
            }
        }

        /// <summary>
        ///     カメラ情報入力欄
        /// </summary>
        /// <param name="worldSetting"></param>
        private static void ShowCameraField(HEOWorldSetting worldSetting)
        {
            worldSetting.cameraSetting.smoothing = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_Camera_smoothing"), worldSetting.cameraSetting.smoothing);
            worldSetting.cameraSetting.tpsfaroffsety = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOWorldSetting_Camera_tps_far_offset_y"), worldSetting.cameraSetting.tpsfaroffsety);
            worldSetting.cameraSetting.tpsnearoffsety = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOWorldSetting_Camera_tps_near_offset_y"), worldSetting.cameraSetting.tpsnearoffsety);
            worldSetting.cameraSetting.photoradius = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOWorldSetting_Camera_PhotoRadius"), worldSetting.cameraSetting.photoradius);
            worldSetting.raycastmaxdistance = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOWorldSetting_Camera_RaycastMaxDistance"), worldSetting.raycastmaxdistance);
            worldSetting.cameraSetting.tpspitchmaxangle = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOWorldSetting_Camera_TPSPitchMaxAngle"), worldSetting.cameraSetting.tpspitchmaxangle);
            worldSetting.cameraSetting.tpsmaxdistance = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOWorldSetting_Camera_TPSCameraMaxDistance"), worldSetting.cameraSetting.tpsmaxdistance);
            var length = TabStyles.CameraTPSType.Length;
            var buttonOptions = new[] { GUILayout.Width(80) };
            const float width = 510;
            if (EditorGUIUtility.currentViewWidth < width)
            {
                using (new EditorGUILayout.VerticalScope())
                {
                    EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOWorldSetting_Camera_Default_TPS"));
                    using (new EditorGUILayout.HorizontalScope())
                    {
                        GUILayout.FlexibleSpace();
                        for (var i = 0; i < length; i++)
                        {
                            if(GUILayout.Toggle(i == worldSetting.cameraSetting.DefaultCameraType, TabStyles.CameraTPSType[i], TabStyles.TabButtonStyle, buttonOptions))
                            {
                                worldSetting.cameraSetting.DefaultCameraType = i;
                            }
                        }
                        GUILayout.FlexibleSpace();
                    }
                }
            }
            else
            {
                using (new EditorGUILayout.HorizontalScope())
                {
                    EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOWorldSetting_Camera_Default_TPS"));
                    for (var i = 0; i < length; i++)
                    {
                        if(GUILayout.Toggle(i == worldSetting.cameraSetting.DefaultCameraType, TabStyles.CameraTPSType[i], TabStyles.TabButtonStyle, buttonOptions))
                        {
                            worldSetting.cameraSetting.DefaultCameraType = i;
                        }
                    }
                    GUILayout.FlexibleSpace();
                }
            }
        }

        /// <summary>
        ///     レンダリング情報入力欄
        /// </summary>
        /// <param name="worldSetting"></param>
        private void ShowRenderingField(HEOWorldSetting worldSetting)
        {
            worldSetting.rendering.pbr = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_PBR"), worldSetting.rendering.pbr);
            worldSetting.rendering.bgColorInEditor = EditorGUILayout.ColorField(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_BGColor"), worldSetting.rendering.bgColorInEditor);
            worldSetting.rendering.bgcolor[0] = worldSetting.rendering.bgColorInEditor.r;
            worldSetting.rendering.bgcolor[1] = worldSetting.rendering.bgColorInEditor.g;
            worldSetting.rendering.bgcolor[2] = worldSetting.rendering.bgColorInEditor.b;
            worldSetting.LightInEditor = EditorGUILayout.ObjectField(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_LightSettings"), worldSetting.LightInEditor, typeof(Light), true) as Light;
            worldSetting.rendering.fadeintime = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_FadeInTime"), worldSetting.rendering.fadeintime);
            GUILayout.Space(20);
            displayTypes = new string[]{TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_ShadowType_Round"), TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_ShadowType_NormalShadowMap")};
            worldSetting.rendering.shadowTypeIndex = EditorGUILayout.Popup(TranslationDatabase.GetTranslation(" "), worldSetting.rendering.shadowTypeIndex, displayTypes);
            worldSetting.rendering.shadowtype = shadowType[worldSetting.rendering.shadowTypeIndex];
            
            worldSetting.rendering.shadowbias = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_ShadowBias"), worldSetting.rendering.shadowbias);
            worldSetting.rendering.shadowareasize = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_ShadowAreaSize"), worldSetting.rendering.shadowareasize);
            worldSetting.rendering.shadowfadesize = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_ShadowFadeSize"), worldSetting.rendering.shadowfadesize);
            GUILayout.Space(20);
            worldSetting.rendering.projectionnear = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_ProjectionNear"), worldSetting.rendering.projectionnear);
            worldSetting.rendering.projectionfar  = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_ProjectionFar"), worldSetting.rendering.projectionfar);
            worldSetting.rendering.projectiondeg  = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_ProjectionDegree"), worldSetting.rendering.projectiondeg);
            GUILayout.Space(20);
            worldSetting.rendering.bloom.use = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_Bloom"), worldSetting.rendering.bloom.use);
            using (new EditorGUI.IndentLevelScope())
            {
                if (worldSetting.rendering.bloom.use)
                {
                    worldSetting.rendering.bloom.intensity = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_Bloom_Intensity"), worldSetting.rendering.bloom.intensity);
                    worldSetting.rendering.bloom.threshold = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_Bloom_Threshold"), worldSetting.rendering.bloom.threshold);
                }
            }

            worldSetting.rendering.lightscattering.use =
                EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_LightScattering"), worldSetting.rendering.lightscattering.use);
            using (new EditorGUI.IndentLevelScope())
            {
                if (worldSetting.rendering.lightscattering.use)
                {
                    worldSetting.rendering.lightscattering.betar = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_LightScattering_Betar"), worldSetting.rendering.lightscattering.betar);
                    worldSetting.rendering.lightscattering.betam = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_LightScattering_Betam"), worldSetting.rendering.lightscattering.betam);
                    worldSetting.rendering.lightscattering.g = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_LightScattering_G"), worldSetting.rendering.lightscattering.g);
                    worldSetting.rendering.lightscattering.distance = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_LightScattering_Distance"), worldSetting.rendering.lightscattering.distance);
                    worldSetting.rendering.lightscattering.lightColorInEditor = EditorGUILayout.ColorField(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_LightScattering_LightColor"), worldSetting.rendering.lightscattering.lightColorInEditor);
                    worldSetting.rendering.lightscattering.lightcolor[0] = worldSetting.rendering.lightscattering.lightColorInEditor.r;
                    worldSetting.rendering.lightscattering.lightcolor[1] = worldSetting.rendering.lightscattering.lightColorInEditor.g;
                    worldSetting.rendering.lightscattering.lightcolor[2] = worldSetting.rendering.lightscattering.lightColorInEditor.b;
                    worldSetting.rendering.lightscattering.sunColorInEditor = EditorGUILayout.ColorField(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_LightScattering_SunColor"), worldSetting.rendering.lightscattering.sunColorInEditor);
                    worldSetting.rendering.lightscattering.suncolor[0] = worldSetting.rendering.lightscattering.sunColorInEditor.r;
                    worldSetting.rendering.lightscattering.suncolor[1] = worldSetting.rendering.lightscattering.sunColorInEditor.g;
                    worldSetting.rendering.lightscattering.suncolor[2] = worldSetting.rendering.lightscattering.sunColorInEditor.b;
                }
            }

            if (worldSetting.rendering.ibl.cubemap_diffuse == null || _iblDiffuseList is null)
            {
                WorldSettingRenderingIBLHelper.InitIBLlist(serializedObject, out _iblDiffuseList, out _iblSpecularList);
            }

            worldSetting.rendering.ibl.use = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_IBL"), worldSetting.rendering.ibl.use);
            using (new EditorGUI.IndentLevelScope())
            {
                if (worldSetting.rendering.ibl.use)
                {
                    worldSetting.rendering.ibl.ibldiffuseIndex =
                        EditorGUILayout.Popup(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_IBL_Diffuse_Size"), worldSetting.rendering.ibl.ibldiffuseIndex, MipmapSize);
                    worldSetting.rendering.ibl.ibldiffusesize =
                        int.Parse(MipmapSize[worldSetting.rendering.ibl.ibldiffuseIndex]);

                    worldSetting.rendering.ibl.iblspecularIndex =
                        EditorGUILayout.Popup(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_IBL_Specular_Size"), worldSetting.rendering.ibl.iblspecularIndex, MipmapSize);
                    worldSetting.rendering.ibl.iblspecularsize =
                        int.Parse(MipmapSize[worldSetting.rendering.ibl.iblspecularIndex]);
                    worldSetting.rendering.ibl.iblspecularmipmapcount = EditorGUILayout.IntField(TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_IBL_Specular_Mipmap_Count"), worldSetting.rendering.ibl.iblspecularmipmapcount);

                    // listの長さが一致しないとき長さが短い方の文言を変える
                    if (worldSetting.rendering.ibl.iblspecularmipmapcount != _iblSpecularList.count)
                    {
                        var outPutLength = worldSetting.rendering.ibl.iblspecularmipmapcount;
                        
                        // 今は outputLength < list.Count のケースしかないが一応 outputLength > list.Count のケースを実装
                        var specularList = new string[outPutLength];
                        for (var i = 0; i < outPutLength; i++)
                        {
                            if (worldSetting.rendering.ibl.cubemap_specular != null)
                            {
                                specularList[i] = worldSetting.rendering.ibl.cubemap_specular.Length > i ? worldSetting.rendering.ibl.cubemap_specular[i] : WorldSettingRenderingIBLHelper.CUBEMAP_SPECULAR_PATH;
                            }
                            else
                            {
                                specularList[i] = WorldSettingRenderingIBLHelper.CUBEMAP_SPECULAR_PATH;

                            }
                        }

                        worldSetting.rendering.ibl.cubemap_specular = specularList;
                    }
                    _iblDiffuseList?.DoLayoutList();
                    _iblSpecularList?.DoLayoutList();
                }
            }
        }

        /// <summary>
        ///     設定が意図通りでない結果をここで修正を行う
        /// </summary>
        private static void Settingsvalidation(HEOWorldSetting worldSetting)
        {
            // Lightの種類が DirectionalLight 以外の場合はそちらの設定を有効にしない
            if(worldSetting.LightInEditor != null && worldSetting.LightInEditor.type != LightType.Directional)
            {
                worldSetting.LightInEditor = null;
            }
            
        }

        private void ShowAvatarsField(HEOWorldSetting worldSetting)
        {
            var serializedObject = this.serializedObject;

            if(_dummyAvatarList == null)
            {
                _dummyAvatarList = DummyAvatarEditorHelper.InitialDummyAvatarList(worldSetting);
            }
            else
            {
                serializedObject.Update();
                _dummyAvatarList.DoLayoutList();
                serializedObject.ApplyModifiedProperties();
                if (GUI.changed)
                    EditorUtility.SetDirty(worldSetting);
            }

            if (worldSetting.Oldavatars_3_6 != null && worldSetting.Oldavatars_3_6.Count != 0)
            {
                if (GUILayout.Button(TranslationDatabase.GetTranslation("HEOWorldSetting_Create_AvatarFile_Old_3_6")))
                {
                    Generation_AvatarFile_From_OldAvatars(worldSetting);
                }
            }
            else
            {
                var seriaObj = serializedObject;
                if (_avatarFileList == null)
                {
                    InitialReorderablelist(seriaObj);
                }
                else
                {
                    seriaObj.Update();
                    _avatarFileList.DoLayoutList();
                    seriaObj.ApplyModifiedProperties();
                    if (GUI.changed) EditorUtility.SetDirty(worldSetting);
                }

                var createAvatarFileLabel = TranslationDatabase.GetTranslation("HEOWorldSetting_Create_AvatarFile");
                if (GUILayout.Button(createAvatarFileLabel))
                {
                    var filepath = EditorUtility.SaveFilePanel(createAvatarFileLabel, Application.dataPath, "avatarfile", "asset");
                    if (!string.IsNullOrEmpty(filepath))
                    {
                        var index = filepath.IndexOf("Assets");
                        if (index >= 0)
                        {
                            filepath = filepath.Substring(index);
                            AssetDatabase.CreateAsset(AvatarFileEditor.GetDefaultAvatarFile(),
                                                      filepath);
                        }
                    }
                }
            }
        }

        private void ShowMyAvatarsSettign(HEOWorldSetting worldSetting)
        {
            if (worldSetting.myavatar == null)
            {
                worldSetting.myavatar = new MyAvatar();
            }
            
            worldSetting.myavatar.use = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_MyAvatars_Use_MyAvatar"), worldSetting.myavatar.use);
            
            EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOWorldSetting_MyAvatars_Filter"));
            worldSetting.myavatar.filter.nsfw = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_MyAvatars_Filter_NSFW"), worldSetting.myavatar.filter.nsfw);
            worldSetting.myavatar.filter.polygon = EditorGUILayout.IntField(TranslationDatabase.GetTranslation("HEOWorldSetting_MyAvatars_Filter_Polygon"), worldSetting.myavatar.filter.polygon);
            if (worldSetting.myavatar.reorderbleMotions == null)
            {
                worldSetting.myavatar.InitialzeMotionList();
            }
            if (worldSetting.myavatar.reorderbleObject == null)
            {
                worldSetting.myavatar.InitialzeObjectList();
            }
            
            worldSetting.myavatar.reorderbleMotions.DoLayoutList();
            worldSetting.myavatar.reorderbleEmotions.DoLayoutList();
            worldSetting.myavatar.reorderbleObject.DoLayoutList();
        }

        private void Generation_AvatarFile_From_OldAvatars(HEOWorldSetting worldSetting)
        {
            var folderName = "AvatarFileAssets";
            for (var index = 0; index < worldSetting.Oldavatars_3_6.Count; index++)
            {
                var o = worldSetting.Oldavatars_3_6[index];
                var avatarFile = AvatarFile.GetDefaultAvatarFile(o.vrm , o.motions , o.emotions , o.objectOnAvatars , index);
                
                if (!AssetDatabase.IsValidFolder($"Assets/{folderName}"))
                {
                    AssetDatabase.CreateFolder("Assets", folderName);
                }
                string filePath = AssetDatabase.GenerateUniqueAssetPath($"Assets/{folderName}/{avatarFile.vrm.name}.asset");

                AssetDatabase.CreateAsset(avatarFile, filePath);
                
                worldSetting.avatars.Add(avatarFile);

            }
            worldSetting.Oldavatars_3_6 = null;
        }

        private void InitialReorderablelist(SerializedObject obj)
        {
            var avatarFilesProp = obj.FindProperty("_avatarFiles");
            _avatarFileList = new ReorderableList(obj,
                                                  avatarFilesProp, true, true,
                                                  true, true)
            {
                
                drawHeaderCallback = rect =>
                {
                    EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOWorldSttting_Avatars_AvatarFile"));
                },
                drawNoneElementCallback = rect =>
                {
                    EditorGUI.LabelField(rect,
                        TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty"));
                },

                drawElementCallback = (rect, index, selected, focused) =>
                {
                    var itemProp =
                        avatarFilesProp.GetArrayElementAtIndex(index);
                    var height = EditorGUI.GetPropertyHeight(itemProp);
                    var r1 = new Rect(rect.x,
                                      rect.y + EditorGUIUtility
                                          .standardVerticalSpacing,
                                      rect.width -
                                      BUTTON_WIDTH -
                                      EditorGUIUtility
                                          .standardVerticalSpacing,
                                      height);
                    EditorGUI.PropertyField(r1, itemProp,
                        new GUIContent(
                            $"{TranslationDatabase.GetTranslation("HEOWorldSttting_Avatars_AvatarFile")} {index}"));
                    var r2 = new Rect(r1.xMax + EditorGUIUtility
                                              .standardVerticalSpacing,
                                      rect.y + EditorGUIUtility
                                          .standardVerticalSpacing,
                                      BUTTON_WIDTH,
                                      height);
                    if (GUI.Button(r2,TranslationDatabase.GetTranslation("General_Select")))
                    {
                        var window = EditorWindow.GetWindow<AvatarFileSelectDialog>(true, TranslationDatabase.GetTranslation("HEOWorldSttting_Avatars_AvatarFile"));
                        window.SelectedCallback = selectedObj =>
                        {
                            itemProp.objectReferenceValue =
                                selectedObj;
                            itemProp.serializedObject
                                .ApplyModifiedProperties();
                        };

                        window.Show();
                    }

                    if (index == _itemSelectedIndex &&
                        itemProp.objectReferenceValue)
                    {
                        var eobj = new SerializedObject(itemProp
                                                            .objectReferenceValue);
                        var r3 = new Rect(rect.x,
                                          r2.yMax + EditorGUIUtility
                                              .standardVerticalSpacing,
                                          rect.width,
                                          rect.yMax - r2.yMax);
                        _toolbarSelectedIndex = AvatarFileEditor
                            .DrawReorderList(r3, _motionList, _emotionList, _objectAvatarList,
                                             eobj, _toolbarSelectedIndex);
                    }
                }
            };

            _avatarFileList.elementHeightCallback = index =>
            {
                var itemHeight = 0f;
                var itemProp =
                    _avatarFileList.serializedProperty
                        .GetArrayElementAtIndex(index);
                itemHeight +=
                    EditorGUI.GetPropertyHeight(itemProp) +
                    EditorGUIUtility.standardVerticalSpacing;

                if (_itemSelectedIndex == index &&
                    itemProp.objectReferenceValue)
                {
                    var eobj =
                        new SerializedObject(itemProp.objectReferenceValue);
                    itemHeight += AvatarFileEditor
                                      .GetSelectedHeight(eobj, _motionList, _emotionList,
                                                         _objectAvatarList, _toolbarSelectedIndex) +
                                  EditorGUIUtility.standardVerticalSpacing;
                }

                return itemHeight;
            };

            _avatarFileList.onSelectCallback = list =>
            {
                _itemSelectedIndex = list.index;
                var itemProp =
                    _avatarFileList.serializedProperty
                        .GetArrayElementAtIndex(_itemSelectedIndex);
                if (!itemProp.objectReferenceValue)
                {
                    return;
                }

                var eobj = new SerializedObject(itemProp.objectReferenceValue);
                MotionFieldLayout.InitialzeMotionList(out _motionList, eobj, "motions");
            };
        }

        #endregion

    }
}
#endif
