/*
 * A ScriptableObject describing one avatar for export. It holds the source assets (a VRM, up to
 * three per-format hrm objects and two thumbnails) along with motion, emotion and attached-object
 * lists. SetFilePath fills the string filename fields that are serialized to JSON, and it copies
 * each set thumbnail into the data/gui/config/avatar folder under the release or upload root. Both
 * the paths and the folder layout come from the scene's DalnevikCloudSetting, which is looked up
 * again on each use. SetFilePath must run before serialization, or the filename fields keep stale
 * values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ALVERIX.SolvaZo.Builder.Model;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;
using UnityPlayerPrefs = UnityEngine.PlayerPrefs;
using SystemPath = System.IO.Path;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [MovedFrom(true, "ALVERIX.SolvaZo.Builder.Model", "ALVERIX.SolvaZo.Builder.Components")]
    public class AvatarFile : ScriptableObject, IAvatar, IExportable
    {
        [HideInInspector, JsonIgnore, SerializeField, ExportableField] public TextAsset vrm;
        [HideInInspector, JsonIgnore, SerializeField, ExportableField] public UnityEngine.Object hrmPng;
        [HideInInspector, JsonIgnore, SerializeField, ExportableField] public UnityEngine.Object hrmAstc;
        [HideInInspector, JsonIgnore, SerializeField, ExportableField] public UnityEngine.Object hrmEtc2;
        [HideInInspector, JsonIgnore] public Texture2D thumbnail;
        [HideInInspector, JsonIgnore] public Texture2D en_thumbnail;
        [HideInInspector, JsonIgnore] public int fileMode;
        [HideInInspector] public int id;
        [HideInInspector] public AvatarType avatar_type;
        [HideInInspector] public int avatar_type_index;
        /// <summary>
        /// Searches the open scene on each read. If there is no DalnevikCloudSetting,
        /// FindObjectOfType returns null and this throws.
        /// </summary>
        [JsonIgnore, HideInInspector] private string worldname => FindObjectOfType<DalnevikCloudSetting>().worldname;
        [HideInInspector] public string filename;
        [HideInInspector] public string filename_png;
        [HideInInspector] public string filename_astc;
        [HideInInspector] public string filename_etc2;
        [HideInInspector, JsonIgnore] public float height;
        [HideInInspector, JsonIgnore, SerializeField]
        public List<MotionBlock> motions;
        [HideInInspector, SerializeField]
        public List<EmotionBlock> emotions;
        [HideInInspector, SerializeField]
        public List<ObjectOnAvatar> objectOnAvatars;

        /// <summary>
        /// Only the file name is kept, so the value matches where OutputAvatarThumbnailTexture
        /// writes the copy. For example, Assets/Img/face.png becomes "gui/config/avatar/face.png".
        /// </summary>
        public string thumbnail_url
        {
            get
            {
                if (thumbnail == null) return null;
                return "gui/config/avatar/" + SystemPath.GetFileName(
                    SystemPath.GetFullPath(AssetDatabase.GetAssetPath(thumbnail)));
            }
        }

        public string en_thumbnail_url
        {
            get
            {
                if (en_thumbnail == null) return null;
                return "gui/config/avatar/" + SystemPath.GetFileName(
                    SystemPath.GetFullPath(AssetDatabase.GetAssetPath(en_thumbnail)));
            }
        }
        
        /// <summary>
        /// PlayerPrefs key. A value of 1 selects the upload root instead of the release root, and
        /// it forces thumbnails to be re-encoded rather than copied.
        /// </summary>
        const string _UPLOADING_FLAG = "_UPLOADING_FLAG";

        /// <summary>
        /// Motions are exported as a name-keyed object. Of two motions with the same name the later
        /// one is exported; a null name throws, so names must be set.
        /// </summary>
        [JsonPropertyAttribute("motions")]
        public Dictionary<string, MotionBlock> motionDic
        {
            get
            {
                var d = new Dictionary<string, MotionBlock>();
                for (var i = 0; i < motions.Count; i++)
                {
                    d[motions[i].motionName] = motions[i];
                }

                return d;
            }
        }

        /// <summary>
        /// Thumbnails are written out first. Only the filename fields that follow change what is
        /// serialized.
        /// </summary>
        public void SetFilePath(bool isUpload)
        {
            if (thumbnail != null)
            {
                OutputAvatarThumbnailTexture(thumbnail);
            }

            if (en_thumbnail != null)
            {
                OutputAvatarThumbnailTexture(en_thumbnail);
            }


            // The custom-files pref defaults to 0. When it is set or when uploading, names are
            // built from the VRM's file name instead of from the assigned hrm assets, so those
            // assets need not be set.
            if (UnityPlayerPrefs.GetInt("VKETCLOUD_CUSTOM_VRM_FILES", 0) == 1 || isUpload)
            {
                var vc = FindObjectOfType<DalnevikCloudSetting>();
                // Takes the VRM asset path without folder or extension; for example,
                // Assets/Avatars/bob.vrm gives "bob", and the PNG file becomes "bob_png.hrm".
                var originalVrmName = SystemPath.GetFileNameWithoutExtension(AssetDatabase.GetAssetPath(vrm)) ?? "";
                // With isDirWorldName the three per-format files sit in the world-name folder;
                // the flat layout below puts them straight in the avatar folder.
                if (vc.isDirWorldName)
                {
                    this.filename = null;
                    this.filename_png = SystemPath.Combine(PathManager.GetAvaterFolderRelativePath,
                        worldname + "/" +
                        originalVrmName + "_png.hrm");
                    this.filename_astc = SystemPath.Combine(PathManager.GetAvaterFolderRelativePath,
                        worldname + "/" +
                        originalVrmName + "_astc.hrm");
                    this.filename_etc2 = SystemPath.Combine(PathManager.GetAvaterFolderRelativePath,
                        worldname + "/" +
                        originalVrmName + "_etc2.hrm");
                }
                else
                {
                    // In both layouts filename is cleared, so only the three hrm names are
                    // exported in this mode.
                    this.filename = null;
                    this.filename_png = SystemPath.Combine(PathManager.GetAvaterFolderRelativePath,
                        originalVrmName + "_png.hrm");
                    this.filename_astc = SystemPath.Combine(PathManager.GetAvaterFolderRelativePath,
                        originalVrmName + "_astc.hrm");
                    this.filename_etc2 = SystemPath.Combine(PathManager.GetAvaterFolderRelativePath,
                        originalVrmName + "_etc2.hrm");
                }
            }
            else
            {
                // The VRM is always given a path here, while each hrm field is null when its asset
                // is unset. Each step repeats the scene lookup for the layout flag.
                this.filename = FindObjectOfType<DalnevikCloudSetting>().isDirWorldName
                    ? PathManager.GeneratePath(this.vrm, worldname)
                    : PathManager.GeneratePath(this.vrm);
                this.filename_png = hrmPng == null
                    ? null
                    : FindObjectOfType<DalnevikCloudSetting>().isDirWorldName
                        ? PathManager.GeneratePath(this.hrmPng, worldname)
                        : PathManager.GeneratePath(this.hrmPng);
                this.filename_astc = hrmAstc == null
                    ? null
                    : FindObjectOfType<DalnevikCloudSetting>().isDirWorldName
                        ? PathManager.GeneratePath(this.hrmAstc, worldname)
                        : PathManager.GeneratePath(this.hrmAstc);
                this.filename_etc2 = hrmEtc2 == null
                    ? null
                    : FindObjectOfType<DalnevikCloudSetting>().isDirWorldName
                        ? PathManager.GeneratePath(this.hrmEtc2, worldname)
                        : PathManager.GeneratePath(this.hrmEtc2);
            }
        }


        /// <summary>
        /// The parameter hides the thumbnail field. It is called once for each set thumbnail, so
        /// two thumbnails that share a file name overwrite each other in the output folder.
        /// </summary>
        public void OutputAvatarThumbnailTexture(Texture2D thumbnail)
        {
            var exportPath = GetAvatarThumbnail();
            var sourcePath = SystemPath.GetFullPath(AssetDatabase.GetAssetPath(thumbnail));
            // The copy keeps the source file name, which is what thumbnail_url and
            // en_thumbnail_url report.
            var exportFilePath = SystemPath.Combine(exportPath, SystemPath.GetFileName(sourcePath) ?? "");
            var upload = UnityPlayerPrefs.GetInt(_UPLOADING_FLAG, 0) == 1;
            
            if (thumbnail != null)
            {
                if (upload)
                {
                    if (!Directory.Exists(exportPath ?? ""))
                    {
                        Directory.CreateDirectory(exportPath ?? "");
                    }

                    TextureResizeCopy(thumbnail, exportFilePath);
                }
                else if (UnityPlayerPrefs.GetInt("VKETCLOUD_USE_POWER_OF_TWO_SIZE_FOR_TEXTURE_OVERRIDE", 1) == 1)
                {
                    if (!Directory.Exists(exportPath ?? ""))
                    {
                        Directory.CreateDirectory(exportPath ?? "");
                    }

                    TextureResizeCopy(thumbnail, exportFilePath);
                }
                else
                {
                    // The plain copy is byte for byte and overwrites any earlier file of the same
                    // name.
                    File.Copy(sourcePath, exportFilePath, true);
                }
            }
        }

        /// <summary>
        /// Returns the output folder, not a thumbnail, and creates it if needed. The root follows
        /// the same upload flag as OutputAvatarThumbnailTexture.
        /// </summary>
        private string GetAvatarThumbnail()
        {
            var releaseFolder = System.IO.Path.Combine(UnityEngine.PlayerPrefs.GetInt(_UPLOADING_FLAG, 0) == 1 ?
                PathManager.GetUploadFolderPath:
                PathManager.GetReleaseFolderPath, "data/gui/config/avatar");
            if (!Directory.Exists(releaseFolder))
            {
                Directory.CreateDirectory(releaseFolder);
            }

            return releaseFolder;
        }


        public void ShowComponentLayout()
        {
        }

        /// <summary>
        /// The lists are new, but they hold the same block objects that were passed in. Passing a
        /// null list throws ArgumentNullException from AddRange. Fields not listed here keep their
        /// defaults.
        /// </summary>
        public static AvatarFile GetDefaultAvatarFile(TextAsset initalVrm,
            List<MotionBlock> initialMotionBlocks,
            List<EmotionBlock> initialEmotionBlocks,
            List<ObjectOnAvatar> initialObjectsBlocks,
            int idNum)
        {
            var a = CreateInstance<AvatarFile>();
            a.motions = new List<MotionBlock>();
            a.emotions = new List<EmotionBlock>();
            a.objectOnAvatars = new List<ObjectOnAvatar>();
            a.vrm = initalVrm;
            a.id = idNum;
            a.motions.AddRange(initialMotionBlocks);
            a.emotions.AddRange(initialEmotionBlocks);
            a.objectOnAvatars.AddRange(initialObjectsBlocks);
            return a;
        }


        /// <summary>
        /// Reads pixels by making the importer readable for a moment, then restores its previous
        /// setting. Each side that is not a power of two is replaced by the importer's
        /// maxTextureSize, and the result is written as PNG. For example, 300x256 with a
        /// maxTextureSize of 2048 is scaled to 2048x256. Only power-of-two is tested for each side,
        /// so a 256x512 texture is written unscaled.
        /// </summary>
        public static void TextureResizeCopy(Texture2D texture, string exportPath)
        {
            // The cast gives null for an asset without a TextureImporter, and the next line then
            // throws.
            var importer = AssetImporter.GetAtPath(AssetDatabase.GetAssetPath(texture)) as TextureImporter;
            var isReadable = importer.isReadable;

            importer.isReadable = true;
            // The reimport applies the readable flag before GetPixels, which needs CPU-readable
            // data.
            importer.SaveAndReimport();

            // The copy uses ARGB32 only when the source has alpha, so opaque thumbnails are
            // encoded without an alpha channel.
            var readableTexture = new Texture2D(texture.width, texture.height,
                importer.DoesSourceTextureHaveAlpha() ? TextureFormat.ARGB32 : TextureFormat.RGB24, false);
            var pixels = texture.GetPixels();
            readableTexture.SetPixels(pixels);
            readableTexture.Apply();


            var height = texture.height;
            var width = texture.width;
            var isSquareAndPowOfTwo = true;

            if (Mathf.IsPowerOfTwo(height) == false)
            {
                isSquareAndPowOfTwo = false;
                height = importer.maxTextureSize;
            }

            if (Mathf.IsPowerOfTwo(width) == false)
            {
                isSquareAndPowOfTwo = false;
                width = importer.maxTextureSize;
            }

            if (isSquareAndPowOfTwo == false)
            {
                readableTexture = TextureScaler.Scale(readableTexture, width, height);
            }

            // Restored only after the pixels are in the in-memory copy, which does not depend on
            // the importer.
            importer.isReadable = isReadable;
            importer.SaveAndReimport();

            // FileMode.Create truncates any existing file at the path before the PNG bytes are
            // written.
            using (var fs = File.Open(exportPath, FileMode.Create))
            using (var bw = new BinaryWriter(fs))
            {
                var bytes = readableTexture.EncodeToPNG();
                bw.Write(bytes);
            }
        }
    }
}
