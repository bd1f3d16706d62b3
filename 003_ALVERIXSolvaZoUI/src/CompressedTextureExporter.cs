/*
 * Makes plain PNG copies of the selected textures and then, if the user agrees, points materials
 * at those copies instead of the originals. The validation method allows the command only when the
 * user is logged in and at least one selected object is a Texture2D. The Export overloads narrow
 * the selection to textures and pass them to ExportCompressedTextures. The same ordered sources
 * and the copies it returns then go to ReplaceTextures. The two arrays are parallel, so the source
 * at index i pairs with the copy at index i, and each loop shows a progress bar that is cleared
 * when the loop ends.
 */
using ALVERIX.SolvaZo.Core;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class CompressedTextureExporter
    {
        /// <summary>
        /// This is the validation half of the menu item. It returns true only while logged in and
        /// only when some selected object's runtime type is exactly Texture2D, so objects of
        /// derived types do not enable the command.
        /// </summary>
        [MenuItem("Assets/Export Compressed Texture", true, 200)]
        public static bool ValidateValidation()
        {
            if (!LoginManager.getLogin())
            {
                return false;
            }
            foreach (Object obj in Selection.objects)
            {
                if (obj.GetType() == typeof(Texture2D))
                {
                    return true;
                }
            }
            return false;
        }
        [MenuItem("Assets/Export Compressed Texture", false, 200)]
        public static void Export()
        {
            Export(Selection.objects);
        }
        /// <summary>
        /// Uses the same exact-type test as the validator and keeps selection order; every other
        /// kind of asset is dropped without a message.
        /// </summary>
        public static void Export(Object[] objects)
        {
            List<Texture2D> sources = new List<Texture2D>();
            foreach (Object obj in objects)
            {
                if (obj.GetType() == typeof(Texture2D))
                {
                    sources.Add((Texture2D)obj);
                }
            }
            Export(sources);
        }
        /// <summary>
        /// The dialog appears only when at least one copy was made. Choosing the first button
        /// repoints materials, and the second leaves them as they are. The list is converted again
        /// here so ReplaceTextures sees the order in which the copies were made.
        /// </summary>
        public static void Export(List<Texture2D> sourcesList)
        {
            Texture2D[] compTextures = ExportCompressedTextures(sourcesList.ToArray());

            if (compTextures.Length > 0)
            {
                if (EditorUtility.DisplayDialog(TranslationDatabase.GetTranslation("Dialog_CompressedTextureExporter_TextureReplacement"), TranslationDatabase.GetTranslation("Dialog_CompressedTextureExporter_TextureReplacement_Detail"), TranslationDatabase.GetTranslation("Dialog_CompressedTextureExporter_TextureReplacement_Yes"), TranslationDatabase.GetTranslation("Dialog_CompressedTextureExporter_TextureReplacement_No")))
                {
                    ReplaceTextures(sourcesList.ToArray(), compTextures);
                }
            }
        }
        /// <summary>
        /// For each source, the pixels are read through a GPU blit into a RenderTexture, encoded as
        /// a PNG beside the original, imported, and loaded back as an asset. One entry is added per
        /// source, in source order.
        /// </summary>
        private static Texture2D[] ExportCompressedTextures(Texture2D[] sources)
        {
            List<Texture2D> compTextures = new List<Texture2D>();

            for (int i = 0; i < sources.Length; ++i)
            {
                EditorUtility.DisplayProgressBar("Export", "", (float)i / sources.Length);

                TextureImporter srcImporter = (TextureImporter)AssetImporter.GetAtPath(AssetDatabase.GetAssetPath(sources[i]));
                bool isNormalMap = srcImporter.textureType == TextureImporterType.NormalMap;
                // A normal map is first reimported as Default so the blit reads it as ordinary
                // color data. Its original type is restored after the copy is written.
                if (isNormalMap)
                {
                    srcImporter.textureType = TextureImporterType.Default;
                    AssetDatabase.ImportAsset(AssetDatabase.GetAssetPath(sources[i]));
                }

                // The temporary texture matches the source size. ReadPixels copies from whichever
                // RenderTexture is active, so rt is made active only for the read and reset to
                // null afterwards.
                Texture2D tempTexture = new Texture2D(sources[i].width, sources[i].height);
                RenderTexture rt = new RenderTexture(tempTexture.width, tempTexture.height, 32);
                Graphics.Blit(sources[i], rt);
                RenderTexture.active = rt;
                tempTexture.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
                RenderTexture.active = null;
                Object.DestroyImmediate(rt);

                string path = AssetDatabase.GetAssetPath(sources[i]);

                // Builds the copy path from the asset path. For example, "Assets/Tex/wall.jpg"
                // gives the folder "Assets/Tex/" and the name "wall", so the copy is
                // "Assets/Tex/wall_comp.png"; a copy already at that path is overwritten.
                int fileNameIndex = path.LastIndexOf('/') + 1;
                string folderPath = path.Substring(0, fileNameIndex);
                string fileName = path.Substring(fileNameIndex, path.LastIndexOf('.') - fileNameIndex);
                path = folderPath + fileName + "_comp.png";

                // GetFullPath turns the project-relative asset path into a disk path for File. The
                // Refresh that follows makes the editor import the new PNG, so its importer and
                // asset can be fetched by path below.
                File.WriteAllBytes(Path.GetFullPath(path), tempTexture.EncodeToPNG());
                AssetDatabase.Refresh();

                if (isNormalMap)
                {
                    srcImporter.textureType = TextureImporterType.NormalMap;
                    AssetDatabase.ImportAsset(AssetDatabase.GetAssetPath(sources[i]));
                    // The copy is also marked as a normal map so it imports the same way as its
                    // source.
                    TextureImporter destImporter = (TextureImporter)AssetImporter.GetAtPath(path);
                    destImporter.textureType = TextureImporterType.NormalMap;
                    AssetDatabase.ImportAsset(path);
                }
                compTextures.Add((Texture2D)AssetDatabase.LoadAssetAtPath(path, typeof(Texture2D)));
                Debug.Log("Export: " + path);
            }
            EditorUtility.ClearProgressBar();
            return compTextures.ToArray();
        }
        /// <summary>
        /// Scans every material under Assets except those in the listed folders. In each texture
        /// slot that holds one of the sources, it assigns the copy at the same index, and the break
        /// stops at the first matching source for that slot.
        /// </summary>
        private static void ReplaceTextures(Texture2D[] sources, Texture2D[] compTextures)
        {
            string[] ignoreFolders =
            {
                "Assets/VRCSDK",
                "Assets/VRChat Examples",
                "Assets/CyanEmu",
                "Assets/Gizmos",
                "Assets/TextMesh Pro",
                "Assets/Udon",
                "Assets/VioRama",
                "Assets/DalnevikAssets",
                "Assets/Gimmick/CommonPrefabs", 
                "Assets/DalnevikExMenu",
                "Assets/DalnevikShaderPack",
                "Assets/_Analytics",
                "Assets/DalnevikTools"
            };
            string[] guids = AssetDatabase.FindAssets("t:Material", new string[] { "Assets" });
            for (int i = 0; i < guids.Length; ++i)
            {
                string path = AssetDatabase.GUIDToAssetPath(guids[i]);
                if (VaridationTexture(path, ignoreFolders))
                {
                    // The bar moves only for materials that pass the folder filter, but the
                    // fraction is taken over all found materials.
                    EditorUtility.DisplayProgressBar("Replace", "", (float)i / guids.Length);
 
                    Material mat = (Material)AssetDatabase.LoadAssetAtPath(path, typeof(Material));
                    bool replaced = false;
                    int[] shaderProperties = mat.GetTexturePropertyNameIDs();
                    foreach (int property in shaderProperties)
                    {
                        for (int count = 0; count < sources.Length; ++count)
                        {
                            if (sources[count] == mat.GetTexture(property))
                            {
                                mat.SetTexture(property, compTextures[count]);
                                replaced = true;
                                break;
                            }
                        }
                    }
                    if (replaced)
                    {
                        Debug.Log("Replace: " + path);
                    }
                }
            }
            EditorUtility.ClearProgressBar();
        }
        /// <summary>
        /// Returns false when the path begins with any listed folder. The test is a plain string
        /// prefix, so a path such as "Assets/GizmosExtra/a.mat" also matches "Assets/Gizmos".
        /// </summary>
        private static bool VaridationTexture(string path, string[] ignoreFolders)
        {
            foreach (string folder in ignoreFolders)
            {
                if (path.StartsWith(folder))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
