/*
 * A settings asset named Settings.asset in the translation folder, created the first time it is
 * requested. The chosen language is kept per user in EditorPrefs, and every read of instance
 * overwrites the asset's Language with that stored value. SetLanguage saves the change to both
 * places and raises LanguageChanged, which the menus and dialogs listen to.
 */
using UnityEditor;
using UnityEngine;
using System.IO;

namespace ALVERIX.SolvaZo.Core
{
    public class TranslationSettings : ScriptableObject
    {
        /// <summary>
        /// Fallback for an unset preference and the language the database falls back to.
        /// </summary>
        internal static readonly SystemLanguage DefaultLanguage = SystemLanguage.English;
        
        public SystemLanguage Language = DefaultLanguage;
        [SerializeField]
        public TextAsset TranslationCSV;

        private const string LanguagePrefKey = "SolvaZo_TranslationSettings_Language";

        public delegate void LanguageChangedDelegate();
        public static event LanguageChangedDelegate LanguageChanged;

        public static string SettingsPath => Path.Combine(PathManager.GetTranslationFolderPath, "Settings.asset");


        /// <summary>
        /// Each access reloads the asset and resets Language from EditorPrefs, so a Language
        /// assigned directly without SetLanguage is lost on the next read.
        /// </summary>
        public static TranslationSettings instance
        {
            get
            {

                var tmp = AssetDatabase.LoadAssetAtPath<TranslationSettings>(SettingsPath);
                
                if (tmp != null)
                {
                    tmp.Language = GetSavedLanguage();
                    return tmp;
                }


                // The asset is created with English, and only the in-memory copy is then set from
                // the preference.
                tmp = ScriptableObject.CreateInstance<TranslationSettings>();
                tmp.Language = SystemLanguage.English;

                AssetDatabase.CreateAsset(tmp, SettingsPath);

                tmp.Language = GetSavedLanguage();
                return tmp;
            }
        }

        /// <summary>
        /// Regenerates one TranslationData asset per language column of TranslationCSV.
        /// </summary>
        public void Update()
        {
            TranslationDatabase.createLangAsset(TranslationCSV);
        }

        public void SetLanguage(SystemLanguage newLanguage)
        {
            // Setting the same language does nothing: nothing is saved and no event fires.
            if (Language != newLanguage)
            {
                Language = newLanguage;
                EditorUtility.SetDirty(this);
                AssetDatabase.SaveAssets();
                SaveLanguageSetting(newLanguage);

                OnLanguageChanged();
            }
        }

        private static void SaveLanguageSetting(SystemLanguage language)
        {
            EditorPrefs.SetInt(LanguagePrefKey, (int)language);
        }

        private static SystemLanguage GetSavedLanguage()
        {
            // Returns English when the preference has never been saved.
            return (SystemLanguage)EditorPrefs.GetInt(LanguagePrefKey, (int)DefaultLanguage);
        }

        private void OnLanguageChanged()
        {
            LanguageChanged?.Invoke();
        }
    }
}
