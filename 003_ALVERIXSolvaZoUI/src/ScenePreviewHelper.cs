/*
 * Creates or removes scene previews for every selected object that implements
 * IScenePreviewHandler, then marks the active scene dirty so the editor treats the change as
 * unsaved. Show is true only when every such object reports Drawing.
 */
using System.Linq;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Components;
using ALVERIX.SolvaZo.FileManagement;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ALVERIX.SolvaZo.UI
{
    internal class ScenePreviewHelper<T> where T : IScenePreviewHandler
    {
        /// <summary>
        /// All returns true for an empty array, so Show is true when no selected object implements
        /// T.
        /// </summary>
        public bool Show => _targets.All(x => x.Drawing);
        private T[] _targets;

        private ScenePreviewHelper() { }
        
        public ScenePreviewHelper(SerializedObject serializedObject)
        {
            // OfType skips selected objects that do not implement T.
            _targets = serializedObject.targetObjects.OfType<T>().ToArray();
        }
        
        public void CreateScenePreview()
        {
            foreach (var target in _targets)
            {
                target.CreateScenePreviewIfNeeded();
            }
            
            EditorSceneManager.MarkSceneDirty(SceneManager.GetActiveScene());
        }

        public void DestroyScenePreview()
        {
            foreach (var target in _targets)
            {
                target.DestroyScenePreview();
            }
            EditorSceneManager.MarkSceneDirty(SceneManager.GetActiveScene());
        }
    }
}
