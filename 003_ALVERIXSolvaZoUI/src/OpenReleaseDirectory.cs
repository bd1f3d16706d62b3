/*
 * Two menu actions that show the project's release or upload output folder in the OS file browser.
 * Each builds a path next to Assets and checks that its data subfolder exists. On Windows,
 * Explorer opens with the data folder selected, and on macOS, open shows the folder that contains
 * it; otherwise a translated error dialog appears. On other OSes nothing happens, even when the
 * folder exists.
 */
using System.Runtime.InteropServices;
using UnityEditor;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.UI
{
    public class OpenReleaseDirectory : UnityEditor.Editor
    {
        /// <summary>
        /// Openフォルダ(Release)ボタンサンプルメニュー作成
        /// </summary>
        [LocalizedMenuItem("SolvaZo/", "OpenReleaseFolder_Title", "", false, 3)]
        public static void openExplorer()
        {
            // For example, dataPath "/Users/u/P/Assets" gives "/Users/u/P/Assets/../release/data";
            // the ".." segment is left for the OS to resolve.
            string fullpath = UnityEngine.Application.dataPath + "/../release/data";
            if (System.IO.Directory.Exists(fullpath))
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    // Explorer's /select, switch takes a backslash path, opens release and
                    // highlights data inside it.
                    fullpath = fullpath.Replace("/", "\\");
                    System.Diagnostics.Process.Start("explorer.exe", "/select," + fullpath);
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    // Replace removes the "/data" segment, so open shows the release folder
                    // itself, matching the Windows view in which data is selected within it.
                    fullpath = fullpath.Replace("/data", "");
                    System.Diagnostics.Process.Start("open", fullpath);
                }
            }
            else
            {
                EditorUtility.DisplayDialog("", TranslationDatabase.GetTranslation("System_OpenRelease_Error"), "OK");
            }
        }
        /// <summary>
        /// アップロードフォルダ(Release)ボタンサンプルメニュー作成
        /// </summary>
        [LocalizedMenuItem("SolvaZo/", "OpenUploadFolder_Title", "", false, 2)]
        public static void openUploadExplorer()
        {
            // Same steps as openExplorer, applied to the upload folder and its own error message.
            string fullpath = UnityEngine.Application.dataPath + "/../upload/data";
            if (System.IO.Directory.Exists(fullpath))
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    fullpath = fullpath.Replace("/", "\\");
                    System.Diagnostics.Process.Start("explorer.exe", "/select," + fullpath);
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    fullpath = fullpath.Replace("/data", "");
                    System.Diagnostics.Process.Start("open", fullpath);
                }
            }
            else
            {
                EditorUtility.DisplayDialog("", TranslationDatabase.GetTranslation("System_OpenUpload_Error"), "OK");
            }
        }
    }
}
