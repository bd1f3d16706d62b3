using System.Collections.Generic;
using System.Linq;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.UI;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.DebugLog
{
    /// <summary>
    /// Collects the editor's logs (Application.logMessageReceived, from start-up on) and, on
    /// KnownLogsMessageReceived, checks the project for the known errors that stop a build: no
    /// world setting in the scene, and crunch-compressed textures, which cannot be converted.
    /// </summary>
    [InitializeOnLoad]
    public class LogManager
    {
        private static readonly List<LogEntry> s_editorLogs = new List<LogEntry>();

        static LogManager()
        {
            Application.logMessageReceived += (condition, stackTrace, type) =>
            {
                lock (s_editorLogs)
                {
                    s_editorLogs.Add(new LogEntry { LogType = type, LogGroup = LogGroup.Editor, Message = condition, StackTrace = stackTrace });
                }
            };
        }

        private readonly List<LogEntry> _knownLogs = new List<LogEntry>();

        /// <summary>
        /// The known errors found by the last check, then the editor's logs.
        /// </summary>
        public List<LogEntry> Logs
        {
            get
            {
                lock (s_editorLogs)
                {
                    return _knownLogs.Concat(s_editorLogs).ToList();
                }
            }
        }

        /// <summary>
        /// Starts the editor's log afresh, as the build's and the import's checks do, so that only
        /// the known errors and what is logged after count.
        /// </summary>
        public static void ClearEditorLogs()
        {
            lock (s_editorLogs) s_editorLogs.Clear();
        }

        /// <summary>
        /// Checks again for the known errors; the editor's logs stay.
        /// </summary>
        public void KnownLogsMessageReceived()
        {
            _knownLogs.Clear();

            if (UnityEngine.Object.FindObjectOfType<ALVERIX.SolvaZo.Builder.DalnevikCloudSetting>() == null)
            {
                _knownLogs.Add(new LogEntry
                {
                    LogType = LogType.Error,
                    LogGroup = LogGroup.Known,
                    Message = TranslationDatabase.GetTranslation("AddEssentialScene_Title") + ": DalnevikCloudSetting",
                    DialogContext = new ErrorDialogContext("SolvaZo",
                        TranslationDatabase.GetTranslation("AddEssentialScene_Title") + "?",
                        EssentialObjectsGenerator.Execution),
                });
            }

            var crunched = AssetDatabase.FindAssets("t:Texture2D", new[] { "Assets" })
                .Select(AssetDatabase.GUIDToAssetPath)
                .Where(path => AssetImporter.GetAtPath(path) is TextureImporter importer && importer.crunchedCompression)
                .ToList();
            foreach (var path in crunched)
            {
                _knownLogs.Add(new LogEntry
                {
                    LogType = LogType.Error,
                    LogGroup = LogGroup.Known,
                    Message = TranslationDatabase.GetTranslation("DebugLogSystem_CrunchCompression") + " " + path,
                    DialogContext = new ErrorDialogContext("SolvaZo",
                        TranslationDatabase.GetTranslation("DebugLogSystem_CrunchCompression"),
                        () =>
                        {
                            var importer = (TextureImporter)AssetImporter.GetAtPath(path);
                            importer.crunchedCompression = false;
                            importer.SaveAndReimport();
                        }),
                });
            }
        }
    }
}
