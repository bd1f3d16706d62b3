using System.IO;
using ALVERIX.SolvaZo.Core.AssetImport;

namespace ALVERIX.SolvaZo.Core.AssetImport
{
    /// <summary>
    /// インポートフローオプション
    /// </summary>
    public class ImportFlowOptions
    {
        /// <summary>
        /// ダウンロードパス
        /// </summary>
        public string DownloadPath { get; set; } = Path.GetTempFileName();

        /// <summary>
        /// インポート前にバリデーションを行うか
        /// </summary>
        public bool ValidateBeforeImport { get; set; } = true;

        /// <summary>
        /// 既存ファイルを上書きするか
        /// </summary>
        public bool OverwriteExisting { get; set; } = false;

        /// <summary>
        /// バリデーションオプション
        /// </summary>
        public AssetValidationOptions ValidationOptions { get; set; } = new AssetValidationOptions();

        /// <summary>
        /// インポートオプション
        /// </summary>
        public ImportOptions ImportOptions { get; set; } = new ImportOptions();

        /// <summary>
        /// インポート後にダウンロードファイルを削除するか
        /// </summary>
        public bool DeleteDownloadAfterImport { get; set; } = true;

        /// <summary>
        /// エラー時にクリーンアップを行うか
        /// </summary>
        public bool CleanupOnFailure { get; set; } = true;

        /// <summary>
        /// ロールバック機能を有効にするかどうか
        /// </summary>
        public bool RollbackOnFailure { get; set; } = true;
    }
}
