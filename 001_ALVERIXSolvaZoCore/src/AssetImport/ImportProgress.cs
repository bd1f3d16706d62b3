namespace ALVERIX.SolvaZo.Core.AssetImport
{
    /// <summary>
    /// インポートの進捗
    /// </summary>
    public class ImportProgress
    {
        /// <summary>
        /// 現在のフェーズ
        /// </summary>
        public ImportPhase Phase { get; set; }

        /// <summary>
        /// ダウンロードの進捗
        /// </summary>
        public float DownloadProgress { get; set; }

        /// <summary>
        /// 全体の進捗
        /// </summary>
        public float TotalProgress { get; set; }
    }
}
