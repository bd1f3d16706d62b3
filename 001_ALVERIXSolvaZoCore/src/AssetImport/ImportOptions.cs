namespace ALVERIX.SolvaZo.Core.AssetImport
{
    /// <summary>
    /// インポートオプション
    /// </summary>
    public class ImportOptions
    {
        /// <summary>
        /// インポート前にバリデーションを行うか
        /// </summary>
        public bool ValidateBeforeImport { get; set; } = true;

        /// <summary>
        /// テクスチャを最適化するか
        /// </summary>
        public bool OptimizeTextures { get; set; } = true;

        /// <summary>
        /// サムネイルを生成するか
        /// </summary>
        public bool GenerateThumbnails { get; set; } = false;
    }
}
