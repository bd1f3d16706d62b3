using System.IO;
using UnityEditor.AssetImporters;
using UnityEngine;

namespace ALVERIX.SolvaZo.FileManagement
{
    /// <summary>
    /// Imports an HLTF model file (.hltf) as a TextAsset holding the file's bytes; its inspector
    /// (HLTFImporterEditor) previews the model from the file.
    /// </summary>
    [ScriptedImporter(1, "hltf")]
    public class HLTFImporter : ScriptedImporter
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
