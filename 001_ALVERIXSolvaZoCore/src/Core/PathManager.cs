using System.IO;

namespace ALVERIX.SolvaZo.Core
{
    /// <summary>
    /// Folders the SDK reads from its package and writes to in the project. Folder paths end with "/".
    /// </summary>
    public static class PathManager
    {
        const string PackageRoot = "Packages/com.alverix.solvazo/";
        const string Resources = PackageRoot + "PackageResources/";
        const string Release = "release/";
        const string Upload = "upload/";

        public static string GetPackagePath => PackageRoot;
        public static string GetTranslationFolderPath => Resources + "Translation/";
        public static string GetBatFolderPath => Resources + "Bat/";
        public static string GetUserIconPlaceholderPath => Resources + "Icons/UserIconPlaceholder.png";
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
    }
}
