/*
 * Holds one avatar's settings for export to JSON with Newtonsoft and draws the Unity editor UI
 * that edits them. The asset fields are JSON-ignored; the serialized members turn them into
 * relative paths and URLs on each read. Those reads depend on fileMode, the custom VRM files
 * PlayerPrefs flag, isUploaded and the DalnevikCloudSetting found in the open scene.
 * ShowComponentLayout edits the fields in place on each IMGUI pass, and DrawAvatarThumb previews a
 * VRM through a static cache shared by all instances.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEditor;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.FileManagement;
using ALVERIX.SolvaZo.Builder.Components;

namespace ALVERIX.SolvaZo.Builder.Model
{
    /// <summary>
    /// Serializable lets Unity store the block in editor data. MovedFrom maps serialized references
    /// recorded under the assembly name ALVERIX.SolvaZo.Builder.Components onto this type.
    /// </summary>
    [Serializable]
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder.Model", "ALVERIX.SolvaZo.Builder.Components", null)]
    public class AvatarBlock : IAvatar, IExportable
    {
        /// <summary>
        /// Looks the setting up in the open scene on every read. It throws if no DalnevikCloudSetting
        /// exists.
        /// </summary>
        [JsonIgnore]
        private string worldname
        {
            get
            {
                return UnityEngine.Object.FindObjectOfType<DalnevikCloudSetting>().worldname;
            }
        }
        /// <summary>
        /// The VRM asset itself is never written to JSON; only the path built from it reaches the
        /// output, through filename.
        /// </summary>
        [JsonIgnore]
        [ExportableField] public TextAsset vrm;
        /// <summary>
        /// In fileMode 0, filename and the three filename_* names complement each other. If the
        /// flag is on or isUploaded is set, filename is null and the HRM names are filled;
        /// otherwise filename holds the VRM path and the HRM names are null. In any other fileMode,
        /// filename is null and the HRM names come from the hrm assets.
        /// </summary>
        public string filename
        {
            get
            {
                if (fileMode == 0)
                {
                    // A flag value of 1 is the only value that counts as on, and 0 is the default
                    // when the key was never set.
                    if (PlayerPrefs.GetInt("VKETCLOUD_CUSTOM_VRM_FILES", 0) == 1 || isUploaded) // カスタムVRM_Filesがオン、またはアップロード済み
                    {
                        return null;
                    }
                    else
                    {
                        // As with worldname, this needs a DalnevikCloudSetting in the scene. Without
                        // one it fails with a null reference.
                        DalnevikCloudSetting setting = UnityEngine.Object.FindObjectOfType<DalnevikCloudSetting>();
                        // isDirWorldName selects the GeneratePath overload that also takes the
                        // world name. That read reaches the scene setting a second time, through
                        // worldname.
                        return setting.isDirWorldName ? PathManager.GeneratePath(vrm, worldname) : PathManager.GeneratePath(vrm);
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The three HRM assets are consulted only when fileMode is not 0. SetHrmFilePath assigns
        /// them together.
        /// </summary>
        [JsonIgnore]
        [ExportableField] public UnityEngine.Object hrmPng;
        [JsonIgnore]
        [ExportableField] public UnityEngine.Object hrmAstc;
        [JsonIgnore]
        [ExportableField] public UnityEngine.Object hrmEtc2;

        // <summary>
        // PNG形式のHRMファイル名を取得する。
        // </summary>
        public string filename_png
        {
            get
            {
                // fileMode 0 derives the name from the VRM asset's base name plus a fixed suffix,
                // so hrmPng is ignored. Any other mode uses the hrmPng asset's own path.
                if (fileMode == 0)
                {
                    return GetFilenameWithExtension("_png.hrm");
                }
                else
                {
                    var setting = UnityEngine.Object.FindObjectOfType<DalnevikCloudSetting>();
                    return setting.isDirWorldName ? PathManager.GeneratePath(hrmPng, worldname) : PathManager.GeneratePath(hrmPng);
                }
            }
        }

        // <summary>
        // ASTC形式のHRMファイル名を取得する。
        // </summary>
        public string filename_astc
        {
            get
            {
                if (fileMode == 0)
                {
                    // Same split as filename_png, with the "_astc.hrm" suffix in mode 0 and the
                    // hrmAstc asset otherwise.
                    return GetFilenameWithExtension("_astc.hrm");
                }
                else
                {
                    var setting = UnityEngine.Object.FindObjectOfType<DalnevikCloudSetting>();
                    return setting.isDirWorldName ? PathManager.GeneratePath(hrmAstc, worldname) : PathManager.GeneratePath(hrmAstc);
                }
            }
        }

        // <summary>
        // ETC2形式のHRMファイル名を取得する。
        // </summary>
        public string filename_etc2
        {
            get
            {
                if (fileMode == 0)
                {
                    // Same split as filename_png, with the "_etc2.hrm" suffix in mode 0 and the
                    // hrmEtc2 asset otherwise.
                    return GetFilenameWithExtension("_etc2.hrm");
                }
                else
                {
                    var setting = UnityEngine.Object.FindObjectOfType<DalnevikCloudSetting>();
                    return setting.isDirWorldName ? PathManager.GeneratePath(hrmEtc2, worldname) : PathManager.GeneratePath(hrmEtc2);
                }
            }
        }

        /// <summary>
        /// Builds an HRM path beside the avatar folder from the VRM's file name. Example: vrm at
        /// Assets/A/foo.vrm, extension "_png.hrm" and isDirWorldName true with worldname "w" gives
        /// Path.Combine(avatar folder, "w/foo_png.hrm"). With isDirWorldName false, the "w/" part
        /// is dropped.
        /// </summary>
        private string GetFilenameWithExtension(string extension)
        {
            if (PlayerPrefs.GetInt("VKETCLOUD_CUSTOM_VRM_FILES", 0) == 1 || isUploaded)
            {
                var setting = UnityEngine.Object.FindObjectOfType<DalnevikCloudSetting>();
                // The ?? fallback turns a null base name into an empty one. The result is then
                // just the suffix, such as "_png.hrm", under the folder.
                string vrmName = Path.GetFileNameWithoutExtension(AssetDatabase.GetAssetPath(vrm)) ?? "";
                if (setting.isDirWorldName)
                {
                    return Path.Combine(PathManager.GetAvaterFolderRelativePath, worldname + "/" + vrmName + extension);
                }
                else
                {
                    return Path.Combine(PathManager.GetAvaterFolderRelativePath, vrmName + extension);
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Thumbnails are not serialized as assets; only their file names reach the JSON, through
        /// the *_url properties.
        /// </summary>
        [JsonIgnore]
        public Texture2D thumbnail;
        [JsonIgnore]
        public Texture2D en_thumbnail;
        public string thumbnail_url
        {
            get
            {
                // Only the asset's file name is kept, so Assets/Img/a.png becomes
                // gui/config/avatar/a.png. Two thumbnails with the same file name in different
                // folders give the same URL.
                return (thumbnail == null) ? null : "gui/config/avatar/" + Path.GetFileName(Path.GetFullPath(UnityEditor.AssetDatabase.GetAssetPath(thumbnail)));
            }
        }
        public string en_thumbnail_url
        {
            get
            {
                return (en_thumbnail == null) ? null : "gui/config/avatar/" + Path.GetFileName(Path.GetFullPath(UnityEditor.AssetDatabase.GetAssetPath(en_thumbnail)));
            }
        }
        /// <summary>
        /// isUploaded is not written out, but it decides whether filename or the HRM names carry
        /// the path in fileMode 0.
        /// </summary>
        [JsonIgnore]
        public bool isUploaded;
        public int id;
        [JsonIgnore]
        public float height;
        /// <summary>
        /// The constructor fills avatarTypeLabel with "common" when the type's label is null or
        /// empty. It is emitted under the key "avatartype".
        /// </summary>
        [JsonProperty("avatartype")]
        public string avatarTypeLabel;
        /// <summary>
        /// The motion list is exported only through motionsDic, keyed by name.
        /// </summary>
        [JsonIgnore]
        [SerializeField]
        public List<MotionBlock> motions;
        [JsonIgnore]
        [SerializeField]
        public List<EmotionBlock> emotions;
        [JsonProperty("motions")]
        public Dictionary<string, MotionBlock> motionsDic
        {
            get
            {
                // A fresh dictionary is built on every read, in list order. Dictionary.Add throws
                // on a duplicate or null motionName, so two motions with the same name make the
                // property, and with it serialization, fail.
                var dic = new Dictionary<string, MotionBlock>();
                for (int i = 0; i < motions.Count; ++i)
                {
                    dic.Add(motions[i].motionName, motions[i]);
                }
                return dic;
            }
        }

        // <summary>
        // アバターの保存形態を指定する。
        // 0の場合：按分形態
        // 1の場合：再生成形態
        // </summary>
        [JsonIgnore]
        public int fileMode = 0;

        // <summary>
        // 互換用のフィールド。
        // 実際にjsonを出力するときはこちらを参照しない。
        // </summary>
        [Obsolete]
        [JsonIgnore]
        public bool isUseAction;

        /// <summary>
        /// The inline list is replaced by the constructor; it only matters for instances Unity
        /// deserializes without that constructor.
        /// </summary>
        [SerializeField]
        [JsonProperty("objects")]
        public List<ObjectOnAvatar> objectOnAvatars = new List<ObjectOnAvatar>();

        /// <summary>
        /// The input lists are copied with AddRange, so later changes to the caller's lists do not
        /// affect this block, although the elements themselves are shared. Passing a null list
        /// makes AddRange throw.
        /// </summary>
        public AvatarBlock(
            bool isUpload,
            TextAsset initialVrm,
            List<MotionBlock> initialMotionBlocks,
            List<EmotionBlock> initialEmotionBlocks,
            List<ObjectOnAvatar> initialObjectsBlocks,
            int idNum,
            AvatarType avatarType,
            float avatarHeight,
            Texture2D thumbnailAsset,
            Texture2D en_thumbnailAsset,
            int file_Mode
            )
        {
            isUploaded = isUpload;
            motions = new List<MotionBlock>();
            emotions = new List<EmotionBlock>();
            objectOnAvatars = new List<ObjectOnAvatar>();
            vrm = initialVrm;
            id = idNum;
            // An empty label becomes "common", and a label such as "female" is kept as is.
            avatarTypeLabel = String.IsNullOrEmpty(avatarType.Label) ? "common" : avatarType.Label;
            height = avatarHeight;
            motions.AddRange(initialMotionBlocks);
            emotions.AddRange(initialEmotionBlocks);
            objectOnAvatars.AddRange(initialObjectsBlocks);
            thumbnail = thumbnailAsset;
            en_thumbnail = en_thumbnailAsset;
            fileMode = file_Mode;
        }

        /// <summary>
        /// These static fields are shared by every AvatarBlock and every DrawAvatarThumb call. They
        /// remember only the last VRM drawn and its preview texture, so alternating between two
        /// VRMs reloads each one.
        /// </summary>
        private static TextAsset cachedAvatar;
        private static Texture2D cachedTexture;

        /// <summary>
        /// HRM3種の <see cref="filename"/> を個別に指定する。
        /// </summary>
        public void SetHrmFilePath(UnityEngine.Object png, UnityEngine.Object astc, UnityEngine.Object etc2)
        {
            // These assets are only read back when fileMode is not 0, through the filename_*
            // properties.
            hrmPng = png;
            hrmAstc = astc;
            hrmEtc2 = etc2;
        }

        public void SetFilePath(
            bool isUpload
        )
        {
        }

        /// <summary>
        /// IMGUI calls this on every editor repaint. Each field is reassigned from the control's
        /// return value so that edits persist on the block.
        /// </summary>
        public void ShowComponentLayout()
        {
            EditorGUILayout.LabelField("Avatar", new GUILayoutOption[0]);

            using (new GUILayout.HorizontalScope())
            {
                vrm = (TextAsset)EditorGUILayout.ObjectField(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_AvatarVRM"), vrm, typeof(TextAsset), false);
                if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Select"), GUILayout.Width(60)))
                {
                    // The selector window is a utility window. Its callback runs later, when an
                    // asset is picked, and a picked asset that is not a TextAsset sets vrm to
                    // null.
                    var w = (FilteredObjectSelector)EditorWindow.GetWindow(typeof(FilteredObjectSelector), true, TranslationDatabase.GetTranslation("General_Select"));
                    w.Set(
                        new FileNameFilter(
                            s => s.EndsWith(".vrm")
                        ),
                        asset =>
                        {
                            vrm = asset as TextAsset;
                        }
                    );
                }
            }
            using (new GUILayout.HorizontalScope())
            {
                // FlexibleSpace pushes the preview drawn by DrawAvatarThumb to the right edge of
                // the row.
                GUILayout.FlexibleSpace();
                DrawAvatarThumb(vrm);
            }
            thumbnail = (Texture2D)EditorGUILayout.ObjectField(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Thumbnail"), thumbnail, typeof(Texture2D), false);
            en_thumbnail = (Texture2D)EditorGUILayout.ObjectField(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_en_Thumbnail"), en_thumbnail, typeof(Texture2D), false);
            EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Motion"), new GUILayoutOption[0]);

            for (int i = 0; i < motions.Count; ++i)
            {
                using (new EditorGUILayout.VerticalScope(GUI.skin.box))
                {
                    motions[i].motionName = EditorGUILayout.TextField(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionName"), motions[i].motionName, new GUILayoutOption[0]);
                    using (new GUILayout.HorizontalScope())
                    {
                        motions[i].hem = (TextAsset)EditorGUILayout.ObjectField(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionHEM"), motions[i].hem, typeof(TextAsset), false);
                        if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Select"), GUILayout.Width(60)))
                        {
                            // The callback runs after the loop has finished, and a C# for loop
                            // shares one i across iterations. Without this copy the lambda would
                            // see i == motions.Count and index past the end.
                            int copied_index = i;
                            var w = (FilteredObjectSelector)EditorWindow.GetWindow(typeof(FilteredObjectSelector), true, TranslationDatabase.GetTranslation("General_Select"));
                            w.Set(new FileNameFilter(s => s.EndsWith(".hem")),
                                asset =>
                                {
                                    motions[copied_index].hem = asset as TextAsset;
                                }
                            );
                        }
                    }
                    motions[i].loop = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionLoop"), motions[i].loop, new GUILayoutOption[0]);
                    motions[i].isUseAction = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionUseAction"), motions[i].isUseAction, new GUILayoutOption[0]);
                    if (motions[i].isUseAction)
                    {
                        UnityEditor.EditorGUILayout.LabelField("AvatarBlock_1");
                        // The action field is created lazily, the first time the toggle is on
                        // while drawing, and is then reused.
                        if (motions[i].acField == null) motions[i].SetActionField();
                        motions[i].acField.ShowVariableActionField();
                    }
                    motions[i].drawcircleshadow = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_DrawCircleShadow"), motions[i].drawcircleshadow, new GUILayoutOption[0]);
                    motions[i].collisiondetection = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_CollisionDetection"), motions[i].collisiondetection, new GUILayoutOption[0]);
                }
            }
            using (new EditorGUILayout.HorizontalScope())
            {
                if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Add"), new GUILayoutOption[0]))
                {
                    motions.Add(new MotionBlock());
                }
                // Delete is disabled on an empty list so RemoveAt never gets -1. Delete always
                // removes the last entry, never a chosen one.
                EditorGUI.BeginDisabledGroup(motions.Count < 1);
                if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Delete"), new GUILayoutOption[0]))
                {
                    motions.RemoveAt(motions.Count - 1);
                }
                EditorGUI.EndDisabledGroup();
            }

            EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Emotion"), new GUILayoutOption[0]);

            for (int i = 0; i < emotions.Count; ++i)
            {
                using (new EditorGUILayout.VerticalScope(GUI.skin.box))
                {
                    using (new GUILayout.HorizontalScope())
                    {
                        emotions[i].hem = (TextAsset)EditorGUILayout.ObjectField(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionHEM"), emotions[i].hem, typeof(TextAsset), false);
                        if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Select"), GUILayout.Width(60)))
                        {
                            // Copied for the same reason as in the motion loop: the callback runs
                            // after the loop ends.
                            int copied_index = i;
                            var w = (FilteredObjectSelector)EditorWindow.GetWindow(typeof(FilteredObjectSelector), true, TranslationDatabase.GetTranslation("General_Select"));
                            w.Set(new FileNameFilter(s => s.EndsWith(".hem")),
                                asset =>
                                {
                                    emotions[copied_index].hem = asset as TextAsset;
                                }
                            );
                        }
                    }
                    emotions[i].loop = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionLoop"), emotions[i].loop, new GUILayoutOption[0]);
                    emotions[i].isUseAction = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_MotionUseAction"), emotions[i].isUseAction, new GUILayoutOption[0]);
                    if (emotions[i].isUseAction)
                    {
                        UnityEditor.EditorGUILayout.LabelField("AvatarBlock_2");
                        // Emotions draw their actions list through the static ActionFieldLayout
                        // helper, not through a per-item field like motions.
                        ActionFieldLayout.ShowVariableActionField(emotions[i].actions);
                    }
                }
            }
            using (new EditorGUILayout.HorizontalScope())
            {
                if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Add"), new GUILayoutOption[0]))
                {
                    emotions.Add(new EmotionBlock());
                }
                EditorGUI.BeginDisabledGroup(emotions.Count < 1);
                if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Delete"), new GUILayoutOption[0]))
                {
                    emotions.RemoveAt(emotions.Count - 1);
                }
                EditorGUI.EndDisabledGroup();
            }

            EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOWorldSetting_Avatars_Objects"), new GUILayoutOption[0]);
            // BeginVertical must be matched by the EndVertical at the end of the method, or IMGUI
            // layout groups get out of balance. Each ObjectOnAvatar draws its own controls inside
            // this box.
            EditorGUILayout.BeginVertical(GUI.skin.box, new GUILayoutOption[0]);
            for (int i = 0; i < objectOnAvatars.Count; ++i)
            {
                objectOnAvatars[i].ShowComponentLayout();
            }
            using (new EditorGUILayout.HorizontalScope())
            {
                if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Add"), new GUILayoutOption[0]))
                {
                    objectOnAvatars.Add(new ObjectOnAvatar());
                }
                EditorGUI.BeginDisabledGroup(objectOnAvatars.Count < 1);
                if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Delete"), new GUILayoutOption[0]))
                {
                    objectOnAvatars.RemoveAt(objectOnAvatars.Count - 1);
                }
                EditorGUI.EndDisabledGroup();
            }
            EditorGUILayout.EndVertical();
        }

        /// <summary>
        /// Draws a read-only preview for a VRM asset, or a not-found label. Nothing is drawn for
        /// null or non-.vrm assets.
        /// </summary>
        public static void DrawAvatarThumb(TextAsset avatarAsset)
        {
            if (avatarAsset == null)
            {
                return;
            }

            var path = AssetDatabase.GetAssetPath(avatarAsset);

            if (path.EndsWith(".vrm"))
            {
                // Loading happens only when a different asset is passed. A lookup that yields no
                // texture is still cached, so the not-found label shows without re-reading the
                // file on each repaint.
                if (cachedAvatar != avatarAsset)
                {
                    bool isLoadedSuccessfully = false;
                    if (!isLoadedSuccessfully)
                    {
                        // VRM の親ディレクトリから画像を読んでみる
                        var textureAssetPath = path.Substring(0, path.Length - ".vrm".Length) + ".Textures";
                        var thumbnailPath = Path.Combine(textureAssetPath, "Thumbnail.png");
                        
                        if (File.Exists(thumbnailPath))
                        {
                            // LoadAssetAtPath can return null if the file exists but is not an
                            // imported texture. The not-found label then shows.
                            var thumbnailTexture = AssetDatabase.LoadAssetAtPath<Texture2D>(thumbnailPath);
                            
                            cachedAvatar = avatarAsset;
                            cachedTexture = thumbnailTexture;
                            isLoadedSuccessfully = true;
                        }
                    }

                    if (!isLoadedSuccessfully)
                    {
                        // VRM 内から画像を読む
                        var parser = new VRMParserCore(path);
                        // The fallback reads the thumbnail from the VRM file itself. Its result is
                        // cached even when it is null.
                        var thumbnail = parser.GetThumbnailInfo();
                        cachedAvatar = avatarAsset;
                        cachedTexture = thumbnail;
                    }
                }

                if (cachedTexture != null)
                {
                    // The preview is drawn disabled, so it cannot be used to change the cached
                    // texture.
                    using (new EditorGUI.DisabledGroupScope(true))
                    {
                        EditorGUILayout.ObjectField(cachedTexture, typeof(Texture2D), false, GUILayout.Width(100), GUILayout.Height(100));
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
