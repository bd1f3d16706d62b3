/*
 * Lets JsonUtility, which cannot read or write a top-level array, handle arrays by wrapping them
 * in an object with one "items" field. FromJson wraps the input text before parsing, and ToJson
 * serializes the wrapper and then cuts the bracketed array out of the result. Empty input gives an
 * empty array or "[]". FromJson also returns an empty array after logging a parse failure, so
 * callers never receive null.
 */
using System;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// JSON配列のデシリアライズ/シリアライズ用ヘルパー
    /// JsonUtilityはトップレベル配列をサポートしていないため、
    /// {"items": [...]} 形式でラップして処理する
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// JSON配列文字列から指定型の配列を生成
        /// </summary>
        /// <typeparam name="T">配列の要素型</typeparam>
        /// <param name="json">JSON配列文字列 例: "[{...}, {...}]"</param>
        /// <returns>デシリアライズされた配列</returns>
        public static T[] FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return new T[0];
            }

            // Trimming first makes " [] " count as empty; "[ ]" with an inner space is not matched
            // here and goes through the parse instead.
            json = json.Trim();
            if (json == "[]")
            {
                return new T[0];
            }

            // JSON配列を {"items": [...]} 形式でラップ
            string wrappedJson = "{\"items\":" + json + "}";
            
            // For example, "[{\"a\":1}]" becomes "{\"items\":[{\"a\":1}]}", and JsonUtility fills
            // the wrapper's items field from that.
            try
            {
                var wrapper = JsonUtility.FromJson<Wrapper<T>>(wrappedJson);
                // A null wrapper or a null items field both give an empty array.
                return wrapper?.items ?? new T[0];
            }
            catch (Exception e)
            {
                Debug.LogError($"[ImportAssets] Failed to parse JSON array: {e.Message}");
                // Logs the whole trimmed input, however long it is.
                Debug.LogError($"[ImportAssets] JSON content: {json}");
                return new T[0];
            }
        }

        /// <summary>
        /// 配列をJSON配列文字列に変換
        /// </summary>
        /// <typeparam name="T">配列の要素型</typeparam>
        /// <param name="array">変換する配列</param>
        /// <param name="prettyPrint">整形出力するかどうか</param>
        /// <returns>JSON配列文字列</returns>
        public static string ToJson<T>(T[] array, bool prettyPrint = false)
        {
            if (array == null || array.Length == 0)
            {
                return "[]";
            }

            // {"items": [...]} 形式でシリアライズしてから配列部分を抽出
            var wrapper = new Wrapper<T> { items = array };
            string json = JsonUtility.ToJson(wrapper, prettyPrint);
            
            // {"items":[...]} から [...] を抽出
            int startIndex = json.IndexOf("[");
            // The first '[' and the last ']' bound the items array, so {"items":[1,2]} gives
            // [1,2]; this also holds for pretty-printed output.
            int endIndex = json.LastIndexOf("]");
            
            if (startIndex >= 0 && endIndex >= 0 && endIndex > startIndex)
            {
                return json.Substring(startIndex, endIndex - startIndex + 1);
            }
            
            return "[]";
        }

        /// <summary>
        /// JSON配列ラップ用の内部クラス
        /// </summary>
        [Serializable]
        private class Wrapper<T>
        {
            /// <summary>
            /// The field name must stay "items" to match the key that FromJson adds.
            /// </summary>
            public T[] items;
        }
    }
}
