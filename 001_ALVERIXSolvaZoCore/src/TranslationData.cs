/*
 * One asset per language that holds key and text pairs built from CSV rows. GetTranslation scans
 * the list in order, so the first matching key wins. An unknown key returns the non-empty text "No
 * Translation Data (key)" instead of an empty string. CreateLangAsset builds the asset and saves
 * it under the translation folder as the language name plus ".asset".
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
    public class TranslationData : ScriptableObject
    {
        public SystemLanguage Language;
        public List<TranslationItem> TranslationItems;

        /// <summary>
        /// Static list shared by all instances.
        /// </summary>
        public static List<string[]> csvDatas = new List<string[]>();
        private readonly Dictionary<string, TranslationItem> items_dict = new Dictionary<string, TranslationItem>();

        public string GetTranslation(string item_name)
        {
            foreach (var item in TranslationItems)
            {
                if (item.Item == item_name) return item.Text;
            }
            // Non-empty, so callers that only fall back on empty text keep this placeholder.
            return "No Translation Data (" + item_name + ")";
        }

        public void Refresh()
        {
            items_dict.Clear();
        }

        public void InputLanguage(SystemLanguage Language)
        {
            this.Language = Language;
        }

        /// <summary>
        /// Replaces any existing items; each row needs at least two elements, and extra elements
        /// are ignored.
        /// </summary>
        public void InputDataset(List<string[]> dataset)
        {
            TranslationItems = new List<TranslationItem>();

            foreach (var data in dataset)
            {
                var item = new TranslationItem();
                item.Item = data[0];
                item.Text = data[1];
                TranslationItems.Add(item);
            }
        }

        public static void CreateLangAsset(SystemLanguage language, List<string[]> dataset)
        {
            var so = CreateInstance<TranslationData>();
            so.InputLanguage(language);
            so.InputDataset(dataset);

            // Plain concatenation, so the folder path must end with a separator; English gives
            // "...English.asset".
            AssetDatabase.CreateAsset(so, PathManager.GetTranslationFolderPath + language.ToString() + ".asset");
        }
    }
}
