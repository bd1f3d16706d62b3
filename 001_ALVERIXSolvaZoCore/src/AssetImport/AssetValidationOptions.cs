namespace ALVERIX.SolvaZo.Core.AssetImport
{
    /// <summary>
    /// バリデーションオプション
    /// </summary>
    public class AssetValidationOptions
    {
        /// <summary>
        /// 期待されるハッシュ値
        /// </summary>
        public string ExpectedHash { get; set; }

        /// <summary>
        /// ファイル整合性をチェックするか
        /// </summary>
        public bool CheckFileIntegrity { get; set; } = true;

        /// <summary>
        /// セキュリティチェックを行うか
        /// </summary>
        public bool CheckSecurity { get; set; } = true;

        /// <summary>
        /// フォーマットチェックを行うか
        /// </summary>
        public bool CheckFormat { get; set; } = true;
    }
}
