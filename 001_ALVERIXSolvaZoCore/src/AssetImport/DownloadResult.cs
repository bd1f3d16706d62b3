namespace ALVERIX.SolvaZo.Core.AssetImport
{
    /// <summary>
    /// ダウンロードの結果
    /// </summary>
    public class DownloadResult
    {
        /// <summary>
        /// ダウンロード成功フラグ
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// ダウンロードされたファイルのパス
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// ファイルサイズ
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// コンテンツタイプ
        /// </summary>
        public string ContentType { get; set; }
    }
}
