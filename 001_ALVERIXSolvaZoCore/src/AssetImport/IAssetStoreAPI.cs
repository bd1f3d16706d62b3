using System.Threading.Tasks;

namespace ALVERIX.SolvaZo.Core.AssetImport
{
    /// <summary>
    /// Interface for Asset Store API operations
    /// </summary>
    public interface IAssetStoreAPI
    {
        /// <summary>
        /// Get list of user's assets
        /// </summary>
        /// <param name="request">Request parameters</param>
        /// <returns>List of assets</returns>
        Task<AssetListResponse> GetMyAssetsAsync(AssetListRequest request);

        /// <summary>
        /// Get details of a specific asset
        /// </summary>
        /// <param name="assetId">Asset ID</param>
        /// <returns>Asset details including download URLs</returns>
        Task<AssetDetailResponse> GetAssetAsync(int assetId);

        /// <summary>
        /// Download asset data from URL
        /// </summary>
        Task<byte[]> DownloadAssetAsync(string downloadUrl, System.IProgress<float> progress = null);
    }
}
