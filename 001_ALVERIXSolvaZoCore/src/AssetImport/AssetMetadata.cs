using System.Collections.Generic;

namespace ALVERIX.SolvaZo.Core.AssetImport
{
    /// <summary>
    /// アセットのメタデータ
    /// </summary>
    public class AssetMetadata
    {
        /// <summary>
        /// 名前
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// タイプ
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// バージョン
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 追加のプロパティ
        /// </summary>
        public Dictionary<string, object> AdditionalProperties { get; set; } = new Dictionary<string, object>();
    }
}
