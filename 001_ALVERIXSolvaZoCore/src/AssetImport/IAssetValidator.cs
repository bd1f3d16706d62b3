using System.Threading.Tasks;
using ALVERIX.SolvaZo.Core.AssetImport.AssetTypeHandlers;

namespace ALVERIX.SolvaZo.Core.AssetImport
{
    /// <summary>
    /// Interface for asset validation
    /// </summary>
    public interface IAssetValidator
    {
        /// <summary>
        /// Validate an asset at the specified path
        /// </summary>
        /// <param name="assetPath">Path to the asset file</param>
        /// <param name="options">Validation options</param>
        /// <returns>Validation result</returns>
        Task<ValidationResult> ValidateAsync(string assetPath, AssetValidationOptions options = null);
    }
}
