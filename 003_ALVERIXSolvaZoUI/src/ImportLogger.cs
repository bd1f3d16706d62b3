/*
 * Collects log messages for one asset import between StartLogging and EndLogging and emits them to
 * the Unity console as one block. The buffer, the entry list and the session flag are static, so
 * only one session can be open at a time, and a new StartLogging discards any unfinished session's
 * text. Info, warning and success messages are dropped unless ImportAssetsSettings.DebugMode is
 * on, while errors always pass. Outside a session, messages go straight to the console. EndLogging
 * adds a footer and prints the block; in debug mode it also copies the block to the clipboard and
 * saves it to a file under Application.dataPath.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public static class ImportLogger
    {
        /// <summary>
        /// Holds the header, one line per buffered entry, and the footer of the current session as
        /// a single text.
        /// </summary>
        private static StringBuilder _logBuffer = new StringBuilder();
        /// <summary>
        /// Only its Count is read, for the footer's entry total.
        /// </summary>
        private static List<LogEntry> _structuredLogs = new List<LogEntry>();
        /// <summary>
        /// True from StartLogging until EndLogging or Clear; AddLog uses it to choose between
        /// buffering and printing at once.
        /// </summary>
        private static bool _isLogging = false;
        /// <summary>
        /// Kept after EndLogging ends the session, because SaveLogToFile reads it to build the file
        /// name.
        /// </summary>
        private static string _currentAssetName = "";

        public enum LogLevel
        {
            Info,
            Warning,
            Error,
            Success
        }

        private class LogEntry
        {
            public DateTime Timestamp { get; set; }
            public LogLevel Level { get; set; }
            public string Message { get; set; }
            public string Context { get; set; }

            public override string ToString()
            {
                // Info, and any other value, gets the [INFO] prefix.
                string prefix = Level switch
                {
                    LogLevel.Error => "[ERROR]",
                    LogLevel.Warning => "[WARN]",
                    LogLevel.Success => "[✓]",
                    _ => "[INFO]"
                };
                // The time has millisecond precision, so entries logged close together still keep
                // a visible order.
                return $"[{Timestamp:HH:mm:ss.fff}] {prefix} {Message}";
            }
        }

        /// <summary>
        /// Resetting both stores here makes the footer count cover only this session.
        /// </summary>
        public static void StartLogging(string assetName)
        {
            _isLogging = true;
            _currentAssetName = assetName;
            _logBuffer.Clear();
            _structuredLogs.Clear();
            
            _logBuffer.AppendLine($"========== IMPORT LOG START: {assetName} ==========");
            _logBuffer.AppendLine($"Timestamp: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
            _logBuffer.AppendLine();
        }

        public static void Log(string message)
        {
            AddLog(message, LogLevel.Info);
        }

        public static void Warning(string message)
        {
            AddLog(message, LogLevel.Warning);
        }

        public static void Error(string message)
        {
            AddLog(message, LogLevel.Error);
        }

        public static void Success(string message)
        {
            AddLog(message, LogLevel.Success);
        }

        /// <summary>
        /// With DebugMode off, only errors get past the first check; once past it, a message is
        /// either printed now (no session) or only buffered until EndLogging.
        /// </summary>
        private static void AddLog(string message, LogLevel level)
        {
            // エラーは常に出力
            if (!ImportAssetsSettings.DebugMode && level != LogLevel.Error)
            {
                return;
            }

            if (!_isLogging)
            {
                // ログ開始していなくても即座にDebug Logに出力
                if (ImportAssetsSettings.DebugMode || level == LogLevel.Error)
                {
                    switch (level)
                    {
                        case LogLevel.Error:
                            Debug.LogError($"[ImportAssets] {message}");
                            break;
                        case LogLevel.Warning:
                            Debug.LogWarning($"[ImportAssets] {message}");
                            break;
                        // Success and Info both print through Debug.Log.
                        default:
                            Debug.Log($"[ImportAssets] {message}");
                            break;
                    }
                }
                return;
            }

            // The timestamp is taken at call time, so the buffer order matches the call order.
            var entry = new LogEntry
            {
                Timestamp = DateTime.Now,
                Level = level,
                Message = message,
                Context = _currentAssetName
            };

            _structuredLogs.Add(entry);
            _logBuffer.AppendLine(entry.ToString());
        }

        /// <summary>
        /// API呼び出しログ
        /// </summary>
        public static void LogApiCall(string endpoint, string strategy, 
            int responseCode, string responsePreview = null)
        {
            // Goes through Log, so it is Info level and is dropped when DebugMode is off; for
            // example, strategy "direct", endpoint "/x" and code 200 give "API Call [direct]: /x →
            // HTTP 200".
            string logMessage = $"API Call [{strategy}]: {endpoint} → HTTP {responseCode}";
            if (!string.IsNullOrEmpty(responsePreview))
            {
                // The preview goes on its own indented line; a null or empty preview adds nothing.
                logMessage += $"\n    Response preview: {responsePreview}";
            }
            Log(logMessage);
        }

        public static void EndLogging(bool success)
        {
            // With no open session, nothing is printed, so a second EndLogging call does nothing.
            if (!_isLogging)
            {
                return;
            }

            _isLogging = false;
            _logBuffer.AppendLine();
            _logBuffer.AppendLine($"Result: {(success ? "SUCCESS" : "FAILED")}");
            _logBuffer.AppendLine($"Total log entries: {_structuredLogs.Count}");
            _logBuffer.AppendLine($"========== IMPORT LOG END: {_currentAssetName} ==========");

            // 統合ログをDebug Logに出力
            string fullLog = _logBuffer.ToString();
            // A failed import prints as an error even with DebugMode off; a successful one prints
            // only in debug mode.
            if (ImportAssetsSettings.DebugMode || !success)
            {
                // 成功時は通常ログ、失敗時はエラーログ
                if (success)
                {
                    Debug.Log(fullLog);
                }
                else
                {
                    Debug.LogError(fullLog);
                }
            }

            // クリップボードにコピー（デバッグ用）
            if (ImportAssetsSettings.DebugMode)
            {
                // A clipboard failure is reported as a warning and does not stop the file save
                // that follows.
                try
                {
                    GUIUtility.systemCopyBuffer = fullLog;
                    Debug.Log("[ImportAssets] ログをクリップボードにコピーしました");
                }
                catch (Exception ex)
                {
                    Debug.LogWarning($"[ImportAssets] クリップボードへのコピーに失敗: {ex.Message}");
                }
            }

            // ファイルに保存（オプション）
            if (ImportAssetsSettings.DebugMode)
            {
                SaveLogToFile(fullLog);
            }
        }

        private static void SaveLogToFile(string logContent)
        {
            try
            {
                // The ImportLogs folder is created on first use.
                string outputDir = System.IO.Path.Combine(Application.dataPath, "ImportLogs");
                if (!System.IO.Directory.Exists(outputDir))
                {
                    System.IO.Directory.CreateDirectory(outputDir);
                }

                string safeAssetName = _currentAssetName;
                // Each character that is invalid in a file name becomes '_', so asset "a/b" yields
                // "import_a_b_<yyyyMMdd_HHmmss>.log".
                foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                {
                    safeAssetName = safeAssetName.Replace(c, '_');
                }

                // The stamp is to the second, so two saves for the same asset in one second use
                // the same name, and WriteAllText replaces the earlier file.
                string fileName = $"import_{safeAssetName}_{DateTime.Now:yyyyMMdd_HHmmss}.log";
                string filePath = System.IO.Path.Combine(outputDir, fileName);
                
                System.IO.File.WriteAllText(filePath, logContent);
                Debug.Log($"[ImportAssets] ログをファイルに保存: {filePath}");
            }
            catch (Exception ex)
            {
                // Errors only produce a warning, so saving cannot make EndLogging throw.
                Debug.LogWarning($"[ImportAssets] ログファイルの保存に失敗: {ex.Message}");
            }
        }

        /// <summary>
        /// Drops the session without printing or saving anything, unlike EndLogging.
        /// </summary>
        public static void Clear()
        {
            _logBuffer.Clear();
            _structuredLogs.Clear();
            _isLogging = false;
            _currentAssetName = "";
        }
    }
}
