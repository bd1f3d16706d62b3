/*
 * Lets the user pick the SDK language from a popup limited to English and Japanese, and applies
 * the choice at once. OnEnable builds two parallel arrays, the languages and their display names,
 * and loads a window manager asset. DrawSDKLanguageSetting reads the current language from
 * TranslationSettings.instance. When the choice changes, it rebuilds the localized menu items and
 * reopens windows.
 */
using System;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class LanguageSetting : Setting
    {
        private TranslationSettings _settings;
        /// <summary>
        /// Entry i of _allowedLanguages is shown as _displayLanguages[i], so both arrays must keep
        /// the same order and length.
        /// </summary>
        private SystemLanguage[] _allowedLanguages;
        private string[] _displayLanguages;
        private Vector2 _scrollPosition = Vector2.zero;
        private EditorWindowManager editorWindowManager;

        public LanguageSetting()
        {
            Title = TranslationDatabase.GetTranslation("General_LanguageSetting_Title");
            Icon = AssetDatabase.LoadAssetAtPath<Texture2D>(PathManager.GetSettingIconsFolderPath + "icon_language@2x.png");
            GUIActions.Add(new GUIAction("language, 言語, SDK, English, 英語, Japanese, 日本語", DrawSDKLanguageSetting));
        }

        public override void OnEnable()
        {
            _allowedLanguages = new[]
            {
                SystemLanguage.English,
                SystemLanguage.Japanese,
            };

            _displayLanguages = new[]
            {
                "English",
                "日本語",
            };

            // This is null if the asset is not at this path, and the reopen step checks for that.
            editorWindowManager = AssetDatabase.LoadAssetAtPath<EditorWindowManager>(PathManager.GetEditorWindowManagerFolderPath + "EditorWindowManager.asset");
        }
        public override void OnDisable() { }
        public override void OnGUI()
        {
            using (var scrollScope = new EditorGUILayout.ScrollViewScope(_scrollPosition))
            {
                _scrollPosition = scrollScope.scrollPosition;

                Label.Title(TranslationDatabase.GetTranslation("General_LanguageSetting_Title"));
                DrawSDKLanguageSetting();
                EditorGUILayout.Space();
            }
        }

        public void DrawSDKLanguageSetting()
        {
            Label.Header1(TranslationDatabase.GetTranslation("Setting_SDKLanguageSetting"));

            _settings = TranslationSettings.instance;

            if (_settings != null)
            {
                var serializedSettings = new SerializedObject(_settings);
                serializedSettings.Update();

                // If the current language is not in the list, IndexOf gives -1 and the popup shows
                // no selection. Unless the user picks an entry, index stays -1 and no change runs.
                var index = Array.IndexOf(_allowedLanguages, _settings.Language);

                var selected = index;
                index = EditorGUILayout.Popup(TranslationDatabase.GetTranslation("General_LanguageSetting_Title"), index, _displayLanguages);

                if (selected != index)
                {
                    // Menu items are removed before the language changes and rebuilt after it, so
                    // they are recreated in the new language.
                    LocalizedMenuItemsLoader.RemoveAll();
                    _settings.SetLanguage(_allowedLanguages[index]);
                    LocalizedMenuItemsLoader.InitializeCustomMenuItemsAtLoggedInState();
                    if (editorWindowManager != null)
                        editorWindowManager.UpdateWindowStatusAndReopen();
                }

                serializedSettings.ApplyModifiedProperties();
            }
        }
    }
}
