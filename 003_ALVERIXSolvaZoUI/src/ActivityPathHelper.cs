/*
 * Resolves the output folders under an export root, copies Unity assets into them, and returns
 * each copy's location as a root-relative path with forward slashes. Most folders sit under a
 * "data" subfolder that GetDataFolderPath creates on demand. Each folder getter also creates its
 * own default subfolder, so a caller can copy into the result straight away. When the static
 * CurrentExporter is set and carries its own heliScript, video, motion or audio path, that path
 * joined to the root replaces the default, and no folder is created for it. File.Copy calls
 * overwrite an existing destination, and each Copy method ends with PathCut, whose result is what
 * the exporter stores in its item data.
 */
using System.IO;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Builder.Model;
using ALVERIX.SolvaZo.Core;using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ALVERIX.SolvaZo.UI
{
    public static class ActivityPathHelper
    {
        /// <summary>
        /// Shared static state read by four folder getters; it keeps whatever was last assigned, so
        /// it affects every later call until it is reassigned.
        /// </summary>
        public static VKCActivityExporter CurrentExporter;
        /// <summary>
        /// Subfolder names placed under root/data; the field folder adds one more level named after
        /// each file.
        /// </summary>
        public const string FIELD_FOLDER_NAME = "field";
        public const string VRM_FOLDER_NAME = "avatar";
        public const string IMAGE_FOLDER_NAME = "image";
        public const string MOTION_FOLDER_NAME = "motion";
        public const string AUDIO_FOLDER_NAME = "audio";
        public const string PARTICLE_FOLDER_NAME = "particle";
        public const string VIDEO_FOLDER_NAME = "video";
        public const string HELI_SCRIPT_FOLDER_NAME = "heliScript";

        /// <summary>
        /// When the exporter gives SourceHeliScriptPath, that path is returned without checking or
        /// creating the folder, so the caller relies on it already existing.
        /// </summary>
        public static string GetHeliScriptFolderPath(string rootPath)
        {
            if (CurrentExporter != null && CurrentExporter.SourceHeliScriptPath != null)
                return Path.Combine(rootPath, CurrentExporter.SourceHeliScriptPath);
            
            var folderPath = Path.Combine(GetDataFolderPath(rootPath), HELI_SCRIPT_FOLDER_NAME);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            return folderPath;
        }
        /// <summary>
        /// Same override rule as the heliScript folder, using VideoPath.
        /// </summary>
        public static string GetVideoFolderPath(string rootPath)
        {
            if (CurrentExporter != null && CurrentExporter.VideoPath != null)
                return Path.Combine(rootPath, CurrentExporter.VideoPath);
            
            var folderPath = Path.Combine(GetDataFolderPath(rootPath), VIDEO_FOLDER_NAME);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            return folderPath;
        }

        /// <summary>
        /// Builds root/data/field/&lt;filename&gt;, one folder per field: root "C:\out" and "Stage"
        /// give C:\out\data\field\Stage. Path.Combine keeps the embedded forward slash, which the
        /// path APIs accept.
        /// </summary>
        public static string GetFieldFolderPath(string rootPath, string filename)
        {
            var folderPath = Path.Combine(GetDataFolderPath(rootPath), $"{FIELD_FOLDER_NAME}/{filename}");
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            return folderPath;
        }

        public static string GetParticleFolderPath(string rootPath)
        {
            var folderPath = Path.Combine(GetDataFolderPath(rootPath), PARTICLE_FOLDER_NAME);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            return folderPath;
        }

        public static string GetImageFolderPath(string rootPath)
        {
            var folderPath = Path.Combine(GetDataFolderPath(rootPath), IMAGE_FOLDER_NAME);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            return folderPath;
        }

        /// <summary>
        /// Returns the avatar folder path, created if missing; CopyVrm adds the file name to it.
        /// </summary>
        public static string GetVRMFile(string rootPath)
        {
            var folderPath = Path.Combine(GetDataFolderPath(rootPath), VRM_FOLDER_NAME);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            return folderPath;
        }

        /// <summary>
        /// The file lands in a folder named after its full file name, extension included.
        /// Assets/x/stage.txt ends up at data/field/stage.txt/stage.txt, and
        /// "./data/field/stage.txt/stage.txt" is returned.
        /// </summary>
        public static string CopyFieldObject(string rootPath, TextAsset asset)
        {
            var path = AssetDatabase.GetAssetPath(asset);
            var filename = Path.GetFileName(path);
            var fullPath = Path.Combine(GetFieldFolderPath(rootPath, filename), filename);
            File.Copy(path, fullPath, true);
            return PathCut(fullPath, rootPath);
        }
        /// <summary>
        /// Unlike CopyFieldObject, the target folder takes the name without its extension. The
        /// whole folder holding the asset is handed to CopyOperation.CopyDirectory along with the
        /// listed extensions, instead of copying the one file.
        /// </summary>
        public static string CopyHEOFileObject(string rootPath, TextAsset asset)
        {
            var path = AssetDatabase.GetAssetPath(asset);
            var filename = Path.GetFileName(path);
            var nameWithoutPath = Path.GetFileNameWithoutExtension(path);
            var extension = Path.GetExtension(path);

            var fullPath = GetFieldFolderPath(rootPath, nameWithoutPath);
            var destPath = fullPath;
            CopyOperation.CopyDirectory(Directory.GetParent(Path.GetFullPath(AssetDatabase.GetAssetPath(asset))).ToString(), destPath ?? "", true, ".bat",".heo",".vrm",".png",".hrm");
            
            // The returned path points at the asset's own file name at the top of that folder:
            // model.heo gives ./data/field/model/model.heo.
            return PathCut(Path.Combine(fullPath, filename), rootPath);
        }

        public static string GetMotionFolderPath(string rootPath)
        {
            if (CurrentExporter != null && CurrentExporter.MotionPath != null)
                return Path.Combine(rootPath, CurrentExporter.MotionPath);
            
            var folderPath = Path.Combine(GetDataFolderPath(rootPath), MOTION_FOLDER_NAME);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            return folderPath;
        }

        public static string GetAudioFolderPath(string rootPath)
        {
            if (CurrentExporter != null && CurrentExporter.AudioPath != null)
                return Path.Combine(rootPath, CurrentExporter.AudioPath);
            
            var folderPath = Path.Combine(GetDataFolderPath(rootPath), AUDIO_FOLDER_NAME);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            return folderPath;
        }

        /// <summary>
        /// Copies the clip under its own file name into the video folder, replacing any earlier
        /// copy with the same name.
        /// </summary>
        public static string CopyVideo(string rootPath, Object video, string jsonName)
        {
            var path = AssetDatabase.GetAssetPath(video);
            var folderPath = GetVideoFolderPath(rootPath);
            var filename = Path.GetFileName(path);
            var destPath = Path.Combine(folderPath, filename);
            File.Copy(path, destPath,true);
            return PathCut(destPath, rootPath);
        }

        /// <summary>
        /// The particle's whole source folder goes to particle/&lt;name without extension&gt;. The
        /// returned path points at the .hep file inside it, so fire.hep gives
        /// ./data/particle/fire/fire.hep.
        /// </summary>
        public static string CopyParticle(string rootPath, TextAsset hep)
        {
            var path = AssetDatabase.GetAssetPath(hep);
            var folderPath = GetParticleFolderPath(rootPath);
            var filename = Path.GetFileName(path);
            var nameWithoutPath = Path.GetFileNameWithoutExtension(path);
            var destPath = Path.Combine(folderPath, nameWithoutPath);
            CopyOperation.CopyDirectory(
                Directory.GetParent(Path.GetFullPath(AssetDatabase.GetAssetPath(hep))).ToString(), destPath ?? "", true, ".bat",".hep",".png");
            return PathCut(Path.Combine(destPath, filename), rootPath);
        }
        
        public static string CopyMotion(string rootPath, TextAsset asset)
        {
            var path = AssetDatabase.GetAssetPath(asset);
            var folderPath = GetMotionFolderPath(rootPath);
            var filename = Path.GetFileName(path);
            var destPath = Path.Combine(folderPath, filename);

            // Both paths are made absolute and given the same separators before they are compared.
            // This keeps a motion already in the target folder from being copied onto itself,
            // which File.Copy rejects.
            if (Path.GetFullPath(path).Replace("\\", "/") != Path.GetFullPath(destPath).Replace("\\", "/"))
            {
                File.Copy(path, destPath, true);
            }
            return PathCut(destPath, rootPath);
        }

        /// <summary>
        /// A non-empty oldFileName is used unchanged as the destination, so a path kept from
        /// earlier export data is overwritten in place. It is not joined to rootPath, so a relative
        /// one is resolved from the process working directory.
        /// </summary>
        public static string CopyImage(string rootPath, Object texture, string oldFileName = "")
        {
            string destPath = "";
            if (!string.IsNullOrEmpty(oldFileName))
            {
                destPath = oldFileName;
            }
            else
            {
                var folderPath = GetImageFolderPath(rootPath);
                var filename = Path.GetFileName(AssetDatabase.GetAssetPath(texture));
                destPath = Path.Combine(folderPath, filename);
            }

            File.Copy(AssetDatabase.GetAssetPath(texture), destPath,true);
            return PathCut(destPath, rootPath);
        }
        
        /// <summary>
        /// Same destination rule as CopyImage, with the audio folder (or the exporter's audio
        /// override) as the default.
        /// </summary>
        public static string CopyAudio(string rootPath, Object audio, string oldFileName = "")
        {
            string destPath = "";
            if (!string.IsNullOrEmpty(oldFileName))
            {
                destPath = oldFileName;
            }
            else
            {
                var folderPath = GetAudioFolderPath(rootPath);
                var filename = Path.GetFileName(AssetDatabase.GetAssetPath(audio));
                destPath = Path.Combine(folderPath, filename);
            }

            File.Copy(AssetDatabase.GetAssetPath(audio), destPath ,true);
            return PathCut(destPath, rootPath);
        }

        /// <summary>
        /// Used for every avatar-folder asset, not only VRM files; the source path is read once,
        /// and the same old-path rule as CopyImage applies.
        /// </summary>
        public static string CopyVrm(string rootPath, Object vrm, string oldFilePath = "")
        {
            string destPath;
            var filePath = AssetDatabase.GetAssetPath(vrm);

            if (!string.IsNullOrEmpty(oldFilePath))
            {
                destPath = oldFilePath;
            }
            else
            {
                var fileDir = GetVRMFile(rootPath);
                var filename = Path.GetFileName(filePath);
                destPath = Path.Combine(fileDir, filename);
            }

            File.Copy(filePath, destPath,true);
            return PathCut(destPath, rootPath);
        }
        
        public static string CopyHeliScript(string rootPath, TextAsset asset)
        {
            var path = AssetDatabase.GetAssetPath(asset);
            var folderPath = GetHeliScriptFolderPath(rootPath);
            var filename = Path.GetFileName(path);
            var destPath = Path.Combine(folderPath, filename);

            // Same self-copy guard as CopyMotion.
            if (Path.GetFullPath(path).Replace("\\", "/") != Path.GetFullPath(destPath).Replace("\\", "/"))
            {
                File.Copy(path, destPath, true);
            }
            return PathCut(destPath, rootPath);
        }

        /// <summary>
        /// Every occurrence of rootPath becomes "." and backslashes become slashes:
        /// "C:\out\data\image\a.png" with root "C:\out" yields "./data/image/a.png". A path outside
        /// rootPath keeps its full form apart from the slashes.
        /// </summary>
        public static string PathCut(string destPath, string rootPath)
        {
            return destPath.Replace(rootPath, ".").Replace("\\", "/");
        }

        /// <summary>
        /// Root of all default folders; CreateDirectory also creates rootPath itself if it is
        /// missing.
        /// </summary>
        private static string GetDataFolderPath(string rootPath)
        {
            var folderPath = Path.Combine(rootPath, "data");
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            return folderPath;
        }
    }
}
