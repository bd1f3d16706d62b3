/*
 * Holds one avatar's editor settings (VRM asset, HRM variants, thumbnails, motions, emotions and
 * attached objects), draws them in the Unity editor, and derives the relative paths and URLs that
 * Newtonsoft.Json writes out. Fields marked JsonIgnore stay editor-only. The computed properties
 * (filename, the three HRM names, the thumbnail URLs and the motions dictionary) supply the
 * serialized values. Most path properties branch on fileMode and read the scene's
 * DalnevikCloudSetting. ShowComponentLayout edits the lists in place on every GUI pass, and
 * DrawAvatarThumb shares one cached thumbnail across all instances through static fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ALVERIX.SolvaZo.Builder.Model;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.FileManagement;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Scripting.APIUpdating;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// AvatarのGUI表示
    /// </summary>
    [MovedFrom(true, "ALVERIX.SolvaZo.Builder.Model", "ALVERIX.SolvaZo.Builder.Components")]
    [System.Serializable]
    public class AvatarBlock : IAvatar, IExportable
    {
        /// <summary>
        /// Source VRM asset. filename passes it to PathManager.GeneratePath, and its file name
        /// without extension becomes the stem of the fileMode 0 HRM names.
        /// </summary>
        [JsonIgnore]
        [ExportableField]
        public TextAsset vrm;

        /// <summary>
        /// HRM asset for the png variant. The filename_* properties read the three HRM fields only
        /// when fileMode is not 0, and SetHrmFilePath assigns all three together.
        /// </summary>
        [JsonIgnore]
        [ExportableField]
        public UnityEngine.Object hrmPng;

        [JsonIgnore]
        [ExportableField]
        public UnityEngine.Object hrmAstc;

        [JsonIgnore]
        [ExportableField]
        public UnityEngine.Object hrmEtc2;

        /// <summary>
        /// Only exported indirectly, as the URL that thumbnail_url builds from this asset's file
        /// name.
        /// </summary>
        [JsonIgnore]
        public Texture2D thumbnail;

        [JsonIgnore]
        public Texture2D en_thumbnail;

        /// <summary>
        /// A value of 0 builds HRM names from the VRM name and lets filename return a VRM path. Any
        /// other value makes filename null and maps each HRM field through PathManager instead.
        /// </summary>
        [JsonIgnore]
        public int fileMode;
        
        /// <summary>
        /// World Nameを返す
        /// </summary>
        [JsonIgnore]
        private string worldname => GameObject.FindObjectOfType<ALVERIX.SolvaZo.Builder.DalnevikCloudSetting>().worldname;

        /// <summary>
        /// Avatarのファイルパス
        /// </summary>
        public string filename {
            get{
                // Returns null when fileMode is nonzero, when the PlayerPrefs flag equals 1, or
                // when isUploaded is true. Only the remaining case reads the scene setting.
                if(fileMode == 0){
                    if (PlayerPrefs.GetInt("VKETCLOUD_CUSTOM_VRM_FILES", 0) == 1 || isUploaded)
                        return null;
                    else {
                        // Throws if the scene has no DalnevikCloudSetting, because FindObjectOfType
                        // then returns null.
                        if(!GameObject.FindObjectOfType<ALVERIX.SolvaZo.Builder.DalnevikCloudSetting>().isDirWorldName){
                            // isDirWorldName chooses between the one-argument GeneratePath
                            // overload and the one that also takes the world name.
                            return PathManager.GeneratePath(vrm);
                        }
                        else{
                            return PathManager.GeneratePath(vrm, worldname);
                        }
                    }
                }else{
                    return null;
                }
            }
        }

        public string filename_png {
            get{
                // The mode split is the reverse of filename: mode 0 builds a name from the VRM,
                // and other modes use the hrmPng asset. The astc and etc2 properties below follow
                // the same pattern with their own suffix and field.
                if(fileMode == 0){
                    return GetFilenameWithExtension("_png.hrm");
                }
                else{
                    if(!GameObject.FindObjectOfType<ALVERIX.SolvaZo.Builder.DalnevikCloudSetting>().isDirWorldName){
                        return PathManager.GeneratePath(hrmPng);
                    }
                    else{
                        return PathManager.GeneratePath(hrmPng, worldname);
                    }
                }
            }
        }
        public string filename_astc {
            get{
                if(fileMode == 0){
                    return GetFilenameWithExtension("_astc.hrm");
                }
                else{
                    if(!GameObject.FindObjectOfType<ALVERIX.SolvaZo.Builder.DalnevikCloudSetting>().isDirWorldName){
                        return PathManager.GeneratePath(hrmAstc);
                    }
                    else{
                        return PathManager.GeneratePath(hrmAstc, worldname);
                    }
                }
            }
        }
        
        public string filename_etc2 {
            get{
                if(fileMode == 0){
                    return GetFilenameWithExtension("_etc2.hrm");
                }
                else{
                    if(!GameObject.FindObjectOfType<ALVERIX.SolvaZo.Builder.DalnevikCloudSetting>().isDirWorldName){
                        return PathManager.GeneratePath(hrmEtc2);
                    }
                    else{
                        return PathManager.GeneratePath(hrmEtc2, worldname);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the avatar-folder relative path for an HRM variant from the VRM file name plus a
        /// suffix, but only when the PlayerPrefs flag is 1 or isUploaded is true; otherwise it
        /// returns null. Example: a VRM at Assets/Avatars/Foo.vrm with suffix _png.hrm gives
        /// Foo_png.hrm under the avatar folder, or worldname/Foo_png.hrm when isDirWorldName is
        /// set.
        /// </summary>
        private string GetFilenameWithExtension(string extension)
        {
            if (PlayerPrefs.GetInt("VKETCLOUD_CUSTOM_VRM_FILES", 0) == 1 || isUploaded)
            {
                var setting = GameObject.FindObjectOfType<ALVERIX.SolvaZo.Builder.DalnevikCloudSetting>();
                // Path.GetFileNameWithoutExtension returns null for a null path. The ?? keeps name
                // non-null, so the concatenation below still yields at least the suffix.
                string name = Path.GetFileNameWithoutExtension(AssetDatabase.GetAssetPath(vrm)) ?? "";
                if (setting.isDirWorldName)
                {
                    // The world folder is joined with a literal '/', while Path.Combine uses the
                    // platform separator for the outer join.
                    return Path.Combine(PathManager.GetAvaterFolderRelativePath, worldname + "/" + name + extension);
                }
                else
                {
                    return Path.Combine(PathManager.GetAvaterFolderRelativePath, name + extension);
                }
            }
            else
            {
                return null;
            }
        }
        
        
        /// <summary>
        /// Keeps only the thumbnail's file name and prefixes the fixed gui/config/avatar/ folder,
        /// so Assets/Thumbs/a.png becomes gui/config/avatar/a.png. Returns null when no thumbnail
        /// is assigned.
        /// </summary>
        public string thumbnail_url => thumbnail == null
            ? null
            : "gui/config/avatar/" + Path.GetFileName(Path.GetFullPath(AssetDatabase.GetAssetPath(thumbnail)));

        public string en_thumbnail_url => en_thumbnail == null
        ? null
        : "gui/config/avatar/" + Path.GetFileName(Path.GetFullPath(AssetDatabase.GetAssetPath(en_thumbnail)));

        [JsonProperty("motions")]
        public Dictionary<string, MotionBlock> motionsDic
        {
            // Serialized as motions in place of the JsonIgnore'd list and rebuilt on every read,
            // keyed by motionName. Dictionary.Add throws on a duplicate or null key, so every
            // motion needs a unique, non-null name before serialization.
            get
            {
                var retDic = new Dictionary<string, MotionBlock>();
                for (int i = 0; i < motions.Count; i++)
                {
                    retDic.Add(motions[i].motionName, motions[i]);
                }
                return retDic;
            }
        }

        [JsonIgnore]
        public float height;

        [JsonProperty("avatartype")]
        public string avatarTypeLabel;

        [JsonIgnore]
        [SerializeField]
        public List<MotionBlock> motions;

        [JsonIgnore]
        [SerializeField] 
        public List<EmotionBlock> emotions;

        /// <summary>
        /// The field initializer runs before the constructor body, which then replaces this list
        /// with a fresh one.
        /// </summary>
        [SerializeField]
        [JsonProperty("objects")]
        public List<ObjectOnAvatar> objectOnAvatars = new List<ObjectOnAvatar>();

        /// <summary>
        /// Has no JsonIgnore, so it is serialized under its own name.
        /// </summary>
        public int id;

        /// <summary>
        /// When true, filename returns null and the fileMode 0 HRM names are built, just as when
        /// the PlayerPrefs flag is 1.
        /// </summary>
        [JsonIgnore]
        public bool isUploaded;

        /// <summary>
        /// Copies the given lists into new lists with AddRange, so later adds or deletes here do
        /// not change the caller's lists. The contained blocks themselves stay shared. A null
        /// initial list makes AddRange throw.
        /// </summary>
        public AvatarBlock(bool isUpload, TextAsset initialVrm, List<MotionBlock> initialMotionBlocks, List<EmotionBlock> initialEmotionBlocks, List<ObjectOnAvatar> initialObjectsBlocks,  int idNum, AvatarType avatarType, float avatarHeight, Texture2D thumbnailAsset, Texture2D en_thumbnailAsset, int file_Mode)
        {
            isUploaded = isUpload;
            motions = new List<MotionBlock>();
            emotions = new List<EmotionBlock>();
            objectOnAvatars = new List<ObjectOnAvatar>();
            vrm = initialVrm;
            id = idNum;
            // An AvatarType with a null or empty Label is exported as common.
            avatarTypeLabel = string.IsNullOrEmpty(avatarType.Label) ? "common" : avatarType.Label;
            height = avatarHeight;
            motions.AddRange(initialMotionBlocks);
            emotions.AddRange(initialEmotionBlocks);
            objectOnAvatars.AddRange(initialObjectsBlocks);
            thumbnail = thumbnailAsset;
            en_thumbnail = en_thumbnailAsset;
            fileMode = file_Mode;
        }

[System.Obsolete]
        [JsonIgnore]
        public bool isUseAction;

        /// <summary>
        /// These are static, so one cached VRM and thumbnail pair is shared by every AvatarBlock.
        /// Drawing avatars with different VRMs replaces the cache at each switch.
        /// </summary>
        static TextAsset cachedAvatar;
        static Texture2D cachedTexture;

        /// <summary>
        /// Assigns all three HRM variants at once. The filename_* properties read these values when
        /// fileMode is nonzero.
        /// </summary>
        public void SetHrmFilePath(UnityEngine.Object png, UnityEngine.Object astc, UnityEngine.Object etc2)
        {
            hrmPng = png;
            hrmAstc = astc;
            hrmEtc2 = etc2;
        }

        public void SetFilePath(bool isUpload)
        {
        }

        /// <summary>
        /// Immediate-mode editor drawing that runs on every GUI pass. Each field's return value is
        /// written straight back into this block, and the Add and Delete buttons grow or trim the
        /// motion, emotion and object lists at the end.
        /// </summary>
        public void ShowComponentLayout()
        {
            EditorGUILayout.LabelField("Avatar");
            using (new GUILayout.HorizontalScope())
            {
                vrm = (TextAsset) EditorGUILayout.ObjectField(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_AvatarVRM"), vrm, typeof(TextAsset), false);
                if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Select"), GUILayout.Width(60)))
                {
                    var window = (FilteredObjectSelector) EditorWindow.GetWindow(typeof(FilteredObjectSelector), true, TranslationDatabase.GetTranslation("General_Select") );
                    // The selector filters asset paths ending in .vrm and hands the chosen asset
                    // to the callback. The as cast leaves vrm null if the asset is not a
                    // TextAsset.
                    window.Set(s =>
                    {
                        return s.EndsWith(".vrm");
                    }, (UnityEngine.Object asset) =>
                    {
                        vrm = asset as TextAsset;
                    });
                }
            }

            using (new GUILayout.HorizontalScope())
            {
                GUILayout.FlexibleSpace();
                DrawAvatarThumb(vrm);
            }

            thumbnail = (Texture2D) EditorGUILayout.ObjectField(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Thumbnail"), thumbnail, typeof(Texture2D), false);

            en_thumbnail = (Texture2D) EditorGUILayout.ObjectField(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_en_Thumbnail"), en_thumbnail, typeof(Texture2D), false);


            EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Motion"));

            for (int i = 0; i < motions.Count; i++)
            {
                using (new EditorGUILayout.VerticalScope(GUI.skin.box))
                {
                    motions[i].motionName = EditorGUILayout.TextField(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionName"),motions[i].motionName);
                    using (new GUILayout.HorizontalScope())
                    {
                        motions[i].hem = (TextAsset) EditorGUILayout.ObjectField(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionHEM"), motions[i].hem, typeof(TextAsset), false);
                        if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Select"), GUILayout.Width(60)))
                        {
                            // A for-loop variable is shared across iterations, and the callback
                            // can run after the loop ends. This copy makes the pick land on this
                            // motion rather than on the final value of i.
                            var copied_index = i;
                            var window = (FilteredObjectSelector) EditorWindow.GetWindow(typeof(FilteredObjectSelector), true, TranslationDatabase.GetTranslation("General_Select"));
                            window.Set(s => { return s.EndsWith(".hem"); }, (UnityEngine.Object asset) =>
                            {
                                motions[copied_index].hem = asset as TextAsset;
                            });
                        }
                    }
                    motions[i].loop = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionLoop"), motions[i].loop);
                    motions[i].isUseAction = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionUseAction"), motions[i].isUseAction);
                    if (motions[i].isUseAction)
                    {
                        EditorGUILayout.LabelField("AvatarBlock_1");
                        // acField is created lazily, the first time the action section of this
                        // motion is shown.
                        if(motions[i].acField == null)
                            motions[i].SetActionField();
                        motions[i].acField.ShowVariableActionField();
                    }

                    motions[i].drawcircleshadow = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_DrawCircleShadow"), motions[i].drawcircleshadow);
                    motions[i].collisiondetection = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_CollisionDetection"), motions[i].collisiondetection);
                    
                }
            }

            using (new EditorGUILayout.HorizontalScope())
            {
                if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Add")))
                {
                    motions.Add(new MotionBlock());
                }

                // Delete removes only the last motion and is disabled on an empty list, so
                // RemoveAt never receives -1.
                EditorGUI.BeginDisabledGroup(motions.Count < 1);
                if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Delete")))
                {
                    motions.RemoveAt(motions.Count - 1);
                }

                EditorGUI.EndDisabledGroup();
            }
            
            EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Emotion"));

            for (int i = 0; i < emotions.Count; i++)
            {
                using (new EditorGUILayout.VerticalScope(GUI.skin.box))
                {
                    using (new GUILayout.HorizontalScope())
                    {
                        emotions[i].hem = (TextAsset) EditorGUILayout.ObjectField(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionHEM"), emotions[i].hem, typeof(TextAsset), false);
                        if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Select"), GUILayout.Width(60)))
                        {
                            var copied_index = i;
                            var window = (FilteredObjectSelector) EditorWindow.GetWindow(typeof(FilteredObjectSelector), true, TranslationDatabase.GetTranslation("General_Select"));
                            window.Set(s => { return s.EndsWith(".hem"); }, (UnityEngine.Object asset) =>
                            {
                                emotions[copied_index].hem = asset as TextAsset;
                            });
                        }
                    }

                    emotions[i].loop = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionLoop"), emotions[i].loop);
                    emotions[i].isUseAction = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionUseAction"), emotions[i].isUseAction);

                    if (emotions[i].isUseAction)
                    {
                        EditorGUILayout.LabelField("AvatarBlock_2");
                        // Emotions pass their actions list to a static helper, unlike motions,
                        // which use a per-block acField.
                        ActionFieldLayout.ShowVariableActionField(emotions[i].actions);
                    }
                }
            }
            using (new EditorGUILayout.HorizontalScope())
            {
                if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Add")))
                {
                    emotions.Add(new EmotionBlock());
                }

                EditorGUI.BeginDisabledGroup(emotions.Count < 1);
                if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Delete")))
                {
                    emotions.RemoveAt(emotions.Count - 1);
                }

                EditorGUI.EndDisabledGroup();
            }


            EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects"));

            // This box wraps both the object entries and their buttons. It must stay balanced with
            // the EndVertical at the end of the method.
            EditorGUILayout.BeginVertical(GUI.skin.box);
            for (int i = 0; i < objectOnAvatars.Count; i++)
            {
                objectOnAvatars[i].ShowComponentLayout();
            }

            using (new EditorGUILayout.HorizontalScope())
            {
                if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Add")))
                {
                    objectOnAvatars.Add(new ObjectOnAvatar());
                }

                EditorGUI.BeginDisabledGroup(objectOnAvatars.Count < 1);
                if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Delete")))
                {
                    objectOnAvatars.RemoveAt(objectOnAvatars.Count - 1);
                }

                EditorGUI.EndDisabledGroup();
            }

            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Shows a read-only 100x100 preview for a .vrm asset; null or other asset types draw
        /// nothing. The thumbnail is first looked up as a Thumbnail.png beside the VRM, for example
        /// Assets/A/Bob.vrm maps to Assets/A/Bob.Textures/Thumbnail.png. Otherwise it is read from
        /// the VRM itself through VRMParserCore.
        /// </summary>
        public static void DrawAvatarThumb(TextAsset avatarAsset)
        {
            if (avatarAsset == null)
                return;

            string path = AssetDatabase.GetAssetPath(avatarAsset);

            if (path.EndsWith(".vrm"))
            {
                // Only a change of asset triggers a lookup, so the file check and the parse run
                // once per selection rather than on every repaint. A null result is cached as
                // well, so the not-found label stays until a different asset is drawn.
                if (cachedAvatar != avatarAsset)
                {
                    bool hasCachedTexture = false;
                    if (!hasCachedTexture)
                    {
                        string thumbnailPath = Path.Combine(path.Substring(0, path.Length - ".vrm".Length) + ".Textures","Thumbnail.png");
                        if (File.Exists(thumbnailPath))
                        {
                            var thumbnailTexture = AssetDatabase.LoadAssetAtPath<Texture2D>(thumbnailPath);
                            cachedAvatar = avatarAsset;
                            cachedTexture = thumbnailTexture;
                            hasCachedTexture = true;
                        }
                    }
                    if (!hasCachedTexture)
                    {
                        var vrmParser = new VRMParserCore(path);
                        var texture = vrmParser.GetThumbnailInfo();

                        cachedAvatar = avatarAsset;
                        cachedTexture = texture;
                    }
                }
                // Both lookup branches set cachedAvatar together with cachedTexture, so at this
                // point the texture belongs to avatarAsset.
                if (cachedTexture != null)
                {
                    using (new EditorGUI.DisabledGroupScope(true))
                    {
                        EditorGUILayout.ObjectField(cachedTexture, typeof(Texture2D), false, GUILayout.Width(100),GUILayout.Height(100));
                    }
                }
                else
                {
                    GUILayout.Label(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_ThumbNotFound"));
                }
            }
        }
    }
}
