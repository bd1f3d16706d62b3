/*
 * Holds an editor-side avatar record: a vrm TextAsset, three hrm asset variants, thumbnails, and
 * lists of motion, emotion and attached-object blocks, serialized to JSON with asset references
 * replaced by relative path strings. SetFilePath fills the filename fields and exports the
 * thumbnails. It reads the DalnevikCloudSetting found in the scene to decide whether paths gain a
 * world-name subfolder. Thumbnails go into data/gui/config/avatar under either the upload or
 * release folder, chosen by a PlayerPrefs flag. They are re-encoded as PNG by TextureResizeCopy
 * unless a second PlayerPrefs switch asks for a plain copy. AvatarType is a read-only label/name
 * triple, and DummyAvatar wraps one TextAsset whose filename is computed on each read.
 */
using ALVERIX.SolvaZo.Core;
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using System.IO;
using Newtonsoft.Json;
using UnityEngine.Scripting.APIUpdating;
using ALVERIX.SolvaZo.Builder.Components;

namespace ALVERIX.SolvaZo.Builder.Model
{
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder.Model", "ALVERIX.SolvaZo.Builder.Components")]
    public class AvatarFile : ScriptableObject, IAvatar, IExportable
    {
        /// <summary>
        /// The four assets are marked ExportableField but kept out of JSON; only the path strings
        /// SetFilePath derives from them reach the JSON output.
        /// </summary>
        [HideInInspector, JsonIgnore, SerializeField, ExportableField] public TextAsset vrm;
        [HideInInspector, JsonIgnore, SerializeField, ExportableField] public UnityEngine.Object hrmPng;
        [HideInInspector, JsonIgnore, SerializeField, ExportableField] public UnityEngine.Object hrmAstc;
        [HideInInspector, JsonIgnore, SerializeField, ExportableField] public UnityEngine.Object hrmEtc2;

        /// <summary>
        /// Excluded from JSON; their exported file names appear through thumbnail_url and
        /// en_thumbnail_url instead.
        /// </summary>
        [HideInInspector, JsonIgnore] public Texture2D thumbnail;
        [HideInInspector, JsonIgnore] public Texture2D en_thumbnail;

        [HideInInspector] public int id;
        [HideInInspector] public AvatarType avatar_type;
        [HideInInspector] public int avatar_type_index;

        /// <summary>
        /// Written by SetFilePath. It is null in the custom-files/upload branch, and in the other
        /// branch each hrm path is null when its asset is unassigned.
        /// </summary>
        [HideInInspector] public string filename;
        [HideInInspector] public string filename_png;
        [HideInInspector] public string filename_astc;
        [HideInInspector] public string filename_etc2;
        [HideInInspector, JsonIgnore] public float height;

        /// <summary>
        /// Excluded from JSON under its own name; motionDic publishes the same blocks keyed by
        /// motionName under the "motions" key.
        /// </summary>
        [HideInInspector, JsonIgnore, SerializeField] public List<MotionBlock> motions;
        [HideInInspector, SerializeField] public List<EmotionBlock> emotions;
        [HideInInspector, SerializeField] public List<ObjectOnAvatar> objectOnAvatars;

        [HideInInspector, JsonIgnore] public int fileMode = 0;
        /// <summary>
        /// Each access searches the scene. It throws if no DalnevikCloudSetting is present.
        /// </summary>
        [HideInInspector, JsonIgnore] private string worldname => FindObjectOfType<DalnevikCloudSetting>().worldname;

        /// <summary>
        /// Keeps only the asset's file name, which is the name OutputAvatarThumbnailTexture writes,
        /// so the two stay in step. For example, a thumbnail at "Assets/T/a.png" gives
        /// "gui/config/avatar/a.png".
        /// </summary>
        public string thumbnail_url => this.thumbnail == null ? null : "gui/config/avatar/" + Path.GetFileName(Path.GetFullPath(AssetDatabase.GetAssetPath(this.thumbnail)));
        public string en_thumbnail_url => this.en_thumbnail == null ? null : "gui/config/avatar/" + Path.GetFileName(Path.GetFullPath(AssetDatabase.GetAssetPath(this.en_thumbnail)));

        [JsonProperty("motions")]
        public Dictionary<string, MotionBlock> motionDic
        {
            get
            {
                Dictionary<string, MotionBlock> dic = new Dictionary<string, MotionBlock>();
                // Rebuilt on every read. Dictionary.Add throws on two blocks sharing a motionName
                // or on a null name, and a null motions list throws before any entry is added.
                for (int i = 0; i < motions.Count; i++)
                {
                    dic.Add(motions[i].motionName, motions[i]);
                }
                return dic;
            }
        }

        public void SetFilePath(bool isUpload)
        {
            if(this.thumbnail != null)
            {
                OutputAvatarThumbnailTexture(this.thumbnail);
            }

            if (this.en_thumbnail != null)
            {
                OutputAvatarThumbnailTexture(this.en_thumbnail);
            }

            // The non-short-circuit | evaluates both sides. Either the PlayerPrefs switch being 1
            // or isUpload selects names built from the vrm's file name rather than from the
            // assigned hrm assets.
            if (PlayerPrefs.GetInt("VKETCLOUD_CUSTOM_VRM_FILES", 0) == 1 | isUpload)
            {
                DalnevikCloudSetting dalnevikCloudSetting = FindObjectOfType<DalnevikCloudSetting>();
                // For example, a vrm at "Assets/A/foo.vrm" gives vrmName "foo", so filename_png
                // becomes the avatar folder plus "foo_png.hrm", or "<worldname>/foo_png.hrm" when
                // isDirWorldName is set.
                var vrmName = Path.GetFileNameWithoutExtension(AssetDatabase.GetAssetPath(vrm)) ?? "";
                if (dalnevikCloudSetting.isDirWorldName)
                {
                    filename = null;
                    filename_png = Path.Combine(PathManager.GetAvaterFolderRelativePath, worldname + "/" + vrmName + "_png.hrm");
                    filename_astc = Path.Combine(PathManager.GetAvaterFolderRelativePath, worldname + "/" + vrmName + "_astc.hrm");
                    filename_etc2 = Path.Combine(PathManager.GetAvaterFolderRelativePath, worldname + "/" + vrmName + "_etc2.hrm");
                }
                else
                {
                    filename = null;
                    filename_png = Path.Combine(PathManager.GetAvaterFolderRelativePath, vrmName + "_png.hrm");
                    filename_astc = Path.Combine(PathManager.GetAvaterFolderRelativePath, vrmName + "_astc.hrm");
                    filename_etc2 = Path.Combine(PathManager.GetAvaterFolderRelativePath, vrmName + "_etc2.hrm");
                }
            }
            else
            {
                // Here each path comes from its own asset via PathManager.GeneratePath, with
                // worldname passed when isDirWorldName is set. An unassigned hrm asset yields null
                // rather than a path.
                filename = FindObjectOfType<DalnevikCloudSetting>().isDirWorldName ? PathManager.GeneratePath(vrm, worldname) : PathManager.GeneratePath(vrm);

                filename_png = hrmPng == null ? null : FindObjectOfType<DalnevikCloudSetting>().isDirWorldName ? PathManager.GeneratePath(hrmPng, worldname) : PathManager.GeneratePath(hrmPng);

                filename_astc = hrmAstc == null ? null : FindObjectOfType<DalnevikCloudSetting>().isDirWorldName ? PathManager.GeneratePath(hrmAstc, worldname) : PathManager.GeneratePath(hrmAstc);

                filename_etc2 = hrmEtc2 == null ? null : FindObjectOfType<DalnevikCloudSetting>().isDirWorldName ? PathManager.GeneratePath(hrmEtc2, worldname) : PathManager.GeneratePath(hrmEtc2);
            }
        }

        public void OutputAvatarThumbnailTexture(Texture2D thumbnail)
        {
            var exportFullPath = GetAvatarThumbnail();

            // exportPath keeps the source file name, so the written file matches thumbnail_url.
            var orgPath = Path.GetFullPath(AssetDatabase.GetAssetPath(thumbnail));
            var exportPath = Path.Combine(exportFullPath, Path.GetFileName(orgPath) ?? "");
            var uploadingFlag = PlayerPrefs.GetInt(_UPLOADING_FLAG, 0) == 1;

            if (thumbnail != null)
            {
                // When uploading, or when the power-of-two override key is 1 (its default when
                // unset), the thumbnail is re-encoded through TextureResizeCopy. Otherwise the
                // source file is copied byte for byte, overwriting any existing copy.
                if(uploadingFlag)
                {
                    if (!Directory.Exists(exportFullPath ?? ""))
                    {
                        Directory.CreateDirectory(exportFullPath ?? "");
                    }
                    TextureResizeCopy(thumbnail, exportPath);
                }
                else
                {
                    if (PlayerPrefs.GetInt("VKETCLOUD_USE_POWER_OF_TWO_SIZE_FOR_TEXTURE_OVERRIDE", 1) == 1)
                    {
                        if (!Directory.Exists(exportFullPath ?? ""))
                        {
                            Directory.CreateDirectory(exportFullPath ?? "");
                        }
                        TextureResizeCopy(thumbnail, exportPath);
                    }
                    else
                    {
                        File.Copy(orgPath, exportPath, true);
                    }
                }
            }
        }

        /// <summary>
        /// Returns data/gui/config/avatar under the upload folder when the uploading flag is 1,
        /// else under the release folder, and creates the directory if it is missing.
        /// </summary>
        private string GetAvatarThumbnail()
        {
            var exportFolder = "data/gui/config/avatar";
            var uploadFolderPath = PlayerPrefs.GetInt(_UPLOADING_FLAG, 0) == 1 ? PathManager.GetUploadFolderPath : PathManager.GetReleaseFolderPath;
            var exportFullPath = Path.Combine(uploadFolderPath, exportFolder);
            if (!Directory.Exists(exportFullPath))
            {
                Directory.CreateDirectory(exportFullPath);
            }
            return exportFullPath;
        }

        public void ShowComponentLayout()
        {

        }

        /// <summary>
        /// Fresh lists are filled with AddRange, so the returned asset does not share the caller's
        /// lists; a null list argument makes AddRange throw. The instance is created in memory and
        /// not saved as an asset here.
        /// </summary>
        public static AvatarFile GetDefaultAvatarFile(TextAsset initalVrm, List<MotionBlock> initialMotionBlocks, List<EmotionBlock> initialEmotionBlocks, List<ObjectOnAvatar> initialObjectsBlocks, int idNum)
        {
            var avatarFile = ScriptableObject.CreateInstance<AvatarFile>();
            avatarFile.motions = new List<MotionBlock>();
            avatarFile.emotions = new List<EmotionBlock>();
            avatarFile.objectOnAvatars = new List<ObjectOnAvatar>();

            avatarFile.vrm = initalVrm;
            avatarFile.id = idNum;

            avatarFile.motions.AddRange(initialMotionBlocks);
            avatarFile.emotions.AddRange(initialEmotionBlocks);
            avatarFile.objectOnAvatars.AddRange(initialObjectsBlocks);

            return avatarFile;
        }

        /// <summary>
        /// PlayerPrefs key read by both OutputAvatarThumbnailTexture and GetAvatarThumbnail to
        /// choose upload versus release output.
        /// </summary>
        private const string _UPLOADING_FLAG = "_UPLOADING_FLAG";

        public static void TextureResizeCopy(Texture2D texture, string exportPath)
        {
            var assetPath = AssetDatabase.GetAssetPath(texture);
            var textureImporter = AssetImporter.GetAtPath(assetPath) as TextureImporter;
            // Readability is saved, then forced on with a reimport, because GetPixels needs
            // CPU-readable pixel data. The original setting is restored after scaling.
            var isReadable = textureImporter.isReadable;
            textureImporter.isReadable = true;
            textureImporter.SaveAndReimport();

            // ARGB32 keeps alpha when the source has it, otherwise RGB24 drops that channel; the
            // copy has no mipmaps.
            var resizedTexture = new Texture2D(texture.width, texture.height, textureImporter.DoesSourceTextureHaveAlpha() ? TextureFormat.ARGB32 : TextureFormat.RGB24, false);
            var textureBits = texture.GetPixels();
            resizedTexture.SetPixels(textureBits);
            resizedTexture.Apply();
            var resizeHeight = texture.height;
            var resizeWidth = texture.width;
            var texSizeIsPowserOf2 = true;
            // Each side that isn't a power of two is replaced by the importer's maxTextureSize,
            // and the other side is left as is. For example, 300x256 with maxTextureSize 1024
            // becomes 1024x256, while 256x256 is not scaled at all.
            if (!Mathf.IsPowerOfTwo(resizeHeight))
            {
                texSizeIsPowserOf2 = false;
                resizeHeight = textureImporter.maxTextureSize;
            }
            if (!Mathf.IsPowerOfTwo(resizeWidth))
            {
                texSizeIsPowserOf2 = false;
                resizeWidth = textureImporter.maxTextureSize;
            }
            if (!texSizeIsPowserOf2)
            {
                resizedTexture = TextureScaler.Scale(resizedTexture, resizeWidth, resizeHeight);
            }

            // Restores the importer's original readability and reimports before the file is
            // written.
            textureImporter.isReadable = isReadable;
            textureImporter.SaveAndReimport();

            // FileMode.Create truncates any existing file. The PNG bytes are written, and both
            // streams close when the method ends.
            using var fs = File.Open(exportPath, FileMode.Create);
            using var bw = new BinaryWriter(fs);
            var bytes = resizedTexture.EncodeToPNG();
            bw.Write(bytes);
        }
    }

    [Serializable, MovedFrom(false, "ALVERIX.SolvaZo.Builder.Model", "ALVERIX.SolvaZo.Builder.Components")]
    public class AvatarType
    {
        /// <summary>
        /// Private serialized fields let Unity fill the values, while other code can only read them
        /// through the getters.
        /// </summary>
        [SerializeField] private string _label;
        [SerializeField] private string _name;
        [SerializeField] private string _nameEn;

        public string Label
        {
            get => _label;
        }
        public string Name
        {
            get => _name;
        }
        public string NameEn
        {
            get => _nameEn;
        }
        public AvatarType(string label, string name, string nameEn)
        {
            _label = label;
            _name = name;
            _nameEn = nameEn;
        }
    }

    [Serializable, MovedFrom(false, "ALVERIX.SolvaZo.Builder.Model", "ALVERIX.SolvaZo.Builder.Components")]
    public class DummyAvatar : IExportable
    {
        [ALVERIX.SolvaZo.Builder.Components.ExportableField, JsonIgnore] public TextAsset heo;
        /// <summary>
        /// Both properties search the scene on every read and throw if no DalnevikCloudSetting
        /// exists.
        /// </summary>
        [JsonIgnore] private string worldname => UnityEngine.Object.FindObjectOfType<DalnevikCloudSetting>().worldname;
        /// <summary>
        /// Recomputed on each read from the current heo and world setting, which leaves SetFilePath
        /// nothing to store.
        /// </summary>
        public string filename => UnityEngine.Object.FindObjectOfType<DalnevikCloudSetting>().isDirWorldName ? ALVERIX.SolvaZo.Core.PathManager.GeneratePath(heo, worldname) : ALVERIX.SolvaZo.Core.PathManager.GeneratePath(heo);

        public DummyAvatar(TextAsset _heo)
        {
            heo = _heo;
        }

        public void SetFilePath(bool isUpload)
        {
        }

        public void ShowComponentLayout()
        {
            // Writes the picked object back to heo, with the field label looked up through
            // TranslationDatabase; scene objects are accepted as well as assets.
            heo = EditorGUILayout.ObjectField(TranslationDatabase.GetTranslation("HEOWorldSttting_Avatars_DummyAvatar"), heo, typeof(TextAsset), true) as TextAsset;
        }
    }
}
