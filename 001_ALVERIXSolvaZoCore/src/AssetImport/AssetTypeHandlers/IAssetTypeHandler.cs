using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEditor;
using ALVERIX.SolvaZo.Core.AssetImport;
using ALVERIX.SolvaZo.Core.AssetImport.AssetTypeHandlers;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using HideFlags = UnityEngine.HideFlags;
namespace ALVERIX.SolvaZo.Core.AssetImport.AssetTypeHandlers
{
    /// <summary>
    /// Interface for asset type handlers
    /// </summary>
    public interface IAssetTypeHandler
    {
        /// <summary>
        /// The asset type identifier
        /// </summary>
        string AssetType { get; }

        /// <summary>
        /// Check if a file can be handled by this type handler
        /// </summary>
        bool CanHandle(string assetPath);

        /// <summary>
        /// Import an asset from the specified path
        /// </summary>
        Task<AssetImportResult> ImportAsync(string assetPath, AssetImportContext context);

        /// <summary>
        /// Validate an asset before import
        /// </summary>
        Task<ValidationResult> ValidateAsync(string assetPath);
    }
}
