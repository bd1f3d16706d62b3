using System.IO;
using ALVERIX.SolvaZo.AssetGenerator;
using UnityEditor.AssetImporters;

namespace ALVERIX.SolvaZo.FileManagement
{
    /// <summary>
    /// An importer a PNG file can be switched to (an override, not the default for .png): reads
    /// the image through BinaryHelper.GetTexture, whose HeadExchange leaves the bytes as they are.
    /// </summary>
    [ScriptedImporter(1, null, new[] { "png" })]
    public class PNGImporter : ScriptedImporter
    {
        public override void OnImportAsset(AssetImportContext ctx)
        {
            var texture = BinaryHelper.GetTexture(ctx.assetPath);
            texture.name = Path.GetFileNameWithoutExtension(ctx.assetPath);
            ctx.AddObjectToAsset("main", texture);
            ctx.SetMainObject(texture);
        }
    }
}
