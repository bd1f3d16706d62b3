using System.IO;
using UnityEditor.AssetImporters;
using UnityEngine;

namespace ALVERIX.SolvaZo.FileManagement
{
    /// <summary>
    /// Imports a glTF binary model file (.glb) as a TextAsset holding the file's bytes; its inspector
    /// (GLBImporterEditor) previews the model from the file.
    /// </summary>
    [ScriptedImporter(1, "glb")]
    public class GLBImporter : ScriptedImporter
    {
        public override void OnImportAsset(AssetImportContext ctx)
        {
            var asset = new TextAsset(File.ReadAllBytes(ctx.assetPath));
            asset.name = Path.GetFileNameWithoutExtension(ctx.assetPath);
            ctx.AddObjectToAsset("main", asset);
            ctx.SetMainObject(asset);
        }
    }
}
