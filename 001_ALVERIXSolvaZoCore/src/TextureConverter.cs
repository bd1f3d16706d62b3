/*
 * Converts newly imported or moved non-PNG textures under Assets/ to PNG after the user confirms a
 * dialog, then repoints materials and deletes the originals. The postprocess callback filters
 * paths by extension and writes each PNG at once. It collects source and destination paths in two
 * parallel arrays, where an empty destination marks a skipped texture. A deferred step copies
 * import settings onto each PNG and swaps texture references on a fixed list of material
 * properties across all project materials. A further deferred step deletes each source that got a
 * destination.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEditor;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ALVERIX.SolvaZo.Core
{
    internal class TextureConverter : AssetPostprocessor
    {
        /// <summary>
        /// Compared exactly against Path.GetExtension, which keeps case, so "a.JPG" is not
        /// converted. Since .png is absent, a written PNG never triggers conversion itself.
        /// </summary>
        static readonly string[] Extensions =
        {
            ".jpg", ".jpeg", ".tif", ".tiff", ".tga", ".bmp", ".psd", ".gif", ".hdr"
        };

        /// <summary>
        /// A texture bound under any property not listed here keeps its old reference.
        /// </summary>
        static readonly string[] NameIds =
        {
            "_MainTex",
            "_BaseColorMap",
            "_MetallicGlossMap",
            "_SpecGlossMap",
            "_MaskMap",
            "_BumpMap",
            "_NormalMap",
            "_ParallaxMap",
            "_HeightMap",
            "_OcclusionMap",
            "_DetailMask",
            "_DetailAlbedoMap",
            "_DetailNormalMap",
            "_EmissionMap",
            "_EmissiveColorMap",
            "_SpecGlossMap",
            "_OutlineWidthTexture",
            "_ReceiveShadowTexture",
            "_RimTexture",
            "_ShadeTexture",
            "_ShadingGradeTexture",
            "_SphereAdd",
            "_UvAnimMaskTexture",
            "_NoiseTex"
        };

        static void OnPostprocessAllAssets(string[] importedAssetPaths,
                                           string[] deletedAssetPaths,
                                           string[] movedAssetPaths,
                                           string[] movedFromAssetPaths)
        {
            // No dialog appears during a play-mode change or compilation, and these paths are not
            // queued for later.
            if (EditorApplication.isPlayingOrWillChangePlaymode ||
                EditorApplication.isCompiling)
            {
                return;
            }

            // Union drops a path that is both imported and moved, so it is converted once.
            var paths = importedAssetPaths.Union(movedAssetPaths);
            var srcTexturePaths = paths
                .Where(x => ShouldConvert(x))
                .ToArray();

            if (!srcTexturePaths.Any())
            {
                return;
            }

            var message = TranslationDatabase.GetTranslation("Dialog_ConvertTexture");

            // 改行コードが\\nに置き換わってしまっている対応
            message      = Regex.Unescape(message);

            if (EditorUtility.DisplayDialog("SolvaZo", message, "OK", "Cancel"))
            {
                // Materials imported or moved in this same batch; other project materials
                // referencing the old textures are added when repointing.
                var materialPaths = paths
                    .Where(x => Path.GetExtension(x) == ".mat")
                    .ToArray();

                // ToArray forces every conversion to run now. destTexturePaths[i] belongs to
                // srcTexturePaths[i], or is empty if that texture was skipped.
                var destTexturePaths = srcTexturePaths
                    .Select((path, index) =>
                    {
                        ShowProgressBarIfNeeded(index, srcTexturePaths.Length);

                        return Convert(path);
                    })
                    .ToArray();

                EditorApplication.delayCall = () =>
                    OnDidConvert(materialPaths, srcTexturePaths, destTexturePaths);
            }
        }

        static void ShowProgressBarIfNeeded(int index, int length)
        {
            // Example: index 2 of 5 shows "3 / 5" at 0.6. The last item clears the bar instead of
            // showing 5 / 5.
            var count = index + 1;
            var info = $"{count} / {length}";
            var progress = (float)count / length;

            if (count != length)
            {
                EditorUtility.DisplayProgressBar("Converting", info, progress);
            }
            else
            {
                EditorUtility.ClearProgressBar();
            }
        }

        static void OnDidConvert(string[] materialPaths, string[] srcTexturePaths, string[] destTexturePaths)
        {
            CopyImportSettings(srcTexturePaths, destTexturePaths);
            // Materials from this batch are merged with every .mat in the project; Union keeps
            // each path once.
            var allMaterialPaths = materialPaths
                .Union(AssetDatabase.FindAssets("t:Material")
                    .Select(x => AssetDatabase.GUIDToAssetPath(x))
                    .Where(x => Path.GetExtension(x) == ".mat"))
                .ToArray();
            ReplaceTextures(allMaterialPaths, srcTexturePaths, destTexturePaths);

            // Deletion waits until references were switched. Index-based filtering keeps any
            // source whose destination is empty.
            EditorApplication.delayCall = () =>
                srcTexturePaths
                    .Where((x, index) => !string.IsNullOrEmpty(destTexturePaths[index]))
                    .ToList()
                    .ForEach(x => AssetDatabase.DeleteAsset(x));
        }

        static bool ShouldConvert(string path)
        {
            if (!path.StartsWith("Assets/"))
            {
                return false;
            }

            return Extensions.Contains(Path.GetExtension(path));
        }

        static string Convert(string path)
        {
            var importer = AssetImporter.GetAtPath(path) as TextureImporter;

            // A crunched texture is logged and given an empty destination, so it is neither
            // deleted nor repointed.
            if (importer.crunchedCompression)
            {
                var message = TranslationDatabase.GetTranslation("DebugLogSystem_CrunchCompression");
                Debug.LogError(path + " : " + message);
                return string.Empty;
            }

            var srcTexture = AssetDatabase.LoadAssetAtPath<Texture2D>(path);
            // GetPixels needs a readable source; FolderTextireImportSettingOverrideProcessor turns
            // isReadable on for every imported texture.
            var destTexture = new Texture2D(srcTexture.width, srcTexture.height);
                destTexture.SetPixels(srcTexture.GetPixels());

            var bytes = destTexture.EncodeToPNG();
            // Same folder and name: "Assets/a.tga" becomes "Assets/a.png". WriteAllBytes replaces
            // any existing file there.
            var destPath = Path.ChangeExtension(path, ".png");

            UnityEngine.Object.DestroyImmediate(destTexture);

            File.WriteAllBytes(destPath, bytes);
            // Importing now gives the PNG an importer for CopyImportSettings to use later.
            AssetDatabase.ImportAsset(destPath);

            return destPath;
        }

        static void CopyImportSettings(string[] srcTexturePaths, string[] destTexturePaths)
        {
            if (srcTexturePaths == null || destTexturePaths == null)
                throw new ArgumentException();

            // The arrays are paired by index, so their lengths must match.
            if (srcTexturePaths.Length != destTexturePaths.Length)
                throw new ArgumentException();

            Enumerable.Range(0, srcTexturePaths.Length)
                .ToList()
                .ForEach(index => CopyImportSettings(
                    srcTexturePaths[index],
                    destTexturePaths[index]));
        }

        static void CopyImportSettings(string srcTexturePath, string destTexturePath)
        {
            var srcImporter = AssetImporter.GetAtPath(srcTexturePath) as TextureImporter;
            var destImporter = AssetImporter.GetAtPath(destTexturePath) as TextureImporter;

            // This check runs before the empty-destination return, so a missing source importer
            // throws even for a skipped texture.
            if (srcImporter == null)
                throw new ArgumentException();

            // A skipped texture has an empty destination path and nothing to copy.
            if (string.IsNullOrEmpty(destTexturePath))
                return;

            if (destImporter == null)
                throw new ArgumentException();

            // Copies the general settings plus the default, Standalone and Android platform
            // settings; other platforms keep the PNG's own values.
            var settings = new TextureImporterSettings();
            srcImporter.ReadTextureSettings(settings);

            var @default = srcImporter.GetDefaultPlatformTextureSettings();
            var standalone = srcImporter.GetPlatformTextureSettings("Standalone");
            var android = srcImporter.GetPlatformTextureSettings("Android");

            destImporter.SetTextureSettings(settings);
            destImporter.SetPlatformTextureSettings(@default);
            destImporter.SetPlatformTextureSettings(standalone);
            destImporter.SetPlatformTextureSettings(android);
            destImporter.SaveAndReimport();
        }

        static void ReplaceTextures(string[] materialPaths, string[] srcTexturePaths, string[] destTexturePaths)
        {
            if (materialPaths == null)
                return;

            if (!materialPaths.Any())
                return;

            materialPaths
                .ToList()
                .ForEach(materialPath =>
                    ReplaceTextures(materialPath, srcTexturePaths, destTexturePaths));
        }

        static void ReplaceTextures(string materialPath, string[] srcTexturePaths, string[] destTexturePaths)
        {
            var material = AssetDatabase.LoadAssetAtPath<Material>(materialPath);

            if (material == null)
                return;

            NameIds
                .ToList()
                .ForEach(nameId =>
                    ReplaceTextures(material, nameId, srcTexturePaths, destTexturePaths));
        }

        static void ReplaceTextures(
            Material material, string nameId, string[] srcTexturePaths, string[] destTexturePaths)
        {
            if (!material.HasProperty(nameId))
                return;

            var texture = material.GetTexture(nameId);

            if (texture == null)
                return;

            var texturePath = AssetDatabase.GetAssetPath(texture);
            // A texture that was not converted in this batch gives -1 and stays bound.
            var index = srcTexturePaths.ToList().IndexOf(texturePath);

            if (index == -1)
                return;

            if (string.IsNullOrEmpty(destTexturePaths[index]))
                return;

            var destTexture = AssetDatabase.LoadAssetAtPath<Texture>(destTexturePaths[index]);

            material.SetTexture(nameId, destTexture);
        }
    }
}
