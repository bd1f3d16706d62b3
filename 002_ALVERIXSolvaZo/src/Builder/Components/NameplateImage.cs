/*
 * Describes one image part of a nameplate and its inspector layout. Position and scale are edited
 * as Vector3 values but written to JSON as three-float arrays. A build or upload must call
 * SetDataBeforeBuild or SetDataBeforeUpload first, because only they set filename from the chosen
 * texture.
 */
using System.IO;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// A nameplate part showing an image. Before a build or upload the texture is copied into
    /// data/image of the release or upload folder and filename names the copy.
    /// </summary>
    [System.Serializable]
    public class NameplateImage : INameplate
    {
        public string type => "image";

        public string name;
        public string filename;
        [JsonIgnore] public Texture2D texture;
        /// <summary>
        /// Private backing fields with SerializeField keep the editor values in Unity, while the
        /// JsonIgnore properties keep them out of the JSON.
        /// </summary>
        [SerializeField] Vector3 _posInEditor;
        [SerializeField] Vector3 _scaleInEditor = Vector3.one;
        public float z;

        [JsonIgnore]
        public Vector3 posInEditor { get => _posInEditor; set => _posInEditor = value; }
        /// <summary>
        /// A new array is made on each read, so (1, 2, 3) is written as [1, 2, 3].
        /// </summary>
        public float[] pos => new float[] { posInEditor.x, posInEditor.y, posInEditor.z };

        [JsonIgnore]
        public Vector3 scaleInEditor { get => _scaleInEditor; set => _scaleInEditor = value; }
        public float[] scale => new float[] { scaleInEditor.x, scaleInEditor.y, scaleInEditor.z };

        [JsonIgnore]
        public int fieldLength => 5;

        /// <summary>
        /// 120 pixels is the label plus five rows for name, texture, position, scale and z.
        /// </summary>
        int INameplate.PropertyHeight => 20 * 6;

        public void ShowComponentLayout(Rect rect)
        {
            EditorGUI.LabelField(new Rect(rect.x, rect.y, rect.width, 20), TranslationDatabase.GetTranslation("HEONameplate_Image_Label"));
            name = EditorGUI.TextField(new Rect(rect.x, rect.y + 20, rect.width, 18), TranslationDatabase.GetTranslation("HEONameplate_Name"), name);
            // Scene objects are refused, since the copy needs an asset path from AssetDatabase.
            texture = (Texture2D)EditorGUI.ObjectField(new Rect(rect.x, rect.y + 40, rect.width, 18), "Texture", texture, typeof(Texture2D), false);
            posInEditor = EditorGUI.Vector3Field(new Rect(rect.x, rect.y + 60, rect.width, 18), TranslationDatabase.GetTranslation("HEONameplate_Pos"), posInEditor);
            scaleInEditor = EditorGUI.Vector3Field(new Rect(rect.x, rect.y + 80, rect.width, 18), TranslationDatabase.GetTranslation("HEONameplate_Scale"), scaleInEditor);
            z = EditorGUI.FloatField(new Rect(rect.x, rect.y + 100, rect.width, 18), "Z", z);
        }

        public void OnUpdate(VersionInfo info)
        {
        }

        public void SetDataBeforeBuild()
        {
            OutputTexture(PathManager.GetReleaseImageFolderPath);
        }

        public void SetDataBeforeUpload()
        {
            OutputTexture(PathManager.GetUploadImageFolderPath);
        }

        private void OutputTexture(string folder)
        {
            // No texture clears filename, so a name from an earlier export is not written.
            if (texture == null)
            {
                filename = null;
                return;
            }
            var srcPath = AssetDatabase.GetAssetPath(texture);
            // CreateDirectory does nothing when the folder is already there.
            Directory.CreateDirectory(folder);
            // Overwriting lets repeated exports replace the earlier copy; two textures with the
            // same file name share one destination, and the later copy wins.
            File.Copy(srcPath, Path.Combine(folder, Path.GetFileName(srcPath)), true);
            filename = PathManager.GeneratePath(texture);
        }
    }
}
