using System;
using System.Threading;
using System.Threading.Tasks;

namespace ALVERIX.SolvaZo.Core.AssetImport
{
    /// <summary>
    /// Interface for asset import management
    /// </summary>
    public interface IAssetImportManager
    {
        /// <summary>
        /// Import an asset from the specified URL
        /// </summary>
        /// <param name="assetUrl">URL of the asset to import</param>
        /// <param name="targetDirectory">Target directory for import</param>
        /// <param name="options">Import options</param>
        /// <param name="progress">Progress reporting callback</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>Import result</returns>
        Task<ImportFlowResult> ImportAssetAsync(string assetUrl, string targetDirectory, ImportFlowOptions options = null, IProgress<ImportProgress> progress = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
