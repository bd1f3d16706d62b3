/*
 * Applies per-folder texture import overrides from FolderTextureImportSettingOverride assets and
 * turns on Read/Write for every texture and every FBX model. On the first texture preprocess, the
 * static settings dictionary is filled from every such asset in the project, keyed by the asset's
 * directory, and later imports reuse it. A texture whose directory equals a key gets that asset's
 * overrides, and then isReadable is forced on regardless.
 */
using System.Collections.Generic;
using System.IO;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
    /// <summary>
    ///     特定のフォルダ内のテクスチャインポート設定を変更するスクリプト
    /// </summary>
    public class FolderTextireImportSettingOverrideProcessor : AssetPostprocessor
    {
        /// <summary>
        /// Null until the first texture preprocess loads it; being static, it is shared by every
        /// processor instance.
        /// </summary>
        public static Dictionary<string, FolderTextureImportSettingOverride> settings; //FolderTextureImportSettingOverrideの置かれたフォルダのパスと設定を格納しておく辞書

        private void LoadSettings()
        {
            settings = new Dictionary<string, FolderTextureImportSettingOverride>();
            var guids = AssetDatabase.FindAssets("t:FolderTextureImportSettingOverride");
            foreach (var guid in guids)
            {
                var path    = AssetDatabase.GUIDToAssetPath(guid);
                var setting = AssetDatabase.LoadAssetAtPath<FolderTextureImportSettingOverride>(path);
                var dir     = Path.GetDirectoryName(path);
                // Add throws ArgumentException if two override assets sit in the same folder.
                settings.Add(dir, setting);
            }
        }

        void OnPreprocessTexture()
        {
            if (settings == null)
                LoadSettings();

            // Exact directory match only: a texture in a subfolder of the override's folder finds
            // no entry. Both sides use Path.GetDirectoryName, so their separators agree.
            var directory = Path.GetDirectoryName(assetPath);
            if (directory != null && settings.TryGetValue(directory, out var config))
                Apply(assetImporter as TextureImporter, config);

            // すべてisReadabilityがオンになる
            var textureImportSetter = AssetImporter.GetAtPath(assetPath) as TextureImporter;
            // Runs after Apply, so a readWriteEnabled override of false is replaced by true.
            textureImportSetter.isReadable = true;
        }

        private void OnPreprocessModel()
        {
            // ToLower makes the check case-insensitive, so "Model.FBX" matches too; other model
            // formats keep their setting.
            if (assetPath.ToLower().EndsWith(".fbx"))
            {
                var modelImporter = (ModelImporter)assetImporter;

                // すべてisReadabilityがオンになる
                modelImporter.isReadable = true;
            }
        }

        /// <summary>
        /// Each field hands back its stored value when doOverride is set and the importer's current
        /// value otherwise, so every line can write unconditionally. Example: anisoLevel with
        /// doOverride false and the importer at 1 stays 1.
        /// </summary>
        void Apply(TextureImporter assetImporter, FolderTextureImportSettingOverride setting)
        {
            // 各設定を適用
            assetImporter.textureType = setting.textureType.Apply(assetImporter.textureType);
            assetImporter.textureShape = setting.textureShape.Apply(assetImporter.textureShape);
            assetImporter.sRGBTexture = setting.sRGBTexture.Apply(assetImporter.sRGBTexture);
            assetImporter.alphaSource = setting.alphaSource.Apply(assetImporter.alphaSource);
            assetImporter.alphaIsTransparency = setting.alphaIsTransparency.Apply(assetImporter.alphaIsTransparency);
            assetImporter.isReadable = setting.readWriteEnabled.Apply(assetImporter.isReadable);

            assetImporter.streamingMipmaps = setting.streamingMipmaps.Apply(assetImporter.streamingMipmaps);
            assetImporter.mipmapEnabled = setting.generateMipMaps.Apply(assetImporter.mipmapEnabled);
            assetImporter.borderMipmap = setting.borderMipMap.Apply(assetImporter.borderMipmap);
            assetImporter.mipmapFilter = setting.mipMapFiltering.Apply(assetImporter.mipmapFilter);
            assetImporter.mipMapsPreserveCoverage = setting.mipMapsPreserveCoverage.Apply(assetImporter.mipMapsPreserveCoverage);
            assetImporter.fadeout = setting.fadeoutMipMaps.Apply(assetImporter.fadeout);
            assetImporter.mipmapFadeDistanceStart = setting.fadeRangeMin.Apply(assetImporter.mipmapFadeDistanceStart);
            assetImporter.mipmapFadeDistanceEnd = setting.fadeRangeMax.Apply(assetImporter.mipmapFadeDistanceEnd);

            // The axis lines run after wrapMode, so an overridden U, V or W wins over it; axes
            // that are not overridden read back what the importer holds at that point.
            assetImporter.wrapMode = setting.wrapMode.Apply(assetImporter.wrapMode);
            assetImporter.wrapModeU = setting.wrapModeU.Apply(assetImporter.wrapModeU);
            assetImporter.wrapModeV = setting.wrapModeV.Apply(assetImporter.wrapModeV);
            assetImporter.wrapModeW = setting.wrapModeW.Apply(assetImporter.wrapModeW);

            assetImporter.filterMode = setting.filterMode.Apply(assetImporter.filterMode);
            assetImporter.anisoLevel = setting.anisoLevel.Apply(assetImporter.anisoLevel);
        }
    }
}
