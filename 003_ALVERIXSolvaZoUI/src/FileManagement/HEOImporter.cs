using System.IO;
using UnityEditor.AssetImporters;
using UnityEngine;

namespace ALVERIX.SolvaZo.FileManagement
{
    /// <summary>
    /// Imports an HEO model file (.heo) as a TextAsset holding the file's bytes; its inspector
    /// (HEOImporterEditor) previews the model from the file.
    /// </summary>
    [ScriptedImporter(1, "heo")]
    public class HEOImporter : ScriptedImporter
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
