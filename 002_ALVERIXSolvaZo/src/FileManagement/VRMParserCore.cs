using System;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ALVERIX.SolvaZo.FileManagement
{
    /// <summary>
    /// Reads a VRM (binary glTF) file: its JSON chunk and its binary chunk.
    /// </summary>
    public class VRMParserCore
    {
        /// <summary>
        /// One chunk of the file: JSON text or binary data.
        /// </summary>
        public class Chunk
        {
            public string Type;
            public byte[] Data;
            public string JSONText => Encoding.UTF8.GetString(Data);
        }

        private readonly Chunk _json;
        private readonly Chunk _binary;

        /// <summary>
        /// Reads the file and parses the 12-byte header ("glTF", version, length), then the chunks
        /// (length, type, data); throws when the file is no binary glTF.
        /// </summary>
        public VRMParserCore(string path)
        {
            var bytes = File.ReadAllBytes(path);
            if (bytes.Length < 12 || Encoding.ASCII.GetString(bytes, 0, 4) != "glTF")
                throw new InvalidDataException("Not a binary glTF (VRM) file.");
            var offset = 12;
            while (offset + 8 <= bytes.Length)
            {
                var length = BitConverter.ToInt32(bytes, offset);
                var type = Encoding.ASCII.GetString(bytes, offset + 4, 4);
                var data = new byte[length];
                Array.Copy(bytes, offset + 8, data, 0, length);
                var chunk = new Chunk { Type = type, Data = data };
                if (type == "JSON") _json = chunk;
                else if (type == "BIN\0") _binary = chunk;
                offset += 8 + length;
            }
        }

        public Chunk GetJSONChunk() => _json;

        public Chunk GetBinaryChunk() => _binary;

        /// <summary>
        /// The avatar's thumbnail (extensions.VRM.meta.texture), decoded from the image it points
        /// to in the binary chunk; null when the file has none.
        /// </summary>
        public Texture2D GetThumbnailInfo()
        {
            var gltf = JObject.Parse(_json.JSONText);
            var textureIndex = (int?)gltf["extensions"]?["VRM"]?["meta"]?["texture"];
            if (textureIndex == null || textureIndex < 0 || _binary == null) return null;
            var imageIndex = (int?)gltf["textures"]?[textureIndex.Value]?["source"];
            if (imageIndex == null) return null;
            var viewIndex = (int?)gltf["images"]?[imageIndex.Value]?["bufferView"];
            if (viewIndex == null) return null;
            var view = gltf["bufferViews"][viewIndex.Value];
            var offset = (int?)view["byteOffset"] ?? 0;
            var length = (int)view["byteLength"];
            var image = new byte[length];
            Array.Copy(_binary.Data, offset, image, 0, length);
            var texture = new Texture2D(2, 2);
            return texture.LoadImage(image) ? texture : null;
        }
    }
}
