namespace ALVERIX.SolvaZo.UI
{
    using UnityEditor;
    using UnityEngine;

    using ALVERIX.SolvaZo.Core;
    using ALVERIX.SolvaZo.Pipeline;

    /// <summary>  Opens the SolvaZo Uploader window.  </summary>
    public static class DebugUploaderWindow
    {
        /// <summary>  Show the AssetUploader window.  </summary>
        public static void OpenWindow()
        {
            // GetWindow reuses an open uploader window if one exists, so repeated calls do not
            // stack windows.
            AssetUploaderWindow selection = (AssetUploaderWindow)EditorWindow.GetWindow(typeof(AssetUploaderWindow));
            selection.titleContent = new GUIContent(TranslationDatabase.GetTranslation("World Uploader"));
            selection.Show();
        }
    }
}
