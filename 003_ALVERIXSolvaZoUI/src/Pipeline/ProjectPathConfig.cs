using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.Pipeline
{
    /// <summary>
    /// Where the web-player template lives in the package: the folder copied into the release
    /// folder, and its main HTML page.
    /// </summary>
    public static class ProjectPathConfig
    {
        public static string GetProjectFolderPath()
        {
            return PathManager.GetPackagePath + "PackageResources/WebPlayer/";
        }

        public static string GetProjectMainHtmlPath()
        {
            return GetProjectFolderPath() + "main.html";
        }
    }
}
