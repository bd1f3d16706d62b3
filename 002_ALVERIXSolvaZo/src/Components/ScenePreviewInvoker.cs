/*
 * On every editor script load, subscribes to the scene-saved event, so that saving a scene makes
 * each scene preview handler under that scene's root objects redraw.
 */
#region

using System.Linq;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine.SceneManagement;

#endregion

namespace ALVERIX.SolvaZo.Components
{
    internal static class ScenePreviewInvoker
    {
        [InitializeOnLoadMethod]
        static void Register()
        {
            EditorSceneManager.sceneSaved += Invoke;
        }

        static void Invoke(Scene scene)
        {
            // GetComponentsInChildren without arguments skips handlers on inactive objects.
            var handlers = scene.GetRootGameObjects().SelectMany(x => x.GetComponentsInChildren<IScenePreviewHandler>());
            foreach (var item in handlers) item.ForceDrawScenePreview();
        }
    }
}
