using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace ALVERIX.SolvaZo.Core.AssetImport.AssetTypeHandlers
{
    /// <summary>
    /// Base implementation for asset type handlers
    /// </summary>
    public abstract class BaseAssetTypeHandler : IAssetTypeHandler
    {
        /// <summary>
        /// The asset type identifier
        /// </summary>
        public abstract string AssetType { get; }

        /// <summary>
        /// Check if a file can be handled by this type handler
        /// </summary>
        public virtual bool CanHandle(string assetPath)
        {
            if (string.IsNullOrEmpty(assetPath))
                return false;

            if (!File.Exists(assetPath))
                return false;

            // Extensions are lowercased with a leading dot, for example ".GLB" becomes ".glb".
            // IsValidExtension must compare against that form.
            var extension = Path.GetExtension(assetPath).ToLower();
            return IsValidExtension(extension);
        }

        /// <summary>
        /// Import an asset from the specified path
        /// </summary>
        public virtual async Task<AssetImportResult> ImportAsync(string assetPath, AssetImportContext context)
        {
            // Every exception, including failures in validation or optimization, comes back as a
            // failed result instead of propagating.
            try
            {
                // Validate first if required
                if (context.Options.ValidateBeforeImport)
                {
                    // Options and ImportOptions are dereferenced without null checks, so the
                    // context must supply both.
                    var validation = await ValidateAsync(assetPath);
                    if (!validation.IsValid)
                    {
                        // All validation errors are joined with newlines into one message.
                        // Warnings are not passed on.
                        return new AssetImportResult
                        {
                            Success = false,
                            ErrorMessage = string.Join("\n", validation.Errors)
                        };
                    }
                }

                // Perform the actual import
                var result = await PerformImportAsync(assetPath, context);

                // Apply post-import optimizations if requested
                if (result.Success && context.Options.ImportOptions.OptimizeTextures)
                {
                    // Optimization runs only after a successful import, and only when
                    // OptimizeTextures is set.
                    await OptimizeImportedAssets(result, context);
                }

                return result;
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError($"Error importing asset: {ex.Message}");
                return new AssetImportResult
                {
                    Success = false,
                    ErrorMessage = ex.Message
                };
            }
        }

        /// <summary>
        /// Validate an asset before import
        /// </summary>
        public virtual async Task<ValidationResult> ValidateAsync(string assetPath)
        {
            var errors = new List<string>();
            var warnings = new List<string>();

            // Validation collects every problem rather than stopping at the first one, so a single
            // result can list several errors.
            if (!File.Exists(assetPath))
            {
                errors.Add($"File not found: {assetPath}");
            }
            else
            {
                var fileInfo = new FileInfo(assetPath);

                // Check file size
                if (fileInfo.Length == 0)
                {
                    // An empty file is rejected before the upper limit is checked. The two errors
                    // are mutually exclusive.
                    errors.Add("File is empty");
                }
                else if (fileInfo.Length > GetMaxFileSize())
                {
                    // The limit is inclusive: a file of exactly GetMaxFileSize bytes passes.
                    errors.Add($"File size exceeds maximum allowed size of {GetMaxFileSize()} bytes");
                }

                // Check file extension
                var extension = Path.GetExtension(assetPath).ToLower();
                if (!IsValidExtension(extension))
                {
                    errors.Add($"Invalid file extension: {extension}");
                }
            }

            // Perform type-specific validation
            await PerformTypeSpecificValidation(assetPath, errors, warnings);

            // IsValid depends only on errors. Warnings never block an import.
            return new ValidationResult
            {
                IsValid = errors.Count == 0,
                Errors = errors.ToArray(),
                Warnings = warnings.ToArray()
            };
        }

        /// <summary>
        /// Check if the file extension is valid for this asset type
        /// </summary>
        protected abstract bool IsValidExtension(string extension);

        /// <summary>
        /// Perform the actual import logic
        /// </summary>
        protected abstract Task<AssetImportResult> PerformImportAsync(string assetPath, AssetImportContext context);

        /// <summary>
        /// Get the maximum allowed file size for this asset type
        /// </summary>
        protected virtual long GetMaxFileSize()
        {
            // 104857600 = 100 × 1024 × 1024 bytes. Subclasses override this to change the limit.
            return 104857600; // 100MB default
        }

        /// <summary>
        /// Perform type-specific validation
        /// </summary>
        protected virtual Task PerformTypeSpecificValidation(string assetPath, List<string> errors, List<string> warnings)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Optimize imported assets
        /// </summary>
        protected virtual Task OptimizeImportedAssets(AssetImportResult result, AssetImportContext context)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Create basic metadata for the asset
        /// </summary>
        protected virtual AssetMetadata CreateMetadata(string assetPath)
        {
            // Throws if the file was removed after import, because FileInfo.Length needs an
            // existing file.
            var fileInfo = new FileInfo(assetPath);
            return new AssetMetadata
            {
                Name = Path.GetFileNameWithoutExtension(assetPath),
                Type = AssetType,
                AdditionalProperties = new Dictionary<string, object>
                {
                    { "FileSize", fileInfo.Length }
                }
            };
        }
    }

    /// <summary>
    /// Result of an asset import operation
    /// </summary>
    public class AssetImportResult
    {
        /// <summary>
        /// Whether the import was successful
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Paths to the imported assets
        /// </summary>
        public string[] ImportedPaths { get; set; }

        /// <summary>
        /// Error message if import failed
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Metadata of the imported asset
        /// </summary>
        public AssetMetadata Metadata { get; set; }
    }

    /// <summary>
    /// Context for asset import operations
    /// </summary>
    public class AssetImportContext
    {
        /// <summary>
        /// Target directory for import
        /// </summary>
        public string TargetDirectory { get; set; }

        /// <summary>
        /// Whether to overwrite existing assets
        /// </summary>
        public bool OverwriteExisting { get; set; }

        /// <summary>
        /// Import options
        /// </summary>
        public ImportFlowOptions Options { get; set; }
    }

    /// <summary>
    /// Result of asset validation
    /// </summary>
    public class ValidationResult
    {
        /// <summary>
        /// Whether the asset is valid
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// Validation errors
        /// </summary>
        public string[] Errors { get; set; }

        /// <summary>
        /// Validation warnings
        /// </summary>
        public string[] Warnings { get; set; }
    }
}
