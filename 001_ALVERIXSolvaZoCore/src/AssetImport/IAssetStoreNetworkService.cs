using System;
using System.Threading.Tasks;

namespace ALVERIX.SolvaZo.Core.AssetImport
{
    /// <summary>
    /// Interface for network operations used by AssetStoreAPI
    /// </summary>
    public interface IAssetStoreNetworkService
    {
        /// <summary>
        /// Download data from a URL
        /// </summary>
        /// <param name="url">URL to download from</param>
        /// <param name="progress">Progress callback</param>
        /// <returns>Downloaded data as byte array</returns>
        Task<byte[]> DownloadDataAsync(string url, IProgress<float> progress);
    }
}
