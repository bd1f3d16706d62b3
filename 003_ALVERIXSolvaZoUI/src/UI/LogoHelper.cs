using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// Draws the SDK's large logo centred at the top of a settings inspector, shrunk to fit a
    /// narrow view and keeping its aspect.
    /// </summary>
    public static class LogoHelper
    {
        private static readonly string LOGO_NAME = "DalnevikCloudIcon2.png";
        private const float MAX_WIDTH = 300f;
        private const float MARGIN = 40f;

        private static Texture2D _logo;

        public static void DrawLogoLayout(float viewWidth)
        {
            if (_logo == null)
            {
                _logo = AssetDatabase.LoadAssetAtPath<Texture2D>(System.IO.Path.Combine(PathManager.GetIconFolderPath, LOGO_NAME));
            }

            // Without the texture the usual 3:1 logo proportion keeps the space it would take.
            var width = Mathf.Max(0f, Mathf.Min(MAX_WIDTH, viewWidth - MARGIN));
            var height = _logo != null && _logo.width > 0 ? width * _logo.height / _logo.width : width / 3f;
            using (new EditorGUILayout.HorizontalScope())
            {
                GUILayout.FlexibleSpace();
                EditorGUILayout.LabelField(new GUIContent(_logo), GUILayout.Width(width), GUILayout.Height(height));
                GUILayout.FlexibleSpace();
            }
        }
    }
}
