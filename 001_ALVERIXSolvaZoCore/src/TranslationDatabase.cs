/*
 * Loads TranslationData assets into a per-language cache and resolves keys against it. The cache
 * is reloaded only when the default language is missing from it. A lookup tries the current
 * language, then the default language, then the key itself. createLangAsset splits a CSV into one
 * asset per language column.
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using System.IO;
using System;

namespace ALVERIX.SolvaZo.Core
{
    
    public static class TranslationDatabase
    {
        /// <summary>
        /// Filled with Add, so two assets with the same Language make UpdateDatabase throw.
        /// </summary>
        private static readonly Dictionary<SystemLanguage, TranslationData> languages = new Dictionary<SystemLanguage, TranslationData>();

        public static void UpdateDatabase()
        {
            languages.Clear();
            // Searches subfolders too, so every TranslationData asset under the folder is loaded.
            var assets = Directory.GetFiles(PathManager.GetTranslationFolderPath, "*.asset", SearchOption.AllDirectories);
            foreach (var path in assets)
            {
                var asset = AssetDatabase.LoadAssetAtPath<TranslationData>(path);
                if (asset != null)
                {
                    asset.Refresh();
                    languages.Add(asset.Language, asset);
                }
            }
        }

        public static string GetTranslation(string item_name)
        {
            var text = "";
            // Reloads only when English, the default, is absent, so assets added later are not
            // seen until UpdateDatabase runs again.
            if (languages.ContainsKey(TranslationSettings.DefaultLanguage) == false) UpdateDatabase();

            var lang = TranslationSettings.instance.Language;
            if (languages.TryGetValue(lang, out var data))
            {
                text = data.GetTranslation(item_name);
            }

            // An unknown key returns a non-empty placeholder, so this fallback runs only when the
            // stored text itself is empty.
            if (string.IsNullOrEmpty(text))
            {
                // Throws KeyNotFoundException if there is still no asset for the default language
                // after the reload.
                text = languages[TranslationSettings.DefaultLanguage].GetTranslation(item_name);
            }

            // Unescaping happens here only; GetSpecificTranslation returns the raw text.
            text = OverwriteEscapeCharacters(text);

            if (string.IsNullOrEmpty(text))
            {
                text = item_name.ToString();
                Debug.LogWarning($"The term \"{item_name}\" has no translations!");
            }

            return text;
        }

        public static string OverwriteEscapeCharacters(string text)
        {
            // Order matters: "\\\\" collapses to "\\" before "\\n" is handled, so the characters
            // backslash, backslash, n become a single newline.
            return text.Replace("\\'", "\'")
                       .Replace("\\\"", "\"")
                       .Replace("\\\\", "\\")
                       .Replace("\\0", "\0")
                       .Replace("\\a", "\a")
                       .Replace("\\b", "\b")
                       .Replace("\\f", "\f")
                       .Replace("\\n", "\n")
                       .Replace("\\r", "\r")
                       .Replace("\\t", "\t")
                       .Replace("\\v", "\v");
        }

        /// <summary>
        /// Same fallback chain, but for an explicit language and without unescaping.
        /// </summary>
        public static string GetSpecificTranslation(string item_name, SystemLanguage lang)
        {
            var text = "";

            if (languages.ContainsKey(TranslationSettings.DefaultLanguage) == false) UpdateDatabase();

            if (languages.TryGetValue(lang, out var data))
            {
                text = data.GetTranslation(item_name);
            }

            if (string.IsNullOrEmpty(text))
            {
                text = languages[TranslationSettings.DefaultLanguage].GetTranslation(item_name);
            }

            if (string.IsNullOrEmpty(text))
            {
                text = item_name.ToString();
                Debug.LogWarning($"The term \"{item_name}\" has no translations!");
            }

            return text;
        }

        public static SystemLanguage GetLanguage()
        {
            return TranslationSettings.instance.Language;
        }

        public static void createLangAsset(TextAsset importedCSV)
        {
            // Naive CSV parsing: quoted commas are not supported. Row 0 is the header, with a key
            // column followed by one column per language. Blank lines, such as the one left by a
            // trailing newline, are skipped.
            var lines = importedCSV.text.Split('\n');
            var csvDatas = new List<string[]>();
            for (int i = 0; i < lines.Length; i++)
            {
                if (string.IsNullOrWhiteSpace(lines[i])) continue;
                var splits = lines[i].Split(',');
                csvDatas.Add(splits);
            }

            var dataset = new List<string[]>();

            // Column 0 holds the keys and each later column is one language, named by a
            // SystemLanguage value; Enum.Parse throws on any other name.
            for (int i = 1; i < csvDatas[0].Length; i++)
            {
                var language = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), csvDatas[0][i].Replace("\r", ""));
                for (int j = 1; j < csvDatas.Count; j++)
                {
                    // Rebuilds the pair as "key,text" and splits it again. For the row
                    // "Hello,Hello,こんにちは" at column 2 this gives ["Hello","こんにちは"]; a row with
                    // fewer columns throws.
                    var d = csvDatas[j][0] + "," + csvDatas[j][i].Replace("\r", "");
                    var splitd = d.Split(',');
                    dataset.Add(splitd);
                }

                // InputDataset copies the rows into a new list, so clearing the shared dataset
                // afterwards is harmless.
                TranslationData.CreateLangAsset(language, dataset);
                dataset.Clear();
            }
        }
    }
}
