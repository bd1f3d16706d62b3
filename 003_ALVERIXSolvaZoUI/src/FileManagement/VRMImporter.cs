using System.IO;
using UnityEditor.AssetImporters;
using UnityEngine;

namespace ALVERIX.SolvaZo.FileManagement
{
    /// <summary>
    /// Imports a VRM avatar file (.vrm) as a TextAsset holding the file's bytes; its inspector
    /// (VRMImporterEditor) previews the model from the file.
    /// </summary>
    [ScriptedImporter(1, "vrm")]
    public class VRMImporter : ScriptedImporter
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
