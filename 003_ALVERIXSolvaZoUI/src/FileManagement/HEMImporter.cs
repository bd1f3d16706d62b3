using System.IO;
using UnityEditor.AssetImporters;
using UnityEngine;

namespace ALVERIX.SolvaZo.FileManagement
{
    /// <summary>
    /// Imports an HEM motion file (.hem) as a TextAsset holding the file's bytes; its inspector
    /// (HEMImporterEditor) previews the motion on the model.
    /// </summary>
    [ScriptedImporter(1, "hem")]
    public class HEMImporter : ScriptedImporter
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
