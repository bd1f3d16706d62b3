/*
 * Writes a settings file and a queue file as indented JSON into the compressor folder, then starts
 * the platform's compressor executable from that same folder. The queue turns each
 * CompressorTarget into either a single-file entry or a group entry, according to its isGroup
 * flag. Both files are fully written before the process starts, so the executable finds them on
 * launch. Run returns right after Start and does not wait for the process to exit. On the macOS
 * editor only, the process's output and error lines go to the Unity console as they arrive.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEngine;
using Process = System.Diagnostics.Process;

namespace ALVERIX.SolvaZo.UI
{
    public static class ComplexCompressor
    {
        public static void Run(IEnumerable<CompressorTarget> targets)
        {
            // The settings file only carries the fixed list of batch types and is rewritten in
            // full on every run.
            File.WriteAllText(PathManager.ToFullPath(PathManager.GetHeoComplexCompressorFolderPath, Predefined.SettingsFilename),
                JsonConvert.SerializeObject(new SettingsDto()
                {
                    batchTypes = Predefined.PossibleBatchTypes
                }, Formatting.Indented));
            
            // Json.NET writes each list entry with its runtime type's fields, so group entries
            // carry group_name, export_path and files next to is_group.
            File.WriteAllText(PathManager.ToFullPath(PathManager.GetHeoComplexCompressorFolderPath, Predefined.QueueFilename),
                JsonConvert.SerializeObject(targets.Select<CompressorTarget, CompressibleDto>(target =>
                {
                    // A single target sends only its path; any groupName, exportPath or files it
                    // still holds are dropped.
                    if (!target.isGroup)
                    {
                        return new SingleFileDto()
                        {
                            isGroup = false,
                            file = target.path
                        };
                    }

                    // A group entry sends its files list as is, including empty or missing paths;
                    // nothing here checks them.
                    return new FileGroupDto()
                    {
                        isGroup = true,
                        groupName = target.groupName,
                        exportPath = target.exportPath,
                        files = target.files
                    };
                }).ToList(), Formatting.Indented));
                
            // The indexer throws KeyNotFoundException on platforms other than the Windows and
            // macOS editors, after both JSON files have already been written.
            var processInfo = new ProcessStartInfo
            {
                FileName = PathManager.ToFullPath(PathManager.GetHeoComplexCompressorFolderPath, Predefined.MainExecutableNameByOS[Application.platform]),
                WorkingDirectory = PathManager.ToFullPath(PathManager.GetHeoComplexCompressorFolderPath, null),
            };

            if (Application.platform == RuntimePlatform.OSXEditor)
            {
                // .NET only allows redirection when UseShellExecute is false.
                processInfo.UseShellExecute = false;
                processInfo.RedirectStandardOutput = true;
                processInfo.RedirectStandardError = true;
            }

            var process = new Process { StartInfo = processInfo };

            if (Application.platform == RuntimePlatform.OSXEditor)
            {
                // A null Data marks the end of the stream, and the check also skips blank lines
                // before they reach the console.
                process.OutputDataReceived += (sender, e) => { if (!string.IsNullOrEmpty(e.Data)) UnityEngine.Debug.Log(e.Data); };
                process.ErrorDataReceived += (sender, e) => { if (!string.IsNullOrEmpty(e.Data)) UnityEngine.Debug.LogError(e.Data); };
            }
            
            process.Start();

            if (Application.platform == RuntimePlatform.OSXEditor)
            {
                // Asynchronous reads may only begin after Start, and the handlers above must be
                // attached before these calls.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }
        }

        private static class Predefined
        {
            public const string SettingsFilename = "settings.json";
            public const string QueueFilename = "queue.json";
            
            /// <summary>
            /// The expression body builds a new dictionary on every access. On macOS the executable
            /// sits inside the app bundle, for example main.app/Contents/MacOS/main with '/' as the
            /// separator.
            /// </summary>
            public static Dictionary<RuntimePlatform, string> MainExecutableNameByOS => new()
            {
                {RuntimePlatform.WindowsEditor, $"main.exe"},
                {RuntimePlatform.OSXEditor, string.Join(Path.DirectorySeparatorChar.ToString(), "main.app", "Contents", "MacOS", "main")},
            };
            
            /// <summary>
            /// These are written as batch_types in the settings file on every run.
            /// </summary>
            public static readonly List<string> PossibleBatchTypes = new()
            {
                "astc", "dxt", "etc2", "pvrtc"
            };
        }
    }
    
    /// <summary>
    /// When isGroup is false only path is used; when it is true groupName, exportPath and files are
    /// used. All strings start empty and files starts as an empty list, so none is null by default.
    /// </summary>
    [Serializable]
    public class CompressorTarget
    {
        public bool isGroup;
        public string path = string.Empty;
        public string groupName = string.Empty;
        public string exportPath = string.Empty;
        public List<string> files = new List<string>();
    }
}
