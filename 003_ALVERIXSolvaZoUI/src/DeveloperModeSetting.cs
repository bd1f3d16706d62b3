/*
 * Turns a developer mode on or off by adding or removing the DeveloperMode scripting define
 * symbol, requesting a script recompile, and recording the choice in PlayerPrefs. OnEnable reads
 * the recorded flag. OnGUI enables only the button that would change the current state.
 */
using ALVERIX.SolvaZo;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEditor.Compilation;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class DeveloperModeSetting : Setting
    {
        private const string VKETCLOUD_DEVELOPER_MODE = "VKETCLOUD_DEVELOPER_MODE";
        /// <summary>
        /// The flag is static, so all instances share it. Its value comes from PlayerPrefs, not
        /// from the define list itself.
        /// </summary>
        private static bool _isDeveloperMode;
        private Vector2 _scrollPosition = Vector2.zero;

        public DeveloperModeSetting()
        {
            Title = TranslationDatabase.GetTranslation("HEOPreferences_DeveloperMode");
            Icon = EditorGUIUtility.IconContent("console.infoicon").image as Texture2D;
        }

        public override void OnEnable()
        {
            _isDeveloperMode = GetBool(VKETCLOUD_DEVELOPER_MODE);
        }

        public override void OnDisable()
        {
        }

        public override void OnGUI()
        {
            using (var scrollScope = new EditorGUILayout.ScrollViewScope(_scrollPosition))
            {
                _scrollPosition = scrollScope.scrollPosition;
                Label.Title(TranslationDatabase.GetTranslation("HEOPreferences_DeveloperMode"));
                Label.Header1(TranslationDatabase.GetTranslation("HEOPreferences_DeveloperMode"));
                using (new EditorGUILayout.HorizontalScope())
                {
                    // On is disabled while the mode is already on, so it cannot be pressed twice.
                    // The Off group below uses the opposite condition.
                    EditorGUI.BeginDisabledGroup(_isDeveloperMode);
                    if (GUILayout.Button(TranslationDatabase.GetTranslation("HEOPreferences_DeveloperMode_On")))
                    {
                        _isDeveloperMode = true;
                        // Adds the symbol DeveloperMode to the define list of the selected group.
                        // Other build target groups are not changed.
                        CreateSymbol.AddSymbol("DeveloperMode");
                        // A recompile is requested so that code depending on the symbol picks up
                        // the change. The flag is saved only after the request.
                        CompilationPipeline.RequestScriptCompilation();
                        SetBool(VKETCLOUD_DEVELOPER_MODE, _isDeveloperMode);
                    }
                    EditorGUI.EndDisabledGroup();
                    EditorGUI.BeginDisabledGroup(!_isDeveloperMode);
                    if (GUILayout.Button(TranslationDatabase.GetTranslation("HEOPreferences_DeveloperMode_Off")))
                    {
                        _isDeveloperMode = false;
                        // Removes the symbol DeveloperMode from the define list of the selected group.
                        CreateSymbol.RemoveSymbol("DeveloperMode");
                        CompilationPipeline.RequestScriptCompilation();
                        SetBool(VKETCLOUD_DEVELOPER_MODE, _isDeveloperMode);
                    }
                    EditorGUI.EndDisabledGroup();
                }
                EditorGUILayout.Space();
            }
        }

        /// <summary>
        /// Uses the same encoding as BuildSetting.SetBool: 1 for true, 0 for false, saved at once.
        /// </summary>
        public static void SetBool(string key, bool state)
        {
            PlayerPrefs.SetInt(key, state ? 1 : 0);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Only a stored 1 reads as true; defaultValue applies only when the key is missing.
        /// </summary>
        public static bool GetBool(string key, bool defaultValue = false)
        {
            var value = defaultValue ? 1 : 0;
            return PlayerPrefs.GetInt(key, value) == 1;
        }
    }
}
