/*
 * Hosts one IHeliScriptTemplateDrawable view at a time, plus a footer with a logo and the package
 * version. OnEnable starts on the template browser. The browser's event swaps in a template editor
 * for the chosen file, and the editor's event swaps back to a new browser. OnGUI draws the current
 * view in a horizontal row and pushes the footer to the bottom, while OnFocus asks the view to
 * reload its data.
 */
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEditor.PackageManager;
using UnityEditor.PackageManager.Requests;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public interface IHeliScriptTemplateDrawable 
    {
        void Draw();
        /// <summary>
        /// A default interface method: the template editor inherits this no-op, and the browser
        /// supplies its own reload.
        /// </summary>
        void FetchIfNeeded() { }
    }

    public class HeliScriptTemplateWindow : EditorWindow
    {
        private IHeliScriptTemplateDrawable _drawer;

        private string _version;
        private Texture2D _logoImage;
        private Texture2D _logoLightImage;

        [LocalizedMenuItem("SolvaZo/", "HeliScriptTemplateWindow_Menu", "", false, 30)]
        public static void ShowWindow()
        {
            string translation = TranslationDatabase.GetTranslation("HeliScriptTemplateWindow_Title");
            HeliScriptTemplateWindow window = GetWindow<HeliScriptTemplateWindow>(translation);
            window.titleContent = new GUIContent(translation);
            // Keeps the window at least 700 by 700.
            window.minSize = new Vector2(700, 700);
            window.Show();
        }


        private void OnEnable()
        {
            // OnEnable also runs after script reloads, so the window always returns to a fresh
            // browser then.
            ChangeHeliScriptDrawer();

            // 画像の設定
            string iconPath = PathManager.GetIconFolderPath;
            // LoadAssetAtPath returns null when no asset is at the path, and the footer then shows
            // an empty label in the logo's place.
            string logoPath = iconPath + "ALVERIX_logo.png";
            _logoImage = AssetDatabase.LoadAssetAtPath<Texture2D>(logoPath);
            string logoLightPath = iconPath + "ALVERIX_logo_light.png";
            _logoLightImage = AssetDatabase.LoadAssetAtPath<Texture2D>(logoLightPath);

            // Versionの取得
            UnityEditor.PackageManager.PackageInfo currentPackage = UnityEditor.PackageManager.PackageInfo.FindForAssembly(typeof(HeliScriptTemplateWindow).Assembly);
            // FindForAssembly returns null when the assembly isn't from a package, and the footer
            // then shows nothing after the colon.
            _version = currentPackage?.version;
        }

        private void OnGUI()
        {
            using (new EditorGUILayout.HorizontalScope())
            {
                _drawer.Draw();
            }
            // The flexible space pushes the footer to the bottom of the window.
            GUILayout.FlexibleSpace();
            DrawFooter();
        }

        private void OnFocus()
        {
            _drawer.FetchIfNeeded();
        }

        private void DrawFooter()
        {
            using (new EditorGUILayout.HorizontalScope(EditorStyles.toolbar))
            {
                // The dark (pro) skin uses _logoImage and the light skin uses _logoLightImage, at
                // a fixed 81 by 18 px.
                EditorGUILayout.LabelField(
                    new GUIContent(EditorGUIUtility.isProSkin ? _logoImage : _logoLightImage),
                    GUILayout.Height(18f), GUILayout.Width(81f)
                );
                GUILayout.Label("©ALVERIX All rights reserved.");
                GUILayout.FlexibleSpace();
                GUILayout.Label(TranslationDatabase.GetTranslation("ControlPanel_InstalledVersion") + ": " + _version);
            }
        }

        private void ChangeTemplateDrawer(string path)
        {
            var drawer = new HeliScriptTemplateCreateTemplateDrawer(path);
            // The handler is attached before Read, then the new editor replaces the browser as the
            // drawn view.
            drawer.OnRequestTemplateToHeliScript += ChangeHeliScriptDrawer;
            drawer.Read();

            _drawer = drawer;
        }

        private void ChangeHeliScriptDrawer()
        {
            // Each switch back builds a new browser, whose constructor reloads all templates.
            var drawer = new HeliScriptTemplateCreateHeliScriptDrawer(this);
            drawer.OnRequestHeliScriptToTemplate += ChangeTemplateDrawer;
            
            _drawer = drawer;
        }

    }
}
