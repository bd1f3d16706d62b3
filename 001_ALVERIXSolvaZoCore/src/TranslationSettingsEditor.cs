/*
 * A Preferences page that shows a language popup and, below it, the inspector for the settings
 * asset. Changing the popup removes the localized menu items, applies the language through
 * SetLanguage, and rebuilds the logged-in menus. OnActivate creates the cached inspector that
 * OnGUI draws on each repaint.
 */
using ALVERIX.SolvaZo.Core;
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;

namespace ALVERIX.SolvaZo.Core
{
    public class TranslationSettingsEditor : SettingsProvider
    {
        UnityEditor.Editor prevEditor;

        [SettingsProvider]
        public static SettingsProvider CreateLanguageProvider()
        {
            // User scope with search keywords, so the page appears under Preferences and can be
            // found by "SolvaZo" or "Language".
            return new TranslationSettingsEditor
            (
                "Preferences/DalnevikCloud SDK/Language", SettingsScope.User,
                new HashSet<string>(new[] { "SolvaZo", "Language" })
            );
        }

        public TranslationSettingsEditor(string path, SettingsScope scopes, IEnumerable<string> keywords) : base(path, scopes, keywords) { }

        public override void OnGUI(string searchContext)
        {
            var settings = TranslationSettings.instance;
            var so = new SerializedObject(settings);
            so.Update();

            // Parallel arrays: index i of the names labels index i of the languages.
            var systemLanguages = new[] { SystemLanguage.English, SystemLanguage.Japanese };
            var languageNames = new[] { "English", "日本語" };

            // A language outside the two gives -1, so the popup starts with nothing selected.
            var languageIndex = System.Array.IndexOf(systemLanguages, settings.Language);
            var prevIndex = languageIndex;
            languageIndex = EditorGUILayout.Popup
            (
                TranslationDatabase.GetTranslation("General_LanguageSetting_Title"),
                languageIndex, languageNames
            );

            // Menus are rebuilt only when the user actually picks a different entry.
            if (prevIndex != languageIndex)
            {
                // Existing items are removed before the language switches and rebuilt after it.
                LocalizedMenuItemsLoader.RemoveAll();
                // 言語設定が変更された場合、TranslationSettings の言語を更新
                settings.SetLanguage(systemLanguages[languageIndex]);
                LocalizedMenuItemsLoader.InitializeCustomMenuItemsAtLoggedInState();
            }

            // Null until OnActivate has run.
            if (prevEditor != null)
            {
                prevEditor.OnInspectorGUI();
            }

            so.ApplyModifiedProperties();
        }

        public override void OnActivate(string searchContext, VisualElement rootElement)
        {
            var settings = TranslationSettings.instance;
            settings.hideFlags = HideFlags.HideInHierarchy | HideFlags.DontSave;
            // Reuses prevEditor when it already edits this object, otherwise creates the custom
            // TranslationSettingsInspector.
            UnityEditor.Editor.CreateCachedEditor(settings, null, ref prevEditor);
        }
    }
}
