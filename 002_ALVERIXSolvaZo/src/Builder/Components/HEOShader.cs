/*
 * Compiles an HCSL source asset, together with its library assets, into a .shader file beside it
 * using HELCustomShaderProvider. It then creates or updates a .mat of the same name bound to that
 * shader, puts it in every slot of this object's Renderer and makes the material's textures
 * readable. Compile runs these steps in order: shader compile, PrepareMaterial, ApplyMaterial,
 * then EnableReadWriteForTextures. They share the serialized _material, which Initialize later
 * hands to HELCustomShaderProvider.Provide. Reset removes the component when
 * LoginManager.getLogin() returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HELMediator.ProvideModule;
using HEOExporter;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [AddComponentMenu("VKC Shader/VKC Shader")]
    public class HEOShader : MonoBehaviour, HEOExporter.HEOComponent.IHEOCustomShaderComponent
    {
        /// <summary>
        /// The folder and base name of this asset decide the output paths, so Assets/X/Water.hcsl
        /// produces Assets/X/Water.shader and Assets/X/Water.mat.
        /// </summary>
        [HideInInspector] [ExportableField] public TextAsset hcslFile;

        [HideInInspector] [ExportableField] public List<TextAsset> hcslLibs;

        /// <summary>
        /// Serialized so the material built by Compile persists and Initialize can use it later.
        /// </summary>
        [HideInInspector] [SerializeField] Material _material;

        UnityEngine.Shader _unityShader;


        [ContextMenu("Compile")]
        public void Compile()
        {
            if (hcslFile == null)
            {
                throw new Exception(
                    "[Error] HEOShader - Failed to compile HCSL. Target file is not specified.");
            }


            var hcslPath = AssetDatabase.GetAssetPath(hcslFile);
            var directory = Path.GetDirectoryName(hcslPath);
            var fileName = Path.GetFileNameWithoutExtension(hcslPath);
            var outputPath = Path.Combine(directory, fileName + ".shader");

            Debug.Log(outputPath);
            // Each library is passed as its asset path, and a null hcslLibs list makes Select
            // throw.
            var libraryPaths = hcslLibs.Select(AssetDatabase.GetAssetPath).ToList();

            // Throwing here stops before the material step, so the existing .mat is not rebound to
            // a shader that failed to compile.
            if (!HELCustomShaderProvider.Compile(hcslPath, outputPath, libraryPaths))
            {
                throw new Exception("[Error] HEOCustomShader - Failed to compile HCSL.");
            }

            // マテリアル生成
            PrepareMaterial();

            // Texture
            EnableReadWriteForTextures();
        }

        void PrepareMaterial()
        {
            // Unity Shader
            var hcslPath = AssetDatabase.GetAssetPath(hcslFile);
            var directory = Path.GetDirectoryName(hcslPath);
            var fileName = Path.GetFileNameWithoutExtension(hcslPath);
            // These paths must match the outputPath built in Compile, otherwise the shader loaded
            // here is not the one just written.
            var shaderPath = Path.Combine(directory, fileName + ".shader");
            var materialPath = Path.Combine(directory, fileName + ".mat");

            _unityShader = AssetDatabase.LoadAssetAtPath<Shader>(shaderPath);

            // Material
            if (!File.Exists(materialPath))
            {
                _material = new Material(_unityShader);

                // アセットを作成して保存
                AssetDatabase.CreateAsset(_material, materialPath);
                AssetDatabase.SaveAssets();

                Debug.Log($"Created material at: {materialPath}");
            }
            else
            {
                _material = AssetDatabase.LoadAssetAtPath<Material>(materialPath);
                _material.shader = _unityShader;
                // The asset is marked dirty so that SaveAssets writes the changed shader reference
                // to disk.
                EditorUtility.SetDirty(_material);
                AssetDatabase.SaveAssets();

                Debug.Log($"Updated material at: {materialPath}");
            }

            ApplyMaterial();
        }

        // 自身のRendererの全MaterialをもうひとつのMaterialで置き換える
        void ApplyMaterial()
        {
            if (_material == null) return;
            var targetRenderer = GetComponent<Renderer>();
            if (targetRenderer == null)
            {
                Debug.LogWarning($"No Renderer found on {gameObject.name}", this);
                return;
            }

            // Unity returns a copy of this array, which is why the edited array is assigned back
            // below.
            var materials = targetRenderer.sharedMaterials;

            // 配列が空なら何もしない
            if (materials.Length == 0)
            {
                Debug.Log("Renderer has no materials to replace.", this);
                return;
            }

            // A renderer with three slots ends up with all three pointing to the same material.
            for (var i = 0; i < materials.Length; i++)
            {
                materials[i] = _material; // 同じマテリアルに置き換え
            }

            targetRenderer.sharedMaterials = materials;
            Debug.Log($"Materials replaced on {gameObject.name}", this);
        }


        [JsonableProperty]
        public HEOExporter.HEO.CHEOInternalDataStorage InternalDataStorage { get; set; } = new HEOExporter.HEO.CHEOInternalDataStorage();

        public void SetFilePath() { }

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the inspector, so the
        /// component removes itself at once when no login is active.
        /// </summary>
        void Reset()
        {
            if (!ALVERIX.SolvaZo.Core.LoginManager.getLogin())
            {
                UnityEngine.Object.DestroyImmediate(this);
            }
        }

        public void Initialize()
        {
            // Compile has to have produced or loaded a material before this call.
            if (_material == null) throw new Exception("Material is not assigned!");
            if (!HELCustomShaderProvider.Provide(this, _material))
            {
                throw new Exception("[Error] HEOCustomShader - Failed to initialize.");
            }
        }

        private void EnableReadWriteForTextures()
        {
            if (_material == null)
            {
                Debug.LogError("Material is not assigned!");
                return;
            }

            var shader = _material.shader;
            var propertyCount = shader.GetPropertyCount();

            // Only the texture-typed properties declared by the shader are visited.
            for (var i = 0; i < propertyCount; i++)
            {
                if (shader.GetPropertyType(i) == ShaderPropertyType.Texture)
                {
                    string propName = shader.GetPropertyName(i);
                    Texture texture = _material.GetTexture(propName);

                    if (texture == null) continue;
                    string path = AssetDatabase.GetAssetPath(texture);

                    // A texture that is not backed by an asset has no path and is skipped.
                    if (string.IsNullOrEmpty(path)) continue;
                    TextureImporter importer = AssetImporter.GetAtPath(path) as TextureImporter;

                    if (importer == null) continue;

                    // The texture is reimported only when the flag actually changes.
                    if (!importer.isReadable)
                    {
                        importer.isReadable = true;
                        AssetDatabase.ImportAsset(path);
                        Debug.Log("Enabled Read/Write for texture: " + texture.name);
                    }
                    else
                    {
                        Debug.Log($"Texture {texture.name} already has Read/Write enabled.");
                    }
                }
            }

            AssetDatabase.SaveAssets();
            AssetDatabase.Refresh();
        }
    }
}
