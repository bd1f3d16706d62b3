/*
 * Keeps one lazily created registry that maps asset-type strings to import handlers, with a
 * parallel list that records registration order. Registering a handler for a type that is already
 * present replaces the old one and moves the newcomer to the end of that order. Lookups go either
 * by exact type key through the dictionary or by path, where each handler is asked in order and
 * the first that accepts the path wins. The constructor and Clear both install the default
 * handler, and Reset drops the instance so the next Instance access builds a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core.AssetImport.AssetTypeHandlers
{
    /// <summary>
    /// レジストリクラス: アセットタイプとハンドラの登録・管理を行う中心クラス
    /// </summary>
    public class AssetTypeHandlerRegistry
    {
        /// <summary>
        /// Built on first access to Instance and set back to null by Reset.
        /// </summary>
        private static AssetTypeHandlerRegistry _instance;
        /// <summary>
        /// Keyed by each handler's AssetType, so it holds at most one handler per type.
        /// </summary>
        private readonly Dictionary<string, IAssetTypeHandler> _handlers;
        /// <summary>
        /// Holds the same handlers as _handlers in registration order, and GetHandlerForPath scans
        /// it, so this order decides which handler wins when several accept one path.
        /// </summary>
        private readonly List<IAssetTypeHandler> _orderedHandlers;

        /// <summary>
        /// シングルトンインスタンス
        /// </summary>
        public static AssetTypeHandlerRegistry Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The constructor registers the default handler, so a new instance is never
                    // empty.
                    _instance = new AssetTypeHandlerRegistry();
                }
                return _instance;
            }
        }

        private AssetTypeHandlerRegistry()
        {
            _handlers = new Dictionary<string, IAssetTypeHandler>();
            _orderedHandlers = new List<IAssetTypeHandler>();

            // デフォルトハンドラを登録
            RegisterDefaultHandlers();
        }

        /// <summary>
        /// アセットタイプハンドラを登録
        /// </summary>
        /// <param name="handler">登録するハンドラ</param>
        /// <exception cref="ArgumentNullException">ハンドラがnullの場合</exception>
        public void RegisterHandler(IAssetTypeHandler handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            var assetType = handler.AssetType;
            
            // 既に登録されている場合は警告して上書き
            if (_handlers.ContainsKey(assetType))
            {
                // The old handler leaves the ordered list and the new one is appended, so
                // registering A, B and then a new A gives the order B, A.
                Debug.LogWarning($"Handler for asset type '{assetType}' is already registered. Replacing with new handler.");
                var oldHandler = _handlers[assetType];
                _orderedHandlers.Remove(oldHandler);
            }

            _handlers[assetType] = handler;
            _orderedHandlers.Add(handler);
        }

        /// <summary>
        /// アセットタイプハンドラの登録を解除
        /// </summary>
        /// <param name="assetType">解除するアセットタイプ</param>
        public void UnregisterHandler(string assetType)
        {
            // An unknown type is ignored without a warning.
            if (_handlers.TryGetValue(assetType, out var handler))
            {
                _handlers.Remove(assetType);
                _orderedHandlers.Remove(handler);
            }
        }

        /// <summary>
        /// 指定されたアセットタイプに対応するハンドラを取得
        /// </summary>
        /// <param name="assetType">アセットタイプ</param>
        /// <returns>対応するハンドラ、見つからない場合はnull</returns>
        public IAssetTypeHandler GetHandler(string assetType)
        {
            return _handlers.TryGetValue(assetType, out var handler) ? handler : null;
        }

        /// <summary>
        /// アセットパスに基づいて適切なハンドラを取得
        /// </summary>
        /// <param name="assetPath">アセットパス</param>
        /// <returns>対応するハンドラ、見つからない場合はnull</returns>
        public IAssetTypeHandler GetHandlerForPath(string assetPath)
        {
            // 登録順にチェックして最初に対応できるハンドラを返す
            foreach (var handler in _orderedHandlers)
            {
                // Only the first handler in registration order that accepts the path is returned,
                // and later ones are never asked.
                if (handler.CanHandle(assetPath))
                {
                    return handler;
                }
            }
            return null;
        }

        /// <summary>
        /// 登録されているすべてのハンドラを取得
        /// </summary>
        /// <returns>登録されているハンドラの読み取り専用リスト</returns>
        public IReadOnlyList<IAssetTypeHandler> GetAllHandlers()
        {
            // This is a read-only wrapper over the live list, so handlers registered later show up
            // through it.
            return _orderedHandlers.AsReadOnly();
        }

        /// <summary>
        /// 登録されているアセットタイプの一覧を取得
        /// </summary>
        /// <returns>アセットタイプの配列</returns>
        public string[] GetRegisteredAssetTypes()
        {
            // This is a copied array, and its order follows dictionary enumeration rather than
            // registration order.
            return _handlers.Keys.ToArray();
        }

        /// <summary>
        /// 指定されたアセットタイプのハンドラが登録されているかチェック
        /// </summary>
        /// <param name="assetType">アセットタイプ</param>
        /// <returns>登録されている場合true</returns>
        public bool IsHandlerRegistered(string assetType)
        {
            return _handlers.ContainsKey(assetType);
        }

        /// <summary>
        /// レジストリをクリア（主にテスト用）
        /// </summary>
        public void Clear()
        {
            _handlers.Clear();
            _orderedHandlers.Clear();
            // The default handler is registered again, so the registry still holds it after
            // clearing.
            RegisterDefaultHandlers();
        }

        /// <summary>
        /// シングルトンインスタンスをリセット（主にテスト用）
        /// </summary>
        public static void Reset()
        {
            // The old instance keeps its handlers, so any code still holding a reference to it
            // sees the old registrations.
            _instance = null;
        }

        /// <summary>
        /// デフォルトハンドラを登録
        /// </summary>
        private void RegisterDefaultHandlers()
        {
            // 新しいアセットタイプハンドラを追加する場合は、ここに追加
            RegisterHandler(new ActivityImportHandler());
        }
    }
}
