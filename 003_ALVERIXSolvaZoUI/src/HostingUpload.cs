/*
 * Menu action that uploads the build result and, when the uploader reports the resulting worlds,
 * opens the upload window listing them; any exception is shown in an abort dialog.
 */
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.DebugLog;
using ALVERIX.SolvaZo.Pipeline;
using UnityEditor;
using UnityEngine;
using Assembly = System.Reflection.Assembly;

namespace ALVERIX.SolvaZo.UI
{
    public class HostingUpload
    {
        /// <summary>
        /// Upload ボタンサンプルメニュー作成
        /// </summary>
        [LocalizedMenuItem("SolvaZo/", "UploadToRemoteServer_Title", "", false, 5)]
        public static async void Upload()
        {
            try
            {
                // Assigning null first drops handlers left from an earlier run, so each upload
                // opens the window once rather than once per earlier click.
                AssetUploader.OnUploadBuildResult = null;
                AssetUploader.OnUploadBuildResult += (Worlds worlds) =>
                {
                    AssetUploaderWindow.Worlds = worlds;
                    var w = EditorWindow.GetWindow<AssetUploaderWindow>(TranslationDatabase.GetTranslation("WorldUpload_WindowTitle"));
                    w.minSize = new Vector2(750, 420);
                    w.Show();
                };
                await AssetUploader.UploadBuildResult();
            }
            catch (System.Exception e)
            {
                // Exceptions thrown while awaiting the upload are caught here, because the await
                // is inside the try.
                EditorUtility.DisplayDialog("SolvaZo", TranslationDatabase.GetTranslation("WorldUpload_ProcessAborted") + "\n" + e.Message, "OK");
            }
        }
    }
}
