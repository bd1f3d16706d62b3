/*
 * Editor window that browses a remote asset catalog, filters and sorts it locally, and lets a
 * logged-in user acquire free assets or import them into the project. On enable it checks login,
 * builds its textures and awaits one catalog page from
 * ImportAssetsManager.FetchAssetsFromLicenseAPI, turning each record into an AssetItem in
 * _allAssets. FilterAssets then rebuilds _filteredAssets from the category, search text and sort
 * mode, and GetPagedAssets slices the current page out of it for the card grid and footer. Card
 * buttons start AcquireAsset or ImportAsset, which run async and report progress through fields
 * that OnGUI draws as an overlay. Thumbnails are fetched lazily as cards are drawn, cached by
 * asset id, and destroyed when the window is disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEditor;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// Import Assetsウィンドウ - 無料アセットのダウンロードとインベントリ取り込みUI
    /// </summary>
    public class ImportAssetsWindow : EditorWindow
    {
        // カテゴリーフィルター
        private enum AssetCategory
        {
            /// <summary>
            /// All matches every item in FilterAssets. Each name is also placed into a translation
            /// key for its header button, so renaming a value changes which text is looked up.
            /// </summary>
            All,
            HousingFurniture,
            Avatar,
        }

        // ソートモード
        private enum AssetSortMode
        {
            /// <summary>
            /// The first value, so it is the sort mode a new window starts with.
            /// </summary>
            Popular,
            Recent,
            Name,
            Rating
        }

        // UI状態
        private AssetCategory _selectedCategory = AssetCategory.All;
        /// <summary>
        /// Left at its default (Popular) until the header dropdown changes it; a change re-sorts
        /// only and keeps the current page.
        /// </summary>
        private AssetSortMode _sortMode;
        /// <summary>
        /// Matched as a case-insensitive substring of asset names, and an empty string matches
        /// everything; it is also sent to the catalog fetch.
        /// </summary>
        private string _searchQuery = "";
        private Vector2 _scrollPosition;
        /// <summary>
        /// Zero-based page index. Changing it only re-slices _filteredAssets locally, while
        /// LoadAssetCatalog also sends it to the catalog fetch.
        /// </summary>
        private int _currentPage = 0;
        /// <summary>
        /// Read from settings on every access, so a settings change alters the page size used by
        /// paging and the next fetch without any event.
        /// </summary>
        private int ITEMS_PER_PAGE => ImportAssetsSettings.ItemsPerPage; // 設定から取得
        /// <summary>
        /// While true, DrawContent shows _loadingMessage instead of the grid; LoadAssetCatalog sets
        /// it and its finally block clears it.
        /// </summary>
        private bool _isLoadingAssets = false;
        /// <summary>
        /// Set by ImportAsset before its first await and cleared on each exit path shown, so OnGUI
        /// draws the progress overlay only while a download is running.
        /// </summary>
        private bool _showProgressDialog = false;
        /// <summary>
        /// Fraction from 0 to 1 written by the download progress callbacks and shown as a rounded
        /// percentage, e.g. 0.456 is drawn as 46%.
        /// </summary>
        private float _downloadProgress = 0f;
        private string _currentDownloadName = "";

        // データキャッシュ
        private List<AssetItem> _allAssets = new List<AssetItem>();
        /// <summary>
        /// Result of FilterAssets: a new list built from _allAssets and then sorted, so sorting
        /// never reorders the master list.
        /// </summary>
        private List<AssetItem> _filteredAssets = new List<AssetItem>();
        /// <summary>
        /// Keyed by asset id. Holds both downloaded thumbnails and generated placeholders, and the
        /// window destroys all of them in OnDisable.
        /// </summary>
        private Dictionary<string, Texture2D> _thumbnailCache = new Dictionary<string, Texture2D>();

        // スタイル
        private GUIStyle _headerStyle;
        /// <summary>
        /// This and the other styles are built together in OnGUI, so the null check on _headerStyle
        /// stands for all five.
        /// </summary>
        private GUIStyle _cardStyle;
        private GUIStyle _cardTitleStyle;
        private GUIStyle _categoryButtonStyle;
        private GUIStyle _searchFieldStyle;
        /// <summary>
        /// One-pixel textures from InitializeStyles; GUI.DrawTexture stretches them to fill any
        /// rect.
        /// </summary>
        private Texture2D _backgroundTexture;
        private Texture2D _cardBackgroundTexture;

        // レイアウト定数
        private const float WINDOW_MIN_WIDTH = 800f;
        /// <summary>
        /// Passed to minSize in ShowWindow; at this width the grid fits three card columns.
        /// </summary>
        private const float WINDOW_MIN_HEIGHT = 600f;
        private const float HEADER_HEIGHT = 60f;
        /// <summary>
        /// The content area is the window height minus this and HEADER_HEIGHT, so header, grid and
        /// footer never overlap.
        /// </summary>
        private const float FOOTER_HEIGHT = 40f;
        private const float CARD_WIDTH = 200f;
        private const float CARD_HEIGHT = 250f;
        /// <summary>
        /// Used on both sides of each card, so one grid cell is CARD_WIDTH + 2 * CARD_MARGIN = 220
        /// px wide and CARD_HEIGHT + 2 * CARD_MARGIN = 270 px tall.
        /// </summary>
        private const float CARD_MARGIN = 10f;

        // ローディングメッセージ
        private string _loadingMessage = "";
        
        // ハイブリッドモード
        private bool _useHybridMode = true; // ハイブリッドAPI使用フラグ（デフォルトで有効）

        // The menu entry at this path is ImportAssetsMenu's, the fuller one (login offer, known errors first).
        public static void ShowWindow()
        {
            // ログインチェック
            if (!LoginManager.isLogin)
            {
                // Runs before GetWindow, so no window instance is created or focused while logged
                // out.
                EditorUtility.DisplayDialog(
                    TranslationDatabase.GetTranslation("ImportAssets_LoginRequired_Title"),
                    TranslationDatabase.GetTranslation("ImportAssets_LoginRequired_Message"),
                    TranslationDatabase.GetTranslation("Common_OK")
                );
                return;
            }

            // Returns the open instance if there is one, otherwise creates it, so repeated calls
            // do not stack windows.
            var window = GetWindow<ImportAssetsWindow>();
            window.titleContent = new GUIContent(TranslationDatabase.GetTranslation("ImportAssets_WindowTitle"));
            window.minSize = new Vector2(WINDOW_MIN_WIDTH, WINDOW_MIN_HEIGHT);
            window.Show();
        }

        /// <summary>
        /// OnEnable also runs for windows Unity reopens by itself, which never pass through
        /// ShowWindow, so the login check is repeated here.
        /// </summary>
        private void OnEnable()
        {
            // ログインチェック（ウィンドウ開いた時にも確認）
            if (!LoginManager.isLogin)
            {
                EditorUtility.DisplayDialog(
                    TranslationDatabase.GetTranslation("ImportAssets_LoginRequired_Title"),
                    TranslationDatabase.GetTranslation("ImportAssets_LoginRequired_Message"),
                    TranslationDatabase.GetTranslation("Common_OK")
                );
                // Closes the window right away and returns before styles or catalog loading, so
                // nothing is fetched without a login.
                Close();
                return;
            }

            InitializeStyles();
            // Starts the async fetch without waiting; OnEnable returns at once and the grid
            // appears when the load's finally block repaints.
            LoadAssetCatalog();
        }

        /// <summary>
        /// Every cached texture is destroyed on disable and the cache is cleared, so a re-enabled
        /// window downloads its thumbnails again.
        /// </summary>
        private void OnDisable()
        {
            // サムネイルキャッシュをクリア
            foreach (var thumbnail in _thumbnailCache.Values)
            {
                if (thumbnail != null)
                {
                    // DestroyImmediate is used because these are editor-time objects, where
                    // deferred Destroy cannot be used.
                    DestroyImmediate(thumbnail);
                }
            }
            _thumbnailCache.Clear();
        }

        /// <summary>
        /// Only the two background textures are built here; the GUIStyles wait for OnGUI because
        /// EditorStyles and GUI.skin can only be used from inside GUI code.
        /// </summary>
        private void InitializeStyles()
        {
            // 背景テクスチャ
            _backgroundTexture = new Texture2D(1, 1);
            _backgroundTexture.SetPixel(0, 0, new Color(0.2f, 0.2f, 0.2f));
            _backgroundTexture.Apply();

            // カード背景テクスチャ
            _cardBackgroundTexture = new Texture2D(1, 1);
            _cardBackgroundTexture.SetPixel(0, 0, new Color(0.25f, 0.25f, 0.25f));
            _cardBackgroundTexture.Apply();
        }

        private void OnGUI()
        {
            // スタイル初期化
            if (_headerStyle == null)
            {
                // Built on the first OnGUI call instead of in OnEnable because GUI.skin is only
                // usable during GUI events.
                _headerStyle = new GUIStyle(EditorStyles.toolbar)
                {
                    fixedHeight = HEADER_HEIGHT,
                    fontSize = 14,
                    fontStyle = FontStyle.Bold
                };

                _cardStyle = new GUIStyle(GUI.skin.box)
                {
                    padding = new RectOffset(5, 5, 5, 5),
                    margin = new RectOffset(10, 10, 10, 10)
                };

                _cardTitleStyle = new GUIStyle(EditorStyles.label)
                {
                    alignment = TextAnchor.MiddleCenter,
                    wordWrap = true,
                    fontSize = 12
                };

                _categoryButtonStyle = new GUIStyle(EditorStyles.toolbarButton)
                {
                    fontSize = 12
                };

                _searchFieldStyle = new GUIStyle(EditorStyles.toolbarSearchField)
                {
                    fontSize = 12
                };
            }

            // 背景描画
            GUI.DrawTexture(new Rect(0, 0, position.width, position.height), _backgroundTexture);

            // メインUI描画
            DrawHeader();
            
            // With an 800x600 window this gives a content area 800 px wide and 500 px tall
            // starting at y = 60.
            Rect contentRect = new Rect(0, HEADER_HEIGHT, position.width, position.height - HEADER_HEIGHT - FOOTER_HEIGHT);
            DrawContent(contentRect);
            
            DrawFooter();

            // ダウンロードプログレス表示
            if (_showProgressDialog)
            {
                // Drawn last so the dimmed overlay and dialog cover the header, grid and footer
                // drawn before it.
                DrawProgressDialog();
            }
        }

        private void DrawHeader()
        {
            GUILayout.BeginArea(new Rect(0, 0, position.width, HEADER_HEIGHT));
            EditorGUILayout.BeginHorizontal(EditorStyles.toolbar, GUILayout.Height(HEADER_HEIGHT));
            
            // タイトル
            GUILayout.Label(TranslationDatabase.GetTranslation("ImportAssets_Header"), _headerStyle, GUILayout.Width(150));
            
            GUILayout.Space(20);

            // カテゴリーフィルターボタン
            DrawCategoryButtons();
            
            GUILayout.FlexibleSpace();

            // 検索フィールド
            EditorGUI.BeginChangeCheck();
            // The field width reuses CARD_WIDTH. The change check makes FilterAssets run only on
            // edits, not on every repaint.
            _searchQuery = EditorGUILayout.TextField(_searchQuery, _searchFieldStyle, GUILayout.Width(CARD_WIDTH));
            if (EditorGUI.EndChangeCheck())
            {
                FilterAssets();
            }

            GUILayout.Space(CARD_MARGIN);

            // ソート選択
            EditorGUI.BeginChangeCheck();
            // A new sort mode only re-sorts _filteredAssets; unlike FilterAssets it keeps the
            // current page and scroll position.
            _sortMode = (AssetSortMode)EditorGUILayout.EnumPopup(_sortMode, EditorStyles.toolbarDropDown, GUILayout.Width(100));
            if (EditorGUI.EndChangeCheck())
            {
                SortAssets();
            }

            EditorGUILayout.EndHorizontal();
            GUILayout.EndArea();
        }

        private void DrawCategoryButtons()
        {
            // Buttons follow enum order, so adding a category value adds a header button and needs
            // a matching translation key.
            var categories = System.Enum.GetValues(typeof(AssetCategory));
            foreach (AssetCategory category in categories)
            {
                // The selected category gets a blue tint; backgroundColor is global GUI state, so
                // it is set for every button.
                GUI.backgroundColor = _selectedCategory == category ? new Color(0.3f, 0.5f, 0.8f) : Color.white;

                // Builds keys such as ImportAssets_Category_Avatar from the enum value's name.
                if (GUILayout.Button(TranslationDatabase.GetTranslation($"ImportAssets_Category_{category}"), _categoryButtonStyle))
                {
                    _selectedCategory = category;
                    // A category click only filters the cached items; it does not start a new
                    // catalog fetch.
                    FilterAssets();
                }
            }
            // Resets the tint so controls drawn after the loop are not colored.
            GUI.backgroundColor = Color.white;
        }

        /// <summary>
        /// Draws either the loading message or a scrolling grid of the current page's cards inside
        /// the area OnGUI passes in.
        /// </summary>
        private void DrawContent(Rect contentRect)
        {
            // ローディング表示
            if (_isLoadingAssets)
            {
                // Flexible spaces on all four sides center the loading label in the area.
                GUILayout.BeginArea(contentRect);
                GUILayout.FlexibleSpace();
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                GUILayout.Label(_loadingMessage, EditorStyles.largeLabel);
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.FlexibleSpace();
                GUILayout.EndArea();
                // Returns before the grid so no cards or thumbnail loads start during a fetch.
                return;
            }

            // グリッド表示
            int columns = Mathf.Max(1, (int)((contentRect.width - CARD_MARGIN * 2) / (CARD_WIDTH + CARD_MARGIN * 2)));
            // Example: 800 px wide gives columns = (800 - 20) / 220 = 3.54, truncated to 3. Max(1,
            // ...) keeps at least one column in narrow windows, so the divisions below never
            // divide by zero.
            int rows = Mathf.CeilToInt((float)GetPagedAssets().Count / columns);
            // Example: 10 items in 3 columns gives 4 rows and a scroll height of 4 * 270 + 20 =
            // 1100 px.
            float scrollHeight = rows * (CARD_HEIGHT + CARD_MARGIN * 2) + CARD_MARGIN * 2;
            
            // The content rect is 20 px narrower than the view and its height comes from the row
            // count, so the view scrolls vertically only when the rows need it.
            _scrollPosition = GUI.BeginScrollView(contentRect, _scrollPosition, new Rect(0, 0, contentRect.width - 20, scrollHeight));
            
            // Recomputed here instead of reusing the slice from the row count; both calls read the
            // same fields in this frame.
            var pagedAssets = GetPagedAssets();
            for (int i = 0; i < pagedAssets.Count; i++)
            {
                // Fills the grid row by row: with 3 columns, item 4 goes to row 1, column 1.
                int row = i / columns;
                int col = i % columns;
                
                // Left edge is CARD_MARGIN + col * 220 + CARD_MARGIN, so column 0 starts at x = 20
                // and column 1 at x = 240; y follows the same pattern with 270 px steps.
                Rect cardRect = new Rect(
                    CARD_MARGIN + col * (CARD_WIDTH + CARD_MARGIN * 2) + CARD_MARGIN,
                    CARD_MARGIN + row * (CARD_HEIGHT + CARD_MARGIN * 2) + CARD_MARGIN,
                    CARD_WIDTH,
                    CARD_HEIGHT
                );

                DrawAssetCard(cardRect, pagedAssets[i]);
            }

            GUI.EndScrollView();
        }

        /// <summary>
        /// Draws one card, chooses its button label and action from hybrid and purchase state, and
        /// starts a thumbnail load when none is cached.
        /// </summary>
        private void DrawAssetCard(Rect rect, AssetItem asset)
        {
            // 互換性チェック（ハイブリッドモードの場合はスキップ）
            bool isCompatible = true;
            // Cards with hybrid metadata count as compatible here, and so do items with neither
            // metadata kind; only items with assetMetadata are checked against
            // ImportAssetsManager.
            if (asset.IsHybrid)
            {
                isCompatible = true; // ハイブリッドは後でチェック
            }
            else if (asset.assetMetadata != null)
            {
                isCompatible = ImportAssetsManager.IsAssetCompatible(asset.assetMetadata, out _);
            }

            // カード背景
            GUI.Box(rect, "", _cardStyle);
            // GUI.color tints everything drawn after it, so this shades only the card background
            // texture before the reset below.
            if (!isCompatible)
            {
                GUI.color = new Color(0.5f, 0.3f, 0.2f); // 互換性なしの場合は警告色
            }
            
            GUI.DrawTexture(rect, _cardBackgroundTexture);
            // Reset here so the thumbnail, title and buttons draw in their normal colors.
            GUI.color = Color.white;

            // サムネイル領域
            Rect thumbnailRect = new Rect(rect.x + 5, rect.y + 5, rect.width - CARD_MARGIN, rect.height - 80);
            // A missing key or an entry that was destroyed both count as no thumbnail.
            if (_thumbnailCache.ContainsKey(asset.id) && _thumbnailCache[asset.id] != null)
            {
                GUI.DrawTexture(thumbnailRect, _thumbnailCache[asset.id], ScaleMode.ScaleToFit);
            }
            else
            {
                // Runs on every draw until a texture is cached; LoadThumbnail returns at once once
                // the id is in the cache.
                GUI.Box(thumbnailRect, TranslationDatabase.GetTranslation("ImportAssets_LoadingThumbnail"));
                // サムネイル読み込み開始
                LoadThumbnail(asset);
            }

            // アセット名
            Rect titleRect = new Rect(rect.x + 5, rect.y + rect.height - 70, rect.width - CARD_MARGIN, 40);
            // The title sits 70 px above the card bottom, leaving room for the warning line and
            // the button below it.
            GUI.Label(titleRect, asset.name, _cardTitleStyle);

            // 価格表示（有料の場合）
            if (asset.IsHybrid && asset.Price > 0 && !asset.IsPurchased)
            {
                // Anchored to the card's top-right corner, on top of the thumbnail.
                Rect priceRect = new Rect(rect.x + rect.width - 60, rect.y + 10, 50, 20);
                GUIStyle priceStyle = new GUIStyle(EditorStyles.boldLabel)
                {
                    alignment = TextAnchor.MiddleRight,
                    normal = { textColor = Color.green }
                };
                // N0 adds digit grouping with no decimals, e.g. a price of 1500 shows as ¥1,500
                // under a culture that groups with commas.
                GUI.Label(priceRect, $"¥{asset.Price:N0}", priceStyle);
            }

            // ダウンロードボタン（互換性チェックと購入状態に応じてUIを調整）
            Rect buttonRect = new Rect(rect.x + 5, rect.y + rect.height - 25, rect.width - CARD_MARGIN, 20);
            
            // 互換性警告表示
            if (!isCompatible)
            {
                // Placed 20 px above the button so the warning sits between the title and the
                // button.
                Rect warningRect = new Rect(rect.x + 5, rect.y + rect.height - 45, rect.width - CARD_MARGIN, 20);
                GUIStyle warningStyle = new GUIStyle(EditorStyles.miniLabel)
                {
                    alignment = TextAnchor.MiddleCenter,
                    normal = { textColor = new Color(1f, 0.6f, 0.2f) },
                    fontStyle = FontStyle.Bold
                };
                GUI.Label(warningRect, "⚠ " + TranslationDatabase.GetTranslation("ImportAssets_Compatibility_Warning"), warningStyle);
            }

            // Items that are not hybrid, and hybrid items already purchased, keep this import
            // label; only unpurchased hybrid items switch to a purchase or get label.
            string buttonText = TranslationDatabase.GetTranslation("ImportAssets_ImportButton");
            if (asset.IsHybrid && !asset.IsPurchased)
            {
                if (asset.Price > 0)
                {
                    // This label is a literal, unlike the translated ones around it.
                    buttonText = "Purchase";
                }
                else
                {
                    buttonText = TranslationDatabase.GetTranslation("ImportAssets_GetButton");
                }
            }

            if (GUI.Button(buttonRect, buttonText))
            {
                // The branch repeats the label choice above, so the action always matches the text
                // on the button.
                if (asset.IsHybrid && !asset.IsPurchased)
                {
                    // 購入または取得処理
                    AcquireAsset(asset);
                }
                else
                {
                    // 通常のインポート処理
                    ImportAsset(asset);
                }
            }
        }

        /// <summary>
        /// Footer bar with the filtered item count on the left and the page controls on the right.
        /// </summary>
        private void DrawFooter()
        {
            GUILayout.BeginArea(new Rect(0, position.height - FOOTER_HEIGHT, position.width, FOOTER_HEIGHT));
            EditorGUILayout.BeginHorizontal(EditorStyles.toolbar, GUILayout.Height(FOOTER_HEIGHT));
            
            // アセット数表示
            GUILayout.Label(string.Format(TranslationDatabase.GetTranslation("ImportAssets_AssetCount"), _filteredAssets.Count), EditorStyles.miniLabel);
            
            GUILayout.FlexibleSpace();

            // ページネーション
            DrawPagination();
            
            EditorGUILayout.EndHorizontal();
            GUILayout.EndArea();
        }

        /// <summary>
        /// Draws previous/next buttons and a page label over _filteredAssets; a page change also
        /// resets the scroll to the top.
        /// </summary>
        private void DrawPagination()
        {
            // Example: 45 filtered items with 20 per page gives ceil(2.25) = 3 pages; with 0 items
            // it gives 0 pages.
            int totalPages = Mathf.CeilToInt((float)_filteredAssets.Count / ITEMS_PER_PAGE);
            
            // Disables the previous button on the first page, so _currentPage cannot drop below
            // zero through this control.
            GUI.enabled = _currentPage > 0;
            if (GUILayout.Button("◀", EditorStyles.miniButton, GUILayout.Width(30)))
            {
                _currentPage--;
                _scrollPosition = Vector2.zero;
            }
            // Re-enabled after each button because GUI.enabled also applies to every later
            // control.
            GUI.enabled = true;
            
            // Shows a one-based page number; with no items it reads "1 / 0".
            GUILayout.Label($"{_currentPage + 1} / {totalPages}", EditorStyles.miniLabel);
            
            // With 3 pages, next is enabled only on pages 0 and 1; with 0 pages the test is 0 <
            // -1, so it stays disabled.
            GUI.enabled = _currentPage < totalPages - 1;
            if (GUILayout.Button("▶", EditorStyles.miniButton, GUILayout.Width(30)))
            {
                _currentPage++;
                _scrollPosition = Vector2.zero;
            }
            GUI.enabled = true;
        }

        /// <summary>
        /// Draws a half-transparent black layer over the whole window and a centered 400x150 box
        /// with the asset name and progress bar.
        /// </summary>
        private void DrawProgressDialog()
        {
            // 背景オーバーレイ
            GUI.color = new Color(0, 0, 0, 0.5f);
            // whiteTexture multiplied by GUI.color gives the 50% black dimming layer.
            GUI.DrawTexture(new Rect(0, 0, position.width, position.height), Texture2D.whiteTexture);
            GUI.color = Color.white;

            // プログレスダイアログ
            float dialogWidth = 400f;
            float dialogHeight = 150f;
            Rect dialogRect = new Rect(
                (position.width - dialogWidth) / 2,
                (position.height - dialogHeight) / 2,
                dialogWidth,
                dialogHeight
            );

            GUI.Box(dialogRect, "");
            
            GUILayout.BeginArea(dialogRect);
            GUILayout.Space(20);
            
            GUILayout.Label(TranslationDatabase.GetTranslation("ImportAssets_Downloading"), EditorStyles.boldLabel);
            GUILayout.Space(10);
            GUILayout.Label(_currentDownloadName, EditorStyles.label);
            GUILayout.Space(10);
            
            // プログレスバー
            Rect progressRect = GUILayoutUtility.GetRect(dialogWidth - 40, 20);
            EditorGUI.ProgressBar(progressRect, _downloadProgress, $"{Mathf.RoundToInt(_downloadProgress * 100)}%");
            
            GUILayout.EndArea();
        }

        /// <summary>
        /// Async void, so callers cannot await it or see its exceptions; the try, catch and finally
        /// here are what keep the loading flag and the UI consistent.
        /// </summary>
        private async void LoadAssetCatalog()
        {
            // Set before the await so the next OnGUI shows the loading message instead of the
            // grid.
            _isLoadingAssets = true;
            _loadingMessage = TranslationDatabase.GetTranslation("ImportAssets_LoadingCatalog");

            try
            {
                // Cleared before the fetch, so a failed reload leaves no items from an earlier
                // load in _allAssets.
                _allAssets.Clear();

                // ログイン状態を確認
                if (!LoginManager.isLogin)
                {
                    // Returning inside try still runs the finally block, which clears the loading
                    // flag and repaints.
                    Debug.LogWarning("[ImportAssets] User not logged in");
                    FilterAssets();
                    return;
                }

                // ハイブリッドAPI（License API経由）を使用
                if (_useHybridMode)
                {
                    // Sends the category selected at load time; All sends null, which asks for
                    // every category.
                    string categoryFilter = GetCategoryFilterForAPI();
                    
                    // Requests one page using the current page index, page size and search text;
                    // the result is then filtered and paged again locally by FilterAssets and
                    // GetPagedAssets.
                    var hybridAssets = await ImportAssetsManager.FetchAssetsFromLicenseAPI(
                        _currentPage, 
                        ITEMS_PER_PAGE, 
                        _searchQuery, 
                        categoryFilter
                    );

                    // A null or empty result is handled as an authentication problem rather than
                    // as an empty catalog.
                    if (hybridAssets != null && hybridAssets.Length > 0)
                    {
                        foreach (var metadata in hybridAssets)
                        {
                            // 除外対象のアセットIDはスキップ
                            if (IsTempInvalidAsset(metadata.asset_id))
                            {
                                continue;
                            }

                            // The numeric asset_id becomes a string id, which is the key for the
                            // thumbnail cache and the value the Recent sort orders by.
                            _allAssets.Add(new AssetItem
                            {
                                id = metadata.asset_id.ToString(),
                                name = metadata.name,
                                category = ParseCategoryFromLicenseAPI(metadata.category),
                                thumbnailUrl = metadata.thumbnail_url,
                                downloadUrl = "", // License APIから直接生成されるため不要
                                fileSize = 0, // 後で取得
                                downloads = metadata.number_of_likes, // いいね数をダウンロード回数として使用
                                rating = metadata.number_of_likes / 10f, // いいね数から擬似レーティングを算出
                                hybridMetadata = metadata
                            });
                        }
                    }
                    else
                    {
                        // Returns without calling FilterAssets; the finally block still clears the
                        // loading flag and repaints.
                        Debug.LogError("[ImportAssets] License API failed to return assets. Please check your authentication.");
                        _loadingMessage = TranslationDatabase.GetTranslation("ImportAssets_LicenseAPI_AuthError");
                        _allAssets.Clear(); // データをクリア
                        return;
                    }
                }
                else
                {
                    // Runs only when _useHybridMode is false, and nothing in this class assigns
                    // that field.
                    Debug.LogError("[ImportAssets] License API is required. Legacy Asset Uploader API access has been disabled.");
                    _loadingMessage = TranslationDatabase.GetTranslation("ImportAssets_LicenseAPI_Required");
                    _allAssets.Clear();
                }

                FilterAssets();
            }
            catch (Exception e)
            {
                Debug.LogError($"[ImportAssets] Failed to load asset catalog: {e.Message}");
                
                // エラー時は旧APIにはフォールバックせず、使用不可とする
                Debug.LogError($"[ImportAssets] License API access failed: {e.Message}");
                // Exceptions from the fetch end up here; the catalog is emptied, and FilterAssets
                // below empties the visible list as well.
                _loadingMessage = TranslationDatabase.GetTranslation("ImportAssets_LicenseAPI_Error");
                _allAssets.Clear(); // データをクリア
                
                FilterAssets();
            }
            finally
            {
                // Runs on every exit from the try, including the early returns, so the window
                // never stays stuck in the loading view.
                _isLoadingAssets = false;
                Repaint();
            }
        }

        /// <summary>
        /// 特殊なアセットを除外
        /// </summary>
        private bool IsTempInvalidAsset(int assetId)
        {
            // Assets whose ids are in this fixed list of nine are left out of the catalog.
            switch (assetId)
            {
                case 36383:
                case 39341:
                case 39343:
                case 39344:
                case 39345:
                case 39346:
                case 39347:
                case 39348:
                case 46153:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Forwards to ParseLegacyAssetType, so both give the same result for any string.
        /// </summary>
        private AssetCategory ParseCategory(string categoryString)
        {
            // 新システムのカテゴリー解析
            return ParseLegacyAssetType(categoryString);
        }

        private AssetCategory ParseLegacyAssetType(string assetType)
        {
            // The null-conditional call makes a null type string fall to the default case instead
            // of throwing.
            switch (assetType?.ToLower())
            {
                case "furniture":
                case "housing_furniture":
                    return AssetCategory.HousingFurniture;
                case "avatar":
                case "vrm":
                    return AssetCategory.Avatar;
                default:
                    // Unknown or null types become HousingFurniture here, while
                    // ParseCategoryFromLicenseAPI maps unknown values to All.
                    return AssetCategory.HousingFurniture; // デフォルト
            }
        }

        /// <summary>
        /// Builds 50 items from fixed name parts with random size, download count and rating.
        /// </summary>
        private List<AssetItem> GenerateSampleAssets()
        {
            var samples = new List<AssetItem>();
            string[] types = { "Modern", "Classic", "Futuristic", "Fantasy", "Minimal" };
            string[] items = { "Chair", "Table", "Lamp", "Plant", "Decoration" };

            for (int i = 0; i < 50; i++)
            {
                samples.Add(new AssetItem
                {
                    id = $"asset_{i}",
                    name = $"{types[i % types.Length]} {items[i % items.Length]} {i + 1}",
                    category = i % 2 == 0 ? AssetCategory.HousingFurniture : AssetCategory.Avatar,
                    thumbnailUrl = $"https://example.com/thumbnails/asset_{i}.png",
                    downloadUrl = $"https://example.com/assets/asset_{i}.unitypackage",
                    fileSize = UnityEngine.Random.Range(1, 50) * 1024 * 1024,
                    downloads = UnityEngine.Random.Range(10, 1000),
                    rating = UnityEngine.Random.Range(3.5f, 5f)
                });
            }

            return samples;
        }

        /// <summary>
        /// Rebuilds _filteredAssets from _allAssets, then sorts it and returns to the first page,
        /// so the page index always points inside the new list.
        /// </summary>
        private void FilterAssets()
        {
            _filteredAssets = _allAssets.Where(asset =>
            {
                // カテゴリーフィルター
                if (_selectedCategory != AssetCategory.All && asset.category != _selectedCategory)
                    return false;

                // 検索クエリフィルター
                if (!string.IsNullOrEmpty(_searchQuery) &&
                    asset.name.IndexOf(_searchQuery, StringComparison.OrdinalIgnoreCase) < 0)
                    return false;

                return true;
            }).ToList();

            // Sorting runs after every filter, so the current sort mode holds for each new list.
            SortAssets();
            // Reset after filtering, because the old page index could exceed the shorter list's
            // page count.
            _currentPage = 0;
        }

        /// <summary>
        /// Replaces _filteredAssets with a newly sorted list in the current mode; LINQ ordering is
        /// stable, so equal keys keep their filtered order.
        /// </summary>
        private void SortAssets()
        {
            switch (_sortMode)
            {
                case AssetSortMode.Popular:
                    _filteredAssets = _filteredAssets.OrderByDescending(a => a.downloads).ToList();
                    break;
                case AssetSortMode.Recent:
                    // Orders by the id text, not its numeric value, so "100" sorts before "99".
                    _filteredAssets = _filteredAssets.OrderBy(a => a.id).ToList(); // IDで順序を表現
                    break;
                case AssetSortMode.Name:
                    _filteredAssets = _filteredAssets.OrderBy(a => a.name).ToList();
                    break;
                case AssetSortMode.Rating:
                    _filteredAssets = _filteredAssets.OrderByDescending(a => a.rating).ToList();
                    break;
            }
        }

        /// <summary>
        /// Example: page 2 with 20 per page over 45 items gives startIndex 40 and count min(20, 5)
        /// = 5.
        /// </summary>
        private List<AssetItem> GetPagedAssets()
        {
            int startIndex = _currentPage * ITEMS_PER_PAGE;
            int count = Mathf.Min(ITEMS_PER_PAGE, _filteredAssets.Count - startIndex);
            return _filteredAssets.GetRange(startIndex, count);
        }

        /// <summary>
        /// Async void, started from DrawAssetCard during GUI drawing; the result is written into
        /// the cache and a repaint is requested.
        /// </summary>
        private async void LoadThumbnail(AssetItem asset)
        {
            // Once an id has a texture or placeholder, later draws never download it again.
            if (_thumbnailCache.ContainsKey(asset.id))
                return;

            try
            {
                Texture2D thumbnail = await ImportAssetsManager.DownloadThumbnail(asset.thumbnailUrl);
                
                // A null texture counts as no thumbnail and gets a placeholder, the same as a
                // failed download.
                if (thumbnail != null)
                {
                    _thumbnailCache[asset.id] = thumbnail;
                    Repaint();
                }
                else
                {
                    // サムネイルがない場合はプレースホルダーを作成
                    CreatePlaceholderThumbnail(asset);
                }
            }
            catch (Exception e)
            {
                // Failures are only logged as warnings; the card gets a placeholder so drawing
                // goes on.
                Debug.LogWarning($"Failed to load thumbnail for {asset.name}: {e.Message}");
                CreatePlaceholderThumbnail(asset);
            }
        }

        /// <summary>
        /// Fills a 128x128 texture with one random mid-range color and caches it under the asset
        /// id, so the card stops showing the loading box.
        /// </summary>
        private void CreatePlaceholderThumbnail(AssetItem asset)
        {
            // ランダムな色のプレースホルダーを作成
            Texture2D placeholder = new Texture2D(128, 128);
            // Each channel lies between 0.3 and 0.7, which keeps placeholders mid-gray to
            // mid-colored against the dark cards.
            Color placeholderColor = new Color(
                UnityEngine.Random.Range(0.3f, 0.7f),
                UnityEngine.Random.Range(0.3f, 0.7f),
                UnityEngine.Random.Range(0.3f, 0.7f)
            );
            
            for (int x = 0; x < 128; x++)
            {
                for (int y = 0; y < 128; y++)
                {
                    placeholder.SetPixel(x, y, placeholderColor);
                }
            }
            // Apply uploads the SetPixel changes to the GPU; without it the texture would draw
            // with its old contents.
            placeholder.Apply();
            
            _thumbnailCache[asset.id] = placeholder;
            Repaint();
        }

        /// <summary>
        /// Async void started from a card button; each exit path shown ends with an
        /// ImportLogger.EndLogging call and, apart from a canceled confirm, a dialog.
        /// </summary>
        private async void AcquireAsset(AssetItem asset)
        {
            // The log session name gets an Acquire_ prefix, which keeps it apart from the session
            // ImportAsset starts for the same asset.
            ImportLogger.StartLogging($"Acquire_{asset.name}");

            try
            {
                // Repeats the condition DrawAssetCard checks before calling, so from that caller
                // the block always runs.
                if (asset.IsHybrid && !asset.IsPurchased)
                {
                    ImportLogger.Log($"Acquiring asset: {asset.name}");
                    
                    // 有料アセットで購入が必要な場合の確認
                    if (asset.Price > 0)
                    {
                        // DisplayDialog blocks until the user picks a button and returns true for
                        // the confirm button.
                        bool continuePurchase = EditorUtility.DisplayDialog(
                            TranslationDatabase.GetTranslation("ImportAssets_Purchase_Title"),
                            string.Format(TranslationDatabase.GetTranslation("ImportAssets_Purchase_Message"), asset.name, asset.Price),
                            TranslationDatabase.GetTranslation("ImportAssets_Purchase_Confirm"),
                            TranslationDatabase.GetTranslation("Common_Cancel")
                        );

                        if (!continuePurchase)
                        {
                            ImportLogger.EndLogging(false);
                            return;
                        }

                        // 有料アセットの購入には未対応
                        ImportLogger.Warning("Paid asset purchase is not yet implemented");
                        // Even after confirming, a paid asset ends here with a notice dialog and
                        // no purchase request is sent.
                        ImportLogger.EndLogging(false);
                        EditorUtility.DisplayDialog(
                            TranslationDatabase.GetTranslation("ImportAssets_Error_Title"),
                            "有料アセットの購入機能は現在準備中です。",
                            TranslationDatabase.GetTranslation("Common_OK")
                        );
                        return;
                    }

                    // 無料アセットの場合、即座に購入&取得
                    bool success = await ImportAssetsManager.PurchaseAsset(asset.hybridMetadata);
                    
                    if (success)
                    {
                        // 購入成功をマーク
                        asset.IsPurchased = true;
                        ImportLogger.Success($"Successfully acquired: {asset.name}");
                        ImportLogger.EndLogging(true);
                        EditorUtility.DisplayDialog(
                            TranslationDatabase.GetTranslation("ImportAssets_Acquire_Success_Title"),
                            string.Format(TranslationDatabase.GetTranslation("ImportAssets_Acquire_Success_Message"), asset.name),
                            TranslationDatabase.GetTranslation("Common_OK")
                        );
                        
                        // UIを更新
                        Repaint();
                    }
                    else
                    {
                        ImportLogger.EndLogging(false);
                        EditorUtility.DisplayDialog(
                            TranslationDatabase.GetTranslation("ImportAssets_Error_Title"),
                            TranslationDatabase.GetTranslation("ImportAssets_Purchase_Failed"),
                            TranslationDatabase.GetTranslation("Common_OK")
                        );
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from the purchase call end the log session as failed and show the
                // same dialog as a false result.
                ImportLogger.Error($"Failed to acquire asset: {e.Message}");
                ImportLogger.EndLogging(false);
                EditorUtility.DisplayDialog(
                    TranslationDatabase.GetTranslation("ImportAssets_Error_Title"),
                    TranslationDatabase.GetTranslation("ImportAssets_Purchase_Failed"),
                    TranslationDatabase.GetTranslation("Common_OK")
                );
            }
        }

        /// <summary>
        /// Async void started from a card button. It downloads and imports one asset with progress
        /// shown in the overlay, and chooses a path by metadata kind: hybrid, the existing metadata
        /// format, or a fallback built from the item's own fields.
        /// </summary>
        private async void ImportAsset(AssetItem asset)
        {
            // Set before any await so the next OnGUI shows the overlay from 0%.
            _showProgressDialog = true;
            _currentDownloadName = asset.name;
            _downloadProgress = 0f;

            // ログ開始
            ImportLogger.StartLogging(asset.name);

            try
            {
                bool success = false;

                // ハイブリッドアセットの場合
                if (asset.IsHybrid)
                {
                    // 購入チェック
                    if (!asset.IsPurchased)
                    {
                        // Turns the overlay off before the modal dialog, so the overlay does not
                        // stay on screen behind it.
                        _showProgressDialog = false;
                        ImportLogger.EndLogging(false);
                        EditorUtility.DisplayDialog(
                            TranslationDatabase.GetTranslation("ImportAssets_Error_Title"),
                            TranslationDatabase.GetTranslation("ImportAssets_NotPurchased_Message"),
                            TranslationDatabase.GetTranslation("Common_OK")
                        );
                        return;
                    }

                    // ハイブリッドアセットのダウンロードとインポート
                    success = await ImportAssetsManager.DownloadHybridAsset(
                        asset.hybridMetadata,
                        null, // 保存先は自動決定（一時フォルダ経由の場合はnull）
                        (progress) => {
                            // Each progress report stores the fraction and repaints, so the bar
                            // moves while the download runs.
                            _downloadProgress = progress;
                            Repaint();
                        }
                    );
                    
                    if (success)
                    {
                        EditorUtility.DisplayDialog(
                            TranslationDatabase.GetTranslation("ImportAssets_Success_Title"),
                            string.Format(TranslationDatabase.GetTranslation("ImportAssets_Success_Message"), asset.name),
                            "OK"
                        );
                    }
                }
                // 従来アセットの場合  
                else if (asset.assetMetadata != null)
                {
                    var metadata = asset.assetMetadata;
                    
                    // 互換性チェック
                    if (!ImportAssetsManager.IsAssetCompatible(metadata, out string errorMessage))
                    {
                        // DisplayDialog returns true for the first button, here the
                        // continue-import option.
                        bool continueAnyway = EditorUtility.DisplayDialog(
                            TranslationDatabase.GetTranslation("ImportAssets_Compatibility_Title"),
                            errorMessage,
                            TranslationDatabase.GetTranslation("ImportAssets_Compatibility_Import"),
                            TranslationDatabase.GetTranslation("ImportAssets_Compatibility_Cancel")
                        );

                        if (!continueAnyway)
                        {
                            _showProgressDialog = false;
                            // The cancel path returns before the shared EndLogging call below.
                            return;
                        }
                    }

                    // 従来アセットのダウンロードとインポート
                    success = await ImportAssetsManager.DownloadAndImportAsset(
                        metadata,
                        (progress) => {
                            _downloadProgress = progress;
                            Repaint();
                        }
                    );

                    if (success)
                    {
                        EditorUtility.DisplayDialog(
                            TranslationDatabase.GetTranslation("ImportAssets_Success_Title"),
                            string.Format(TranslationDatabase.GetTranslation("ImportAssets_Success_Message"), asset.name),
                            "OK"
                        );
                    }
                }
                else
                {
                    // フォールバック: 旧形式での処理
                    var metadata = new ImportAssetsManager.AssetMetadata
                    {
                        id = int.Parse(asset.id.Replace("asset_", "")),
                        name = asset.name,
                        asset_type = "unknown",
                        latest_version = new ImportAssetsManager.AssetVersion
                        {
                            download_url = new ImportAssetsManager.DownloadUrlInfo
                            {
                                url = asset.downloadUrl
                            }
                        }
                    };

                    // This path shows no success dialog; only failure is reported, by the shared
                    // check below.
                    success = await ImportAssetsManager.DownloadAndImportAsset(
                        metadata,
                        (progress) => {
                            _downloadProgress = progress;
                            Repaint();
                        }
                    );
                }

                // Both the hybrid and the existing-metadata paths reach this point, so the overlay
                // is hidden and the log session closed once here for all three branches.
                _showProgressDialog = false;
                ImportLogger.EndLogging(success);

                if (!success)
                {
                    EditorUtility.DisplayDialog(
                        TranslationDatabase.GetTranslation("ImportAssets_Error_Title"),
                        string.Format(TranslationDatabase.GetTranslation("ImportAssets_Error_Message"), asset.name),
                        TranslationDatabase.GetTranslation("Common_OK")
                    );
                }
            }
            catch (Exception e)
            {
                // Hides the overlay before the error dialog so it does not remain after a failure.
                _showProgressDialog = false;
                ImportLogger.Error($"Failed to import asset: {e.Message}");
                ImportLogger.EndLogging(false);

                EditorUtility.DisplayDialog(
                    TranslationDatabase.GetTranslation("ImportAssets_Error_Title"),
                    string.Format(TranslationDatabase.GetTranslation("ImportAssets_Error_Message"), asset.name),
                    TranslationDatabase.GetTranslation("Common_OK")
                );
            }
        }

        /// <summary>
        /// サーバーのカテゴリー情報から当ツールのカテゴリーを判定 (License API用)
        /// </summary>
        private AssetCategory ParseCategoryFromLicenseAPI(string category)
        {
            // Example: "Housing_Furniture" is lowercased and maps to HousingFurniture, while null
            // or any unknown value gives All, so FilterAssets shows such items only under the All
            // filter.
            switch (category?.ToLower())
            {
                case "housing_furniture":
                    return AssetCategory.HousingFurniture;
                case "avatar":
                    return AssetCategory.Avatar;
                default:
                    return AssetCategory.All;
            }
        }

        /// <summary>
        /// 選択中のカテゴリーに応じたAPIフィルター文字列を取得
        /// </summary>
        private string GetCategoryFilterForAPI()
        {
            // Maps the selected category to the string sent to the catalog API; HousingFurniture
            // sends "housing_furniture" and Avatar sends "avatar".
            switch (_selectedCategory)
            {
                case AssetCategory.HousingFurniture:
                    return "housing_furniture";
                case AssetCategory.Avatar:
                    return "avatar";
                case AssetCategory.All:
                default:
                    return null; // フィルターなし（すべて取得）
            }
        }

        // サムネイルURL取得ヘルパー
        private string GetThumbnailUrl(ImportAssetsManager.AssetMetadata metadata)
        {
            // Metadata without a latest version gives an empty URL instead of throwing.
            if (metadata.latest_version == null)
                return "";

            // furnitureは ingame_thumbnail を使用、その他は thumbnail を使用
            if (metadata.asset_type == "furniture")
            {
                // Only the exact, case-sensitive type "furniture" tries the in-game thumbnail, and
                // it falls through to the regular thumbnail when that URL is null.
                if (metadata.latest_version.ingame_thumbnail?.url != null)
                {
                    return metadata.latest_version.ingame_thumbnail.url;
                }
            }
            
            // それ以外は thumbnail を使用
            return metadata.latest_version.thumbnail?.url ?? "";
        }

        /// <summary>
        /// Row model for one catalog entry. Hybrid and existing-format metadata are separate
        /// fields, and which one is set decides the draw, acquire and import paths.
        /// </summary>
        private class AssetItem
        {
            /// <summary>
            /// String form of the asset id; keys the thumbnail cache and orders the Recent sort.
            /// </summary>
            public string id;
            public string name;
            public AssetCategory category;
            public string thumbnailUrl;
            public string downloadUrl;
            public long fileSize;
            public int downloads;
            public float rating;
            public ImportAssetsManager.AssetMetadata assetMetadata; // 従来フォーマット
            public ImportAssetsManager.HybridAssetMetadata hybridMetadata; // ハイブリッドフォーマット

            // ハイブリッドアセットかどうかを判定
            public bool IsHybrid => hybridMetadata != null;
            
            // 購入状態の判定（License APIフォーマット優先）
            public bool IsPurchased 
            { 
                // Non-hybrid items always report false here, but the card and import code check
                // IsHybrid first.
                get => hybridMetadata?.purchased ?? false;
                set 
                {
                    // Setting the flag on an item without hybrid metadata does nothing, so it
                    // stays unpurchased.
                    if (hybridMetadata != null)
                        hybridMetadata.purchased = value;
                }
            }
            
            // 価格情報の取得
            public int Price => hybridMetadata?.price ?? 0;
        }
    }
}
