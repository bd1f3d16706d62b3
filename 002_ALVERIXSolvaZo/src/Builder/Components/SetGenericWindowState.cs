using System.IO;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// Sets the state of a generic window (for example opens the image viewer). A texture given
    /// for the image viewer is copied to data/imageviewer on export and written as filename.
    /// </summary>
    [System.Serializable]
    public class SetGenericWindowState : IAction
    {
        public string type => "setgenericwindowstate";
        [JsonIgnore] public int fieldLength => 3;
        int IAction.PropertyHeight => 20 * 4;

        public string name = "";
        public string state = "";
        public string filename = "";
        [JsonIgnore] public Texture2D texture;

        public void ShowComponentLayout(Rect rect)
        {
            EditorGUI.LabelField(new Rect(rect.x, rect.y, rect.width, 20), TranslationDatabase.GetTranslation("HEOActionLabel_SetGenericWindowState"));
            name = EditorGUI.TextField(new Rect(rect.x, rect.y + 20, rect.width, 18), TranslationDatabase.GetTranslation("HEOAction_Name"), name);
            state = EditorGUI.TextField(new Rect(rect.x, rect.y + 40, rect.width, 18), "State", state);
            texture = (Texture2D)EditorGUI.ObjectField(new Rect(rect.x, rect.y + 60, rect.width, 18), "Texture", texture, typeof(Texture2D), false);
        }

        /// <summary>
        /// Copies the texture into data/imageviewer of the upload or release folder; no texture
        /// leaves filename empty.
        /// </summary>
        public void OutputImageViewerTexture(bool isUpload)
        {
            if (texture == null)
            {
                filename = "";
                return;
            }
            var srcPath = AssetDatabase.GetAssetPath(texture);
            var baseDir = isUpload ? PathManager.GetUploadFolderPath : PathManager.GetReleaseFolderPath;
            var dir = Path.Combine(baseDir, "data/imageviewer");
            Directory.CreateDirectory(dir);
            File.Copy(srcPath, Path.Combine(dir, Path.GetFileName(srcPath)), true);
            filename = "data/imageviewer/" + Path.GetFileName(srcPath);
        }

        public void onUpdate(VersionInfo info)
        {
        }

        public IAction clone()
        {
            return new SetGenericWindowState { name = name, state = state, filename = filename, texture = texture };
        }
    }
}
