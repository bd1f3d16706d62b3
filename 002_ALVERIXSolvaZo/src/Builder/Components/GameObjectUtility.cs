/*
 * Converts between scene objects and slash-separated hierarchy paths such as "/A/B/C".
 * GetGameObjectPath climbs the parents to build a path, and FindGameObjectByPath walks down from
 * the active scene's roots to resolve one, returning null once a segment matches nothing.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ALVERIX.SolvaZo.Builder.Components
{
    public static class GameObjectUtility
    {
        /// <summary>ゲームオブジェクトのパスを取得する</summary>
        public static string GetGameObjectPath(GameObject obj)
        {
            if (obj == null)
                return string.Empty;

            string path = "/" + obj.name;
            while (obj.transform.parent != null)
            {
                obj = obj.transform.parent.gameObject;
                path = "/" + obj.name + path;
            }
            return path;
        }
        /// <summary>
        /// パスを元にゲームオブジェクトを検索する
        /// /A/B/C のようなパスでシーンのUnity上のヒエラルキーのアドレスと対応させる
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static GameObject FindGameObjectByPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;

            // A leading slash gives an empty first segment, which is skipped below like any empty
            // one; a path made only of slashes therefore returns null.
            string[] names = path.Split('/');
            GameObject obj = null;

            foreach (string name in names)
            {
                string objName = name;
                if (string.IsNullOrEmpty(objName))
                {
                    continue;
                }

                GameObject[] targetObjs =
                    obj == null
                    ? SceneManager.GetActiveScene().GetRootGameObjects()
                    : obj.transform.Cast<Transform>().Select(t => t.gameObject).ToArray();
                // The first name match wins, so among siblings with the same name only the first
                // is ever reached.
                obj = targetObjs.FirstOrDefault(obj => obj.name == objName);

                // Stopping here keeps the null result; going on would restart the search from the
                // scene roots.
                if (obj == null) break;
            }
            return obj;
        }
    }
}
