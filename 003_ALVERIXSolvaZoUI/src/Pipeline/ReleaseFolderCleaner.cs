using System.IO;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.Pipeline
{
    /// <summary>
    /// Deletes the release folder, so the next build starts again from the web-player template.
    /// Listeners (the local server) are told first, so nothing holds files in it.
    /// </summary>
    public static class ReleaseFolderCleaner
    {
        public static void Clean()
        {
            EventBridge.InvokeBeforeCleanReleaseFolder();
            if (Directory.Exists(PathManager.GetReleaseFolderPath))
            {
                Directory.Delete(PathManager.GetReleaseFolderPath, true);
            }
        }
    }
}
