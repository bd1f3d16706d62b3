using System;
using System.Threading;
using System.Threading.Tasks;

namespace ALVERIX.SolvaZo.Core.AssetImport
{
    /// <summary>
    /// Interface for downloading assets from URLs
    /// </summary>
    public interface IAssetDownloader
    {
        /// <summary>
        /// Download an asset from the specified URL to the target path
        /// </summary>
        /// <param name="url">URL to download from</param>
        /// <param name="targetPath">Local path to save the downloaded file</param>
        /// <param name="progress">Progress reporting callback (0.0 to 1.0)</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>Download result</returns>
        Task<DownloadResult> DownloadAsync(string url, string targetPath, IProgress<float> progress = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
