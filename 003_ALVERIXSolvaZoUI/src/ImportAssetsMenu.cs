/*
 * Decides what opening Import Assets leads to. A logged-out user is offered the login browser
 * instead of the window. When the known logs contain any error, the debug console opens instead,
 * with a dialog when there is exactly one error. Only a login with no logged errors reaches the
 * Import Assets window. Log state is kept in the static _logManager, which each check replaces
 * with a fresh LogManager.
 */
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.DebugLog;
using System;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// ImportAssets メニュー項目のハンドラー
    /// </summary>
    public class ImportAssetsMenu
    {
        /// <summary>
        /// Replaced by CheckKnownLogsForError and ShowDialogIfNeeded on each call, so it holds only
        /// the logs from the latest read.
        /// </summary>
        private static LogManager _logManager;

        /// <summary>
        /// ImportAssets ウィンドウを開く
        /// </summary>
        [LocalizedMenuItem("SolvaZo/", "ImportAssets_Title", "", false, 4)]
        public static void OpenImportAssetsWindow()
        {
            try
            {
                if (!LoginManager.isLogin)
                {
                    var willLogin = EditorUtility.DisplayDialog(
                        TranslationDatabase.GetTranslation("ImportAssets_LoginRequired_Title"),
                        TranslationDatabase.GetTranslation("ImportAssets_LoginRequired_Message"),
                        TranslationDatabase.GetTranslation("ImportAssets_LoginRequired_Login"),
                        TranslationDatabase.GetTranslation("ImportAssets_LoginRequired_Cancel")
                    );
                    if (willLogin)
                    {
                        LoginManager.ShowLoginBrowser();
                    }
                    // Returns whether or not login starts, so after logging in the user picks the
                    // menu again to get the window.
                    return;
                }

                if (CheckKnownLogsForError())
                {
                    ShowDialogIfNeeded();
                    DebugLogConsoleWindow.ShowWindow();
                    // The console window's own log manager is refreshed as well; it is separate
                    // from the one held here.
                    DebugLogConsoleWindow._logManager.KnownLogsMessageReceived();
                    return;
                }

                ShowImportAssetsWindow();
            }
            catch (Exception e)
            {
                Debug.LogError($"Error opening Import Assets window: {e}");
                EditorUtility.DisplayDialog(
                    "SolvaZo",
                    TranslationDatabase.GetTranslation("ImportAssets_OpenError") + "\n" + e.Message,
                    "OK"
                );
            }
        }

        /// <summary>
        /// 新しいアセットインポートウィンドウを表示
        /// </summary>
        private static void ShowImportAssetsWindow()
        {
            var importAssetsWindow = EditorWindow.GetWindow<ImportAssetsWindow>(TranslationDatabase.GetTranslation("ImportAssets_WindowTitle"));
            importAssetsWindow.minSize = new Vector2(800f, 600f);
            importAssetsWindow.Show();
        }

        /// <summary>
        /// ログを確認し、エラーが1件だけ見つかった場合はダイアログを表示する
        /// </summary>
        private static async void ShowDialogIfNeeded()
        {
            _logManager = new LogManager();
            _logManager.KnownLogsMessageReceived();
            var errorLogs = _logManager.Logs.Where(x => x.LogType == LogType.Error);
            var errorLogsLength = errorLogs.Count();
            // Only a single error gets its own dialog; when there are none or several, the console
            // window opened by the caller is left to show them.
            if (errorLogsLength == 0)
            {
                return;
            }

            if(errorLogsLength > 1)
            {
                return;
            }

            var errorDialogContext = errorLogs.First().DialogContext;

            // A log with no dialog context falls back to ErrorDialogContext.Default, so a dialog
            // is still shown.
            if (errorDialogContext is null)
            {
                errorDialogContext = ErrorDialogContext.Default;
            }

            // With one button, DisplayDialog returns true when OK is pressed, so the resolver runs
            // after the user acknowledges the error.
            if (EditorUtility.DisplayDialog(errorDialogContext.Title, errorDialogContext.Detail, "OK"))
            {
                errorDialogContext.Resolver();
            }
        }

        private static bool CheckKnownLogsForError()
        {
            // The editor logs are cleared and the known logs are read again, so the decision rests
            // on a fresh read; ShowDialogIfNeeded then reads again without clearing.
            LogManager.ClearEditorLogs();
            _logManager = new LogManager();
            _logManager.KnownLogsMessageReceived();
            return _logManager.Logs.Any(x => x.LogType == LogType.Error);
        }
    }
}
