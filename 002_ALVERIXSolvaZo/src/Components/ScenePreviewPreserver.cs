/*
 * Carries scene previews across an operation in three calls. PreserveScenePreview records which
 * handlers in the open scenes are drawing, DestroyScenePreview removes the preview from every
 * handler, and CreateScenePreviewFromCache asks only the recorded ones to recreate theirs. The
 * recorded array is the only state, so Preserve must run before Create, or the array is still
 * null.
 */
#region

using System.Collections.Generic;
using System.Linq;
using UnityEditor.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;

#endregion

namespace ALVERIX.SolvaZo.Components
{
    public class ScenePreviewPreserver
    {
        IScenePreviewHandler[] _scenePreviews;

        /// <summary>
        ///   シーンプレビューを保存するメソッド
        /// </summary>
        public void PreserveScenePreview()
        {
            // ToArray fixes the set now, so a handler that stops drawing after this call is still
            // asked to recreate later.
            _scenePreviews = CollectScenePreviewHandlers().Where(x => x.Drawing).ToArray();
        }

        /// <summary>
        ///   シーンプレビューを消去するメソッド
        /// </summary>
        public void DestroyScenePreview()
        {
            var targets = CollectScenePreviewHandlers();
            foreach (var item in targets) item.DestroyScenePreview();
        }

        /// <summary>
        ///   シーンプレビューのロードをかけるメソッド
        /// </summary>
        public void CreateScenePreviewFromCache()
        {
            foreach (var item in _scenePreviews) item.CreateScenePreviewIfNeeded();
        }

        IEnumerable<IScenePreviewHandler> CollectScenePreviewHandlers()
        {
            return Enumerable
                .Range(0, SceneManager.sceneCount)
                .Select(x => SceneManager.GetSceneAt(x))
                .SelectMany(x => x.GetRootGameObjects())
                .SelectMany(x => x.GetComponentsInChildren<IScenePreviewHandler>());
        }
    }
}
