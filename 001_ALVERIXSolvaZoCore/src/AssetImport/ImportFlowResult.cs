namespace ALVERIX.SolvaZo.Core.AssetImport
{
    /// <summary>
    /// インポートフローの結果
    /// </summary>
    public class ImportFlowResult
    {
        /// <summary>
        /// 成功フラグ
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// 失敗したフェーズ
        /// </summary>
        public ImportPhase FailedPhase { get; set; }

        /// <summary>
        /// ダウンロードされたファイルのパス
        /// </summary>
        public string DownloadedPath { get; set; }

        /// <summary>
        /// インポートされたパス
        /// </summary>
        public string[] ImportedPaths { get; set; }

        /// <summary>
        /// バリデーション警告
        /// </summary>
        public string[] ValidationWarnings { get; set; }

        /// <summary>
        /// メタデータ
        /// </summary>
        public AssetMetadata Metadata { get; set; }
    }
}
