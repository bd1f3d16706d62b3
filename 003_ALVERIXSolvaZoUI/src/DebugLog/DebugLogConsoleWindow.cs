/*
 * An editor window drawn entirely in OnGUI, which reruns on every GUI event. It shows option
 * toggles, optional scene stats, then a scrollable list built from the shared LogManager's Logs.
 * Clicking a line stores it in _selected for the stack trace pane. A fix button runs the entry's
 * resolver, then checks again for known errors, so a fixed one drops off the list.
 */
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.Pipeline;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.DebugLog
{
    /// <summary>
    /// The SDK's console: the logs of its LogManager (known errors first), each with a fix button
    /// when it has one, and optionally the scene's texture size and triangle count. Clicking a log
    /// shows its stack trace below the list.
    /// </summary>
    public class DebugLogConsoleWindow : EditorWindow
    {
        /// <summary>
        /// Static, so every window and caller share one set of known errors. These appear only
        /// after KnownLogsMessageReceived runs on this instance.
        /// </summary>
        public static LogManager _logManager = new LogManager();

        private bool _showTextureSize;
        private bool _showTriangles;
        private Vector2 _scroll;
        private LogEntry _selected;

        public static void ShowWindow()
        {
            // GetWindow focuses an open console or creates a new one.
            var window = GetWindow<DebugLogConsoleWindow>("SolvaZo Console");
            window.Show();
        }

        private void OnGUI()
        {
            EditorGUILayout.BeginHorizontal();
            _showTextureSize = GUILayout.Toggle(_showTextureSize, TranslationDatabase.GetTranslation("DebugLogSystem_ShowOption_TextureSize"));
            _showTriangles = GUILayout.Toggle(_showTriangles, TranslationDatabase.GetTranslation("DebugLogSystem_ShowOption_TriangleNumbers"));
            EditorGUILayout.EndHorizontal();
            // While its toggle is on, each stat is recomputed on every GUI event.
            if (_showTextureSize) EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("DebugLogSystem_ShowOption_TextureSize"), SceneSizeReader.GetTextureSize() + " MB");
            if (_showTriangles) EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("DebugLogSystem_ShowOption_TriangleNumbers"), SceneSizeReader.GetTotalTriangles().ToString());

            _scroll = EditorGUILayout.BeginScrollView(_scroll);
            // Logs returns a fresh copy, so the re-check inside the loop does not disturb this
            // iteration; changes show on the next redraw.
            foreach (var log in _logManager.Logs)
            {
                if (GUILayout.Button(log.LogType + ": " + log.Message, EditorStyles.label)) _selected = log;
                if (log.DialogContext != null && GUILayout.Button(log.DialogContext.Title + ": " + log.DialogContext.Detail))
                {
                    log.DialogContext.Resolver();
                    _logManager.KnownLogsMessageReceived();
                }
            }
            EditorGUILayout.EndScrollView();
            // Known errors carry no stack trace, so selecting one shows no pane.
            if (_selected != null && !string.IsNullOrEmpty(_selected.StackTrace)) EditorGUILayout.TextArea(_selected.StackTrace);
        }
    }
}
