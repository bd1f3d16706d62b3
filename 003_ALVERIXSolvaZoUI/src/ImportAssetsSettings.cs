/*
 * Keeps the import-assets window's user options in Unity's EditorPrefs, with one key per option
 * and each option exposed as a static property. Each getter falls back to a compile-time default
 * when its key is absent, and each setter clamps or validates the value before writing. Nothing is
 * cached in memory, so every read goes to EditorPrefs and a change made by one caller is seen by
 * all others at once. Two endpoints and two flags are fixed constants with no stored key.
 * ResetToDefaults writes every default back through the setters, while ClearAllSettings deletes
 * the keys so the getters fall back to the defaults.
 */
using UnityEngine;
using UnityEditor;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// インポートアセットウィンドウの設定を管理するクラス
    /// </summary>
    public static class ImportAssetsSettings
    {
        // デフォルト値
        private const int DEFAULT_ITEMS_PER_PAGE = 20;
        private const bool DEFAULT_SHOW_THUMBNAILS = true;
        private const float DEFAULT_THUMBNAIL_SIZE = 128f;
        private const string DEFAULT_DOWNLOAD_PATH = "Assets/ImportedAssets";
        private const bool DEFAULT_CREATE_SUBFOLDERS = true;
        private const bool DEFAULT_SHOW_IMPORT_DIALOG = true;
        private const bool DEFAULT_ENABLE_CACHE = true;
        private const int DEFAULT_CACHE_EXPIRATION_DAYS = 7;
        /// <summary>
        /// Declared as long to match MaxCacheSizeMB, but the option is kept under an int key, so it
        /// is cast to int wherever it is stored.
        /// </summary>
        private const long DEFAULT_MAX_CACHE_SIZE_MB = 500;
        private const bool DEFAULT_DEBUG_MODE = false;

        // EditorPrefs キー
        private const string KEY_PREFIX = "SolvaZo.ImportAssets.";
        /// <summary>
        /// Every key shares KEY_PREFIX so these entries stay apart from other EditorPrefs entries,
        /// which are shared by every project opened by the same user.
        /// </summary>
        private const string KEY_ITEMS_PER_PAGE = KEY_PREFIX + "ItemsPerPage";
        private const string KEY_SHOW_THUMBNAILS = KEY_PREFIX + "ShowThumbnails";
        private const string KEY_THUMBNAIL_SIZE = KEY_PREFIX + "ThumbnailSize";
        private const string KEY_DEFAULT_DOWNLOAD_PATH = KEY_PREFIX + "DefaultDownloadPath";
        private const string KEY_CREATE_SUBFOLDERS = KEY_PREFIX + "CreateSubfolders";
        private const string KEY_SHOW_IMPORT_DIALOG = KEY_PREFIX + "ShowImportDialog";
        private const string KEY_ENABLE_CACHE = KEY_PREFIX + "EnableCache";
        private const string KEY_CACHE_EXPIRATION_DAYS = KEY_PREFIX + "CacheExpirationDays";
        private const string KEY_MAX_CACHE_SIZE_MB = KEY_PREFIX + "MaxCacheSizeMB";
        private const string KEY_DEBUG_MODE = KEY_PREFIX + "DebugMode";

        // システム設定（ハードコード・変更不可）
        private const string ASSET_UPLOADER_API_ENDPOINT = "https://asset-upload.service.example";
        /// <summary>
        /// The endpoints have no key and no setter, so no settings change can alter them.
        /// </summary>
        private const string LICENSE_API_ENDPOINT = "https://license.api.service.example";

        /// <summary>
        /// アセットアップローダーAPIエンドポイントURL（読み取り専用）
        /// </summary>
        public static string AssetUploaderApiEndpoint => ASSET_UPLOADER_API_ENDPOINT;

        /// <summary>
        /// ライセンスAPIエンドポイントURL（読み取り専用）
        /// </summary>
        public static string LicenseApiEndpoint => LICENSE_API_ENDPOINT;

        /// <summary>
        /// 1ページに表示するアイテム数
        /// </summary>
        public static int ItemsPerPage
        {
            get => EditorPrefs.GetInt(KEY_ITEMS_PER_PAGE, DEFAULT_ITEMS_PER_PAGE);
            // The clamp runs only on write, so 5 is stored as 10 and 150 as 100, while the getter
            // returns whatever is stored.
            set => EditorPrefs.SetInt(KEY_ITEMS_PER_PAGE, Mathf.Clamp(value, 10, 100));
        }

        /// <summary>
        /// サムネイル表示の有効/無効
        /// </summary>
        public static bool ShowThumbnails
        {
            get => EditorPrefs.GetBool(KEY_SHOW_THUMBNAILS, DEFAULT_SHOW_THUMBNAILS);
            set => EditorPrefs.SetBool(KEY_SHOW_THUMBNAILS, value);
        }

        /// <summary>
        /// サムネイルサイズ
        /// </summary>
        public static float ThumbnailSize
        {
            get => EditorPrefs.GetFloat(KEY_THUMBNAIL_SIZE, DEFAULT_THUMBNAIL_SIZE);
            // A size of 300 is stored as 256 and 32 as 64.
            set => EditorPrefs.SetFloat(KEY_THUMBNAIL_SIZE, Mathf.Clamp(value, 64f, 256f));
        }

        /// <summary>
        /// デフォルトのダウンロード先
        /// </summary>
        public static string DefaultDownloadPath
        {
            get => EditorPrefs.GetString(KEY_DEFAULT_DOWNLOAD_PATH, DEFAULT_DOWNLOAD_PATH);
            // The check needs the "Assets/" prefix with its slash, so null, empty, "Assets" alone,
            // or an absolute path are all refused.
            set 
            {
                // Assets配下のパスのみ許可
                if (string.IsNullOrEmpty(value) || !value.StartsWith("Assets/"))
                {
                    // A refused path is only logged, with no exception and no return value, so the
                    // previously stored path stays in effect and the caller gets no signal.
                    Debug.LogError("[ImportAssets] Download path must be within Assets folder");
                    return;
                }
                EditorPrefs.SetString(KEY_DEFAULT_DOWNLOAD_PATH, value);
            }
        }

        /// <summary>
        /// サブフォルダ作成の有効/無効
        /// </summary>
        public static bool CreateSubfolders
        {
            get => EditorPrefs.GetBool(KEY_CREATE_SUBFOLDERS, DEFAULT_CREATE_SUBFOLDERS);
            set => EditorPrefs.SetBool(KEY_CREATE_SUBFOLDERS, value);
        }

        /// <summary>
        /// インポートダイアログの表示
        /// </summary>
        public static bool ShowImportDialog
        {
            get => EditorPrefs.GetBool(KEY_SHOW_IMPORT_DIALOG, DEFAULT_SHOW_IMPORT_DIALOG);
            set => EditorPrefs.SetBool(KEY_SHOW_IMPORT_DIALOG, value);
        }

        /// <summary>
        /// キャッシュの有効/無効
        /// </summary>
        public static bool EnableCache
        {
            get => EditorPrefs.GetBool(KEY_ENABLE_CACHE, DEFAULT_ENABLE_CACHE);
            set => EditorPrefs.SetBool(KEY_ENABLE_CACHE, value);
        }

        /// <summary>
        /// キャッシュ有効期限（日数）
        /// </summary>
        public static int CacheExpirationDays
        {
            get => EditorPrefs.GetInt(KEY_CACHE_EXPIRATION_DAYS, DEFAULT_CACHE_EXPIRATION_DAYS);
            // A value of 0 is stored as 1 and 45 as 30.
            set => EditorPrefs.SetInt(KEY_CACHE_EXPIRATION_DAYS, Mathf.Clamp(value, 1, 30));
        }

        /// <summary>
        /// 最大キャッシュサイズ（MB）
        /// </summary>
        public static long MaxCacheSizeMB
        {
            // The value is kept in an int slot and widens to long on read.
            get => EditorPrefs.GetInt(KEY_MAX_CACHE_SIZE_MB, (int)DEFAULT_MAX_CACHE_SIZE_MB);
            // The long goes through Mathf.Clamp's float overload and is cast back to int, so 50
            // becomes 100 and 5000 becomes 2000.
            set => EditorPrefs.SetInt(KEY_MAX_CACHE_SIZE_MB, (int)Mathf.Clamp(value, 100, 2000));
        }

        /// <summary>
        /// デバッグモードの有効/無効
        /// </summary>
        public static bool DebugMode
        {
            get => EditorPrefs.GetBool(KEY_DEBUG_MODE, DEFAULT_DEBUG_MODE);
            set => EditorPrefs.SetBool(KEY_DEBUG_MODE, value);
        }

        /// <summary>
        /// 認証を使用するかどうか
        /// </summary>
        public static bool UseAuthentication
        {
            // This flag has no setter and no key, so settings cannot turn authentication off.
            get => true; // 常に認証を使用する
        }

        /// <summary>
        /// モックデータを使用するかどうか
        /// </summary>
        public static bool UseMockData
        {
            // This flag is fixed to false the same way, so no stored preference enables mock data.
            get => false; // プロダクション用
        }

        /// <summary>
        /// 設定をデフォルトにリセット
        /// </summary>
        public static void ResetToDefaults()
        {
            // Each assignment runs through its setter and leaves an explicit key behind. Every
            // default lies inside its setter's range and the path starts with "Assets/", so no
            // default is altered or rejected.
            ItemsPerPage = DEFAULT_ITEMS_PER_PAGE;
            ShowThumbnails = DEFAULT_SHOW_THUMBNAILS;
            ThumbnailSize = DEFAULT_THUMBNAIL_SIZE;
            DefaultDownloadPath = DEFAULT_DOWNLOAD_PATH;
            CreateSubfolders = DEFAULT_CREATE_SUBFOLDERS;
            ShowImportDialog = DEFAULT_SHOW_IMPORT_DIALOG;
            EnableCache = DEFAULT_ENABLE_CACHE;
            CacheExpirationDays = DEFAULT_CACHE_EXPIRATION_DAYS;
            MaxCacheSizeMB = DEFAULT_MAX_CACHE_SIZE_MB;
            DebugMode = DEFAULT_DEBUG_MODE;
        }

        /// <summary>
        /// すべての設定を削除
        /// </summary>
        public static void ClearAllSettings()
        {
            // Deleting the keys instead of writing values leaves no entries behind, so every
            // getter returns its DEFAULT_ constant until a setter runs again.
            EditorPrefs.DeleteKey(KEY_ITEMS_PER_PAGE);
            EditorPrefs.DeleteKey(KEY_SHOW_THUMBNAILS);
            EditorPrefs.DeleteKey(KEY_THUMBNAIL_SIZE);
            EditorPrefs.DeleteKey(KEY_DEFAULT_DOWNLOAD_PATH);
            EditorPrefs.DeleteKey(KEY_CREATE_SUBFOLDERS);
            EditorPrefs.DeleteKey(KEY_SHOW_IMPORT_DIALOG);
            EditorPrefs.DeleteKey(KEY_ENABLE_CACHE);
            EditorPrefs.DeleteKey(KEY_CACHE_EXPIRATION_DAYS);
            EditorPrefs.DeleteKey(KEY_MAX_CACHE_SIZE_MB);
            EditorPrefs.DeleteKey(KEY_DEBUG_MODE);
        }
    }
}
