/*
 * Editor-side helper that draws and maintains ReorderableLists of HeliScript (.hs) or HCSL (.hcsl)
 * TextAssets held in a serialized setting object. It also keeps a parallel string cache of the
 * names those files declare, read from text such as "component Door {". InitList wires the draw,
 * change and footer callbacks. Whenever the element count changes, the cache is rebuilt, and names
 * that have disappeared are stripped from every HEOScript in the open scenes. Static state is
 * shared by every list built here: showBuildErrorCaution drives the footer warning, and
 * _needUpdate marks the name-to-asset lookup as stale so that GetNames, GetAssets and
 * GetTextAssetByName rebuild it lazily from BaseSetting's "_heoScripts".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using UnityEngine.Networking;
using ALVERIX.SolvaZo.Builder;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.UI
{
    public static class WorldSettingHSHelper
    {
        /// <summary>
        /// Shared by every list this class draws; true while any element is empty or has the wrong
        /// extension, which makes the footer show the warning box.
        /// </summary>
        private static bool showBuildErrorCaution = false;
        private static readonly string HS_EXTENTION = ".hs";
        private static readonly string HCSL_EXTENTION = ".hcsl";
        /// <summary>
        /// Last element count seen by a footer callback; being static, it is one value for all
        /// lists, so drawing a second list of a different length forces a recheck.
        /// </summary>
        private static int count = 0;

        /// <summary>
        /// Its image is also reused by ShowLimitedPropertyField as the per-row warning icon.
        /// </summary>
        private static GUIContent buildErrorCautionGUIContent = new GUIContent(EditorGUIUtility.IconContent("console.warnicon"))
        {
            text = TranslationDatabase.GetTranslation("WorldSettingHSHelper_HeliScript_Build_Caution")
        };
        /// <summary>
        /// ReorderableListの初期化
        /// </summary>
        public static ReorderableList InitList(SerializedObject serObj, string fileArrayName, string lastCountName, string cacheName)
        {
            // The extension is chosen from the array name alone. Any other name leaves it empty,
            // and since EndsWith("") is true, every extension check then passes.
            string currentExt = string.Empty;
            if(fileArrayName == "_heoScripts") currentExt = HS_EXTENTION;
            if(fileArrayName == "_hcslFiles")  currentExt = HCSL_EXTENTION;
            var propFileArray = serObj.FindProperty(fileArrayName);
            // Captured by the callbacks below and compared in onChangedCallback to tell an add
            // from a remove; it is mirrored into the lastCountName property so the count persists
            // with the object.
            var lastElmCount = propFileArray.arraySize;
            serObj.FindProperty(lastCountName).intValue = lastElmCount;
            var cacheProp = serObj.FindProperty(cacheName);
            // Rebuilding the cache here makes it match the files that are currently referenced
            // before the first draw.
            InitFileCaches(propFileArray, cacheProp);

            var list = new ReorderableList(serObj, propFileArray)
            {
                displayAdd  = true,
                displayRemove = true,
                drawNoneElementCallback = DrawNoneList,
                drawElementCallback = (rect, index, isActive, isFocus) =>
                {
                    // Row layout: the rect shrinks by 2 at the top and bottom; the field gives up
                    // 65 (button 60 plus gap 5), and the button sits 5 past the field's right
                    // edge.
                    var r = rect;
                    r.yMax -= ITEM_HEIGHT_ALIGA;
                    r.yMin += ITEM_HEIGHT_ALIGA;
                    var propRect = r;
                    propRect.width -= BTN_WIDTH + LAYOUT_WIDTH;

                    var btnRect = r;
                    btnRect.x = propRect.xMax + LAYOUT_WIDTH;
                    btnRect.width = BTN_WIDTH;

                    var prop = serObj.FindProperty(fileArrayName);
                    // Recomputed on every row draw by scanning the whole array, so the flag
                    // reflects all elements, not just this row.
                    showBuildErrorCaution = false;
                    for (int i = 0; i < prop.arraySize; i++)
                    {
                        var p = prop.GetArrayElementAtIndex(i);
                        if (p.propertyType == SerializedPropertyType.ObjectReference &&
                            !CheckAssetExtension(p.objectReferenceValue, currentExt))
                        {
                            showBuildErrorCaution = true;
                            break;
                        }
                    }

                    var p2 = serObj.FindProperty(fileArrayName).GetArrayElementAtIndex(index);
                    // A changed reference marks the name lookup as stale so the next GetNames or
                    // GetAssets call rebuilds it.
                    if(ShowLimitedPropertyField(serObj, propRect, p2, currentExt)) _needUpdate = true;

                    // ボタンのイベント
                    if (GUI.Button(btnRect, TranslationDatabase.GetTranslation("General_Select")))
                    {
                        var selectObjWindow = EditorWindow.GetWindow<FilteredObjectSelector>(
                            true, TranslationDatabase.GetTranslation("General_Select")
                        );
                        // The selector only offers names ending in the list's extension. The
                        // callback ignores an asset already in the list, so the same file cannot
                        // be referenced twice through this button.
                        selectObjWindow.Set(
                            new FileNameFilter(s => s.EndsWith(currentExt)),
                            (asset) => {
                                if (propFileArray.ContainAsset(asset as TextAsset)) return;
                                
                                p2.objectReferenceValue = asset;
                                // After a successful assignment the reference is non-null, so this
                                // clears the warning until the next row draw rescans.
                                showBuildErrorCaution = p2.objectReferenceValue == null;
                                serObj.ApplyModifiedProperties();
                            }
                        );
                        _needUpdate = true;
                    }
                },
                drawHeaderCallback = (rect) => {
                    if(currentExt == HS_EXTENTION)
                       EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOScript_HeliScript"));
                    if(currentExt == HCSL_EXTENTION)
                       EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOShader_HCSL"));
                },
                onChangedCallback = (rList) =>
                {
                    // onChangedCallback runs after the list adds, removes or reorders elements;
                    // the warning is refreshed first from the new contents.
                    showBuildErrorCaution = CheckNullElement(rList, propFileArray, currentExt);

                    var count = rList.serializedProperty.arraySize;
                    // Growth means a new element was appended (see AddList). Shrinkage means
                    // cached names must be reconciled before the cache is rebuilt below.
                    // RemoveList reads the old cache, so it has to run before InitFileCaches.
                    if (rList.count > lastElmCount)
                        AddList(propFileArray);
                    else if (count < lastElmCount)
                        RemoveList(serObj, propFileArray, cacheProp);

                    lastElmCount = count;
                    serObj.FindProperty(lastCountName).intValue = lastElmCount;
                    InitFileCaches(propFileArray, cacheProp);
               }
            };

            var baseFooterHeight = list.footerHeight;
            list.drawFooterCallback = (rect) => {
                // The warning is rechecked only when the element count differs from the last one
                // seen, not on every repaint.
                if (count != list.count)
                {
                    showBuildErrorCaution = CheckNullElement(list, propFileArray, currentExt);
                    count = list.count;
                }

                if (showBuildErrorCaution)
                {
                    // The warning box is offset down by 1.5 lines inside the footer rect; the
                    // footer height is raised by the same amount so the box is not clipped.
                    var buildErrorRect = new Rect(rect){
                        x = rect.x - EditorGUIUtility.standardVerticalSpacing, 
                        y = rect.y + EditorGUIUtility.singleLineHeight * FOOTER_HEIGHT_FACTOR
                    };
                    // The content is rebuilt on each warning draw, so it picks up the translation
                    // current at draw time.
                    buildErrorCautionGUIContent =  new GUIContent(EditorGUIUtility.IconContent("console.warnicon"))
                    {
                        text = TranslationDatabase.GetTranslation("WorldSettingHSHelper_HeliScript_Build_Caution")
                    };
                    EditorGUI.LabelField(buildErrorRect, buildErrorCautionGUIContent, EditorStyles.helpBox);

                    // For example, with a 18-pixel line height the footer grows by 27 while the
                    // warning shows, and it returns to its base height once the warning clears.
                    list.footerHeight = baseFooterHeight + EditorGUIUtility.singleLineHeight * FOOTER_HEIGHT_FACTOR;
                }
                else list.footerHeight = baseFooterHeight;
                // The default add/remove buttons are drawn after the custom warning so they stay
                // in the footer.
                ReorderableList.defaultBehaviours.DrawFooter(rect, list);
            };

            return list;
        }

        /// <summary>
        /// Clears the reference of the element just appended by the list, because an appended
        /// element can copy its neighbour's value.
        /// </summary>
        private static void AddList(SerializedProperty prop)
        {
            // The appended element is always the last one, because ReorderableList adds at the
            // end.
            var p = prop.arraySize - 1;
            if (prop.GetArrayElementAtIndex(p).objectReferenceValue != null)
                prop.GetArrayElementAtIndex(p).objectReferenceValue = null;
        }

        /// <summary>
        /// ListからElementを削除する際に呼び出され、文字列のキャッシュを削除する。
        /// </summary>
        /// <param name="serObj"></param>
        /// <param name="prop"></param>
        /// <param name="cacheProp"></param>
        private static void RemoveList(SerializedObject serObj, SerializedProperty prop, SerializedProperty cacheProp)
        {
            // 現在の文字列キャッシュをすべて格納
            List<string> deleteList = new List<string>();
            // The cache still holds the names from before the removal, because InitFileCaches has
            // not yet run for this change.
            for (int i = 0; i < cacheProp.arraySize; i++)
            {
                var p = cacheProp.GetArrayElementAtIndex(i);
                deleteList.Add(p.stringValue);
            }

            // アセットから文字列を得てキャッシュの間でのみ存在している文字列を消去リストに入れる
            for (int i = 0; i < prop.arraySize; i++)
            {
                var asset = prop.GetArrayElementAtIndex(i).objectReferenceValue as TextAsset;
                if (asset == null) continue;

                // The "component" key is used whatever the list's extension, so only HeliScript
                // declarations are matched here.
                var cache = MatchName(asset.text, "component");
                if (cache == null || cache == string.Empty) continue;
                // Whatever is left in deleteList afterwards is a name that no remaining asset
                // declares. For example, a cache of [Door, Lamp] where only Door is still declared
                // leaves [Lamp].
                deleteList.Remove(cache);
            }

            // 消去リストに入る物をすべて消す
            foreach (var cache in deleteList)
            {
                _needUpdate = true;
                showBuildErrorCaution = false;

                // Every HEOScript in the loaded scenes loses its hsComponents entries carrying a
                // vanished name; null entries are left in place.
                foreach (var x in UnityEngine.Object.FindObjectsOfType<HEOScript>())
                {
                    x.hsComponents.RemoveAll(hs => hs != null && hs.componentName == cache);
                }
            }

            // スクリプトへの反映
            serObj.ApplyModifiedProperties();
        }

        /// <summary>
        /// 現在キャッシュにある文字列と実際のファイルの比較を行い、正常にするメソッド
        /// </summary>
        private static void InitFileCaches(SerializedProperty propFileArray, SerializedProperty cacheProp)
        {
            // The cache is rebuilt from scratch each time, so its order follows the file array and
            // stale names cannot survive.
            cacheProp.ClearArray();
            var names = new HashSet<string>();

            for (int i = 0; i < propFileArray.arraySize; i++)
            {
                var obj = propFileArray.GetArrayElementAtIndex(i).objectReferenceValue;
                if (obj == null) continue;

                var asset = obj as TextAsset;
                if (asset == null) continue;

                string signal = string.Empty;
                // The extension picks the declaration keyword: .hs files are read for "component"
                // and .hcsl files for "hcsl". Any other file is skipped.
                if (CheckAssetExtension(obj, HS_EXTENTION))
                {
                    signal = "component";
                }
                if (CheckAssetExtension(obj, HCSL_EXTENTION))
                {
                    signal = "hcsl";
                }

                if (signal == string.Empty) continue;

                var name = MatchName(asset.text, signal);
                // A name declared by two files is cached once. For example, two .hs files that
                // both contain "component Door {" yield a single "Door".
                if (name == null || name == string.Empty || names.Contains(name)) continue;

                names.Add(name);

                // 文字列キャシュに重複が無いことを確認して文字列を更新する
                var newIndex = cacheProp.arraySize;
                cacheProp.InsertArrayElementAtIndex(newIndex);
                cacheProp.GetArrayElementAtIndex(newIndex).stringValue = name;
            }
        }

        /// <summary>
        /// ReorderableListのヌルチェック
        /// </summary>
        /// <param name="rList"></param>
        /// <param name="prop"></param>
        /// <returns></returns>
        private static bool CheckNullElement(ReorderableList rList, SerializedProperty prop, string Extention)
        {
            bool showBuildErrorCaution = false;
            // An element that fails the extension check counts as an error; because an empty
            // reference has no asset path, it fails too.
            for (int i = 0; i < rList.count; i++)
            {
                var p = prop.GetArrayElementAtIndex(i);
                if (p == null || !CheckAssetExtension(p.objectReferenceValue, Extention))
                {
                    showBuildErrorCaution = true;
                    break;
                }
            }
            return showBuildErrorCaution;
        }

        /// <summary>
        /// 拡張子制限入りのPropertyField
        /// </summary>
        /// <param name="serObj"></param>
        /// <param name="propRect"></param>
        /// <param name="p"></param>
        /// <param name="ext"></param>
        /// <returns></returns>
        private static bool ShowLimitedPropertyField(SerializedObject serObj, Rect propRect, SerializedProperty p, string ext)
        {
            // The row label carries the warning icon while the reference is empty or points to a
            // file of another extension.
            GUIContent label = new GUIContent(p.displayName);
            if (p.objectReferenceValue == null ||
                !CheckAssetExtension(p.objectReferenceValue, ext))
            {
                label.image = buildErrorCautionGUIContent.image;
            }

            var rObj = p.objectReferenceValue;
            EditorGUI.PropertyField(propRect, p, label);
            // A newly chosen asset with the wrong extension is cleared at once and applied, so the
            // array never keeps it.
            if (rObj != p.objectReferenceValue && !CheckAssetExtension(p.objectReferenceValue, ext))
            {
                p.objectReferenceValue = null;
                serObj.ApplyModifiedProperties();
            }
            // The comparison uses the value after any clearing. Dropping a wrong-type file onto an
            // empty row ends as null to null, and so reports no change.
            return rObj != p.objectReferenceValue;
        }

        private static bool CheckAssetExtension(UnityEngine.Object obj, string ext)
        {
            var path = AssetDatabase.GetAssetPath(obj);
            // The extension includes the dot, e.g. "Assets/x.hs" gives ".hs", which ends with
            // ".hs".
            return  Path.GetExtension(path).EndsWith(ext);
        }

        /// <summary>
        /// プロパティが空だった時の表示
        /// </summary>
        /// <param name="rect"> 
        /// クロージャー慣用表記におけるDrawNoneCallbackデリゲート関数内の変数rect
        /// </param>
        private static void DrawNoneList(Rect rect)
        {
            EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty"));
        }

        /// <summary>
        /// プロジェクト内のすべてのhsファイルを抽出・格納する
        /// </summary>
        /// <param name="property"></param>
        /// <remarks>安易に使わない</remarks>
        public static void GetAllHEOScripts(SerializedProperty property)
        {
            // The array is replaced, not appended to; afterwards it holds every .hs TextAsset
            // found under Packages and Assets, in the order FindAssets returns them.
            property.ClearArray();
            string[] guids = AssetDatabase.FindAssets("t:TextAsset", new string[] { "Packages", "Assets" });
            foreach (var g in guids)
            {
                var path = AssetDatabase.GUIDToAssetPath(g);
                // The exact comparison is case-sensitive, so ".HS" files are not collected.
                if (Path.GetExtension(path) == ".hs")
                {
                    property.InsertArrayElementAtIndex(property.arraySize);
                    property.GetArrayElementAtIndex(property.arraySize - 1).objectReferenceValue = 
                        AssetDatabase.LoadAssetAtPath<TextAsset>(path);
                }
            }

            _needUpdate = true; // GetAll呼出でアップデートフラグを立てる
        }

        /// <summary>
        /// アセットからHeliScriptのcomponent文字列を得る。
        /// </summary>
        /// <param name="text"></param>
        /// <param name="key">
        /// component
        /// </param>
        /// <returns></returns>
        public static string MatchName(string text, string key)
        {
            // The keyword must be followed by whitespace, an identifier, whitespace, then "{". For
            // example, "component Door {" yields "Door", but "component Door{" fails and returns
            // empty. Only the first match in the text is used.
            var m = Regex.Match(text, key + @"\s+(\w+)\s+{");
            if(m.Success) return m.Groups[1].Value;
            return string.Empty;
        }

        /// <summary>
        /// Filled alongside _hsName in UpdateNames with the asset's own name, one entry per unique
        /// component name.
        /// </summary>
        private static readonly List<string> _hsAssetNames = new List<string>();

        /// <summary>
        /// _hsName keeps component names in file order, and _name2HS maps each of them to the first
        /// asset that declares it; both are rebuilt together by UpdateNames.
        /// </summary>
        private static readonly List<string> _hsName = new List<string>();
        private static readonly Dictionary<string, TextAsset> _name2HS = new Dictionary<string, TextAsset>();

        /// <summary>
        /// 現在ロードされている名前の配列を返す
        /// </summary>
        /// <returns></returns>
        public static List<string> GetNames(bool forceUpdate = false)
        {
            if(_needUpdate || forceUpdate)
            {
                UpdateNames();
                _needUpdate = false;
            }
            // The live list is returned, so a later UpdateNames clears and refills the same
            // instance the caller holds.
            return _hsName;
        }

        /// <summary>
        /// 現在のTextAssetの配列を返す
        /// </summary>
        /// <returns></returns>
        public static List<TextAsset> GetAssets(bool forceUpdate = false)
        {
            if(_needUpdate || forceUpdate)
            {
                UpdateNames();
                _needUpdate = false;
            }
            // A new list is built on each call from the dictionary values, one per unique
            // component name.
            return _name2HS.Values.ToList();
        }

        /// <summary>
        /// Starts true so that the first GetNames or GetAssets call builds the lookup. It is set by
        /// edits and selections, and cleared only after a rebuild.
        /// </summary>
        private static bool _needUpdate = true;
        /// <summary>
        /// 名前配列の更新
        /// </summary>
        public static void UpdateNames()
        {
            _hsName.Clear();
            _name2HS.Clear();
            _hsAssetNames.Clear();

            // Names come only from the first BaseSetting found in the loaded scenes; without one,
            // the three collections stay empty.
            var setting = UnityEngine.Object.FindObjectOfType<BaseSetting>();
            if (setting == null) return;

            var prop = new SerializedObject(setting).FindProperty("_heoScripts");
            for (int i = 0; i < prop.arraySize; i++)
            {
                var ta = prop.GetArrayElementAtIndex(i).objectReferenceValue as TextAsset;
                if (ta == null) continue;

                var m = MatchName(ta.text, "component");
                // Keys the cache by component name, so a name declared twice keeps only its
                // first asset.
                if (!_name2HS.ContainsKey(m))
                {
                    _hsName.Add(m);
                    _name2HS.Add(m, ta);
                    _hsAssetNames.Add(ta.name);
                }
            }
        }

        /// <summary>
        /// A missing name triggers one full rebuild before returning null; this path does not clear
        /// _needUpdate.
        /// </summary>
        public static TextAsset GetTextAssetByName(string name)
        {
            if (!_name2HS.ContainsKey(name))
            {
                UpdateNames();
            }

            if (!_name2HS.ContainsKey(name))
            {
                return null;
            }
            else
            {
                return _name2HS[name];
            }
        }

        /// <summary>
        /// Membership is checked by reference equality against each element's object reference.
        /// </summary>
        private static bool ContainAsset(this SerializedProperty propArray, TextAsset asset)
        {
            for (int i = 0; i < propArray.arraySize; i++)
            {
                if ((propArray.GetArrayElementAtIndex(i).objectReferenceValue == asset))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Setting へのHelScript追加
        /// </summary>
        /// <param name="serObj"></param>
        /// <param name="asset">
        ///  追加対象
        /// </param>
        /// <returns></returns>
        private static bool TryAddHEOScript(SerializedObject serObj, TextAsset asset)
        {
            var propFileArray = serObj.FindProperty("_heoScripts");
            if (propFileArray != null && propFileArray.ContainAsset(asset)) return false;

            // The new asset goes at the end of the array.
            int index = propFileArray.arraySize;
            propFileArray.InsertArrayElementAtIndex(index);
            propFileArray.GetArrayElementAtIndex(index).objectReferenceValue = asset;

            // ファイル数の変更チェック用プロパティの更新
            int last_file_count = propFileArray.arraySize;
            // Keeping lastHSFileCount equal to the new size stops the list's onChangedCallback
            // from reading this insertion as a later add.
            serObj.FindProperty("lastHSFileCount").intValue = last_file_count;

            // ファイル文字列との整合性を保つ処理
            var propCacheArray = serObj.FindProperty("hsFileCaches");
            // The caller is responsible for ApplyModifiedProperties; this method only edits the
            // serialized copy.
            InitFileCaches(propFileArray, propCacheArray);

            return true;
        }

        /// <summary>
        /// Same steps as TryAddHEOScript, applied to "_hcslFiles", "lastHCSLFileCount" and
        /// "hcslCaches".
        /// </summary>
        private static bool TryAddHEOShader(SerializedObject serObj, TextAsset asset)
        {
            var _listProp = serObj.FindProperty("_hcslFiles");
            if (_listProp != null && _listProp.ContainAsset(asset)) return false;

            int count = _listProp.arraySize;
            _listProp.InsertArrayElementAtIndex(count);
            _listProp.GetArrayElementAtIndex(count).objectReferenceValue = asset;

            // ファイル数の変更チェック用プロパティの更新
            int last_file_count = _listProp.arraySize;
            serObj.FindProperty("lastHCSLFileCount").intValue = last_file_count;

            // ファイル文字列との整合性を保つ処理
            var propCacheArray = serObj.FindProperty("hcslCaches");
            InitFileCaches(_listProp, propCacheArray);

            return true;
        }

        /// <summary>
        /// 文字列キャシュ更新メソッド
        /// </summary>
        public static void VersionUpdateCheck()
        {
            // Each HEOScript holding a "_heliScript" asset gets that asset registered in the
            // "_heoScripts" list of the DalnevikCloudSetting. Its "ScriptName" is then rewritten
            // to the component name the asset declares.
            var oldHS = UnityEngine.Object.FindObjectsOfType<HEOScript>();

            var setting = UnityEngine.Object.FindObjectOfType<DalnevikCloudSetting>();
            // Without a DalnevikCloudSetting in the scene nothing changes, not even ScriptName.
            if (setting == null) return;

            var serObj = new SerializedObject(setting);
            foreach (var oldComponent in oldHS)
            {
                var hsComp = new SerializedObject(oldComponent);
                var asset = hsComp.FindProperty("_heliScript").objectReferenceValue as TextAsset;
                if (asset == null) continue;
                TryAddHEOScript(serObj, asset);

                hsComp.FindProperty("ScriptName").stringValue = MatchName(asset.text, "component");
                hsComp.ApplyModifiedProperties();
            }
            // Each HEOScript is applied as it is processed, while the setting's additions are
            // applied once here after the loop.
            serObj.ApplyModifiedProperties();
        }

        /// <summary>
        /// Assetパス、コンポーネント文字列を返す
        /// </summary>
        /// <param name="asset"></param>
        /// <returns></returns>
        public static string SelectHeliScript(TextAsset asset)
        {
            var baseSetting = UnityEngine.Object.FindObjectOfType<BaseSetting>();
            string componentStr = string.Empty; 
            // An empty string is returned when the scene has no BaseSetting; the asset is then
            // neither registered nor parsed.
            if (baseSetting == null) return componentStr;

            var serObj = new SerializedObject(baseSetting);
            // Only a newly added asset marks the lookup as stale and clears the warning; an
            // already registered asset is left as is but its name is still returned.
            if (TryAddHEOScript(serObj, asset))
            {
                _needUpdate = true;
                showBuildErrorCaution = false;
            }
            componentStr = MatchName(asset.text, "component");
            serObj.ApplyModifiedProperties();
            return componentStr;
        }

        /// <summary>
        /// HCSLの追加
        /// </summary>
        /// <param name="asset"></param>
        /// <returns></returns>
        public static string SelectHCSL(TextAsset asset)
        {
            var baseSetting = UnityEngine.Object.FindObjectOfType<BaseSetting>();
            string returnName = string.Empty;
            if (baseSetting == null) return returnName;

            var serObj = new SerializedObject(baseSetting);
            TryAddHEOShader(serObj, asset);
            // A null asset skips parsing and returns an empty string.
            if (asset != null) returnName = MatchName(asset.text, "hcsl");
            serObj.ApplyModifiedProperties();
            return returnName;
        }

        /// <summary>
        /// Row padding applied to the top and bottom of each element rect in InitList.
        /// </summary>
        public const float ITEM_HEIGHT_ALIGA = 2f;
        public const float BTN_WIDTH = 60;
        public const float LAYOUT_WIDTH = 5;
        
        private const float FOOTER_HEIGHT_FACTOR = 1.5f;
    }
}
