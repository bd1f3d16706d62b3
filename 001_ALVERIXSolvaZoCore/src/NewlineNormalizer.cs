// NewlineNormalizer.cs
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
    public static class NewlineNormalizer
    {
        /// <summary>
        /// NormalizeAll compares these with each file's extension case-insensitively, so ".CSV"
        /// also matches.
        /// </summary>
        public static readonly string[] DefaultExtensions = { ".csv", ".txt", ".javascript", ".json", ".hs" };
        public static void NormalizeAllToLf()
        {
            // Walks every file under the project's Assets folder and converts mixed files to LF.
            // The refresh afterwards lets the editor pick up the rewritten files.
            NormalizeAll(Application.dataPath, DefaultExtensions, toCrlf: false);
            AssetDatabase.Refresh();
            EditorUtility.DisplayDialog("Normalize Newlines", "改行コードの統一（LF）が完了しました。", "OK");
        }

        public static void NormalizeAll(string rootPath, string[] extensions, bool toCrlf)
        {
            // The full list is collected before the loop so the progress bar knows the total.
            var files = Directory.EnumerateFiles(rootPath, "*.*", SearchOption.AllDirectories)
                                .Where(f => extensions.Contains(Path.GetExtension(f), System.StringComparer.OrdinalIgnoreCase))
                                .ToArray();

            for (int i = 0; i < files.Length; i++)
            {
                NormalizeFileIfMixed(files[i], toCrlf);
                // The bar updates after each file, so with 4 files it reads 0.25, 0.5, 0.75 and
                // then 1.0.
                EditorUtility.DisplayProgressBar("Normalize Newlines", $"Processing: {Path.GetFileName(files[i])} ({i + 1}/{files.Length})", (float)(i + 1) / files.Length);
            }

            EditorUtility.ClearProgressBar();
        }

        /// <summary>
        /// Returns true only when the file was rewritten. Files using only CRLF or only LF are left
        /// as they are, whatever toCrlf asks for. The optional extension filter uses a plain
        /// Contains, so it matches case-sensitively.
        /// </summary>
        public static bool NormalizeFileIfMixed(string filePath, bool toCrlf, string[] extentions = null)
        {
            // Check if the file has mixed line endings
            Debug.Log("Check LF : " + filePath);
            if (extentions is not null)
            {
                var fileInfo = new FileInfo(filePath);
                if (!extentions.Contains(fileInfo.Extension))
                {
                    return false; // Skip files that don't match the specified extensions
                }
            }

            if (!HasMixedNewlines(filePath))
            {
                return false;
            }

            NormalizeFile(filePath, toCrlf);

            return true;
        }

        /// <summary>
        /// CRLF is replaced before lone CR; in the other order, "a\r\nb" would become "a\n\nb" and
        /// gain a blank line. No CR is left after that step, so the LF-to-CRLF pass cannot produce
        /// "\r\r\n".
        /// </summary>
        public static void NormalizeFile(string filePath, bool toCrlf)
        {
            // ファイルを UTF-8 で読み込み（BOM対策）
            var text = File.ReadAllText(filePath, Encoding.UTF8);

            // すべて CRLF / CR → LF に統一
            text = text.Replace("\r\n", "\n").Replace("\r", "\n");

            // CRLFを要求された場合だけ LF→CRLF
            if (toCrlf) text = text.Replace("\n", "\r\n");

            // UTF-8（BOMあり）で書き戻し
            File.WriteAllText(filePath, text, new UTF8Encoding(encoderShouldEmitUTF8Identifier: true));
        }

        /// <summary>
        /// "a\r\nb\nc" gives one CRLF and one lone LF, so it counts as mixed. Lone CR is not
        /// counted, so a file mixing only CR and LF returns false.
        /// </summary>
        public static bool HasMixedNewlines(string filePath)
        {
            var text = File.ReadAllText(filePath, Encoding.UTF8);
            int crlf = Regex.Matches(text, "\r\n").Count;
            // LF単体 = CRLF の \n を除いた数
            int lfSingle = Regex.Matches(text, @"(?<!\r)\n").Count;
            return crlf > 0 && lfSingle > 0;
        }
    }
}
