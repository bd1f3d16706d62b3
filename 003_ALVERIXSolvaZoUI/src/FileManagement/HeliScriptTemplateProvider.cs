/*
 * Reads every .hs file from the package's template folder and then the project's, keeps those
 * whose first line parses as a "//"-prefixed JSON header, and wraps each as a HeliScriptTemplate
 * whose body is the whole text. Save writes such a header line followed by the body into the
 * project folder, so a saved template is found again by the next collection. Both methods share
 * the Header shape and the prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;

namespace ALVERIX.SolvaZo.FileManagement
{
    /// <summary>
    /// Saves and finds HeliScript templates. A template is a .hs file in TemplateFolder whose
    /// first line is a header comment, "//" followed by JSON {"tags": [...], "summary": "..."},
    /// and whose other lines are the script. The package's own templates are listed first.
    /// </summary>
    public static class HeliScriptTemplateProvider
    {
        private const string TemplateFolder = "Assets/HeliScriptTemplates";
        /// <summary>
        /// Joined by plain concatenation, so no separator is added between the base path and
        /// "HeliScript".
        /// </summary>
        private static readonly string ShippedTemplateFolder = PathManager.GetTemplateFolderPath + "HeliScript";
        private const string HeaderPrefix = "//";

        /// <summary>
        /// The field names match the JSON keys "tags" and "summary". A key missing from the header
        /// keeps the initializer's default, but an explicit JSON null sets the field to null.
        /// </summary>
        private class Header
        {
            public string[] tags = new string[0];
            public string summary = "";
        }

        public static HeliScriptTemplate[] CollectAllHeliScriptTemplates()
        {
            var templates = new List<HeliScriptTemplate>();
            // Folders that do not exist are skipped, and the shipped folder comes first, so its
            // templates precede the project's.
            var folders = new[] { ShippedTemplateFolder, TemplateFolder }.Where(Directory.Exists);
            // The ordinal sort keeps the order independent of culture within each folder; for
            // example "B.hs" sorts before "a.hs".
            foreach (var path in folders.SelectMany(f => Directory.GetFiles(f, "*.hs").OrderBy(x => x, StringComparer.Ordinal)))
            {
                var body = File.ReadAllText(path);
                // Splits on CRLF or LF, and [0] is the whole text when there is no newline. An
                // empty file yields "", which fails the prefix check.
                var firstLine = body.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)[0];
                Header header = null;
                if (firstLine.StartsWith(HeaderPrefix))
                {
                    try
                    {
                        // For example, `//{"tags":["ui"],"summary":"x"}` gives tags ["ui"] and
                        // summary "x". An ordinary comment such as "// note" throws a
                        // JsonException and leaves header null, and "//null" also deserializes to
                        // null.
                        header = JsonConvert.DeserializeObject<Header>(firstLine.Substring(HeaderPrefix.Length));
                    }
                    catch (JsonException)
                    {
                    }
                }
                // A file without a readable header is no template.
                if (header == null) continue;
                // Backslashes become forward slashes, and null tags or summary from the header are
                // replaced by empty values.
                templates.Add(new HeliScriptTemplate(path.Replace('\\', '/'), header.tags ?? new string[0], header.summary ?? "", body));
            }
            return templates.ToArray();
        }

        public static void Save(string fileName, string[] tags, string summary, string body)
        {
            // A no-op when the folder already exists.
            Directory.CreateDirectory(TemplateFolder);
            var header = new Header
            {
                tags = tags.Where(x => !string.IsNullOrEmpty(x)).ToArray(),
                summary = summary ?? "",
            };
            var path = Path.Combine(TemplateFolder, fileName + ".hs");
            // Overwrites any template with the same file name. The collection splits on both CRLF
            // and LF, so the header is read back whatever Environment.NewLine is.
            File.WriteAllText(path, HeaderPrefix + JsonConvert.SerializeObject(header) + Environment.NewLine + body);
            // Makes the editor import the new or changed file.
            AssetDatabase.Refresh();
        }
    }
}
