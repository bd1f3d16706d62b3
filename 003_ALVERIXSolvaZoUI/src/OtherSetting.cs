/*
 * Builds the "Other" settings page, which has two sections: a popup for when the control panel
 * appears at startup, and a button that copies a gitignore template into the project root. The
 * constructor registers both draw methods as GUIActions, each with a keyword tag, and OnGUI draws
 * both inside one scroll view. The popup choice is a single integer kept in PlayerPrefs. OnEnable
 * reads it, DrawShowOption writes it whenever it changes, and OnDisable writes it again.
 */
using System;
using UnityEditor;
using UnityEngine;
using UnityEngine.SceneManagement;
using ALVERIX.SolvaZo.Core;
using System.IO;
using System.Runtime.InteropServices;

namespace ALVERIX.SolvaZo.UI
{
    public class OtherSetting : Setting
    {
        /// <summary>
        /// PlayerPrefs key that OnEnable, OnDisable and DrawShowOption all share; the value stored
        /// is the popup position.
        /// </summary>
        private static readonly string SHOW_OPTION = "SHOW_OPTION";

        /// <summary>
        /// Scroll offset kept between OnGUI calls so the view stays where the user left it.
        /// </summary>
        private Vector2 _scrollPosition;
        /// <summary>
        /// Position in the options array built by DrawShowOption: 0 Always, 1
        /// WhenNewVersionAvailable, 2 Never.
        /// </summary>
        private int _optionIndex;

        public OtherSetting()
        {
            Title = TranslationDatabase.GetTranslation("Setting_Other");
            Icon = AssetDatabase.LoadAssetAtPath<Texture2D>(PathManager.GetSettingIconsFolderPath + "icon_other_settings@2x.png");
            // The tag is a comma-separated keyword list in English and Japanese, paired with the
            // method that draws this section.
            GUIActions.Add(new GUIAction(
                "Other, Startup info, show, option, スタートアップ,その他,起動時,表示オプション",
                DrawShowOption
            ));
            GUIActions.Add(new GUIAction(
                "Other, gitignore",
                DrawGitignoreOption
            ));
        }
        
        public override void OnEnable()
        {
            // Falls back to 0, the first popup entry, when the key has never been saved.
            _optionIndex = PlayerPrefs.GetInt(SHOW_OPTION, 0);
        }

        public override void OnDisable()
        {
            // Persists the index again on disable, on top of the save already made when the popup
            // changed.
            PlayerPrefs.SetInt(SHOW_OPTION,_optionIndex);
            PlayerPrefs.Save();
        }

        public override void OnGUI()
        {
            using (var scrollView = new EditorGUILayout.ScrollViewScope(_scrollPosition))
            {
                // Writing the scope's position back is what keeps user scrolling from being lost
                // on the next frame.
                _scrollPosition = scrollView.scrollPosition;

                Label.Title(TranslationDatabase.GetTranslation("Setting_Other"));
                
                DrawShowOption();

                DrawGitignoreOption();
                
                EditorGUILayout.Space();
            }
        }

        private void DrawShowOption()
        {
            Label.Header1(TranslationDatabase.GetTranslation("Setting_Other_ShowOption"));
            
            // The order of this array fixes what each stored integer means, so reordering it
            // changes the meaning of values already saved.
            string[] options = {
                TranslationDatabase.GetTranslation("ControlPanel_ShowAtStartup_Always"),
                TranslationDatabase.GetTranslation("ControlPanel_ShowAtStartup_WhenNewVersionAvailable"),
                TranslationDatabase.GetTranslation("ControlPanel_ShowAtStartup_Never"),
            };
            
            EditorGUI.BeginChangeCheck();
            _optionIndex = EditorGUILayout.Popup(TranslationDatabase.GetTranslation("ControlPanel_ShowAtStartup"), _optionIndex, options);

            // True only when the popup reported a change this frame, so PlayerPrefs is not
            // rewritten on every repaint.
            if (EditorGUI.EndChangeCheck())
            {
                PlayerPrefs.SetInt(SHOW_OPTION, _optionIndex);
                PlayerPrefs.Save();
            }
        }

        private void DrawGitignoreOption()
        {
            Label.Header1(TranslationDatabase.GetTranslation("Setting_Other_GitIgnore"));
            if (GUILayout.Button(TranslationDatabase.GetTranslation("Setting_Other_GitIgnoreButton")))
            {
                // Application.dataPath ends in the Assets folder, so "Assets/" is stripped below
                // to move the output up to the project root. For example,
                // ".../Proj/Assets/.gitignore" becomes ".../Proj/.gitignore".
                string originalPath = Path.Combine(PathManager.GetTemplateFolderPath,"gitignore.txt");
                string outputPath = Path.Combine(Application.dataPath,".gitignore");
                originalPath = Path.Combine(Application.dataPath, originalPath);

                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    // On Windows, separators are turned into backslashes first so that the
                    // "Assets\\" pattern can match.
                    originalPath = originalPath.Replace("/", "\\");
                    outputPath = outputPath.Replace("/", "\\");
                    originalPath = originalPath.Replace("Assets\\", "");
                    outputPath = outputPath.Replace("Assets\\", "");
                }
                else
                {
                    originalPath = originalPath.Replace("Assets/", "");
                    outputPath = outputPath.Replace("Assets/", "");
                }

                try
                {
                    // The true argument overwrites any .gitignore already at the output path.
                    File.Copy(originalPath, outputPath, true);
                    EditorUtility.DisplayDialog("",TranslationDatabase.GetTranslation("Setting_Other_GetIgnoreSuccess"),"OK");
                    
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    {
                        // The "/select," argument makes Explorer open the folder with the new file
                        // highlighted.
                        System.Diagnostics.Process.Start("explorer.exe", "/select," + outputPath);
                    }
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                    {
                        // On macOS the file name is cut from the path so that "open" receives the
                        // containing folder.
                        outputPath = outputPath.Replace(".gitignore", "");
                        System.Diagnostics.Process.Start("open", outputPath);
                    }
                }
                catch
                {
                    // Any exception from the copy, the dialog or the process launch lands here. A
                    // launch failure after a successful copy therefore shows this error dialog
                    // after the success one.
                    EditorUtility.DisplayDialog("Error", TranslationDatabase.GetTranslation("Setting_Other_GitIgnoreError"),"OK");
                }
            }
        }
    }
}
