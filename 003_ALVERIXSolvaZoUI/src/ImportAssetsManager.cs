/*
 * Lets an editor tool browse, acquire and import remote assets from two web services. The catalog
 * service is queried by FetchAssetCatalog, and the licensing service by FetchAssetsFromLicenseAPI,
 * whose items are wrapped in HybridAssetMetadata. Catalog entries go straight to
 * DownloadAndImportAsset. Licensed items first pass through LoadDownloadInfo, which asks the
 * licensing service for a file link and otherwise falls back to TryAssetUploaderAPI's chain of
 * catalog routes; either path fills assetUploaderData with a minimal AssetMetadata so
 * DownloadHybridAsset can reuse the catalog importer. Every request is polled in 100 ms steps, and
 * most failures become null, false, empty arrays or mock data instead of exceptions.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEditor;
using Newtonsoft.Json;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.UI
{
    public static class ImportAssetsManager
    {
        /// <summary>
        /// Relative folder, resolved against the process working directory. DownloadThumbnail
        /// writes a Thumbnails subfolder under it, ClearCache deletes it recursively, and
        /// GetCacheSize sums every file beneath it.
        /// </summary>
        private const string ASSETS_CACHE_PATH = "Library/SolvaZo/AssetsCache";
        /// <summary>
        /// Expression-bodied, so ImportAssetsSettings.AssetUploaderApiEndpoint is read and passed
        /// through WebServiceUrl.Map on every access; a settings change affects the next request
        /// without reloading this class.
        /// </summary>
        private static string ASSETS_API_ENDPOINT => WebServiceUrl.Map(ImportAssetsSettings.AssetUploaderApiEndpoint);
        /// <summary>
        /// Unlike the catalog endpoint, this base is mapped once when the class is initialised. It
        /// is then reused for the profile, item list, item detail and purchase routes.
        /// </summary>
        private static readonly string LICENSE_API_BASE = WebServiceUrl.Map("https://license-api.example");
        
        /// <summary>
        /// Mirrors one catalog entry. JsonUtility fills fields by exact name, so these snake_case
        /// names must match the JSON keys, and keys with no matching field are dropped without
        /// error.
        /// </summary>
        [Serializable]
        public class AssetMetadata
        {
            /// <summary>
            /// Numeric identity used by the first rule in FindMatchingAssetInArray and in the
            /// temporary and final file names built by DownloadAndImportAsset.
            /// </summary>
            public int id;
            public int user_id;
            public int asset_setting_id;
            public string setting_label;
            /// <summary>
            /// Compared as an exact, case-sensitive string in DownloadAndImportAsset ("avatar") and
            /// IsAssetCompatible ("furniture"), but lower-cased first in GetCategoryFolderName.
            /// </summary>
            public string asset_type;
            public string name;
            public string description;
            public bool deleted;
            public bool published;
            /// <summary>
            /// The version DownloadAndImportAsset reads its link from; when it is null, that method
            /// finds no URL and returns false.
            /// </summary>
            public AssetVersion latest_version;
            /// <summary>
            /// Full version history, read only by ParseAssetVersions and when a catalog lookup
            /// reports the asset as unpublished.
            /// </summary>
            public AssetVersion[] asset_versions;
            public User user;
            public string created_at;
            public string updated_at;
            public string[] tags;
        }

        /// <summary>
        /// One uploaded revision of an asset, carrying the links that DownloadAndImportAsset
        /// chooses between.
        /// </summary>
        [Serializable]
        public class AssetVersion
        {
            public int id;
            public string version;
            public ThumbnailInfo thumbnail;
            public ThumbnailInfo ingame_thumbnail;
            /// <summary>
            /// Generic download link. It is the only link used for non-avatar assets and the
            /// fallback for avatars without secure links.
            /// </summary>
            public DownloadUrlInfo download_url;
            /// <summary>
            /// upload_status is only written to the log during the unpublished-version scan;
            /// nothing in this class branches on either status string.
            /// </summary>
            public string upload_status;
            public string uploaded_status;
            public string created_at;
            public string updated_at;
            /// <summary>
            /// Read only for avatar assets, in the order hrm_png, hrm_astc, hrm_etc2.
            /// </summary>
            public SecureDownloadUrls secure_download_urls;
            /// <summary>
            /// Its mere presence makes IsAssetCompatible report a furniture asset as incompatible,
            /// and its object_type picks the Activity subfolder.
            /// </summary>
            public AssetFurnitureDetail asset_furniture_detail;
        }

        /// <summary>
        /// Furniture-specific part of a version. UpdateHybridAssetWithDownloadURL creates one that
        /// holds only object_type.
        /// </summary>
        [Serializable]
        public class AssetFurnitureDetail
        {
            public string sub_type;
            /// <summary>
            /// The value "activity" sends imports into HousingFurniture/Activity when
            /// CreateSubfolders is on; any other value, including null, uses plain
            /// HousingFurniture.
            /// </summary>
            public string object_type;
            public string json_path;
            public int polygon_count;
            public bool collisiondetection;
            public string created_at;
            public string updated_at;
            public int heo_version;
        }

        /// <summary>
        /// Thumbnail links at two sizes. DownloadThumbnail takes a single link string, so whoever
        /// calls it chooses which size to pass.
        /// </summary>
        [Serializable]
        public class ThumbnailInfo
        {
            public string url;
            public ThumbnailSize medium;
        }

        [Serializable]
        public class ThumbnailSize
        {
            public string url;
        }

        /// <summary>
        /// Link plus an expiry string; only url is read by this class.
        /// </summary>
        [Serializable]
        public class DownloadUrlInfo
        {
            public string url;
            public string expires_on;
        }

        /// <summary>
        /// Alternative avatar files. DownloadAndImportAsset takes the first non-empty one in
        /// declaration order and saves it with the .hrm extension.
        /// </summary>
        [Serializable]
        public class SecureDownloadUrls
        {
            public string hrm_png;
            public string hrm_astc;
            public string hrm_etc2;
        }

        /// <summary>
        /// Uploader account info attached to an asset; this class never reads it.
        /// </summary>
        [Serializable]
        public class User
        {
            public int id;
            public string dalnevik_id;
            public string name;
        }

        /// <summary>
        /// Envelope for a single-asset reply. FetchAssetCatalog recognises it by a literal "asset":
        /// key in the raw text, and TryAssetUploaderEndpoint tries it before the list envelope.
        /// </summary>
        [Serializable]
        public class AssetResponse
        {
            public AssetMetadata asset;
        }

        /// <summary>
        /// List envelope whose asset_count depends on its source. It is the server value when
        /// assets is null, the returned array length after FetchAssetCatalog filters, and the fixed
        /// mock total of 45 from GetMockAssetsResponse whatever the page.
        /// </summary>
        [Serializable]
        public class AssetsResponse
        {
            public int asset_count;
            public AssetMetadata[] assets;
        }

        /// <summary>
        /// Licensing item plus catalog data loaded later. FetchAssetsFromLicenseAPI fills the
        /// license fields; LoadDownloadInfo or UpdateHybridAssetWithDownloadURL fill
        /// assetUploaderData when a download is needed.
        /// </summary>
        [Serializable]
        public class HybridAssetMetadata
        {
            // License API fields
            public int item_id;
            /// <summary>
            /// Catalog-side id, tried by the uploader fallbacks and matched against
            /// AssetMetadata.id. item_id is the licensing service's own key, used in its item and
            /// purchase routes.
            /// </summary>
            public int asset_id;
            public string name;
            public string name_en;
            public string category;
            public string thumbnail_url;
            public bool purchased;
            public bool liked;
            /// <summary>
            /// Copied as-is from the list response; PurchaseAsset only logs it and sends no price.
            /// </summary>
            public int price;
            public int number_of_likes;
            public string object_type;
            
            // Asset Uploader API fields (populated when needed)
            public AssetMetadata assetUploaderData;
            /// <summary>
            /// Set together with assetUploaderData by LoadDownloadInfo and
            /// UpdateHybridAssetWithDownloadURL. LoadDownloadInfo skips the network only when both
            /// are set.
            /// </summary>
            public bool downloadInfoLoaded;
            
            // Local properties
            [NonSerialized]
            public Texture2D thumbnailTexture;
        }

        /// <summary>
        /// Catalog item as listed by the licensing service; only a subset of these fields is copied
        /// into HybridAssetMetadata.
        /// </summary>
        [Serializable]
        public class LicenseItem
        {
            public int item_id;
            public int asset_id;
            public string name;
            public string name_en;
            public string creator_name;
            public string asset_name;
            public string category;
            public string sub_category;
            public string object_type;
            public string thumbnail_url;
            public string description;
            public string description_en;
            /// <summary>
            /// Nullable; FetchAssetsFromLicenseAPI converts a missing price to 0.
            /// </summary>
            public int? price;
            public int number_of_likes;
            public bool secondary_use;
            public bool commercial_use;
            public string published_at;
            public string updated_at;
        }

        /// <summary>
        /// Pairs an item with per-user flags; purchased and liked sit beside item, not inside it.
        /// </summary>
        [Serializable]
        public class LicenseItemPurchased
        {
            public LicenseItem item;
            public bool purchased;
            public bool liked;
        }

        /// <summary>
        /// Reply of the item list route. item_count is not read, so callers learn how many items
        /// came back only from the array.
        /// </summary>
        [Serializable]
        public class LicenseItemsResponse
        {
            public LicenseItemPurchased[] items;
            public int item_count;
        }
        
        /// <summary>
        /// Profile reply. GetCurrentLicenseLabel reads default_license_label first, then
        /// licenses[0].label, then license.label.
        /// </summary>
        [Serializable]
        public class LicenseProfileResponse
        {
            public LicenseInfo license;
            public LicenseInfo[] licenses;
            public string default_license_label;
        }
        
        /// <summary>
        /// Envelope for the item detail route. LoadDownloadInfo treats a null item as a parse
        /// failure and falls back to the uploader service.
        /// </summary>
        [Serializable]
        public class LicenseItemDetailResponse
        {
            public LicenseItemDetail item;
        }
        
        [Serializable]
        public class LicenseItemDetail
        {
            public int item_id;
            public int asset_id;
            public string name;
            public string name_en;
            public string category;
            public string sub_category;
            public string object_type;
            public string thumbnail_url;
            public bool purchased;
            public bool liked;
            public int? price;
            /// <summary>
            /// Last-choice link in LoadDownloadInfo, used only when asset_files gives no furniture
            /// or zip link.
            /// </summary>
            public string download_url;
            /// <summary>
            /// Per-format links; LoadDownloadInfo prefers furniture over zip.
            /// </summary>
            public AssetFiles asset_files;
        }
        
        /// <summary>
        /// vrm is parsed, but LoadDownloadInfo considers only furniture and zip.
        /// </summary>
        [Serializable]
        public class AssetFiles
        {
            public string furniture;
            public string vrm;
            public string zip;
        }
        
        /// <summary>
        /// Only label is read; it is inserted into the licensing routes as a path segment.
        /// </summary>
        [Serializable]
        public class LicenseInfo
        {
            public string label;
            public string name;
        }

        /// <summary>
        /// JsonUtility cannot parse a top-level JSON array. ParseAssetVersions therefore wraps such
        /// a reply as an object with this single field before parsing.
        /// </summary>
        [Serializable]
        private class AssetVersionsWrapper
        {
            public AssetVersion[] versions;
        }

        /// <summary>
        /// Fetches asset catalog from the Asset Uploader API with pagination support
        /// </summary>
        public static async Task<AssetsResponse> FetchAssetCatalog(
            int page = 0, 
            int pageSize = 50,
            string category = null,
            string searchQuery = null)
        {
            // The result takes one of three forms. Mock data comes back when the UseMockData
            // setting is on or the request fails or throws, the parsed reply on success, and an
            // empty list for an unrecognised reply. Callers cannot tell live data from mock data
            // by the return value alone.
            if (ImportAssetsSettings.UseMockData)
            {
                // Return mock data for development
                return GetMockAssetsResponse(page, pageSize, category, searchQuery);
            }
            
            // Any exception below, including JSON parse errors, is turned into mock data by the
            // catch at the end rather than rethrown.
            try
            {
                // Build URL with query parameters
                var queryParams = new List<string>
                {
                    $"limit={pageSize}",
                    $"offset={page * pageSize}"
                };
                
                // The offset is page times pageSize, so page 2 with pageSize 50 asks for items 100
                // to 149. A non-empty category is URL-escaped and sent as asset_type.
                if (!string.IsNullOrEmpty(category))
                    queryParams.Add($"asset_type={UnityWebRequest.EscapeURL(category)}");
                
                // Example result: the endpoint followed by
                // /assets/published?limit=50&offset=100&asset_type=avatar.
                string url = ASSETS_API_ENDPOINT + "/assets/published?" + string.Join("&", queryParams);
                
                // Disposing the request when the block exits releases its native resources. Every
                // return inside the block, including the mock fallbacks, passes through that
                // disposal.
                using (UnityWebRequest request = UnityWebRequest.Get(url))
                {
                    request.SetRequestHeader("Content-Type", "application/json");
                    
                    // Add authentication header only for user asset operations
                    // Published assets endpoint is public, no auth needed
                    if (ImportAssetsSettings.UseAuthentication && !url.Contains("/published"))
                    {
                        string token = GetAuthenticationToken();
                        if (!string.IsNullOrEmpty(token))
                        {
                            request.SetRequestHeader("Authorization", $"Bearer {token}");
                        }
                        else
                        {
                            Debug.Log("[ImportAssets] Authentication enabled but user not logged in. Using mock data.");
                            return GetMockAssetsResponse(page, pageSize, category, searchQuery);
                        }
                    }
                    
                    // Polls for completion every 100 ms instead of awaiting the operation itself,
                    // so the result is seen up to 100 ms after the transfer ends. Every request in
                    // this class uses the same loop.
                    var operation = request.SendWebRequest();
                    while (!operation.isDone)
                    {
                        await Task.Delay(100);
                    }
                    
                    // Success means the transfer completed without a connection, protocol or
                    // data-processing error; any other result takes the mock fallback below.
                    if (request.result == UnityWebRequest.Result.Success)
                    {
                        // The reply shape is read from the raw text. A leading [ means a bare
                        // array, a literal "assets": key the list envelope, and a literal "asset":
                        // key a single asset. The list test runs first, and anything else yields
                        // an empty result.
                        string jsonResponse = request.downloadHandler.text;
                        
                        // Debug logging with chunking for long responses
                        if (jsonResponse.Length > 15000)
                        {
                            // Unity Console has a ~16KB limit per log entry
                            int chunkSize = 15000;
                            // Ceiling division: a 32,000-character reply gives 3 parts of 15,000,
                            // 15,000 and 2,000 characters.
                            int chunks = (int)Math.Ceiling((double)jsonResponse.Length / chunkSize);
                            Debug.Log($"[ImportAssets] API Response is too long ({jsonResponse.Length} chars), splitting into {chunks} parts");
                            
                            for (int i = 0; i < chunks; i++)
                            {
                                int start = i * chunkSize;
                                // Math.Min trims the final chunk so Substring never reads past the
                                // end.
                                int length = Math.Min(chunkSize, jsonResponse.Length - start);
                                string chunk = jsonResponse.Substring(start, length);
                                Debug.Log($"[ImportAssets] API Response Part {i + 1}/{chunks}:\n{chunk}");
                            }
                        }
                        else
                        {
                            Debug.Log($"[ImportAssets] API Response:\n{jsonResponse}");
                        }
                        
                        // Check if response is JSON array - use manual parsing if needed
                        if (jsonResponse.TrimStart().StartsWith("["))
                        {
                            // For JSON arrays, we need to use a different approach since JsonUtility doesn't handle arrays directly
                            AssetMetadata[] assets = JsonHelper.FromJson<AssetMetadata>(jsonResponse);
                            
                            // Filter by tags if asset tags are available
                            assets = FilterAssetsByTags(assets);
                            
                            // asset_count is the array length, or 0 when JsonHelper returned null.
                            return new AssetsResponse
                            {
                                assets = assets,
                                asset_count = assets?.Length ?? 0
                            };
                        }
                        else if (jsonResponse.Contains("\"assets\":"))
                        {
                            // Standard AssetsResponse format
                            AssetsResponse response = JsonUtility.FromJson<AssetsResponse>(jsonResponse);
                            
                            // Filter by tags
                            if (response.assets != null)
                            {
                                // The count is recomputed after filtering so it matches the
                                // returned array rather than the server's figure.
                                response.assets = FilterAssetsByTags(response.assets);
                                response.asset_count = response.assets.Length;
                            }
                            
                            // If the envelope had no assets array, the reply is returned with
                            // assets null and the server's asset_count untouched.
                            return response;
                        }
                        else if (jsonResponse.Contains("\"asset\":"))
                        {
                            // Single asset response, wrap in array
                            AssetResponse assetResp = JsonUtility.FromJson<AssetResponse>(jsonResponse);
                            // A single asset becomes a one-element list; a null asset becomes an
                            // empty list with count 0.
                            return new AssetsResponse
                            {
                                assets = assetResp.asset != null ? new[] { assetResp.asset } : new AssetMetadata[0],
                                asset_count = assetResp.asset != null ? 1 : 0
                            };
                        }
                        else
                        {
                            // Unlike a failed request, an unrecognised reply returns an empty
                            // list, not mock data.
                            Debug.LogWarning("[ImportAssets] Unexpected API response format");
                            return new AssetsResponse { assets = new AssetMetadata[0], asset_count = 0 };
                        }
                    }
                    else
                    {
                        // Only connection and protocol errors are logged. Other failure kinds fall
                        // through silently to the same mock data.
                        if (request.result == UnityWebRequest.Result.ConnectionError)
                        {
                            Debug.Log($"[ImportAssets] API endpoint not available ({url}). Using mock data for development.");
                        }
                        else if (request.result == UnityWebRequest.Result.ProtocolError)
                        {
                            Debug.Log($"[ImportAssets] API returned error {request.responseCode}. Using mock data for development.");
                        }
                        
                        // Fall back to mock data for development
                        return GetMockAssetsResponse(page, pageSize, category, searchQuery);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.Log($"[ImportAssets] Exception occurred: {ex.Message}. Using mock data.");
                return GetMockAssetsResponse(page, pageSize, category, searchQuery);
            }
        }

        /// <summary>
        /// Downloads and caches a thumbnail image
        /// </summary>
        public static async Task<Texture2D> DownloadThumbnail(string thumbnailUrl)
        {
            // Returns a texture for the link, or null. It is read from a PNG cached on disk if
            // possible, otherwise downloaded and then written to the cache. Errors and empty links
            // give null rather than an exception.
            try
            {
                // Mock assets carry empty thumbnail links, so they always stop here with null.
                if (string.IsNullOrEmpty(thumbnailUrl))
                    return null;
                
                // Check cache first
                string cacheKey = GetCacheKey(thumbnailUrl);
                // The file name is the 64-character lowercase hex SHA-256 of the link. The same
                // link always maps to the same file, and links differing only in their query
                // string get separate entries.
                string cachePath = Path.Combine(ASSETS_CACHE_PATH, "Thumbnails", $"{cacheKey}.png");
                
                if (File.Exists(cachePath))
                {
                    byte[] cachedData = File.ReadAllBytes(cachePath);
                    // The 2x2 size is a placeholder; LoadImage replaces the dimensions with those
                    // of the decoded image.
                    Texture2D cachedTexture = new Texture2D(2, 2);
                    // If the cached file cannot be decoded, control falls through to a fresh
                    // download that overwrites it.
                    if (cachedTexture.LoadImage(cachedData))
                    {
                        return cachedTexture;
                    }
                }
                
                // Download if not cached
                using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(thumbnailUrl))
                {
                    var operation = request.SendWebRequest();
                    while (!operation.isDone)
                    {
                        await Task.Delay(100);
                    }
                    
                    if (request.result == UnityWebRequest.Result.Success)
                    {
                        Texture2D texture = DownloadHandlerTexture.GetContent(request);
                        
                        // Save to cache
                        Directory.CreateDirectory(Path.GetDirectoryName(cachePath));
                        // The folder is created first, then the texture is re-encoded as PNG. The
                        // cache therefore holds PNG data even when the server sent another format,
                        // matching the .png name used for lookups.
                        File.WriteAllBytes(cachePath, texture.EncodeToPNG());
                        
                        return texture;
                    }
                    else
                    {
                        // Don't log 404 errors for mock data
                        if (!request.error.Contains("404"))
                        {
                            Debug.LogWarning($"Failed to download thumbnail: {request.error}");
                        }
                        // Failures whose error text contains 404 return null without a warning;
                        // every other failure is logged before returning null.
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors while reading or writing the cache also land here and return null.
                Debug.LogError($"Error downloading thumbnail: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Check if asset is compatible with current project setup
        /// </summary>
        public static bool IsAssetCompatible(AssetMetadata asset, out string warningMessage)
        {
            // Stays null on every true result. Only a furniture asset whose latest version carries
            // a furniture detail is reported incompatible. Other types, furniture without a
            // detail, and an asset with no latest version all pass. A null asset throws a
            // NullReferenceException.
            warningMessage = null;
            
            // Check for furniture assets
            if (asset.asset_type == "furniture")
            {
                // Check if it has furniture-specific details
                if (asset.latest_version?.asset_furniture_detail != null)
                {
                    // UpdateHybridAssetWithDownloadURL always attaches a detail, so hybrid
                    // furniture resolved through the uploader fallback ends here. Hybrids built by
                    // LoadDownloadInfo from license links carry no detail and pass.
                    warningMessage = TranslationDatabase.GetTranslation("ImportAssets_Compatibility_Message");
                    return false;
                }
            }
            
            return true;
        }
        
        /// <summary>
        /// Downloads and triggers import of an asset
        /// </summary>
        public static async Task<bool> DownloadAndImportAsset(AssetMetadata asset, Action<float> progressCallback = null)
        {
            // Resolves a link from the latest version and streams it to a temporary file. It then
            // extracts the file (ZIP) or copies and imports it. Returns true only after a
            // completed import; a missing link, failed transfer or any exception gives false.
            try
            {
                // Mock mode touches no files. It reports progress 0.0, 0.1 and so on up to 1.0
                // over about 1.1 seconds, shows a modal dialog and returns true. This also applies
                // to hybrid assets routed through DownloadHybridAsset.
                if (ImportAssetsSettings.UseMockData)
                {
                    // Mock download simulation
                    for (int i = 0; i <= 10; i++)
                    {
                        progressCallback?.Invoke(i / 10f);
                        await Task.Delay(100);
                    }
                    
                    Debug.Log($"[Mock Mode] Simulated import of asset: {asset.name}");
                    
                    // Track analytics for mock download
                    TrackAssetDownload(asset.id.ToString());
                    
                    // Show success message for mock import
                    EditorUtility.DisplayDialog(
                        "Import Successful", 
                        $"Successfully imported {asset.name} (simulated in mock mode)", 
                        "OK"
                    );
                    
                    return true;
                }
                
                // Determine download URL and file type
                string downloadUrl = null;
                string fileExtension = ".unitypackage";
                
                // Avatars try the secure links in the order hrm_png, hrm_astc, hrm_etc2 and save
                // as .hrm; an avatar with an empty hrm_png and a set hrm_astc downloads the astc
                // file as .hrm. Everything else, and avatars without a secure link, use
                // download_url with a .zip extension.
                if (asset.latest_version != null)
                {
                    // Check for secure_download_urls (primarily for avatars)
                    if (asset.asset_type == "avatar" && asset.latest_version.secure_download_urls != null)
                    {
                        // Prefer highest quality
                        if (!string.IsNullOrEmpty(asset.latest_version.secure_download_urls.hrm_png))
                        {
                            downloadUrl = asset.latest_version.secure_download_urls.hrm_png;
                            fileExtension = ".hrm";
                        }
                        else if (!string.IsNullOrEmpty(asset.latest_version.secure_download_urls.hrm_astc))
                        {
                            downloadUrl = asset.latest_version.secure_download_urls.hrm_astc;
                            fileExtension = ".hrm";
                        }
                        else if (!string.IsNullOrEmpty(asset.latest_version.secure_download_urls.hrm_etc2))
                        {
                            downloadUrl = asset.latest_version.secure_download_urls.hrm_etc2;
                            fileExtension = ".hrm";
                        }
                    }
                    
                    // Fallback to regular download_url
                    if (string.IsNullOrEmpty(downloadUrl) && asset.latest_version.download_url != null)
                    {
                        // May still be null when the version has a download_url object with no
                        // url, in which case the check below returns false.
                        downloadUrl = asset.latest_version.download_url.url;
                        // For SSO-protected URLs, don't guess extension from URL
                        fileExtension = ".zip"; // Default to ZIP for API downloads
                    }
                }
                
                if (string.IsNullOrEmpty(downloadUrl))
                {
                    Debug.LogWarning($"[ImportAssets] No download URL available for asset: {asset.name}. This may be mock data.");
                    return false;
                }
                
                // Download to temporary location first
                string tempPath = Path.Combine(Application.temporaryCachePath, $"{asset.id}{fileExtension}");
                
                // The temporary file is named from the id and chosen extension. Asset 42 with a
                // generic link becomes 42.zip in Application.temporaryCachePath, so a repeated
                // download of the same asset reuses that path.
                using (UnityWebRequest request = UnityWebRequest.Get(downloadUrl))
                {
                    // DownloadHandlerFile streams the body straight to tempPath instead of holding
                    // it in memory.
                    request.downloadHandler = new DownloadHandlerFile(tempPath);
                    
                    var operation = request.SendWebRequest();
                    while (!operation.isDone)
                    {
                        // Forwards the raw transfer progress, 0 to 1, on each 100 ms poll;
                        // DownloadHybridAsset rescales it.
                        progressCallback?.Invoke(operation.progress);
                        await Task.Delay(100);
                    }
                    
                    if (request.result == UnityWebRequest.Result.Success)
                    {
                        // Check file type from response headers
                        var contentTypeHeader = request.GetResponseHeader("Content-Type")?.ToLower() ?? "";
                        // A file counts as ZIP if the Content-Type mentions zip or the extension
                        // is .zip. Every generic link is therefore extracted, and an .hrm file is
                        // extracted too if its server labels it as zip.
                        bool isZipFile = contentTypeHeader.Contains("zip") || fileExtension == ".zip";
                        
                        ImportLogger.Log($"Content-Type: {contentTypeHeader}, File extension: {fileExtension}, Is ZIP: {isZipFile}");
                        
                        // Determine import path based on category
                        string assetFileName = ToFileNameComponent(asset.name);
                        // Only the directory part of this path is used below. Without subfolders
                        // the file lands directly in DefaultDownloadPath; with them, in
                        // DefaultDownloadPath plus the category folder.
                        string importBasePath = Path.Combine(ImportAssetsSettings.DefaultDownloadPath, assetFileName);
                        
                        // Check if subfolders should be created
                        if (ImportAssetsSettings.CreateSubfolders)
                        {
                            // A furniture asset whose detail has object_type "activity" yields
                            // HousingFurniture/Activity, so the category path gains two levels.
                            string categoryFolder = GetCategoryFolderName(asset);
                            string categoryPath = Path.Combine(ImportAssetsSettings.DefaultDownloadPath, categoryFolder);
                            
                            // Ensure category folder exists
                            if (!Directory.Exists(categoryPath))
                            {
                                Directory.CreateDirectory(categoryPath);
                                // Refreshing right after creating the folder lets the
                                // AssetDatabase register it before files are written into it.
                                AssetDatabase.Refresh();
                            }
                            
                            importBasePath = Path.Combine(categoryPath, assetFileName);
                        }
                        
                        string assetsFolder = Path.GetDirectoryName(importBasePath);
                        if (!Directory.Exists(assetsFolder))
                        {
                            // Covers the case without subfolders, where DefaultDownloadPath itself
                            // may not exist yet.
                            Directory.CreateDirectory(assetsFolder);
                        }
                        
                        // Handle ZIP files differently
                        if (isZipFile)
                        {
                            ImportLogger.Log($"Extracting ZIP file for {asset.name}");
                            
                            // Create extraction folder
                            string extractPath = Path.Combine(assetsFolder, $"{assetFileName}_{asset.id}");
                            if (Directory.Exists(extractPath))
                            {
                                // An earlier extraction for the same name and id is removed first,
                                // because ExtractToDirectory throws when a target file already
                                // exists. A re-import replaces the folder contents instead of
                                // merging. For "Chair/A" with id 42 the folder is Chair_A_42.
                                Directory.Delete(extractPath, true);
                            }
                            
                            // Extract ZIP to folder
                            try
                            {
                                System.IO.Compression.ZipFile.ExtractToDirectory(tempPath, extractPath);
                                ImportLogger.Success($"Extracted to: {extractPath}");
                                
                                // Import the extracted folder recursively
                                AssetDatabase.ImportAsset(extractPath, ImportAssetOptions.ImportRecursive);
                                // ImportAsset expects a path relative to the project folder, so
                                // this step relies on DefaultDownloadPath being one. The refresh
                                // then picks up everything written during extraction.
                                AssetDatabase.Refresh();
                                
                                // Clean up temp ZIP file
                                if (File.Exists(tempPath))
                                {
                                    // The ZIP is deleted only after a successful extraction and
                                    // import; the general cleanup below then finds nothing to
                                    // remove.
                                    File.Delete(tempPath);
                                    ImportLogger.Log($"Deleted temporary ZIP file: {tempPath}");
                                }
                            }
                            catch (Exception ex)
                            {
                                ImportLogger.Error($"Failed to extract ZIP: {ex.Message}");
                                // Rethrown so the outer catch logs it and returns false. Tracking
                                // and the final progress report are skipped.
                                throw;
                            }
                        }
                        else
                        {
                            // Normal file handling (non-ZIP)
                            string actualFileName = $"{assetFileName}_{asset.id}{fileExtension}";
                            // Non-ZIP files keep name, id and extension, such as Chair_A_42.hrm.
                            // The copy overwrites an earlier import of the same asset.
                            string finalPath = Path.Combine(assetsFolder, actualFileName);
                            
                            File.Copy(tempPath, finalPath, true);
                            
                            // Import into Unity
                            try
                            {
                                AssetDatabase.ImportAsset(finalPath);
                                AssetDatabase.Refresh();
                                
                                // Select the imported asset
                                UnityEngine.Object importedAsset = AssetDatabase.LoadAssetAtPath<UnityEngine.Object>(finalPath);
                                if (importedAsset != null)
                                {
                                    // Selecting and pinging the new asset highlights it in the
                                    // Project window. If loading returns null, the import still
                                    // counts as done.
                                    Selection.activeObject = importedAsset;
                                    EditorGUIUtility.PingObject(importedAsset);
                                }
                            }
                            catch (Exception ex)
                            {
                                // If preview generation fails, just log it - the asset is still imported
                                Debug.LogWarning($"[ImportAssets] Asset imported but preview generation failed: {ex.Message}");
                                // Exceptions from the import or selection are logged as warnings
                                // only, so the method still returns true.
                                Debug.Log($"[ImportAssets] Asset saved to: {finalPath}");
                            }
                        }
                        
                        // Clean up temp file
                        if (File.Exists(tempPath))
                        {
                            // Removes the temporary copy on the non-ZIP path, since File.Copy left
                            // the original in place.
                            File.Delete(tempPath);
                        }
                        
                        // Track successful download
                        TrackAssetDownload(asset.id.ToString());
                        
                        // Final progress is reported only on success; failures leave the last
                        // reported value in place.
                        progressCallback?.Invoke(1f);
                        return true;
                    }
                    else
                    {
                        // Only log as error if it's not a mock URL
                        if (!downloadUrl.Contains("example.com"))
                        {
                            // Failures of links on the host used by the mock generator are
                            // downgraded to warnings; any other failure is logged as an error.
                            // Both return false.
                            Debug.LogError($"Failed to download asset: {request.error}");
                        }
                        else
                        {
                            Debug.LogWarning($"[ImportAssets] Mock asset download failed as expected: {asset.name}");
                        }
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Also receives rethrown ZIP errors and file system errors from copying or
                // cleanup.
                Debug.LogError($"Error downloading asset: {ex.Message}");
                return false;
            }
        }

        private static string GetCategoryFolderName(AssetMetadata asset)
        {
            // The type is lower-cased, so "Avatar" and "avatar" both map to Avatar, and a null
            // type gives Other. The Activity result contains a forward slash, which Path.Combine
            // keeps as a nested folder.
            switch (asset.asset_type?.ToLower())
            {
                case "furniture":
                    return asset.latest_version?.asset_furniture_detail?.object_type == "activity" 
                        ? "HousingFurniture/Activity" 
                        : "HousingFurniture";
                case "avatar":
                    return "Avatar";
                default:
                    return "Other";
            }
        }

        private static string ToFileNameComponent(string name)
        {
            // Null and empty names come back unchanged. An empty name gives folder and file names
            // such as _42, while a null name makes Path.Combine in DownloadAndImportAsset throw,
            // ending that import with false.
            if (string.IsNullOrEmpty(name))
                return name;
            
            char[] invalidChars = Path.GetInvalidFileNameChars();
            char[] chars = name.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                // Both slash kinds are replaced explicitly, on top of the platform's invalid file
                // name characters, so a name can never add folder levels. On Windows, "Desk:
                // v2/red" becomes "Desk_ v2_red".
                if (chars[i] == '/' || chars[i] == '\\' || Array.IndexOf(invalidChars, chars[i]) >= 0)
                {
                    chars[i] = '_';
                }
            }
            return new string(chars);
        }

        private static string GetCacheKey(string url)
        {
            // Hashes the UTF-8 bytes with SHA-256. BitConverter writes the hash as hyphen-joined
            // hex pairs, which are then stripped of hyphens and lower-cased, always giving 64
            // characters.
            using (var sha256 = System.Security.Cryptography.SHA256.Create())
            {
                byte[] hashBytes = sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(url));
                return BitConverter.ToString(hashBytes).Replace("-", "").ToLowerInvariant();
            }
        }

        private static void TrackAssetDownload(string assetId)
        {
            // Only writes a log line; it is called after both real and mock imports, with the
            // asset id as text.
            Debug.Log($"Asset downloaded: {assetId}");
        }

        /// <summary>
        /// Clear the asset cache
        /// </summary>
        public static void ClearCache()
        {
            // Deletes the whole cache folder recursively; DownloadThumbnail recreates its
            // subfolder on the next download.
            if (Directory.Exists(ASSETS_CACHE_PATH))
            {
                Directory.Delete(ASSETS_CACHE_PATH, true);
            }
        }

        /// <summary>
        /// Get cache size in bytes
        /// </summary>
        public static long GetCacheSize()
        {
            // A missing cache folder counts as 0 bytes.
            if (!Directory.Exists(ASSETS_CACHE_PATH))
                return 0;
            
            long size = 0;
            // Walks every subfolder, so the total covers all cached files, not only thumbnails.
            string[] files = Directory.GetFiles(ASSETS_CACHE_PATH, "*", SearchOption.AllDirectories);
            
            foreach (string file in files)
            {
                FileInfo info = new FileInfo(file);
                size += info.Length;
            }
            
            return size;
        }
        
        /// <summary>
        /// Returns mock assets response for development and testing
        /// </summary>
        private static AssetsResponse GetMockAssetsResponse(int page, int pageSize, string category, string searchQuery)
        {
            // Builds one page of a fixed 45-item list, then filters that page. asset_count stays
            // 45 whatever the filters, so pages can come back shorter than pageSize.
            var mockAssets = new List<AssetMetadata>();
            
            // Generate 45 mock assets to test pagination
            int totalCount = 45;
            // Page 1 of size 20 covers indices 20 to 39, and page 2 covers 40 to 44, only 5 items.
            // Page 3 starts at 60, beyond the end, so the loop does not run and the page is empty.
            int startIndex = page * pageSize;
            int endIndex = Mathf.Min(startIndex + pageSize, totalCount);
            
            for (int i = startIndex; i < endIndex; i++)
            {
                // Ids are the index plus one, and users cycle through five ids from 1000 to 1004.
                // The dates are random on each call, so the same mock asset shows different dates
                // on every fetch.
                var asset = new AssetMetadata
                {
                    id = i + 1,
                    user_id = 1000 + (i % 5),
                    asset_setting_id = 1,
                    setting_label = "activity",
                    asset_type = GetMockAssetType(i),
                    name = $"Mock Asset {i + 1}",
                    description = "This is a mock asset for development. It demonstrates the import functionality.",
                    deleted = false,
                    published = true,
                    latest_version = new AssetVersion
                    {
                        id = (i + 1) * 100,
                        version = $"1.{i % 10}.0",
                        thumbnail = new ThumbnailInfo
                        {
                            url = GetMockThumbnailUrl(i),
                            medium = new ThumbnailSize
                            {
                                url = GetMockThumbnailUrl(i)
                            }
                        },
                        download_url = new DownloadUrlInfo
                        {
                            url = $"https://example.com/mock-asset-{i}.zip"
                        },
                        upload_status = "uploaded",
                        uploaded_status = "completed",
                        created_at = DateTime.Now.AddDays(-UnityEngine.Random.Range(1, 365)).ToString("yyyy-MM-ddTHH:mm:ssZ"),
                        updated_at = DateTime.Now.AddDays(-UnityEngine.Random.Range(1, 30)).ToString("yyyy-MM-ddTHH:mm:ssZ")
                    },
                    user = new User
                    {
                        id = 1000 + (i % 5),
                        dalnevik_id = $"user_{i % 5}",
                        name = $"Mock User {i % 5}"
                    },
                    created_at = DateTime.Now.AddDays(-UnityEngine.Random.Range(1, 365)).ToString("yyyy-MM-ddTHH:mm:ssZ"),
                    updated_at = DateTime.Now.AddDays(-UnityEngine.Random.Range(1, 30)).ToString("yyyy-MM-ddTHH:mm:ssZ")
                };
                
                // Filter by category if specified
                if (!string.IsNullOrEmpty(category) && asset.asset_type != category)
                    continue;
                
                // Filter by search query if specified
                if (!string.IsNullOrEmpty(searchQuery) && 
                    !asset.name.ToLower().Contains(searchQuery.ToLower()) &&
                    !asset.description.ToLower().Contains(searchQuery.ToLower()))
                    continue;
                
                // Filtering happens after paging: category "avatar" on page 0 of size 20 keeps
                // indices 0, 4, 8, 12 and 16, so 5 assets come back. The search is a
                // case-insensitive substring test on name or description.
                mockAssets.Add(asset);
            }
            
            return new AssetsResponse
            {
                asset_count = totalCount,
                assets = mockAssets.ToArray()
            };
        }

        /// <summary>
        /// Gets mock asset type based on index
        /// </summary>
        private static string GetMockAssetType(int index)
        {
            // Types cycle with the index: 0 is avatar, 1 furniture, 2 zip, 3 scene_asset, and 4
            // avatar again.
            string[] types = new[] { "avatar", "furniture", "zip", "scene_asset" };
            return types[index % types.Length];
        }

        /// <summary>
        /// Gets mock thumbnail URL (empty to show no thumbnail)
        /// </summary>
        private static string GetMockThumbnailUrl(int index)
        {
            // Return empty string so no thumbnail shows
            return string.Empty;
        }
        
        /// <summary>
        /// Filters assets by SolvaZo tags
        /// </summary>
        private static AssetMetadata[] FilterAssetsByTags(AssetMetadata[] assets)
        {
            // Tag filtering disabled - show all assets
            return assets;
        }

        /// <summary>
        /// Fetch assets from License API and convert to HybridAssetMetadata
        /// </summary>
        public static async Task<HybridAssetMetadata[]> FetchAssetsFromLicenseAPI(
            int page = 0, 
            int pageSize = 20, 
            string searchQuery = null,
            string categoryFilter = null)
        {
            // Get user's license label from profile
            string licenseLabel = await GetCurrentLicenseLabel();
            // The profile request inside GetCurrentLicenseLabel already needs a token, so a
            // logged-out user stops here. The token is then fetched again for the list request
            // itself. Failures are logged and return an empty array, never null.
            if (string.IsNullOrEmpty(licenseLabel))
            {
                ImportLogger.Error("Failed to get license label");
                return new HybridAssetMetadata[0];
            }
            
            // Get ID token for License API authentication
            string idToken = await GetIdTokenForLicenseAPI();
            
            if (string.IsNullOrEmpty(idToken))
            {
                ImportLogger.Error("Failed to get ID token for License API");
                return new HybridAssetMetadata[0];
            }
            
            try
            {
                // Build URL with query parameters
                var queryParams = new List<string>
                {
                    $"limit={pageSize}",
                    $"offset={page * pageSize}"
                };
                
                // Add category filter if specified
                if (!string.IsNullOrEmpty(categoryFilter))
                {
                    // Only two filter values are recognised, case-insensitively; any other value
                    // adds no category or object_type parameter. For housing_furniture, both
                    // object types are requested alongside the category.
                    switch (categoryFilter.ToLower())
                    {
                        case "housing_furniture":
                            queryParams.Add("categories[]=housing_furniture");
                            queryParams.Add("object_types[]=object");
                            queryParams.Add("object_types[]=activity");
                            break;
                        case "avatar":
                            queryParams.Add("categories[]=avatar");
                            break;
                    }
                }
                else
                {
                    // No specific filter - only show Furniture (housing_furniture) and Avatar
                    queryParams.Add("categories[]=housing_furniture");
                    // Without a filter, both categories and both object types are requested; the
                    // array-style names with [] are appended unescaped.
                    queryParams.Add("categories[]=avatar");
                    queryParams.Add("object_types[]=object");
                    queryParams.Add("object_types[]=activity");
                }
                
                // The search text is URL-escaped and sent as q; a null or empty query sends
                // nothing.
                if (!string.IsNullOrEmpty(searchQuery))
                    queryParams.Add($"q={UnityWebRequest.EscapeURL(searchQuery)}");
                
                // Use dynamic license label
                string url = $"{LICENSE_API_BASE}/v1/admin/licenses/{licenseLabel}/items?{string.Join("&", queryParams)}";
                
                // Example query for page 1, size 20, no filter and search "desk":
                // limit=20&offset=20&categories[]=housing_furniture&categories[]=avatar&object_types[]=object&object_types[]=activity&q=desk.
                using (UnityWebRequest request = UnityWebRequest.Get(url))
                {
                    request.SetRequestHeader("Authorization", $"Bearer {idToken}");
                    request.SetRequestHeader("Content-Type", "application/json");
                    
                    var operation = request.SendWebRequest();
                    while (!operation.isDone)
                    {
                        await Task.Delay(100);
                    }
                    
                    if (request.result == UnityWebRequest.Result.Success)
                    {
                        string jsonResponse = request.downloadHandler.text;
                        // The whole reply is logged in one entry, without the chunking used in
                        // FetchAssetCatalog.
                        ImportLogger.Log($"License API Response: {jsonResponse}");
                        
                        LicenseItemsResponse licenseResponse = JsonUtility.FromJson<LicenseItemsResponse>(jsonResponse);
                        
                        // Each wrapper becomes one HybridAssetMetadata, and a null price becomes
                        // 0. assetUploaderData, downloadInfoLoaded and the texture keep their
                        // defaults until LoadDownloadInfo runs. A reply without items makes Select
                        // throw, which the catch turns into an empty array.
                        return licenseResponse.items.Select(item => new HybridAssetMetadata
                        {
                            item_id = item.item.item_id,
                            asset_id = item.item.asset_id,
                            name = item.item.name,
                            name_en = item.item.name_en,
                            category = item.item.category,
                            thumbnail_url = item.item.thumbnail_url,
                            purchased = item.purchased,
                            liked = item.liked,
                            price = item.item.price ?? 0,
                            number_of_likes = item.item.number_of_likes,
                            object_type = item.item.object_type
                        }).ToArray();
                    }
                    else
                    {
                        ImportLogger.Error($"License API error: {request.error} ({request.responseCode})");
                        // The response body is logged as well, to show the server's error detail.
                        ImportLogger.Error($"Response: {request.downloadHandler.text}");
                        return new HybridAssetMetadata[0];
                    }
                }
            }
            catch (Exception ex)
            {
                ImportLogger.Error($"Exception in FetchAssetsFromLicenseAPI: {ex.Message}");
                return new HybridAssetMetadata[0];
            }
        }
        
        /// <summary>
        /// Get ID token for License API authentication
        /// </summary>
        private static async Task<string> GetIdTokenForLicenseAPI()
        {
            // Check if user is logged in first
            if (!LoginManager.isLogin)
            {
                // Logged-out users get null before any token lookup.
                ImportLogger.Error("User not logged in");
                return null;
            }
            
            try
            {
                // The token is whatever GetAuthenticationToken returns, so the licensing service
                // and the uploader service receive the same bearer value.
                var token = GetAuthenticationToken();
                
                if (!string.IsNullOrEmpty(token))
                {
                    return token;
                }
                
                ImportLogger.Warning("ID token not found. SSO integration needed.");
                return GetAuthenticationToken();
            }
            catch (Exception ex)
            {
                ImportLogger.Error($"Failed to get ID token: {ex.Message}");
                return null;
            }
        }
        
        /// <summary>
        /// Get user's current license label from License API
        /// </summary>
        private static async Task<string> GetCurrentLicenseLabel()
        {
            // Makes a fresh profile request on every call and caches nothing, so listing, loading
            // download info and purchasing each pay one extra round trip.
            string idToken = await GetIdTokenForLicenseAPI();
            if (string.IsNullOrEmpty(idToken))
                return null;
            
            try
            {
                // License API endpoint for profile
                string url = LICENSE_API_BASE + "/v1/profile/me";
                
                using (UnityWebRequest request = UnityWebRequest.Get(url))
                {
                    request.SetRequestHeader("Authorization", $"Bearer {idToken}");
                    request.SetRequestHeader("Content-Type", "application/json");
                    
                    var operation = request.SendWebRequest();
                    while (!operation.isDone)
                    {
                        await Task.Delay(100);
                    }
                    
                    if (request.result == UnityWebRequest.Result.Success)
                    {
                        string jsonResponse = request.downloadHandler.text;
                        ImportLogger.Log($"Profile Response: {jsonResponse}");
                        
                        var profile = JsonUtility.FromJson<LicenseProfileResponse>(jsonResponse);
                        
                        // Check default_license_label first, then licenses, then license object
                        string licenseLabel = profile.default_license_label;
                        // Precedence is default_license_label, then the first entry of licenses,
                        // then license. An empty default with licenses labelled "a" and "b" yields
                        // "a". If all three are missing the result is null or empty, which every
                        // caller treats as failure.
                        if (string.IsNullOrEmpty(licenseLabel) && profile.licenses != null && profile.licenses.Length > 0)
                        {
                            licenseLabel = profile.licenses[0].label;
                        }
                        if (string.IsNullOrEmpty(licenseLabel) && profile.license != null)
                        {
                            licenseLabel = profile.license.label;
                        }
                        
                        ImportLogger.Log($"Using license label: {licenseLabel}");
                        return licenseLabel;
                    }
                    else
                    {
                        ImportLogger.Error($"Failed to get profile: {request.error}");
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                ImportLogger.Error($"Failed to get license label: {ex.Message}");
                return null;
            }
        }
        
        /// <summary>
        /// Load download info for hybrid asset from License API, fallback to Asset Uploader if needed
        /// </summary>
        public static async Task<bool> LoadDownloadInfo(HybridAssetMetadata hybridAsset)
        {
            // Returns true without network traffic only when an earlier call stored both the flag
            // and the catalog data.
            if (hybridAsset.downloadInfoLoaded && hybridAsset.assetUploaderData != null)
            {
                return true; // Already loaded
            }
            
            ImportLogger.Log($"Loading download info for asset: {hybridAsset.name} (Item ID: {hybridAsset.item_id}, Asset ID: {hybridAsset.asset_id})");
            
            try
            {
                // First try License API
                string licenseLabel = await GetCurrentLicenseLabel();
                if (string.IsNullOrEmpty(licenseLabel))
                {
                    ImportLogger.Error("Failed to get license label");
                    return false;
                }
                
                // Detail route for one item, keyed by the licensing item_id rather than asset_id.
                string url = $"{LICENSE_API_BASE}/v1/admin/licenses/{licenseLabel}/items/{hybridAsset.item_id}";
                
                ImportLogger.Log($"Fetching item details from License API: {url}");
                
                using (UnityWebRequest request = UnityWebRequest.Get(url))
                {
                    request.SetRequestHeader("Content-Type", "application/json");
                    
                    // Add authentication for License API
                    string authToken = GetAuthenticationToken();
                    // Unlike the list request, this one takes the token straight from
                    // GetAuthenticationToken. It still goes out, without an Authorization header,
                    // when there is no token.
                    if (!string.IsNullOrEmpty(authToken))
                    {
                        request.SetRequestHeader("Authorization", $"Bearer {authToken}");
                    }
                    
                    var operation = request.SendWebRequest();
                    while (!operation.isDone)
                    {
                        await Task.Delay(100);
                    }
                    
                    if (request.result == UnityWebRequest.Result.Success)
                    {
                        string jsonResponse = request.downloadHandler.text;
                        ImportLogger.Log($"Received License API item detail response");
                        ImportLogger.Log($"Raw JSON response: {jsonResponse}");
                        
                        // Parse License API response which has nested "item" structure
                        var licenseResponse = JsonUtility.FromJson<LicenseItemDetailResponse>(jsonResponse);
                        
                        // A parsed reply with no item only produces a warning here; the branch
                        // below then sends it to the uploader fallback.
                        if (licenseResponse?.item == null)
                        {
                            ImportLogger.Warning("Failed to parse with LicenseItemDetailResponse structure");
                        }
                        
                        if (licenseResponse?.item != null)
                        {
                            // Get download URL from asset_files
                            string downloadUrl = null;
                            
                            // First check asset_files for direct URLs
                            if (licenseResponse.item.asset_files != null)
                            {
                                // Prefer furniture JSON if available (no processing needed)
                                if (!string.IsNullOrEmpty(licenseResponse.item.asset_files.furniture))
                                {
                                    // Link precedence is asset_files.furniture, then
                                    // asset_files.zip, then the item's download_url. An item with
                                    // no furniture link but a zip link and a download_url uses the
                                    // zip link.
                                    downloadUrl = licenseResponse.item.asset_files.furniture;
                                }
                                // Fallback to ZIP if no furniture JSON
                                else if (!string.IsNullOrEmpty(licenseResponse.item.asset_files.zip))
                                {
                                    downloadUrl = licenseResponse.item.asset_files.zip;
                                }
                            }
                            
                            // Fallback to general download_url if no asset_files
                            if (string.IsNullOrEmpty(downloadUrl) && !string.IsNullOrEmpty(licenseResponse.item.download_url))
                            {
                                downloadUrl = licenseResponse.item.download_url;
                            }
                            
                            // The AssetMetadata built below always has asset_type "furniture" and
                            // no furniture detail, whatever the license category.
                            // DownloadAndImportAsset therefore skips the avatar branch and treats
                            // the file as a ZIP, GetCategoryFolderName picks plain
                            // HousingFurniture, and IsAssetCompatible passes it.
                            if (!string.IsNullOrEmpty(downloadUrl))
                            {
                                // Convert license item to asset metadata format for compatibility
                                hybridAsset.assetUploaderData = new AssetMetadata
                                {
                                    id = licenseResponse.item.asset_id,
                                    name = licenseResponse.item.name,
                                    asset_type = "furniture", // Default to furniture for License API items
                                    latest_version = new AssetVersion
                                    {
                                        download_url = new DownloadUrlInfo { url = downloadUrl }
                                    }
                                };
                                // The flag is set only after assetUploaderData is assigned, which
                                // keeps the cached-result test at the top of this method
                                // consistent.
                                hybridAsset.downloadInfoLoaded = true;
                                
                                ImportLogger.Success($"Successfully loaded item data from License API");
                                ImportLogger.Log($"Download URL: {downloadUrl}");
                                return true;
                            }
                            else
                            {
                                // License API doesn't provide furniture JSON or ZIP URLs
                                // Try Asset Uploader API as fallback
                                ImportLogger.Warning("No download URL from License API, trying Asset Uploader API");
                                // A readable item without any link is handed to the uploader
                                // fallback, whose result becomes this method's result.
                                return await TryAssetUploaderAPI(hybridAsset);
                            }
                        }
                        else
                        {
                            ImportLogger.Error("Failed to parse License API response");
                            ImportLogger.Error($"Response JSON: {jsonResponse}");
                            
                            // Try Asset Uploader API as fallback
                            return await TryAssetUploaderAPI(hybridAsset);
                        }
                    }
                    else
                    {
                        // Any HTTP failure, including an authorisation error, also falls back to
                        // the uploader service rather than returning false.
                        ImportLogger.Error($"Failed to load item details from License API: {request.error}");
                        ImportLogger.Error($"Response code: {request.responseCode}, URL: {url}");
                        
                        // Log response body for 401 and other errors
                        if (!string.IsNullOrEmpty(request.downloadHandler.text))
                        {
                            ImportLogger.Error($"Response body: {request.downloadHandler.text}");
                        }
                        
                        // Try Asset Uploader API as fallback
                        return await TryAssetUploaderAPI(hybridAsset);
                    }
                }
            }
            catch (Exception ex)
            {
                ImportLogger.Error($"Exception loading download info: {ex.Message}");
                // Catches exceptions from the license lookup and the detail request. The fallback
                // catches its own exceptions and returns false itself.
                return false;
            }
        }
        
        
        /// <summary>
        /// Fallback to Asset Uploader API when License API doesn't provide download URL - Comprehensive Strategy
        /// </summary>
        private static async Task<bool> TryAssetUploaderAPI(HybridAssetMetadata hybridAsset)
        {
            // Tries strategies in a fixed order and returns at the first link found. It tries
            // three authenticated routes by asset_id when a token exists, four routes by asset_id,
            // four by item_id, then a search of published furniture. The worst case is eleven
            // requests plus the search, each polled in turn.
            ImportLogger.Log($"Starting systematic Asset Uploader API resolution for: {hybridAsset.name}");
            ImportLogger.Log($"Available identifiers - item_id: {hybridAsset.item_id}, asset_id: {hybridAsset.asset_id}");
            
            try
            {
                // Strategy 1: Try authenticated endpoints for unpublished assets
                if (!string.IsNullOrEmpty(GetAuthenticationToken()))
                {
                    // The last route ends in /versions, which TryAssetUploaderEndpoint parses with
                    // ParseAssetVersions before the generic parsing.
                    string[] authEndpoints = {
                        $"{ASSETS_API_ENDPOINT}/assets/{hybridAsset.asset_id}",
                        $"{ASSETS_API_ENDPOINT}/api/v1/assets/{hybridAsset.asset_id}",
                        $"{ASSETS_API_ENDPOINT}/api/v1/assets/{hybridAsset.asset_id}/versions"
                    };
                    
                    foreach (string endpoint in authEndpoints)
                    {
                        // requireAuth only matters if the token disappears between the check above
                        // and the request.
                        var result = await TryAssetUploaderEndpoint(endpoint, "Authenticated (unpublished)", hybridAsset, requireAuth: true);
                        if (result.success)
                        {
                            ImportLogger.Success($"✅ SUCCESS with authenticated strategy: {endpoint}");
                            return UpdateHybridAssetWithDownloadURL(hybridAsset, result.downloadURL);
                        }
                    }
                }
                else
                {
                    ImportLogger.Warning("No authentication token available for unpublished assets");
                }
                
                // Strategy 2: Try direct asset_id endpoints
                string[] directEndpoints = {
                    $"{ASSETS_API_ENDPOINT}/assets/{hybridAsset.asset_id}",
                    $"{ASSETS_API_ENDPOINT}/api/v1/assets/{hybridAsset.asset_id}",
                    $"{ASSETS_API_ENDPOINT}/v2/assets/{hybridAsset.asset_id}",
                    $"{ASSETS_API_ENDPOINT}/assets/published/{hybridAsset.asset_id}"
                };
                
                foreach (string endpoint in directEndpoints)
                {
                    // These routes also send a token when one exists; they just do not require
                    // one.
                    var result = await TryAssetUploaderEndpoint(endpoint, "Direct asset_id", hybridAsset);
                    if (result.success)
                    {
                        ImportLogger.Success($"✅ SUCCESS with direct asset_id strategy: {endpoint}");
                        return UpdateHybridAssetWithDownloadURL(hybridAsset, result.downloadURL);
                    }
                }
                
                // Strategy 3: Try item_id endpoints
                string[] itemEndpoints = {
                    $"{ASSETS_API_ENDPOINT}/assets/{hybridAsset.item_id}",
                    $"{ASSETS_API_ENDPOINT}/api/v1/assets/{hybridAsset.item_id}",
                    $"{ASSETS_API_ENDPOINT}/assets/license-item/{hybridAsset.item_id}",
                    $"{ASSETS_API_ENDPOINT}/assets/by-license/{hybridAsset.item_id}"
                };
                
                // item_id comes from the licensing service, so these routes depend on the uploader
                // accepting that id; any link found here is taken as is.
                foreach (string endpoint in itemEndpoints)
                {
                    var result = await TryAssetUploaderEndpoint(endpoint, "License item_id", hybridAsset);
                    if (result.success)
                    {
                        ImportLogger.Success($"✅ SUCCESS with item_id strategy: {endpoint}");
                        return UpdateHybridAssetWithDownloadURL(hybridAsset, result.downloadURL);
                    }
                }
                
                // Strategy 4: Search through published assets
                var searchResult = await SearchInPublishedAssets(hybridAsset);
                // The search matches by id or name within the first 100 published furniture assets
                // only.
                if (searchResult.success)
                {
                    ImportLogger.Success($"✅ SUCCESS with published assets search");
                    return UpdateHybridAssetWithDownloadURL(hybridAsset, searchResult.downloadURL);
                }
                
                ImportLogger.Error($"❌ All Asset Uploader API strategies failed for: {hybridAsset.name}");
                return false;
            }
            catch (Exception ex)
            {
                ImportLogger.Error($"Exception in TryAssetUploaderAPI: {ex.Message}");
                return false;
            }
        }
        
        /// <summary>
        /// Try a single Asset Uploader API endpoint with enhanced authentication and error handling
        /// </summary>
        private static async Task<(bool success, string downloadURL, string assetData)> TryAssetUploaderEndpoint(
            string url, string strategy, HybridAssetMetadata hybridAsset, bool requireAuth = false)
        {
            // Returns (success, link, body), with success true only alongside a link. body is the
            // raw reply, or null after an exception or a missing required token; callers here read
            // only the first two values.
            ImportLogger.Log($"🔍 Trying [{strategy}]: {url}");
            
            try
            {
                using (UnityWebRequest request = UnityWebRequest.Get(url))
                {
                    request.SetRequestHeader("Content-Type", "application/json");
                    
                    // Add authentication if available and required
                    string token = GetAuthenticationToken();
                    // A token is attached whenever one exists. requireAuth only decides whether a
                    // missing token aborts before any request is sent.
                    if (!string.IsNullOrEmpty(token))
                    {
                        request.SetRequestHeader("Authorization", $"Bearer {token}");
                    }
                    else if (requireAuth)
                    {
                        ImportLogger.Warning($"Authentication required but no token available");
                        return (false, null, null);
                    }
                    
                    var operation = request.SendWebRequest();
                    while (!operation.isDone)
                    {
                        await Task.Delay(100);
                    }
                    
                    if (request.result == UnityWebRequest.Result.Success)
                    {
                        string jsonResponse = request.downloadHandler.text;
                        // Only the first 200 characters are logged; Math.Min keeps shorter replies
                        // in bounds.
                        ImportLogger.LogApiCall(url, strategy, 200, jsonResponse.Substring(0, Math.Min(200, jsonResponse.Length)));
                        
                        // Handle versions endpoint specially
                        if (url.EndsWith("/versions"))
                        {
                            // If the versions parse finds no link, execution continues into the
                            // generic parsing below.
                            ImportLogger.Log($"Parsing versions endpoint response");
                            string downloadURL = ParseAssetVersions(jsonResponse);
                            if (!string.IsNullOrEmpty(downloadURL))
                            {
                                ImportLogger.Success($"✅ Found download URL in versions response: {downloadURL}");
                                return (true, downloadURL, jsonResponse);
                            }
                        }
                        
                        // Parse as AssetResponse
                        var assetResponse = JsonUtility.FromJson<AssetResponse>(jsonResponse);
                        // The single-asset envelope is tried first. For an unpublished asset,
                        // versions are scanned from last to first, and the first with a link wins:
                        // with three versions where index 2 has none and index 1 has one, index 1
                        // is used. If none has a link, latest_version is still checked below.
                        if (assetResponse?.asset != null)
                        {
                            // Check if asset is unpublished (no download URL)
                            if (!assetResponse.asset.published)
                            {
                                ImportLogger.Warning($"⚠️ Asset is unpublished: {assetResponse.asset.name}");
                                
                                // Try to get latest version from asset_versions
                                if (assetResponse.asset.asset_versions != null && assetResponse.asset.asset_versions.Length > 0)
                                {
                                    ImportLogger.Log($"Found {assetResponse.asset.asset_versions.Length} versions for unpublished asset");
                                    
                                    // Find the latest uploaded version
                                    for (int i = assetResponse.asset.asset_versions.Length - 1; i >= 0; i--)
                                    {
                                        var version = assetResponse.asset.asset_versions[i];
                                        ImportLogger.Log($"Checking version {i}: upload_status={version?.upload_status ?? "null"}, download_url={version?.download_url?.url ?? "null"}");
                                        
                                        if (version?.download_url?.url != null)
                                        {
                                            ImportLogger.Success($"✅ Found download URL in unpublished asset version {i}: {version.download_url.url}");
                                            return (true, version.download_url.url, jsonResponse);
                                        }
                                    }
                                    ImportLogger.Warning($"No download URLs found in any version. Full response: {jsonResponse}");
                                }
                                else
                                {
                                    ImportLogger.Warning($"No asset_versions found for unpublished asset");
                                }
                            }
                            
                            // Applies to published assets and to unpublished ones whose version
                            // list gave no link.
                            if (assetResponse.asset.latest_version?.download_url?.url != null)
                            {
                                var downloadURL = assetResponse.asset.latest_version.download_url.url;
                                ImportLogger.Success($"✅ Found download URL in response: {downloadURL}");
                                return (true, downloadURL, jsonResponse);
                            }
                        }
                        
                        // Try parsing as array response
                        var assetsResponse = JsonUtility.FromJson<AssetsResponse>(jsonResponse);
                        // Next, the list envelope, where FindMatchingAssetInArray picks an entry
                        // by id or name.
                        if (assetsResponse?.assets != null && assetsResponse.assets.Length > 0)
                        {
                            var matchingAsset = FindMatchingAssetInArray(assetsResponse.assets, hybridAsset);
                            if (matchingAsset != null && matchingAsset.latest_version?.download_url?.url != null)
                            {
                                var downloadURL = matchingAsset.latest_version.download_url.url;
                                ImportLogger.Success($"✅ Found download URL in asset array: {downloadURL}");
                                return (true, downloadURL, jsonResponse);
                            }
                        }
                        
                        // A 200 reply without a link counts as failure, so the caller moves on to
                        // its next route.
                        ImportLogger.Warning($"⚠️ HTTP 200 but no download URL found in response from [{strategy}]");
                        return (false, null, jsonResponse);
                    }
                    else
                    {
                        ImportLogger.LogApiCall(url, strategy, (int)request.responseCode, 
                            request.downloadHandler.text?.Substring(0, Math.Min(200, request.downloadHandler.text.Length)));
                        // Non-success replies are logged with their status code and the first 200
                        // characters of the body.
                        return (false, null, request.downloadHandler.text);
                    }
                }
            }
            catch (Exception ex)
            {
                ImportLogger.Error($"Exception trying [{strategy}] endpoint {url}: {ex.Message}");
                return (false, null, null);
            }
        }
        
        /// <summary>
        /// Parse asset versions array to find latest download URL
        /// </summary>
        private static string ParseAssetVersions(string json)
        {
            // Accepts either a bare array of versions or a single-asset envelope and returns the
            // last version's link, or null. Unlike the unpublished scan in
            // TryAssetUploaderEndpoint, only the last element is examined; if it has no link,
            // earlier ones are ignored.
            try
            {
                ImportLogger.Log($"Attempting to parse asset_versions from JSON");
                
                // Check if the entire response is a versions array
                if (json.Trim().StartsWith("["))
                {
                    // Wrap the array in an object for JsonUtility
                    string wrappedJson = $"{{\"versions\":{json}}}";
                    // A reply [A,B] is parsed as {"versions":[A,B]}, which JsonUtility can read
                    // into the wrapper.
                    var parsedWrapper = JsonUtility.FromJson<AssetVersionsWrapper>(wrappedJson);
                    
                    if (parsedWrapper?.versions != null && parsedWrapper.versions.Length > 0)
                    {
                        // Get the last version (typically the latest)
                        var lastVersion = parsedWrapper.versions[parsedWrapper.versions.Length - 1];
                        
                        if (lastVersion?.download_url?.url != null)
                        {
                            ImportLogger.Success($"Found download URL in versions array: {lastVersion.download_url.url}");
                            return lastVersion.download_url.url;
                        }
                    }
                }
                else
                {
                    // Asset response with asset_versions field
                    var assetResponse = JsonUtility.FromJson<AssetResponse>(json);
                    
                    if (assetResponse?.asset?.asset_versions != null && assetResponse.asset.asset_versions.Length > 0)
                    {
                        // Find the last/latest uploaded version
                        var lastVersion = assetResponse.asset.asset_versions[assetResponse.asset.asset_versions.Length - 1];
                        
                        if (lastVersion?.download_url?.url != null)
                        {
                            ImportLogger.Success($"Found download URL in asset versions: {lastVersion.download_url.url}");
                            return lastVersion.download_url.url;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse errors are logged and end in null; they are never thrown.
                ImportLogger.Error($"Failed to parse asset versions: {ex.Message}");
            }
            
            return null;
        }
        
        /// <summary>
        /// Find matching asset in array with multiple matching strategies
        /// </summary>
        private static AssetMetadata FindMatchingAssetInArray(AssetMetadata[] assets, HybridAssetMetadata hybridAsset)
        {
            // An id equal to asset_id anywhere in the array wins. Otherwise assets are checked in
            // array order, each for an equal trimmed lower-cased name, then for one name
            // containing the other. An earlier partial match beats a later exact one: for "Chair"
            // with names "Armchair" and "Chair", Armchair is returned.
            var exactIdMatch = assets.FirstOrDefault(a => a.id == hybridAsset.asset_id);
            if (exactIdMatch != null)
            {
                ImportLogger.Log($"Found exact ID match: {exactIdMatch.id}");
                return exactIdMatch;
            }
            
            foreach (var asset in assets)
            {
                // Strategy 1: Exact ID match (primary)
                if (asset.id == hybridAsset.asset_id)
                {
                    ImportLogger.Log($"Found exact ID match: {asset.id}");
                    return asset;
                }
                
                // Strategy 2: Name match (normalized)
                if (!string.IsNullOrEmpty(asset.name) && !string.IsNullOrEmpty(hybridAsset.name))
                {
                    // When either name is null or empty, both name rules are skipped for that
                    // asset.
                    var normalizedAssetName = asset.name.Trim().ToLowerInvariant();
                    var normalizedHybridName = hybridAsset.name.Trim().ToLowerInvariant();
                    
                    if (normalizedAssetName == normalizedHybridName)
                    {
                        ImportLogger.Log($"Found name match: '{asset.name}' == '{hybridAsset.name}'");
                        return asset;
                    }
                    
                    // Strategy 3: Partial name match
                    if (normalizedAssetName.Contains(normalizedHybridName) || 
                        normalizedHybridName.Contains(normalizedAssetName))
                    {
                        ImportLogger.Log($"Found partial name match: '{asset.name}' ~ '{hybridAsset.name}'");
                        return asset;
                    }
                }
            }
            
            ImportLogger.Warning($"No matching asset found in array for: {hybridAsset.name}");
            return null;
        }
        
        /// <summary>
        /// Search in published furniture assets
        /// </summary>
        private static async Task<(bool success, string downloadURL)> SearchInPublishedAssets(HybridAssetMetadata hybridAsset)
        {
            // Fetches one page of up to 100 published furniture assets, with no Authorization
            // header, and looks for a match. Assets beyond that page are never seen.
            ImportLogger.Log($"🔍 Searching in published assets for: {hybridAsset.name}");
            
            try
            {
                string url = $"{ASSETS_API_ENDPOINT}/assets/published?asset_type=furniture&limit=100";
                
                using (UnityWebRequest request = UnityWebRequest.Get(url))
                {
                    request.SetRequestHeader("Content-Type", "application/json");
                    
                    var operation = request.SendWebRequest();
                    while (!operation.isDone)
                    {
                        await Task.Delay(100);
                    }
                    
                    if (request.result == UnityWebRequest.Result.Success)
                    {
                        string jsonResponse = request.downloadHandler.text;
                        ImportLogger.Log($"Got published assets response, searching for match...");
                        
                        // The envelope parse runs first. If it yields no usable match, the same
                        // text is parsed again as a bare array through JsonHelper.
                        var assetsResponse = JsonUtility.FromJson<AssetsResponse>(jsonResponse);
                        if (assetsResponse?.assets != null)
                        {
                            var matchingAsset = FindMatchingAssetInArray(assetsResponse.assets, hybridAsset);
                            if (matchingAsset != null && matchingAsset.latest_version?.download_url?.url != null)
                            {
                                ImportLogger.Success($"✅ Found matching asset in published assets: ID {matchingAsset.id}");
                                return (true, matchingAsset.latest_version.download_url.url);
                            }
                        }
                        
                        // Handle case where API returns array directly
                        var assets = JsonHelper.FromJson<AssetMetadata>(jsonResponse);
                        if (assets != null)
                        {
                            var matchingAsset = FindMatchingAssetInArray(assets, hybridAsset);
                            if (matchingAsset != null && matchingAsset.latest_version?.download_url?.url != null)
                            {
                                ImportLogger.Success($"✅ Found matching asset in direct array: ID {matchingAsset.id}");
                                return (true, matchingAsset.latest_version.download_url.url);
                            }
                        }
                        
                        ImportLogger.Warning($"Asset '{hybridAsset.name}' not found in published assets");
                        return (false, null);
                    }
                    else
                    {
                        ImportLogger.Warning($"Failed to fetch published assets: {request.responseCode}");
                        return (false, null);
                    }
                }
            }
            catch (Exception ex)
            {
                ImportLogger.Error($"Exception searching published assets: {ex.Message}");
                return (false, null);
            }
        }
        
        /// <summary>
        /// Update hybrid asset with download URL and create minimal assetUploaderData if needed
        /// </summary>
        private static bool UpdateHybridAssetWithDownloadURL(HybridAssetMetadata hybridAsset, string downloadURL)
        {
            // Fills only the missing parts of assetUploaderData, keeping anything already there,
            // then stores the link and sets the loaded flag. An empty link changes nothing and
            // returns false.
            if (string.IsNullOrEmpty(downloadURL))
            {
                ImportLogger.Error("Cannot update with empty download URL");
                return false;
            }
            
            // Create minimal AssetUploader data structure for download
            if (hybridAsset.assetUploaderData == null)
            {
                // New data gets the hybrid's asset_id and name, and asset_type "furniture".
                hybridAsset.assetUploaderData = new AssetMetadata
                {
                    id = hybridAsset.asset_id,
                    name = hybridAsset.name,
                    asset_type = "furniture"
                };
            }
            
            // Ensure structure is complete
            if (hybridAsset.assetUploaderData.latest_version == null)
            {
                hybridAsset.assetUploaderData.latest_version = new AssetVersion();
            }
            
            if (hybridAsset.assetUploaderData.latest_version.asset_furniture_detail == null)
            {
                // The detail carries the licensing object_type, so an "activity" item lands in
                // HousingFurniture/Activity. Since a detail now always exists, IsAssetCompatible
                // reports such a furniture asset as incompatible.
                hybridAsset.assetUploaderData.latest_version.asset_furniture_detail = new AssetFurnitureDetail
                {
                    object_type = hybridAsset.object_type
                };
            }
            
            if (hybridAsset.assetUploaderData.latest_version.download_url == null)
            {
                hybridAsset.assetUploaderData.latest_version.download_url = new DownloadUrlInfo();
            }
            
            // Set the download URL
            hybridAsset.assetUploaderData.latest_version.download_url.url = downloadURL;
            // The flag lets a later LoadDownloadInfo call return true at once without repeating
            // the lookups.
            hybridAsset.downloadInfoLoaded = true;
            
            ImportLogger.Success($"✅ Updated hybrid asset '{hybridAsset.name}' with download URL: {downloadURL}");
            return true;
        }
        
        /// <summary>
        /// Download hybrid asset directly using License API
        /// </summary>
        public static async Task<bool> DownloadHybridAsset(HybridAssetMetadata hybridAsset, string targetPath = null, Action<float> progressCallback = null)
        {
            // Progress is split into stages: 0.1 before resolving, 0.2 after, then the download's
            // 0 to 1 maps onto 0.2 to 1.0.
            progressCallback?.Invoke(0.1f);
            
            // Load download info if not already loaded
            if (!await LoadDownloadInfo(hybridAsset) || hybridAsset.assetUploaderData == null)
            {
                // A failed resolution or missing data stops here, before any download starts.
                ImportLogger.Error($"Failed to get download info for asset: {hybridAsset.name}");
                return false;
            }
            
            progressCallback?.Invoke(0.2f);
            
            // Now use Asset Uploader data for download
            if (string.IsNullOrEmpty(hybridAsset.assetUploaderData.latest_version?.download_url?.url))
            {
                ImportLogger.Error($"No download URL for asset: {hybridAsset.name}");
                return false;
            }
            
            // Download using existing method
            return await DownloadAndImportAsset(hybridAsset.assetUploaderData, (progress) => 
            {
                // Half-way through the transfer, 0.2 + 0.5 × 0.8 reports 0.6; a finished transfer
                // reports 1.0.
                progressCallback?.Invoke(0.2f + (progress * 0.8f));
            });
        }

        /// <summary>
        /// Purchase an asset using License API
        /// </summary>
        public static async Task<bool> PurchaseAsset(HybridAssetMetadata hybridAsset)
        {
            // A null asset is rejected before any request is made.
            if (hybridAsset == null)
            {
                ImportLogger.Error("Cannot purchase null asset");
                return false;
            }
            
            ImportLogger.Log($"Attempting to acquire asset: {hybridAsset.name} (ID: {hybridAsset.item_id}, Price: {hybridAsset.price})");
            
            try
            {
                // Get current license label
                string licenseLabel = await GetCurrentLicenseLabel();
                if (string.IsNullOrEmpty(licenseLabel))
                {
                    ImportLogger.Error("Failed to get license label");
                    return false;
                }
                
                // Get ID token for authentication
                string idToken = await GetIdTokenForLicenseAPI();
                if (string.IsNullOrEmpty(idToken))
                {
                    ImportLogger.Error("Failed to get ID token");
                    return false;
                }
                
                // Three routes are tried in order. A 404 moves on to the next, any other failure
                // stops with false, and the first success marks the asset purchased and returns
                // true. Reaching the end means all three answered 404.
                string[] purchaseEndpoints = {
                    $"{LICENSE_API_BASE}/v1/admin/licenses/{licenseLabel}/items/{hybridAsset.item_id}/purchase",
                    $"{LICENSE_API_BASE}/v1/admin/licenses/{licenseLabel}/items/{hybridAsset.item_id}/acquire",
                    $"{LICENSE_API_BASE}/v1/licenses/{licenseLabel}/items/{hybridAsset.item_id}/purchase"
                };
                
                foreach (string endpoint in purchaseEndpoints)
                {
                    ImportLogger.Log($"Trying purchase endpoint: {endpoint}");
                    
                    // PostWwwForm with an empty form sends a POST with no fields; the Content-Type
                    // set below then labels it as JSON.
                    using (UnityWebRequest request = UnityWebRequest.PostWwwForm(endpoint, ""))
                    {
                        request.SetRequestHeader("Authorization", $"Bearer {idToken}");
                        request.SetRequestHeader("Content-Type", "application/json");
                        
                        var operation = request.SendWebRequest();
                        while (!operation.isDone)
                        {
                            await Task.Delay(100);
                        }
                        
                        if (request.result == UnityWebRequest.Result.Success)
                        {
                            // Only the local purchased flag changes; download info still has to be
                            // resolved separately through LoadDownloadInfo.
                            ImportLogger.Success($"Successfully acquired asset: {hybridAsset.name}");
                            
                            // Update the asset's purchased status
                            hybridAsset.purchased = true;
                            
                            return true;
                        }
                        else
                        {
                            ImportLogger.Warning($"Purchase endpoint failed: {request.responseCode} - {request.error}");
                            
                            // If this is a 404, try the next endpoint
                            if (request.responseCode == 404)
                            {
                                continue;
                            }
                            else
                            {
                                ImportLogger.Error($"Purchase failed: {request.downloadHandler.text}");
                                return false;
                            }
                        }
                    }
                }
                
                ImportLogger.Error("All purchase endpoints failed");
                return false;
            }
            catch (Exception ex)
            {
                ImportLogger.Error($"Exception during purchase: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Get authentication token for Asset Uploader API requests
        /// </summary>
        private static string GetAuthenticationToken()
        {
            // Only provide token if user is logged in
            if (!LoginManager.isLogin)
            {
                // No token is returned while LoginManager.isLogin is false, whatever is stored
                // elsewhere.
                return null;
            }
            
            try
            {
                // First try to access the SDK's private token field directly
                var tokenField = typeof(ALVERIX.SolvaZo.Core.User).GetField("IdToken", 
                    System.Reflection.BindingFlags.Static | 
                    System.Reflection.BindingFlags.NonPublic);
                    
                // The SDK's User type is named in full because the nested User class above would
                // otherwise be picked. Reflection reads its static non-public IdToken field; if
                // the field is absent or empty, EditorPrefs is tried next.
                if (tokenField != null)
                {
                    var token = tokenField.GetValue(null) as string;
                    if (!string.IsNullOrEmpty(token))
                    {
                        return token;
                    }
                }
                
                // Try to get from EditorPrefs (SDK stores token there)
                var tokenFromPrefs = EditorPrefs.GetString("SolvaZoUserToken", "");
                // Reads the token stored under the SolvaZoUserToken key. The empty default makes a
                // missing key fall through to null.
                if (!string.IsNullOrEmpty(tokenFromPrefs))
                {
                    return tokenFromPrefs;
                }
            }
            catch (Exception ex)
            {
                // Reflection errors are logged as warnings and end in null, just like a missing
                // token.
                Debug.LogWarning($"[ImportAssets] Error getting authentication token: {ex.Message}");
            }
            
            return null;
        }
    }
}
