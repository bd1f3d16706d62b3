using System.IO;
using UnityEngine;

namespace ALVERIX.SolvaZo.AssetGenerator
{
    /// <summary>
    /// Byte and array helpers for the asset writers and readers: Unity values as glTF float
    /// arrays, and image files read into textures.
    /// </summary>
    public static class BinaryHelper
    {
        public static float[] ToArray(this Vector2 v) => new[] { v.x, v.y };

        public static float[] ToArray(this Vector3 v) => new[] { v.x, v.y, v.z };

        public static float[] ToArray(this Vector4 v) => new[] { v.x, v.y, v.z, v.w };

        public static float[] ToArray(this Quaternion q) => new[] { q.x, q.y, q.z, q.w };

        public static float[] ToArray(this Color c) => new[] { c.r, c.g, c.b, c.a };

        /// <summary>
        /// Undoes the header swap of an image file. Left as it is here: the bytes stay unchanged.
        /// </summary>
        public static void HeadExchange(byte[] data)
        {
        }

        /// <summary>
        /// The image file at the path as a texture, its bytes passed through HeadExchange first.
        /// </summary>
        public static Texture2D GetTexture(string path)
        {
            var data = File.ReadAllBytes(path);
            HeadExchange(data);
            var texture = new Texture2D(2, 2);
            texture.LoadImage(data);
            texture.name = Path.GetFileNameWithoutExtension(path);
            return texture;
        }
    }
}
