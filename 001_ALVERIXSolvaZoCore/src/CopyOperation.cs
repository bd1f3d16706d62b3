/*
 * Copies editor assets into release or upload output folders, choosing the destination folder from
 * the file extension. For .heo, .hep and .vrm assets it can also send the copy to a remote
 * conversion service and write the results next to it. ExportFileToReleaseFolder is the entry
 * point: it calls the filtered CopyDirectory for folder-based assets, ConvertFile for conversion,
 * and ConvertAndCopyActivityFolder for activity folders. ConvertFile then hands the results to
 * DownloadAndExtractZip or DownloadFile. Upload exports always convert these types, while release
 * exports convert only when the matching PlayerPrefs flag is 1.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEditor;
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Linq;
using Ionic.Zip;

namespace ALVERIX.SolvaZo.Core
{
    public static class CopyOperation
    {
        /// <summary>
        /// Base address given to every FileConversion this class creates.
        /// </summary>
        private static readonly string SERVERURL = WebServiceUrl.Map("https://conversion-api.example/");
        /// <summary>
        /// Runs with overwrite false, so files that already exist in the destination are kept
        /// unchanged.
        /// </summary>
        public static void CopyDirectory(string stSourcePath, string stDestPath)
        {
            CopyDirectory(stSourcePath, stDestPath, false);
        }

        public static void CopyDirectory(string stSourcePath, string stDestPath, bool bOverwrite)
        {
            // A folder that is created here has nothing in it to protect, so overwrite is forced
            // on. The forced value is passed down the recursion, which means every subfolder
            // beneath a new folder also overwrites.
            if (!Directory.Exists(stDestPath))
            {
                Directory.CreateDirectory(stDestPath);
                File.SetAttributes(stDestPath, File.GetAttributes(stSourcePath));
                bOverwrite = true;
            }

            if (bOverwrite)
            {
                foreach (string stFileName in Directory.GetFiles(stSourcePath))
                {
                    string stTempPath = Path.Combine(stDestPath, Path.GetFileName(stFileName));
                    File.Copy(stFileName, stTempPath, true);
                }
            }
            else
            {
                foreach (string stFileName in Directory.GetFiles(stSourcePath))
                {
                    string stTempPath = Path.Combine(stDestPath, Path.GetFileName(stFileName));
                    // In non-overwrite mode, existing destination files are skipped rather than
                    // replaced.
                    if (!File.Exists(stTempPath))
                    {
                        File.Copy(stFileName, stTempPath, false);
                    }
                }
            }

            // Recurses into each subfolder using the same overwrite choice, mirroring the source
            // tree under stDestPath.
            foreach (string stDirectoryPath in Directory.GetDirectories(stSourcePath))
            {
                string stTempPath = Path.Combine(stDestPath, Path.GetFileName(stDirectoryPath));
                CopyDirectory(stDirectoryPath, stTempPath, bOverwrite);
            }
        }
        public static void CopyDirectory(string stSourcePath, string stDestPath, bool bOverwrite, params string[] includedExtensions)
        {
            // Lowercases the caller's array in place and adds a leading dot where one is missing,
            // so "bat" and ".BAT" both become ".bat". Running it again on the already-normalized
            // array in the recursive calls changes nothing.
            for (int i = 0; i < includedExtensions.Length; i++)
            {
                includedExtensions[i] = includedExtensions[i].ToLowerInvariant();
                if (!includedExtensions[i].StartsWith("."))
                {
                    includedExtensions[i] = "." + includedExtensions[i];
                }
            }

            if (!Directory.Exists(stDestPath))
            {
                Directory.CreateDirectory(stDestPath);
                File.SetAttributes(stDestPath, File.GetAttributes(stSourcePath));
                bOverwrite = true;
            }

            // ファイルのコピー
            foreach (string stFileName in Directory.GetFiles(stSourcePath))
            {
                string fileExtension = Path.GetExtension(stFileName).ToLowerInvariant();

                // 指定した拡張子のファイルのみコピー
                if (Array.Exists(includedExtensions, ext => ext.Equals(fileExtension)))
                {
                    // Only .png files are passed to BinaryChecker.Analize; files with other listed
                    // extensions are copied without that check.
                    if (fileExtension == ".png" && !BinaryChecker.Analize(stFileName))
                    {
                        // fileExtensionが".png"でかつエラーでゲーム起動は不可能なファイルはコピーしない
                        continue;
                    }
                    string stTempPath = Path.Combine(stDestPath, Path.GetFileName(stFileName));
                    if (bOverwrite)
                    {
                        File.Copy(stFileName, stTempPath, true);
                    }
                    else
                    {
                        if (!File.Exists(stTempPath))
                        {
                            File.Copy(stFileName, stTempPath, false);
                        }
                    }
                    // Runs for every matching file, including ones skipped because they already
                    // existed, so an existing destination file is still passed to the normalizer.
                    NewlineNormalizer.NormalizeFileIfMixed(stTempPath, false, NewlineNormalizer.DefaultExtensions);
                }
            }

            // Resourcesフォルダ以外のサブフォルダを周回（再帰）
            foreach (string stDirectoryPath in Directory.GetDirectories(stSourcePath))
            {
                // The name comparison ignores case, so "Resources", "resources" and "RESOURCES"
                // are all left out, along with everything beneath them.
                if (!Path.GetFileName(stDirectoryPath).Equals("resources", System.StringComparison.OrdinalIgnoreCase))
                {
                    string stTempPath = Path.Combine(stDestPath, Path.GetFileName(stDirectoryPath));
                    CopyDirectory(stDirectoryPath, stTempPath, bOverwrite, includedExtensions);
                }
            }
        }

        /// <summary>
        /// Selects which branch ConvertFile takes and which service call it makes.
        /// </summary>
        public enum FileType
        {
            HEO,
            HEP,
            VRM
        }
        /// <summary>
        /// Each name becomes part of a downloaded file's name in DownloadFile, for example
        /// "_astc.hrm".
        /// </summary>
        public enum FileVRMType
        {
            png,
            astc,
            etc2
        }
        /// <summary>
        /// Exports one asset into a per-world subfolder of the upload folder (isUpload true) or the
        /// release folder. The path getters are joined with plain string concatenation, so they are
        /// expected to end with a separator. Cases that return early handle their whole export
        /// themselves. Cases that break leave extcopypath set for the shared copy at the end.
        /// </summary>
        public static async Task ExportFileToReleaseFolder(UnityEngine.Object target, bool isUpload, string worldname, float progress)
        {

            if (target == null) return;

            bool isCopy = true;
            // The asset path is relative to the project, so it is made absolute before it is used
            // with File and Directory calls.
            string filePath = Path.GetFullPath(UnityEditor.AssetDatabase.GetAssetPath(target));
            string extcopypath;

            string ext = Path.GetExtension(filePath).ToLower();
            switch (ext)
            {
                // Script and shader files are copied and normalized inside their case. Because the
                // case then breaks, the shared tail below copies and normalizes the same file
                // again at the same target.
                case ".hs":
                    extcopypath = isUpload ? PathManager.GetUploadScriptFolderPath : PathManager.GetReleaseScriptFolderPath;
                    string targetcopyhs = extcopypath + worldname + "/" + Path.GetFileName(filePath);
                    Directory.CreateDirectory(extcopypath + worldname);
                    File.Copy(filePath, targetcopyhs, true);
                    NewlineNormalizer.NormalizeFileIfMixed(targetcopyhs, false);
                    break;
                case ".hcsl":
                    extcopypath = isUpload ? PathManager.GetUploadShaderFolderPath : PathManager.GetReleaseShaderFolderPath;
                    string targetcopyhcsl = extcopypath+ worldname + "/" + Path.GetFileName(filePath);
                    Directory.CreateDirectory(extcopypath + worldname);
                    File.Copy(filePath, targetcopyhcsl, true);
                    NewlineNormalizer.NormalizeFileIfMixed(targetcopyhcsl, false);
                    break;
                case ".js":
                    extcopypath = isUpload ? PathManager.GetUploadCustomJavaScriptFolderPath : PathManager.GetReleaseCustomJavaScriptFolderPath;
                    break;
                case ".vrm":
                    // VRM files go straight into the avatar folder with no world subfolder, and
                    // the return skips the shared tail.
                    string extcopypathvrm = isUpload ? PathManager.GetUploadAvatarFolderPath : PathManager.GetReleaseAvatarFolderPath;
                    if (!Directory.Exists(extcopypathvrm))
                    {
                        Directory.CreateDirectory(extcopypathvrm);
                    }
                    File.Copy(filePath, extcopypathvrm + Path.GetFileName(filePath), true);
                    if (isUpload)
                    {
                        string targetcopyvrmupload = extcopypathvrm + Path.GetFileName(filePath);
                        // The copy is the file that is converted, so the results land beside it in
                        // the output folder and the source asset is not touched.
                        await ConvertFile(new FileConversion(SERVERURL), FileType.VRM, targetcopyvrmupload);
                    }
                    else if (PlayerPrefs.GetInt("VKETCLOUD_CUSTOM_VRM_FILES", 0) == 1)
                    {
                        EditorUtility.DisplayProgressBar("SolvaZo", TranslationDatabase.GetTranslation("HEOPreferences_OptimizeVRMFilesDialog") + "\n " + Path.GetFileName(filePath), progress);
                        string targetcopyvrm = extcopypathvrm + Path.GetFileName(filePath);
                        await ConvertFile(new FileConversion(SERVERURL), FileType.VRM, targetcopyvrm);
                    }
                    return;
                case ".hrm":
                    extcopypath = isUpload ? PathManager.GetUploadAvatarFolderPath : PathManager.GetReleaseAvatarFolderPath;
                    break;
                case ".hltf":
                    extcopypath = isUpload ? PathManager.GetUploadAvatarFolderPath : PathManager.GetReleaseAvatarFolderPath;
                    break;
                case ".hem":
                    extcopypath = isUpload ? PathManager.GetUploadMotionFolderPath : PathManager.GetReleaseMotionFolderPath;
                    break;
                case ".hep":
                    string extcopypathhep = isUpload ? PathManager.GetUploadParticleFolderPath : PathManager.GetReleaseParticleFolderPath;
                    // Each particle asset gets its own folder named after the asset. For example,
                    // .../Fx/Spark.hep with world "W" gives particleFolder + "W/Spark/".
                    extcopypath = extcopypathhep + worldname + "/" + Path.GetFileNameWithoutExtension(filePath) + "/";
                    if (!Directory.Exists(extcopypath))
                    {
                        Directory.CreateDirectory(extcopypath);
                    }
                    // Copies the asset's whole source folder, filtered to these extensions, so
                    // companion files sit beside the .hep. Subfolders named resources are left
                    // out.
                    CopyDirectory(Directory.GetParent(filePath).ToString(), extcopypath, true, ".hep", ".png", "bat", "sh");
                    if (isUpload)
                    {
                        string targetcopyhepupload = extcopypath + Path.GetFileName(filePath);
                        await ConvertFile(new FileConversion(SERVERURL), FileType.HEP, targetcopyhepupload);
                    }
                    else if (PlayerPrefs.GetInt("VKETCLOUD_CUSTOM_PARTICLE_FILES", 0) == 1)
                    {
                        EditorUtility.DisplayProgressBar("SolvaZo", TranslationDatabase.GetTranslation("HEOPreferences_OptimizeHEPFilesDialog") + "\n " + Path.GetFileName(filePath), progress);
                        {
                            string targetcopyhep = extcopypath + Path.GetFileName(filePath);
                            await ConvertFile(new FileConversion(SERVERURL), FileType.HEP, targetcopyhep);
                        }
                    }
                    return;
                case ".heo":
                    string extcopypathheo = isUpload ? PathManager.GetUploadFieldFolderPath : PathManager.GetReleaseFieldFolderPath;
                    // Each field asset gets its own folder, for example fieldFolder + "W/Room/"
                    // for Room.heo. Its source folder's .heo, .vrm, .png, .hrm, .bat and .sh files
                    // are copied into it.
                    extcopypath = extcopypathheo + worldname + "/" + Path.GetFileNameWithoutExtension(filePath) + "/";
                    if (!Directory.Exists(extcopypath))
                    {
                        Directory.CreateDirectory(extcopypath);
                    }
                    CopyDirectory(Directory.GetParent(filePath).ToString(), extcopypath, true, "bat", "sh", ".heo", ".vrm", ".png", ".hrm", "sh");
                    if (isUpload) 
                    {
                        string targetcopyheoupload = extcopypath + Path.GetFileName(filePath);
                        // ConvertFile zips the parent folder of this copy, which is the per-asset
                        // folder filled by CopyDirectory above.
                        await ConvertFile(new FileConversion(SERVERURL), FileType.HEO, targetcopyheoupload);
                    }
                    else if (PlayerPrefs.GetInt("VKETCLOUD_CUSTOM_MODEL_TEXTURE", 0) == 1)
                    {
                        EditorUtility.DisplayProgressBar("SolvaZo", TranslationDatabase.GetTranslation("HEOPreferences_OptimizeHEOTextureDialog") + "\n " + Path.GetFileName(filePath), progress);
                        {
                            string targetcopyheo = extcopypath + Path.GetFileName(filePath);
                            await ConvertFile(new FileConversion(SERVERURL), FileType.HEO, targetcopyheo);
                        }
                    }
                    return;
                case ".glb":
                    extcopypath = isUpload ? PathManager.GetUploadFieldFolderPath : PathManager.GetReleaseFieldFolderPath;
                    break;
                case ".ogg":
                case ".wav":
                case ".aif":
                case ".aiff":
                case ".mp3":
                    extcopypath = isUpload ? PathManager.GetUploadSoundFolderPath : PathManager.GetReleaseSoundFolderPath;
                    break;
                case ".mp4":
                    extcopypath = isUpload ? PathManager.GetUploadVideoFolderPath : PathManager.GetReleaseVideoFolderPath;
                    break;
                // When a resized copy is written, isCopy is set to false so the shared tail does
                // not overwrite it with the original.
                case ".png":
                    extcopypath = isUpload ? PathManager.GetUploadImageFolderPath : PathManager.GetReleaseImageFolderPath;
                    if (isUpload)
                    {
                        if (!Directory.Exists(extcopypath + worldname))
                        {
                            Directory.CreateDirectory(extcopypath + worldname);
                        }
                        // The resizer takes the Texture2D loaded by the editor, not the file path.
                        // The destination folder is created first because the resizer is given a
                        // full target file path.
                        TextureResizer.TextureResizeCopy(
                            target as Texture2D,
                            extcopypath + worldname + "/" + Path.GetFileName(filePath)
                        );
                        isCopy = false;
                    }
                    else if (PlayerPrefs.GetInt("VKETCLOUD_USE_POWER_OF_TWO_SIZE_FOR_TEXTURE_OVERRIDE", 0) == 1)
                    {
                        EditorUtility.DisplayProgressBar("SolvaZo", TranslationDatabase.GetTranslation("BuildAndRun_Setup_ResizeTexturesDialog") + "\n " + Path.GetFileName(filePath), progress);
                        if (!Directory.Exists(extcopypath + worldname))
                        {
                            Directory.CreateDirectory(extcopypath + worldname);
                        }
                        TextureResizer.TextureResizeCopy(
                            target as Texture2D,
                            extcopypath + worldname + "/" + Path.GetFileName(filePath)
                        );
                        isCopy = false;
                    }
                    break;
                case ".json":
                    // The target must be a TextAsset whose text is a JSON object. A "worldname"
                    // key marks a scene file; without that key, the whole folder is treated as an
                    // activity.
                    JObject json = JObject.Parse((target as TextAsset).text);
                    if (!json.TryGetValue("worldname", out JToken worldnameToken))
                    {
                        string scopyPath = isUpload ? PathManager.GetUploadActivityFolderPath : PathManager.GetReleaseActivityFolderPath;
                        // The activity's destination folder is named after the folder that holds
                        // the JSON. For example, .../Quest1/data.json gives activityFolder +
                        // "Quest1/".
                        string targetFolderPath = scopyPath + System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(filePath)) + "/";
                        if (!Directory.Exists(targetFolderPath))
                        {
                            Directory.CreateDirectory(targetFolderPath);
                        }
                        await ConvertAndCopyActivityFolder(Directory.GetParent(filePath).ToString(), targetFolderPath, isUpload, progress);
                        return;
                    }
                    // A JSON file that has a worldname key is copied as a scene file through the
                    // shared tail.
                    extcopypath = isUpload ? PathManager.GetUploadSceneFolderPath : PathManager.GetReleaseSceneFolderPath;
                    break;
                default:
                    // Unsupported extensions are logged and nothing is created or copied.
                    Debug.LogError(target?.ToString() + " is not supported extension for DalnevikCloud.");
                    return;
            }
            // Every case that breaks reaches this point. The world subfolder is created here
            // because most of those cases did not create it themselves.
            if (!Directory.Exists(extcopypath + worldname))
            {
                Directory.CreateDirectory(extcopypath + worldname);
            }
            if (isCopy)
            {
                string targetcopy = extcopypath + worldname + "/" + Path.GetFileName(filePath);
            
                File.Copy(filePath, targetcopy, overwrite: true);
                NewlineNormalizer.NormalizeFileIfMixed(targetcopy, false);
            }
        }
        /// <summary>
        /// Same extension routing as the overload above, but without a world subfolder: files go
        /// directly into the type folder, and .hep and .heo get a folder named only after the
        /// asset. Unlike that overload, the shared copy at the end does not normalize newlines.
        /// </summary>
        public static async Task ExportFileToReleaseFolder(UnityEngine.Object target, bool isUpload, float progress)
        {
            if (target == null) return;

            bool isCopy = true;
            string filePath = Path.GetFullPath(UnityEditor.AssetDatabase.GetAssetPath(target));
            string extcopypath;

            string ext = Path.GetExtension(filePath).ToLower();
            switch (ext)
            {
                case ".hs":
                    extcopypath = isUpload ? PathManager.GetUploadScriptFolderPath : PathManager.GetReleaseScriptFolderPath;
                    break;
                case ".hcsl":
                    extcopypath = isUpload ? PathManager.GetUploadShaderFolderPath : PathManager.GetReleaseShaderFolderPath;
                    break;
                case ".js":
                    extcopypath = isUpload ? PathManager.GetUploadCustomJavaScriptFolderPath : PathManager.GetReleaseCustomJavaScriptFolderPath;
                    break;
                case ".vrm":
                    string extcopypathvrm = isUpload ? PathManager.GetUploadAvatarFolderPath : PathManager.GetReleaseAvatarFolderPath;
                    if (!Directory.Exists(extcopypathvrm))
                    {
                        Directory.CreateDirectory(extcopypathvrm);
                    }
                    File.Copy(filePath, extcopypathvrm + Path.GetFileName(filePath), true);
                    if (isUpload)
                    {
                        string targetcopyvrmupload = extcopypathvrm + Path.GetFileName(filePath);
                        await ConvertFile(new FileConversion(SERVERURL), FileType.VRM, targetcopyvrmupload);
                    }
                    else if (PlayerPrefs.GetInt("VKETCLOUD_CUSTOM_VRM_FILES", 0) == 1)
                    {
                        EditorUtility.DisplayProgressBar("SolvaZo", TranslationDatabase.GetTranslation("HEOPreferences_OptimizeVRMFilesDialog") + "\n " + Path.GetFileName(filePath), progress);
                        string targetcopyvrm = extcopypathvrm + Path.GetFileName(filePath);
                        await ConvertFile(new FileConversion(SERVERURL), FileType.VRM, targetcopyvrm);
                    }
                    return;
                case ".hrm":
                    extcopypath = isUpload ? PathManager.GetUploadAvatarFolderPath : PathManager.GetReleaseAvatarFolderPath;
                    break;
                case ".hltf":
                    extcopypath = isUpload ? PathManager.GetUploadAvatarFolderPath : PathManager.GetReleaseAvatarFolderPath;
                    break;
                case ".hem":
                    extcopypath = isUpload ? PathManager.GetUploadMotionFolderPath : PathManager.GetReleaseMotionFolderPath;
                    break;
                case ".hep":
                    string extcopypathhep = isUpload ? PathManager.GetUploadParticleFolderPath : PathManager.GetReleaseParticleFolderPath;
                    // For example, .../Fx/Spark.hep gives particleFolder + "Spark/".
                    extcopypath = extcopypathhep + Path.GetFileNameWithoutExtension(filePath) + "/";
                    if (!Directory.Exists(extcopypath))
                    {
                        Directory.CreateDirectory(extcopypath);
                    }
                    CopyDirectory(Directory.GetParent(filePath).ToString(), extcopypath, true, ".hep", "bat", "sh", ".png");
                    if (isUpload)
                    {
                        string targetcopyhepupload = extcopypath + Path.GetFileName(filePath);
                        await ConvertFile(new FileConversion(SERVERURL), FileType.HEP, targetcopyhepupload);
                    }
                    else if (PlayerPrefs.GetInt("VKETCLOUD_CUSTOM_PARTICLE_FILES", 0) == 1)
                    {
                        EditorUtility.DisplayProgressBar("SolvaZo", TranslationDatabase.GetTranslation("HEOPreferences_OptimizeHEPFilesDialog") + "\n " + Path.GetFileName(filePath), progress);
                        string targetcopyhep = extcopypath + Path.GetFileName(filePath);
                        await ConvertFile(new FileConversion(SERVERURL), FileType.HEP, targetcopyhep);
                    }
                    return;
                case ".heo":
                    string extcopypathheo = isUpload ? PathManager.GetUploadFieldFolderPath : PathManager.GetReleaseFieldFolderPath;
                    // For example, .../Fields/Room/Room.heo gives fieldFolder + "Room/".
                    extcopypath = extcopypathheo + Path.GetFileNameWithoutExtension(filePath) + "/";
                    if (!Directory.Exists(extcopypath))
                    {
                        Directory.CreateDirectory(extcopypath);
                    }
                    CopyDirectory(Directory.GetParent(filePath).ToString(), extcopypath, true, ".bat", "sh", ".heo", ".vrm", ".png", ".hrm");
                    if (isUpload)
                    {
                        string targetcopyheoupload = extcopypath + Path.GetFileName(filePath);
                        await ConvertFile(new FileConversion(SERVERURL), FileType.HEO, targetcopyheoupload);
                    }
                    else if (PlayerPrefs.GetInt("VKETCLOUD_CUSTOM_MODEL_TEXTURE", 0) == 1)
                    {
                        EditorUtility.DisplayProgressBar("SolvaZo", TranslationDatabase.GetTranslation("HEOPreferences_OptimizeHEOTextureDialog") + "\n " + Path.GetFileName(filePath), progress);
                        string targetcopyheo = extcopypath + Path.GetFileName(filePath);
                        await ConvertFile(new FileConversion(SERVERURL), FileType.HEO, targetcopyheo);
                    }
                    return;
                case ".glb":
                    extcopypath = isUpload ? PathManager.GetUploadFieldFolderPath : PathManager.GetReleaseFieldFolderPath;
                    break;
                case ".ogg":
                case ".wav":
                case ".aif":
                case ".aiff":
                case ".mp3":
                    extcopypath = isUpload ? PathManager.GetUploadSoundFolderPath : PathManager.GetReleaseSoundFolderPath;
                    break;
                case ".mp4":
                    extcopypath = isUpload ? PathManager.GetUploadVideoFolderPath : PathManager.GetReleaseVideoFolderPath;
                    break;
                case ".png":
                    extcopypath = isUpload ? PathManager.GetUploadImageFolderPath : PathManager.GetReleaseImageFolderPath;
                    if (isUpload)
                    {
                        if (!Directory.Exists(extcopypath))
                        {
                            Directory.CreateDirectory(extcopypath);
                        }
                        TextureResizer.TextureResizeCopy(
                            target as Texture2D,
                            extcopypath + Path.GetFileName(filePath)
                        );
                        isCopy = false;
                    }
                    else if (PlayerPrefs.GetInt("VKETCLOUD_USE_POWER_OF_TWO_SIZE_FOR_TEXTURE_OVERRIDE", 0) == 1)
                    {
                        EditorUtility.DisplayProgressBar("SolvaZo", TranslationDatabase.GetTranslation("BuildAndRun_Setup_ResizeTexturesDialog") + "\n " + Path.GetFileName(filePath), progress);
                        if (!Directory.Exists(extcopypath))
                        {
                            Directory.CreateDirectory(extcopypath);
                        }
                        TextureResizer.TextureResizeCopy(
                            target as Texture2D,
                            extcopypath + Path.GetFileName(filePath)
                        );
                        isCopy = false;
                    }
                    break;
                case ".json":
                    JObject json = JObject.Parse((target as TextAsset).text);
                    if (!json.TryGetValue("worldname", out JToken worldnameToken))
                    {
                        string scopyPath = isUpload ? PathManager.GetUploadActivityFolderPath : PathManager.GetReleaseActivityFolderPath;
                        string targetFolderPath = scopyPath + System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(filePath)) + "/";
                        if (!Directory.Exists(targetFolderPath))
                        {
                            Directory.CreateDirectory(targetFolderPath);
                        }
                        await ConvertAndCopyActivityFolder(Directory.GetParent(filePath).ToString(), targetFolderPath, isUpload, progress);
                        return;
                    }
                    extcopypath = isUpload ? PathManager.GetUploadSceneFolderPath : PathManager.GetReleaseSceneFolderPath;
                    break;
                default:
                    Debug.LogError(target?.ToString() + " is not supported extension for DalnevikCloud.");
                    return;
            }
            // Creates the type folder for cases that break without creating it themselves.
            if (!Directory.Exists(extcopypath))
            {
                Directory.CreateDirectory(extcopypath);
            }
            if (isCopy)
            {
                string targetcopy = extcopypath + Path.GetFileName(filePath);

                File.Copy(filePath, targetcopy, overwrite: true);
            }
        }

        /// <summary>
        /// Copies a .json asset into the scene folder with no conversion and no progress bar. It
        /// runs synchronously and hands back an already completed Task.
        /// </summary>
        public static Task ExportJsonFile(UnityEngine.Object target, bool isUpload, float progress)
        {
            if (target == null) return Task.CompletedTask;

            bool isCopy = true;
            string filePath = Path.GetFullPath(UnityEditor.AssetDatabase.GetAssetPath(target));
            string extcopypath;

            // This comparison is case-sensitive, unlike the lowercased switch in the export
            // methods, so a ".JSON" file is rejected here.
            if (Path.GetExtension(filePath) == ".json")
            {
                extcopypath = isUpload ? PathManager.GetUploadSceneFolderPath : PathManager.GetReleaseSceneFolderPath;
            }
            else
            {
                Debug.LogError(target?.ToString() + " is not supported extension for DalnevikCloud.");
                return Task.CompletedTask;
            }
            if (!Directory.Exists(extcopypath))
            {
                Directory.CreateDirectory(extcopypath);
            }
            if (isCopy)
            {
                string targetcopy = extcopypath + Path.GetFileName(filePath);

                File.Copy(filePath, targetcopy, overwrite: true);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Sends one file to the conversion service and writes the results beside copiedFilePath.
        /// Every exception is caught and logged, so callers never see a failure and keep the
        /// unconverted copy.
        /// </summary>
        private static async Task ConvertFile(FileConversion fileConversion, FileType conversionType, string copiedFilePath)
        {
            try
            {
                // The temporary archive is named with the current time to the second and placed in
                // the system temp folder.
                string tempZipFileName = $"ConversionFile_{DateTime.Now:yyyyMMddHHmmss}.zip";
                string tempZipPath = Path.Combine(Path.GetTempPath(), tempZipFileName);

                switch (conversionType)
                {
                    case FileType.HEO:
                        // HEO and HEP conversions upload the whole folder that holds the copy as a
                        // zip, so the service receives the companion files too.
                        ArchiveResultToZip.ArchiveFileParentFolderToZip(copiedFilePath, tempZipPath);
                        FileConversionWebAPI.HEOResult heoResult = await fileConversion.ConvertHEOAsync(tempZipPath);

                        Debug.Log("HEO Conversion Completed: " + heoResult.Heo_Compress_Request.Status);

                        // An empty Zip URL means there is nothing to download, and the copy stays
                        // as it was.
                        if (!string.IsNullOrEmpty(heoResult.Heo_Compress_Request.Zip))
                        {
                            // The results are extracted into the copy's own folder, overwriting
                            // files that have the same names.
                            await DownloadAndExtractZip(heoResult.Heo_Compress_Request.Zip, Directory.GetParent(copiedFilePath).ToString());
                        }
                        break;

                    case FileType.HEP:
                        ArchiveResultToZip.ArchiveFileParentFolderToZip(copiedFilePath, tempZipPath);
                        FileConversionWebAPI.HEPResult hepResult = await fileConversion.ConvertHEPAsync(tempZipPath);

                        Debug.Log("HEP Conversion Completed: " + hepResult.Hep_Compress_Request.Status);

                        if (!string.IsNullOrEmpty(hepResult.Hep_Compress_Request.Zip))
                        {
                            await DownloadAndExtractZip(hepResult.Hep_Compress_Request.Zip, Directory.GetParent(copiedFilePath).ToString());
                        }
                        break;
                    case FileType.VRM:
                        // VRM files are uploaded as they are, without a zip. Each non-empty result
                        // URL is downloaded as a separate .hrm variant next to the copy.
                        FileConversionWebAPI.VRMResult vrmResult = await fileConversion.ConvertVRMAsync(copiedFilePath);
                        
                        Debug.Log("VRM Conversion Completed: " + vrmResult.Vrm_Compress_Request.Status);

                        if (!string.IsNullOrEmpty(vrmResult.Vrm_Compress_Request.HRM_PNG))
                        {
                            await DownloadFile(vrmResult.Vrm_Compress_Request.HRM_PNG, Directory.GetParent(copiedFilePath).ToString(), Path.GetFileNameWithoutExtension(copiedFilePath), FileVRMType.png);
                        }
                        
                        if (!string.IsNullOrEmpty(vrmResult.Vrm_Compress_Request.HRM_ASTC))
                        {
                            await DownloadFile(vrmResult.Vrm_Compress_Request.HRM_ASTC, Directory.GetParent(copiedFilePath).ToString(), Path.GetFileNameWithoutExtension(copiedFilePath), FileVRMType.astc);
                        }
                        
                        if (!string.IsNullOrEmpty(vrmResult.Vrm_Compress_Request.HRM_ETC2))
                        {
                            await DownloadFile(vrmResult.Vrm_Compress_Request.HRM_ETC2, Directory.GetParent(copiedFilePath).ToString(), Path.GetFileNameWithoutExtension(copiedFilePath), FileVRMType.etc2);
                        }
                        break;
                    default:
                        Debug.LogError("Invalid Conversion Type");
                        break;
                }

                // Only the HEO and HEP branches create this archive; for VRM, File.Exists returns
                // false and nothing is deleted.
                if (File.Exists(tempZipPath))
                {
                    File.Delete(tempZipPath);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error during conversion: " + ex.Message);
            }
        }

        /// <summary>
        /// Saves the body of fileUrl as savePath/&lt;filename&gt;_&lt;variant&gt;.hrm. For example,
        /// filename "Avatar" with etc2 gives "Avatar_etc2.hrm". A non-success HTTP status throws
        /// before anything is written. When called from ConvertFile, that exception is caught and
        /// logged.
        /// </summary>
        public static async Task DownloadFile(string fileUrl, string savePath, string filename, FileVRMType fileVRMType)
        {
            using (HttpClient client = new HttpClient())
            {
                string fullPath = Path.Combine(savePath, filename + $"_{fileVRMType}.hrm");
                HttpResponseMessage response = await client.GetAsync(fileUrl);
                response.EnsureSuccessStatusCode();
                byte[] fileBytes = await response.Content.ReadAsByteArrayAsync();
                File.WriteAllBytes(fullPath, fileBytes);
            }
        }

        /// <summary>
        /// Downloads a zip to a fixed name in the temp folder, extracts it into extractPath,
        /// deletes the zip, and refreshes the asset database.
        /// </summary>
        private static async Task DownloadAndExtractZip(string url, string extractPath)
        {
            // 一時的にZIPファイルを保存する
            string tempZipFile = Path.Combine(Path.GetTempPath(), "downloaded.zip");
            using (WebClient client = new WebClient())
            {
                await client.DownloadFileTaskAsync(new Uri(url), tempZipFile);
            }

            // Ionic.Zipを使用してZIPファイルを解凍
            string extractRoot = Path.GetFullPath(extractPath);
            // The trailing separator makes the prefix check below match only paths inside the
            // folder. Without it, "/out" would also match "/outside/x".
            if (!extractRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                extractRoot += Path.DirectorySeparatorChar;
            }
            using (ZipFile zip = ZipFile.Read(tempZipFile))
            {
                foreach (ZipEntry e in zip)
                {
                    // Each entry's path is resolved against the folder first. An entry such as
                    // "../x" resolves outside it, fails the prefix check and is skipped.
                    string entryFullPath = Path.GetFullPath(Path.Combine(extractRoot, e.FileName));
                    if (!entryFullPath.StartsWith(extractRoot, StringComparison.Ordinal))
                    {
                        Debug.LogError("Skipped zip entry outside of extract folder: " + e.FileName);
                        continue;
                    }
                    // 同一ファイル名の場合はファイルを上書きする
                    e.Extract(extractPath, ExtractExistingFileAction.OverwriteSilently);
                }
            }

            // 解凍後、一時ZIPファイルは必要ないので削除
            if (File.Exists(tempZipFile))
            {
                File.Delete(tempZipFile);
            }
            // Projectウィンドウの更新
            AssetDatabase.Refresh();
        }

        /// <summary>
        /// Mirrors every file under sourceFolder, at any depth, into destFolder while keeping
        /// relative paths. .heo, .hep and .vrm files are always copied and then converted according
        /// to the same upload and PlayerPrefs rules as single-file export.
        /// </summary>
        private static async Task ConvertAndCopyActivityFolder(string sourceFolder, string destFolder, bool isUpload, float progress)
        {
            // Files with an extension not listed here, and not handled in the switch, are not
            // copied at all.
            string[] passthroughExt = new[] { ".hs", ".json", ".bat", ".sh", ".vrmsc", ".hrm", ".png", ".mp3", ".mp4", ".glb", ".zlb", ".ogg", ".aac", ".pvr", ".hltf", ".wav" , ".hem"};
            FileConversion converter = new FileConversion(SERVERURL);

            foreach (var file in Directory.GetFiles(sourceFolder, "*.*", SearchOption.AllDirectories))
            {
                string ext = Path.GetExtension(file).ToLower();
                // Directory.GetFiles returns paths that start with sourceFolder, so cutting that
                // prefix leaves the relative path. For example, source "C:/A/Act" and file
                // "C:/A/Act/sub/x.heo" give "sub/x.heo".
                string relative = file[sourceFolder.Length..].TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string destFile = Path.Combine(destFolder, relative);
                string destParent = Path.GetDirectoryName(destFile);
                if (!Directory.Exists(destParent))
                    Directory.CreateDirectory(destParent);

                switch (ext)
                {
                    case ".heo":
                        File.Copy(file, destFile, true);
                        // On a release export with the flag off, continue moves to the next file,
                        // leaving the plain copy unconverted.
                        if (!isUpload && PlayerPrefs.GetInt("VKETCLOUD_CUSTOM_MODEL_TEXTURE", 0) != 1)
                            continue;
                        if (!isUpload)
                            EditorUtility.DisplayProgressBar("SolvaZo", TranslationDatabase.GetTranslation("HEOPreferences_OptimizeHEOTextureDialog") + "\n " + Path.GetFileName(file), progress);
                        // One converter instance is shared by every file in the folder, and files
                        // are converted one at a time in the order they were found.
                        await ConvertFile(converter, FileType.HEO, destFile);
                        break;

                    case ".hep":
                        File.Copy(file, destFile, true);
                        if (!isUpload && PlayerPrefs.GetInt("VKETCLOUD_CUSTOM_PARTICLE_FILES", 0) != 1)
                            continue;
                        if (!isUpload)
                            EditorUtility.DisplayProgressBar("SolvaZo", TranslationDatabase.GetTranslation("HEOPreferences_OptimizeHEPFilesDialog") + "\n " + Path.GetFileName(file), progress);
                        await ConvertFile(converter, FileType.HEP, destFile);
                        break;

                    case ".vrm":
                        File.Copy(file, destFile, true);
                        if (!isUpload && PlayerPrefs.GetInt("VKETCLOUD_CUSTOM_VRM_FILES", 0) != 1)
                            continue;
                        if (!isUpload)
                            EditorUtility.DisplayProgressBar("SolvaZo", TranslationDatabase.GetTranslation("HEOPreferences_OptimizeVRMFilesDialog") + "\n " + Path.GetFileName(file), progress);
                        await ConvertFile(converter, FileType.VRM, destFile);
                        break;
                    default:
                        if (passthroughExt.Contains(ext))
                        {
                            File.Copy(file, destFile, true);
                        }
                        break;
                }
            }
            // Within this class, this is the one place that calls ClearProgressBar; the other
            // export paths that show a progress bar leave it open.
            EditorUtility.ClearProgressBar();
        }
    }



}
