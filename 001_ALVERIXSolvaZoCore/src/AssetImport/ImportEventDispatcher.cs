/*
 * Events for each import stage (download, validation, import) and for the whole flow. The internal
 * Raise methods let code in the same assembly fire them, while other code can only subscribe. Each
 * Raise method does nothing when no handler is attached. Handlers run synchronously on the raising
 * thread, so a handler's exception propagates to the caller of the Raise method.
 */
using System;

namespace ALVERIX.SolvaZo.Core.AssetImport
{
    /// <summary>
    /// インポートイベントディスパッチャー
    /// </summary>
    public class ImportEventDispatcher
    {
        /// <summary>
        /// ダウンロード開始イベント
        /// </summary>
        public event Action<string> DownloadStarted;

        /// <summary>
        /// ダウンロード完了イベント
        /// </summary>
        public event Action<string, string> DownloadCompleted;

        /// <summary>
        /// ダウンロード失敗イベント
        /// </summary>
        public event Action<string, string> DownloadFailed;

        /// <summary>
        /// 検証開始イベント
        /// </summary>
        public event Action<string> ValidationStarted;

        /// <summary>
        /// 検証完了イベント
        /// </summary>
        public event Action<string, string[]> ValidationCompleted;

        /// <summary>
        /// 検証失敗イベント
        /// </summary>
        public event Action<string, string[]> ValidationFailed;

        /// <summary>
        /// インポート開始イベント
        /// </summary>
        public event Action<string, string> ImportStarted;

        /// <summary>
        /// インポート完了イベント
        /// </summary>
        public event Action<string, string[]> ImportCompleted;

        /// <summary>
        /// インポート失敗イベント
        /// </summary>
        public event Action<string, string> ImportFailed;

        /// <summary>
        /// インポートフロー完了イベント
        /// </summary>
        public event Action<ImportFlowResult> ImportFlowCompleted;

        /// <summary>
        /// インポートフローキャンセルイベント
        /// </summary>
        public event Action<ImportPhase> ImportFlowCancelled;

        /// <summary>
        /// インポートフローエラーイベント
        /// </summary>
        public event Action<Exception> ImportFlowError;

        /// <summary>
        /// The download events pass the URL first. Completed then passes the downloaded file path,
        /// and Failed passes the error text.
        /// </summary>
        internal void RaiseDownloadStarted(string url) => DownloadStarted?.Invoke(url);
        internal void RaiseDownloadCompleted(string url, string path) => DownloadCompleted?.Invoke(url, path);
        internal void RaiseDownloadFailed(string url, string error) => DownloadFailed?.Invoke(url, error);
        
        internal void RaiseValidationStarted(string path) => ValidationStarted?.Invoke(path);
        /// <summary>
        /// Completed passes the warnings and Failed passes the errors, each as an array alongside
        /// the path.
        /// </summary>
        internal void RaiseValidationCompleted(string path, string[] warnings) => ValidationCompleted?.Invoke(path, warnings);
        internal void RaiseValidationFailed(string path, string[] errors) => ValidationFailed?.Invoke(path, errors);
        
        /// <summary>
        /// Started passes the asset path and a type string. Completed passes the imported paths and
        /// Failed passes the error text.
        /// </summary>
        internal void RaiseImportStarted(string path, string type) => ImportStarted?.Invoke(path, type);
        internal void RaiseImportCompleted(string path, string[] imported) => ImportCompleted?.Invoke(path, imported);
        internal void RaiseImportFailed(string path, string error) => ImportFailed?.Invoke(path, error);
        
        internal void RaiseImportFlowCompleted(ImportFlowResult result) => ImportFlowCompleted?.Invoke(result);
        /// <summary>
        /// Cancellation reports the phase at which the flow stopped.
        /// </summary>
        internal void RaiseImportFlowCancelled(ImportPhase phase) => ImportFlowCancelled?.Invoke(phase);
        internal void RaiseImportFlowError(Exception ex) => ImportFlowError?.Invoke(ex);
    }
}
