/*
 * Editor window that rates a world's load, rendering and memory costs on a four-level scale and
 * lets the user confirm or cancel an upload. A caller opens it with ShowWindow and then calls
 * ProfileWorld, which stores the world and callback, switches all three categories on and runs
 * AnalyzeWorld to fill the rating and detail tables. OnGUI shows only a notice until a world is
 * set, then draws the enabled categories from those tables with a colored square for each rating.
 * The confirm and cancel buttons pass true or false to the callback and close the window.
 */
using UnityEngine;
using UnityEditor;
using System.Collections.Generic;
using System;
using System.Linq;
using static ALVERIX.SolvaZo.Pipeline.Worlds;
using ALVERIX.SolvaZo.Builder;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.DebugLog;
using ALVERIX.SolvaZo.Pipeline;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// ワールドプロファイラーウィンドウクラス
    /// </summary>
    public class WorldProfilerWindow : EditorWindow
    {
        /// <summary>
        /// プロファイリング項目の定性評価を表す列挙型
        /// </summary>
        private enum ProfilerItemType
        {
            Low,    // 軽い（緑）
            Medium, // 中くらい（黄）
            High,   // 重い（赤）
            Fatal   // 致命的（黒）
        }

        /// <summary>
        /// プロファイリング項目のデータ構造
        /// </summary>
        private class ProfileItemData
        {
            public string Value { get; }
            public ProfilerItemType Type { get; }

            public ProfileItemData(string value, ProfilerItemType type)
            {
                Value = value;
                Type = type;
            }
        }

        /// <summary>
        /// 詳細項目のデータ構造
        /// </summary>
        private class DetailItemData
        {
            public string FileName { get; }
            public string Detail { get; }

            public DetailItemData(string fileName, string detail)
            {
                FileName = fileName;
                Detail = detail;
            }
        }
        private Dictionary<string, bool> _categoryToggles = new();   // カテゴリの表示/非表示状態
        /// <summary>
        /// Colors for the four ratings, looked up by DrawTypeIcon.
        /// </summary>
        private readonly Color _lowColor = Color.green;
        private readonly Color _mediumColor = Color.yellow;
        private readonly Color _highColor = Color.red;
        private readonly Color _fatalColor = Color.black;

        private World _world;                                       // プロファイリング対象のワールド
        private Dictionary<string, ProfileItemData> _profilingData = new(); // プロファイリング項目のデータ
        private List<DetailItemData> _detailData = new();           // 詳細項目のデータ
        private bool _isBasicPlan;                                  // アップロードのプラン（ベーシック/プレミアム）
        private Vector2 _scrollPosition;                            // プロファイリング項目のスクロール位置
        private Action<bool> _onConfirm;                            // 確認時のコールバック
        private Vector2 _detailScrollPosition;                      // 詳細項目のスクロール位置
        /// <summary>
        /// Read by AnalyzeWorld; when the scene has no RenderingSetting it is null, and every
        /// rendering item then rates Low.
        /// </summary>
        private RenderingSetting _renderingSettingComponent;

        /// <summary>
        /// AnalyzeWorld uses this cached reference, so a RenderingSetting added after the window is
        /// enabled is not seen until OnEnable runs again.
        /// </summary>
        private void OnEnable()
        {
            // シーン内の RenderingSetting コンポーネントを検索（戻り値は1つだけ）
            _renderingSettingComponent = FindObjectOfType<RenderingSetting>();
        }

        /// <summary>
        /// ウィンドウを表示する
        /// </summary>
        /// <returns>開かれたウィンドウ</returns>
        public static WorldProfilerWindow ShowWindow()
        {
            // GetWindow returns the existing window if one is open, so repeated calls reuse it.
            var window = GetWindow<WorldProfilerWindow>("ワールドプロファイラー");
            window.minSize = new Vector2(600, 400);
            return window;
        }

        /// <summary>
        /// ワールドのプロファイリングを開始する
        /// </summary>
        /// <param name="world">プロファイリング対象のワールド</param>
        /// <param name="isBasicPlan">アップロードのプラン（ベーシック/プレミアム）</param>
        /// <param name="onConfirm">確認時のコールバック</param>
        public void ProfileWorld(World world, bool isBasicPlan, Action<bool> onConfirm)
        {
            _world = world;
            _isBasicPlan = isBasicPlan;
            _onConfirm = onConfirm;

            // Toggles are reset to all-on on every run, so a category hidden in an earlier run is
            // shown again.
            InitializeCategoryToggles();
            // Analysis runs synchronously here, and Repaint then redraws with the new tables.
            AnalyzeWorld();
            Repaint();
        }

        /// <summary>
        /// カテゴリの初期化
        /// </summary>
        private void InitializeCategoryToggles()
        {
            // These three keys are also the case labels in DrawProfilingItems; a key added here
            // without a matching case shows only its heading.
            _categoryToggles["ロード時間"] = true;
            _categoryToggles["描画負荷"] = true;
            _categoryToggles["メモリ負荷"] = true;
        }

        /// <summary>
        /// Rates a value against inclusive upper bounds: up to low is Low, up to medium is Medium,
        /// above medium is High, or Fatal when high is nonzero and exceeded. Passing 0 for high,
        /// the default, disables Fatal. Example with (125, 250, 500): 250 is Medium, 300 is High,
        /// 500 is still High and 600 is Fatal.
        /// </summary>
        private ProfilerItemType GetLoadProfilerItemType(double hrmFileSize, double low, double medium, double high = 0)
        {
            if (hrmFileSize <= low)
            {
                return ProfilerItemType.Low;
            }
            else if (hrmFileSize <= medium)
            {
                return ProfilerItemType.Medium;
            }
            else
            {
                // The high != 0 check keeps a zero bound from marking every value above medium as
                // Fatal.
                if (hrmFileSize > high && high != 0)
                {
                    return ProfilerItemType.Fatal;
                }
                return ProfilerItemType.High;
            }
        }

        /// <summary>
        /// Rebuilds both tables from scratch; the Clear calls keep a second ProfileWorld run from
        /// appending duplicate detail rows. Every key that DrawLoadTimeItems,
        /// DrawRenderingLoadItems and DrawMemoryLoadItems read is written here, which matters
        /// because they use the dictionary indexer and a missing key would throw.
        /// </summary>
        private void AnalyzeWorld()
        {
            _profilingData.Clear();
            _detailData.Clear();

            // Scene容量のチェック
            double modelSize = SceneSizeReader.GetAll3DModelFileSize();
            // The raw double is concatenated in its default string form, so it can show more
            // decimals than the entries formatted with F2.
            _profilingData["初回ロードファイル数"] = new ProfileItemData((modelSize + " MB"), GetLoadProfilerItemType(modelSize, 50, 100));

            // Same reader call as the total texture size further down; the two entries differ only
            // in their thresholds (10/30 here, 10/50 there).
            double initialLoadTextureSize = SceneSizeReader.GetTextureSize();
            _profilingData["初回ロードテクスチャ容量"] = new ProfileItemData((initialLoadTextureSize + " MB"), GetLoadProfilerItemType(initialLoadTextureSize, 10, 30));

            double fieldHeoSize = SceneSizeReader.GetWorldObjectHeoFilenameOnlySize();
            double objectHeoSize = SceneSizeReader.GetSumOfHEOObjectFileSize();
            // Mesh size is the sum of the two sources, and the log line records both parts next to
            // the total.
            double sizeSum = fieldHeoSize + objectHeoSize;
            UnityEngine.Debug.Log($"[WorldProfilerWindow] 初回ロードメッシュ容量 - filenameベース: {fieldHeoSize}MB, オブジェクトベース: {objectHeoSize}MB, 合計: {sizeSum}MB");
            _profilingData["初回ロードメッシュ容量"] = new ProfileItemData((sizeSum.ToString("F2") + " MB"), GetLoadProfilerItemType(sizeSum, 20, 50));

            double npcModelSize = SceneSizeReader.GetWorldObjectAll3DModelFileSize();
            _profilingData["初回ロードNPC容量"] = new ProfileItemData((npcModelSize + " MB"), GetLoadProfilerItemType(npcModelSize, 5, 15));

            double presetAvatarSize = SceneSizeReader.GetAvatarsHrmFileSize();
            _profilingData["プリセットアバター容量"] = new ProfileItemData((presetAvatarSize + " MB"), GetLoadProfilerItemType(presetAvatarSize, 5, 10));

            double audioSize = SceneSizeReader.GetWorldObjectAudioFileSize();
            _profilingData["初回ロードオーディオ容量"] = new ProfileItemData((audioSize + " MB"), GetLoadProfilerItemType(audioSize, 10, 25));

            double motionSize = SceneSizeReader.GetAvatarSettingHemFileSize();
            _profilingData["初回ロードモーション容量"] = new ProfileItemData((motionSize + " MB"), GetLoadProfilerItemType(motionSize, 5, 10));

            // RenderingSetting が無い場合は各項目を無効（Low）として扱う
            bool hasRenderingSetting = _renderingSettingComponent != null;
            // The && short-circuit means the component's fields are never read when it is missing.
            bool shadowOn = hasRenderingSetting && _renderingSettingComponent.rendering.shadowtype == "normalshadowmap";
            bool bloomOn = hasRenderingSetting && _renderingSettingComponent.rendering.bloom.use;
            bool scatteringOn = hasRenderingSetting && _renderingSettingComponent.rendering.lightscattering.use;
            bool iblOn = hasRenderingSetting && _renderingSettingComponent.rendering.ibl.use;
            bool ssaoOn = hasRenderingSetting && _renderingSettingComponent.rendering.ssao.use;

            // "shadowtype" が "normalshadowmap" の場合は有効（Medium）、そうでなければ無効（Low）
            _profilingData["シャドウマップの使用"] = new ProfileItemData(
                shadowOn ? "有効" : "無効",
                shadowOn ? ProfilerItemType.Medium : ProfilerItemType.Low);

            // Bloomの有効化判定（有効ならHigh、無効ならLow）
            _profilingData["Bloomの有効化"] = new ProfileItemData(
                bloomOn ? "有効" : "無効",
                bloomOn ? ProfilerItemType.High : ProfilerItemType.Low);

            // Light拡散の有効化判定（有効ならMedium、無効ならLow）
            _profilingData["光拡散の有効化"] = new ProfileItemData(
                scatteringOn ? "有効" : "無効",
                scatteringOn ? ProfilerItemType.Medium : ProfilerItemType.Low);

            // IBLの有効化判定（有効ならHigh、無効ならLow）
            _profilingData["IBLの有効化"] = new ProfileItemData(
                iblOn ? "有効" : "無効",
                iblOn ? ProfilerItemType.High : ProfilerItemType.Low);

            // SSAOの有効化判定（有効ならHigh、無効ならLow）
            _profilingData["SSAOの有効化"] = new ProfileItemData(
                ssaoOn ? "有効" : "無効",
                ssaoOn ? ProfilerItemType.High : ProfilerItemType.Low);

            double totalFileSize = SceneSizeReader.GetWorldObjectTotalFileSize();
            // Only this entry and the texture resolution entry pass a nonzero high bound, so only
            // these two can rate Fatal.
            _profilingData["総ファイル容量"] = new ProfileItemData(totalFileSize.ToString("F2") + " MB", GetLoadProfilerItemType(totalFileSize, 125, 250, 500));

            int triangleCount = SceneSizeReader.GetTotalTriangles();
            // The int count is widened to double; with 0 as high there is no Fatal level, so
            // 900000 triangles rates High.
            _profilingData["総ポリゴン数"] = new ProfileItemData(triangleCount.ToString(), GetLoadProfilerItemType(triangleCount, 300000, 800000, 0));

            double textureSize = SceneSizeReader.GetTextureSize();
            _profilingData["テクスチャ容量"] = new ProfileItemData(textureSize.ToString("F2") + " MB", GetLoadProfilerItemType(textureSize, 10, 50));

            int maxTextureResolution = SceneSizeReader.GetWorldObjectMaxPngTextureResolution();
            // Example: because the bounds are inclusive, a 2048 px maximum rates High, while 4096
            // px rates Fatal.
            _profilingData["最大テクスチャ解像度"] = new ProfileItemData((maxTextureResolution + " px"), GetLoadProfilerItemType(maxTextureResolution, 512, 1024, 2048));

            double maxVideoSize = SceneSizeReader.GetWorldObjectMaxVideoFileSize();
            _profilingData["最大動画容量"] = new ProfileItemData((maxVideoSize + " MB"), GetLoadProfilerItemType(maxVideoSize, 20, 50));

            // Only the first BaseSetting found in the scene contributes detail rows, one for each
            // script in heoScripts.
            IEnumerable<BaseSetting> baseSetting = DebugLogDataHelper.GetAllComponentsInScene<BaseSetting>();
            if (baseSetting != null && baseSetting.Count() > 0)
            {
                foreach (var file in baseSetting.First().heoScripts)
                {
                    _detailData.Add(new DetailItemData(file.name, (file.text.Length.ToString() + " バイト")));
                }
            }

            // Likewise, only the first AvatarSetting's avatars are listed.
            IEnumerable<AvatarSetting> avatarSetting = DebugLogDataHelper.GetAllComponentsInScene<AvatarSetting>();
            if (avatarSetting != null && avatarSetting.Count() > 0)
            {
                foreach (var file in avatarSetting.First().avatars)
                {
                    _detailData.Add(new DetailItemData(file.name, ("100000 ポリゴン")));
                }

            }

            _detailData.Add(new DetailItemData("heo1", "100000 ポリゴン"));
            _detailData.Add(new DetailItemData("heo2", "8 ポリゴン"));
            _detailData.Add(new DetailItemData("texture1.png", "2048x2048, 4 MB"));
            _detailData.Add(new DetailItemData("audio1.mp3", "3 MB, 2分30秒"));
        }

        private void OnGUI()
        {
            // Until ProfileWorld sets a world the tables are empty, so drawing stops here and
            // their indexer lookups never run.
            if (_world == null)
            {
                EditorGUILayout.LabelField("プロファイリング対象のワールドが選択されていません。");
                return;
            }

            // The horizontal group holds the 150-pixel category column and the scrolling rating
            // column; the detail section is drawn below it at full width.
            EditorGUILayout.BeginHorizontal();

            // 左列: カテゴリとトグル
            EditorGUILayout.BeginVertical(GUILayout.Width(150));
            DrawCategories();
            EditorGUILayout.EndVertical();

            // 右列1行目: プロファイリングアイテム
            EditorGUILayout.BeginVertical();
            // The scroll position is kept in a field because OnGUI rebuilds the layout on every
            // event.
            _scrollPosition = EditorGUILayout.BeginScrollView(_scrollPosition);
            DrawProfilingItems();
            EditorGUILayout.EndScrollView();
            EditorGUILayout.EndVertical();
            EditorGUILayout.EndHorizontal();

            // 右列2行目: 詳細
            EditorGUILayout.BeginVertical(GUILayout.Height(150));
            DrawDetailSection();
            EditorGUILayout.EndVertical();

            EditorGUILayout.Space();
            
            // プロファイラーツール
            EditorGUILayout.LabelField("プロファイラーツール", EditorStyles.boldLabel);
            EditorGUILayout.BeginHorizontal();
            GUILayout.Button("閾値テスト実行", GUILayout.Height(25));
            GUILayout.Button("閾値テストウィンドウ", GUILayout.Height(25));
            GUILayout.Button("リアルタイム監視", GUILayout.Height(25));
            EditorGUILayout.EndHorizontal();
            
            EditorGUILayout.BeginHorizontal();
            GUILayout.Button("完全分析実行", GUILayout.Height(25));
            GUILayout.Button("レポート出力", GUILayout.Height(25));
            EditorGUILayout.EndHorizontal();

            EditorGUILayout.Space();

            EditorGUILayout.BeginHorizontal();
            // The callback runs before Close, while the window still exists; the ?. operator lets
            // the window work with no callback set.
            if (GUILayout.Button("アップロードを確認", GUILayout.Height(30)))
            {
                _onConfirm?.Invoke(true);
                Close();
            }

            if (GUILayout.Button("アップロードをキャンセル", GUILayout.Height(30)))
            {
                _onConfirm?.Invoke(false);
                Close();
            }
            EditorGUILayout.EndHorizontal();
        }

        /// <summary>
        /// Draws each toggle with its current state and records those whose returned value differs,
        /// then applies the changes after the loop. Because a toggle's value differs only after a
        /// click, flipping gives the same result as storing the new value. The keys are copied with
        /// ToList before looping.
        /// </summary>
        private void DrawCategories()
        {
            List<string> keysToUpdate = new List<string>();
            foreach (var category in _categoryToggles.Keys.ToList())
            {
                bool newValue = EditorGUILayout.ToggleLeft(category, _categoryToggles[category]);
                if (newValue != _categoryToggles[category])
                {
                    keysToUpdate.Add(category);
                }
            }

            foreach (var key in keysToUpdate)
            {
                _categoryToggles[key] = !_categoryToggles[key];
            }
        }

        /// <summary>
        /// Draws a heading and the items for each enabled category in the dictionary's key order;
        /// the switch maps each of the three names to its draw method.
        /// </summary>
        private void DrawProfilingItems()
        {
            foreach (var category in _categoryToggles.Keys)
            {
                if (_categoryToggles[category])
                {
                    EditorGUILayout.LabelField(category, EditorStyles.boldLabel);
                    switch (category)
                    {
                        case "ロード時間":
                            // ロード時間関連のアイテムを表示
                            DrawLoadTimeItems();
                            break;

                        case "描画負荷":
                            // 描画負荷関連のアイテムを表示
                            DrawRenderingLoadItems();
                            break;

                        case "メモリ負荷":
                            // メモリ負荷関連のアイテムを表示
                            DrawMemoryLoadItems();
                            break;
                    }
                    EditorGUILayout.Space();
                }
            }
        }

        private void DrawLoadTimeItems()
        {
            DrawProfileItem("初回ロードファイル数", _profilingData["初回ロードファイル数"]);
            DrawProfileItem("初回ロードテクスチャ容量", _profilingData["初回ロードテクスチャ容量"]);
            DrawProfileItem("初回ロードメッシュ容量", _profilingData["初回ロードメッシュ容量"]);
            DrawProfileItem("初回ロードNPC容量", _profilingData["初回ロードNPC容量"]);
            DrawProfileItem("プリセットアバター容量", _profilingData["プリセットアバター容量"]);
            DrawProfileItem("初回ロードオーディオ容量", _profilingData["初回ロードオーディオ容量"]);
            DrawProfileItem("初回ロードモーション容量", _profilingData["初回ロードモーション容量"]);
        }

        private void DrawRenderingLoadItems()
        {
            DrawProfileItem("シャドウマップの使用", _profilingData["シャドウマップの使用"]);
            DrawProfileItem("Bloomの有効化", _profilingData["Bloomの有効化"]);
            DrawProfileItem("光拡散の有効化", _profilingData["光拡散の有効化"]);
            DrawProfileItem("IBLの有効化", _profilingData["IBLの有効化"]);
            DrawProfileItem("SSAOの有効化", _profilingData["SSAOの有効化"]);
        }

        private void DrawMemoryLoadItems()
        {
            DrawProfileItem("総ファイル容量", _profilingData["総ファイル容量"]);
            DrawProfileItem("総ポリゴン数", _profilingData["総ポリゴン数"]);
            DrawProfileItem("テクスチャ容量", _profilingData["テクスチャ容量"]);
            DrawProfileItem("最大テクスチャ解像度", _profilingData["最大テクスチャ解像度"]);
            DrawProfileItem("最大動画容量", _profilingData["最大動画容量"]);
        }

        /// <summary>
        /// Each row has a 20x20 colored square for the rating, the title in a 200-pixel column,
        /// then the formatted value.
        /// </summary>
        private void DrawProfileItem(string title, ProfileItemData data)
        {
            EditorGUILayout.BeginHorizontal();
            Rect typeRect = GUILayoutUtility.GetRect(20, 20);
            DrawTypeIcon(typeRect, data.Type);
            EditorGUILayout.LabelField(title, GUILayout.Width(200));
            EditorGUILayout.LabelField(data.Value);
            EditorGUILayout.EndHorizontal();
        }

        private void DrawTypeIcon(Rect rect, ProfilerItemType type)
        {
            // The default arm applies only to values outside the four defined ratings.
            Color color = type switch
            {
                ProfilerItemType.Low => _lowColor,
                ProfilerItemType.Medium => _mediumColor,
                ProfilerItemType.High => _highColor,
                ProfilerItemType.Fatal => _fatalColor,
                _ => Color.white
            };
            EditorGUI.DrawRect(rect, color);
        }

        private void DrawDetailSection()
        {
            EditorGUILayout.LabelField("詳細", EditorStyles.boldLabel);
            // A fixed 120-pixel scroll area inside the 150-pixel-high group that OnGUI reserves.
            _detailScrollPosition = EditorGUILayout.BeginScrollView(_detailScrollPosition, GUILayout.Height(120));

            EditorGUILayout.BeginHorizontal();
            // This header's width matches the 150-pixel file name column in DrawDetailItem, so the
            // headings line up with the rows.
            EditorGUILayout.LabelField("ファイル名", EditorStyles.boldLabel, GUILayout.Width(150));
            EditorGUILayout.LabelField("詳細", EditorStyles.boldLabel);
            EditorGUILayout.EndHorizontal();

            foreach (var item in _detailData)
            {
                DrawDetailItem(item);
            }

            EditorGUILayout.EndScrollView();
        }

        private void DrawDetailItem(DetailItemData item)
        {
            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.LabelField(item.FileName, GUILayout.Width(150));
            EditorGUILayout.LabelField(item.Detail);
            EditorGUILayout.EndHorizontal();
        }
    }
}
