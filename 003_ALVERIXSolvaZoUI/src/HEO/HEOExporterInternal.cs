// Stand-in for the engine's HEO format: writes the plain JSON node tree { "nodes": [...] } that HEOPreview reads.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace HEOExporter.HEO
{
    /// <summary>
    /// Writes a GameObject tree as an HEO file, in the plain JSON form HEOPreview reads: a node per
    /// transform (name, local position, rotation and scale, children), with the mesh of its
    /// MeshFilter and the names of its renderer's materials and their main textures. With Draco
    /// on, vertex positions and texture coordinates are quantized to the settings' bits over the
    /// mesh's bounds.
    /// </summary>
    public static class HEOExporterInternal
    {
        /// <returns>Whether the file was written, and its path.</returns>
        public static Task<(bool, string)> Export(GameObject target, string path, HEODracoSettings settings)
        {
            try
            {
                var folder = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
                File.WriteAllText(path, new JObject { ["nodes"] = new JArray(Node(target.transform, settings)) }.ToString());
                return Task.FromResult((true, path));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return Task.FromResult((false, (string)null));
            }
        }

        private static JObject Node(Transform transform, HEODracoSettings settings)
        {
            var node = new JObject
            {
                ["name"] = transform.name,
                ["position"] = new JArray(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z),
                ["rotation"] = new JArray(transform.localRotation.x, transform.localRotation.y, transform.localRotation.z, transform.localRotation.w),
                ["scale"] = new JArray(transform.localScale.x, transform.localScale.y, transform.localScale.z)
            };
            var filter = transform.GetComponent<MeshFilter>();
            if (filter != null && filter.sharedMesh != null)
            {
                var mesh = filter.sharedMesh;
                var quantize = settings != null && settings.Enabled;
                node["mesh"] = new JObject
                {
                    ["vertices"] = new JArray(Quantize(mesh.vertices.SelectMany(v => new[] { v.x, v.y, v.z }).ToArray(), 3, quantize ? settings.PositionQuantizationBits : 0)),
                    ["triangles"] = new JArray(mesh.triangles),
                    ["uvs"] = new JArray(Quantize(mesh.uv.SelectMany(v => new[] { v.x, v.y }).ToArray(), 2, quantize ? settings.TexCoordQuantizationBits : 0))
                };
                var materials = transform.GetComponent<Renderer>()?.sharedMaterials ?? new Material[0];
                node["materials"] = new JArray(materials.Where(m => m != null).Select(m => m.name));
                node["textures"] = new JArray(materials.Where(m => m != null && m.mainTexture != null).Select(m => m.mainTexture.name));
            }
            var children = new JArray();
            for (var i = 0; i < transform.childCount; i++) children.Add(Node(transform.GetChild(i), settings));
            node["children"] = children;
            return node;
        }

        /// <summary>
        /// Rounds each component to one of 2^bits steps between its minimum and maximum; bits 0
        /// keeps the values.
        /// </summary>
        private static float[] Quantize(float[] values, int stride, int bits)
        {
            if (bits <= 0 || values.Length == 0) return values;
            var steps = (1 << bits) - 1;
            var result = new float[values.Length];
            for (var c = 0; c < stride; c++)
            {
                float min = float.MaxValue, max = float.MinValue;
                for (var i = c; i < values.Length; i += stride) { min = Math.Min(min, values[i]); max = Math.Max(max, values[i]); }
                var range = max - min;
                for (var i = c; i < values.Length; i += stride)
                    result[i] = range <= 0 ? values[i] : min + (float)Math.Round((values[i] - min) / range * steps) / steps * range;
            }
            return result;
        }
    }
}
