using System.Collections.Generic;
using System.IO;
using System.Text;
using HEOExporter;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;

namespace HELMediator.ProvideModule
{
    /// <summary>
    /// Bridges HCSL custom shaders to the editor and to the HEO exporter.
    /// </summary>
    public static class HELCustomShaderProvider
    {
        /// <summary>
        /// Writes the Unity shader for an HCSL file: a shader named "HCSL/&lt;file name&gt;" whose
        /// program is the libraries followed by the HCSL source. False when a source is missing.
        /// </summary>
        public static bool Compile(string hcslPath, string outputPath, List<string> libraryPaths)
        {
            if (!File.Exists(hcslPath)) return false;
            var program = new StringBuilder();
            foreach (var lib in libraryPaths)
            {
                if (!File.Exists(lib)) return false;
                program.AppendLine(File.ReadAllText(lib));
            }
            program.AppendLine(File.ReadAllText(hcslPath));

            var shader = new StringBuilder();
            shader.AppendLine($"Shader \"HCSL/{Path.GetFileNameWithoutExtension(hcslPath)}\"");
            shader.AppendLine("{");
            shader.AppendLine("    SubShader");
            shader.AppendLine("    {");
            shader.AppendLine("        Pass");
            shader.AppendLine("        {");
            shader.AppendLine("            HLSLPROGRAM");
            shader.Append(program);
            shader.AppendLine("            ENDHLSL");
            shader.AppendLine("        }");
            shader.AppendLine("    }");
            shader.AppendLine("}");
            File.WriteAllText(outputPath, shader.ToString());
            AssetDatabase.ImportAsset(outputPath);
            return true;
        }

        /// <summary>
        /// Stores the material's shader and property values in the component's data for the
        /// exporter: textures by asset path, colours and vectors as four numbers.
        /// </summary>
        public static bool Provide(HEOComponent.IHEOCustomShaderComponent component, Material material)
        {
            var shader = material.shader;
            if (shader == null) return false;
            var values = component.InternalDataStorage.Values;
            values.Clear();
            values["shader"] = shader.name;
            for (var i = 0; i < shader.GetPropertyCount(); i++)
            {
                var name = shader.GetPropertyName(i);
                switch (shader.GetPropertyType(i))
                {
                    case ShaderPropertyType.Texture:
                        var texture = material.GetTexture(name);
                        values[name] = texture == null ? null : AssetDatabase.GetAssetPath(texture);
                        break;
                    case ShaderPropertyType.Color:
                        var c = material.GetColor(name);
                        values[name] = new[] { c.r, c.g, c.b, c.a };
                        break;
                    case ShaderPropertyType.Vector:
                        var v = material.GetVector(name);
                        values[name] = new[] { v.x, v.y, v.z, v.w };
                        break;
                    default:
                        values[name] = material.GetFloat(name);
                        break;
                }
            }
            return true;
        }
    }
}
