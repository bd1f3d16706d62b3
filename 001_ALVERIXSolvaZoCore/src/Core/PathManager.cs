/*
 * Builds the relative paths the SDK works with: package resource folders, a data file under
 * Library, and parallel release and upload trees. GeneratePath and its variants turn a Unity asset
 * into the path a world JSON stores for it. For each extension they handle, the prefix they return
 * matches the data subfolder of the release tree, so Release plus a generated path lands inside
 * that tree. ToFullPath resolves any of these against the process's current directory.
 */
using System.IO;

namespace ALVERIX.SolvaZo.Core
{
    /// <summary>
    /// Folders the SDK reads from its package and writes to in the project. Folder paths end with "/".
    /// </summary>
    public static class PathManager
    {
        /// <summary>
        /// These constants are relative, so every path below resolves against the current
        /// directory, which in the Unity editor is the project root.
        /// </summary>
        const string PackageRoot = "Packages/com.alverix.solvazo/";
        const string Resources = PackageRoot + "PackageResources/";
        const string Release = "release/";
        const string Upload = "upload/";

        public static string GetPackagePath => PackageRoot;
        public static string GetTranslationFolderPath => Resources + "Translation/";
        public static string GetBatFolderPath => Resources + "Bat/";
        public static string GetUserIconPlaceholderPath => Resources + "Icons/UserIconPlaceholder.png";
        /// <summary>
        /// The only path here that is neither in the package nor in release/upload; it sits in the
        /// project's Library folder.
        /// </summary>
        public static string GetFirebaseApplyDataFile => "Library/SolvaZoApplyData.dat";
        public static string GetLoginIntroductionScenarioDataFile => Resources + "Tutorial/LoginIntroduction.json";

        public static string GetReleaseFolderPath => Release;
        public static string GetReleaseSceneFolderPath => Release + "data/scene/";
        public static string GetReleaseFieldFolderPath => Release + "data/field/";
        public static string GetReleaseAvatarFolderPath => Release + "data/avatar/";
        public static string GetReleaseMotionFolderPath => Release + "data/motion/";
        public static string GetReleaseParticleFolderPath => Release + "data/particle/";
        public static string GetReleaseSoundFolderPath => Release + "data/sound/";
        public static string GetReleaseVideoFolderPath => Release + "data/video/";
        public static string GetReleaseImageFolderPath => Release + "data/image/";
        public static string GetReleaseScriptFolderPath => Release + "data/script/";
        public static string GetReleaseShaderFolderPath => Release + "data/shader/";
        public static string GetReleaseCustomJavaScriptFolderPath => Release + "data/js/";
        public static string GetReleaseActivityFolderPath => Release + "data/activity/";
        /// <summary>
        /// Unlike the other data folders this one is capitalised, and it has no upload counterpart
        /// below.
        /// </summary>
        public static string GetReleaseCanvasFolderPath => Release + "data/Canvas/";

        public static string GetUploadFolderPath => Upload;
        public static string GetUploadSceneFolderPath => Upload + "data/scene/";
        public static string GetUploadFieldFolderPath => Upload + "data/field/";
        public static string GetUploadAvatarFolderPath => Upload + "data/avatar/";
        public static string GetUploadMotionFolderPath => Upload + "data/motion/";
        public static string GetUploadParticleFolderPath => Upload + "data/particle/";
        public static string GetUploadSoundFolderPath => Upload + "data/sound/";
        public static string GetUploadVideoFolderPath => Upload + "data/video/";
        public static string GetUploadImageFolderPath => Upload + "data/image/";
        public static string GetUploadScriptFolderPath => Upload + "data/script/";
        public static string GetUploadShaderFolderPath => Upload + "data/shader/";
        public static string GetUploadCustomJavaScriptFolderPath => Upload + "data/js/";
        public static string GetUploadActivityFolderPath => Upload + "data/activity/";

        public static string GetAvatarFileFolderPath => Resources + "AvatarFile/";
        public static string GetDummyAvatarFolderPath => Resources + "DummyAvatar/";
        public static string GetGenericMotionFolderPath => Resources + "GenericMotion/";
        public static string GetGizmosPath => Resources + "Gizmos/";
        public static string GetImageFolderPath => Resources + "Image/";
        public static string GetPlayModeFolderPath => Resources + "PlayMode/";
        public static string GetVideoFolderPath => Resources + "Video/";
        /// <summary>
        /// Icons live under a data/ subfolder of the package resources, and the settings and
        /// external icon folders are built on top of it.
        /// </summary>
        public static string GetIconFolderPath => Resources + "data/icon/";
        public static string GetSettingIconsFolderPath => GetIconFolderPath + "Settings/";
        public static string GetExternalIconFolderPath => GetIconFolderPath + "External/";
        public static string GetFaviconFolderPath => Resources + "Favicon/";
        public static string GetPrefabFolderPath => Resources + "Prefab/";
        public static string GetToolsFolderPath => Resources + "Tools/";
        public static string GetTemplateFolderPath => Resources + "Template/";
        public static string GetEditorWindowManagerFolderPath => Resources + "EditorWindowManager/";
        public static string GetServerLauncherFolderPath => Resources + "ServerLauncher/";
        public static string GetHeoComplexCompressorFolderPath => Resources + "HeoComplexCompressor/";
        public static string GetDalnevikChanVRMFolderPath => Resources + "DalnevikChan/";
        /// <summary>
        /// Same folder as GetDalnevikChanVRMFolderPath, with no extra subfolder.
        /// </summary>
        public static string GetDalnevikChanVRMFilesFolderPath => GetDalnevikChanVRMFolderPath;
        public static string GetParticleEditorPath => Resources + "ParticleEditor/index.html";
        public static string GetDefaultFBXModel => Resources + "HEMAnimationConverter/DefaultModel.fbx";
        public static string GetDefaultAnimClip => Resources + "HEMAnimationConverter/DefaultAnimation.anim";
        public static string GetDotNetZipLicenseTextFile => Resources + "License/DotNetZip.txt";
        public static string GetZXingLicenseTextFile => Resources + "License/ZXing.txt";

        /// <summary>
        /// The full path of a file in a folder of this class; with no file name, of the folder itself.
        /// </summary>
        public static string ToFullPath(string folderPath, string fileName)
        {
            // An empty or null fileName gives the folder itself. For example,
            // GetReleaseImageFolderPath with "a.png" becomes the absolute path of
            // release/data/image/a.png.
            return Path.GetFullPath(string.IsNullOrEmpty(fileName) ? folderPath : Path.Combine(folderPath, fileName));
        }

        /// <summary>
        /// The avatar data folder as the world JSON names it (relative to the release root).
        /// </summary>
        public static string GetAvaterFolderRelativePath => "data/avatar/";

        /// <summary>
        /// The path the world JSON gives an exported asset, relative to the release root: the data
        /// folder its extension goes to (as CopyOperation.ExportFileToReleaseFolder copies it),
        /// then the world folder when worldName is given. HEO and HEP files keep a folder of their
        /// own, e.g. "data/field/world/stage/stage.heo".
        /// </summary>
        public static string GeneratePath(UnityEngine.Object asset, string worldName = "")
        {
            // A missing asset yields null rather than a path, so callers must handle that.
            if (asset == null) return null;
            // Only the file name survives; the asset's folder inside the project is dropped, so
            // two assets with the same file name map to the same path.
            var file = Path.GetFileName(UnityEditor.AssetDatabase.GetAssetPath(asset));
            var world = string.IsNullOrEmpty(worldName) ? "" : worldName + "/";
            // The extension is lowercased, so ".PNG" and ".png" go to the same folder.
            switch (Path.GetExtension(file).ToLower())
            {
                case ".heo": return "data/field/" + world + Path.GetFileNameWithoutExtension(file) + "/" + file;
                // With no world, "fx.hep" becomes "data/particle/fx/fx.hep".
                case ".hep": return "data/particle/" + world + Path.GetFileNameWithoutExtension(file) + "/" + file;
                // GLB fields share the field folder but, unlike HEO, get no folder of their own.
                case ".glb": return "data/field/" + world + file;
                // VRM avatars ignore worldName and always sit directly in the avatar folder.
                case ".vrm": return GetAvaterFolderRelativePath + file;
                case ".hrm":
                // HRM and HLTF avatars do take the world folder, e.g.
                // "data/avatar/world/body.hrm".
                case ".hltf": return GetAvaterFolderRelativePath + world + file;
                case ".hem": return "data/motion/" + world + file;
                case ".ogg":
                case ".wav":
                case ".aif":
                case ".aiff":
                case ".mp3": return "data/sound/" + world + file;
                case ".mp4": return "data/video/" + world + file;
                case ".png":
                case ".jpg": return "data/image/" + world + file;
                case ".hs": return "data/script/" + world + file;
                case ".hcsl": return "data/shader/" + world + file;
                case ".js": return "data/js/" + world + file;
                case ".json": return "data/activity/" + world + file;
                // An unlisted extension goes straight under data, e.g. "notes.txt" becomes
                // "data/notes.txt".
                default: return "data/" + world + file;
            }
        }

        /// <summary>
        /// The path of a field that is exported to HEO during the build and has no file yet.
        /// </summary>
        public static string GeneratePathForNotYetHEOed(string name, string worldName = "")
        {
            var world = string.IsNullOrEmpty(worldName) ? "" : worldName + "/";
            // For name "stage" and world "w" this gives "data/field/w/stage/stage.heo", the same
            // shape GeneratePath gives once the file exists.
            return "data/field/" + world + name + "/" + name + ".heo";
        }

        /// <summary>
        /// An image path made unique by the asset's GUID, so same-named textures do not collide:
        /// "data/image/[world/]name_guid.png".
        /// </summary>
        public static string GeneratePathWithGUID(UnityEngine.Object asset, string worldName = "")
        {
            var assetPath = UnityEditor.AssetDatabase.GetAssetPath(asset);
            var world = string.IsNullOrEmpty(worldName) ? "" : worldName + "/";
            // The asset's name, not its file name, is used, and the extension is taken from the
            // asset's own path. For example, logo.jpg in world "w" becomes
            // "data/image/w/logo_<guid>.jpg".
            return "data/image/" + world + asset.name + "_" + UnityEditor.AssetDatabase.AssetPathToGUID(assetPath) + Path.GetExtension(assetPath);
        }
    }
}
