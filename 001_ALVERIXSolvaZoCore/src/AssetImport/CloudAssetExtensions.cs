/*
 * Extension methods on CloudAsset, CloudAssetVersion and CloudAssetFile. They select versions,
 * test labels, gather a version's files and convert type strings to enums through
 * CloudAssetHelper. Null lists or a null version give null, false or an empty result instead of an
 * exception.
 */
using System.Collections.Generic;
using System.Linq;

namespace ALVERIX.SolvaZo.Core.AssetImport
{
    /// <summary>
    /// CloudAsset用の拡張メソッド
    /// </summary>
    public static class CloudAssetExtensions
    {
        /// <summary>
        /// 最新バージョンを取得
        /// </summary>
        public static CloudAssetVersion GetLatestVersion(this CloudAsset asset)
        {
            if (asset.asset_versions == null || asset.asset_versions.Count == 0)
            {
                return null;
            }

            // Picks the highest version number. For example, versions 1, 3 and 2 give 3. The sort
            // is stable, so when numbers tie, the first one in list order wins.
            return asset.asset_versions.OrderByDescending(v => v.version).FirstOrDefault();
        }

        /// <summary>
        /// 特定のバージョン番号のバージョンを取得
        /// </summary>
        public static CloudAssetVersion GetVersion(this CloudAsset asset, int versionNumber)
        {
            // Returns null when the list is null or no entry matches. With duplicate numbers, the
            // first one in list order is returned.
            return asset.asset_versions?.FirstOrDefault(v => v.version == versionNumber);
        }

        /// <summary>
        /// ラベルを含むかチェック
        /// </summary>
        public static bool HasLabel(this CloudAsset asset, string label)
        {
            // Returns false for a null label list or an empty label, before the lookup runs.
            return asset.labels != null && !string.IsNullOrEmpty(label) && asset.labels.Contains(label);
        }

        /// <summary>
        /// アセットタイプをCloudAssetType列挙型に変換
        /// </summary>
        public static CloudAssetType GetAssetType(this CloudAsset asset)
        {
            return CloudAssetHelper.ParseAssetType(asset.asset_type);
        }

        /// <summary>
        /// バージョンのメインファイルを取得
        /// </summary>
        public static CloudAssetFile GetMainFile(this CloudAssetVersion version)
        {
            return version?.file;
        }

        /// <summary>
        /// バージョンの全ファイルを取得
        /// </summary>
        public static List<CloudAssetFile> GetAllFiles(this CloudAssetVersion version)
        {
            // Puts the main file first and the related files after it. A null version gives an
            // empty list. Null entries inside related_files are kept.
            var files = new List<CloudAssetFile>();

            if (version?.file != null)
            {
                files.Add(version.file);
            }

            if (version?.related_files != null)
            {
                files.AddRange(version.related_files);
            }

            return files;
        }

        /// <summary>
        /// ファイルタイプをCloudFileType列挙型に変換
        /// </summary>
        public static CloudFileType GetFileType(this CloudAssetFile file)
        {
            return CloudAssetHelper.ParseFileType(file.file_type);
        }

        /// <summary>
        /// ファイルがダウンロード可能かチェック
        /// </summary>
        public static bool IsDownloadable(this CloudAssetFile file)
        {
            // Returns false for a null file as well as for an empty URL.
            return !string.IsNullOrEmpty(file?.download_url);
        }
    }
}
