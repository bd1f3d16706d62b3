/*
 * Data classes mirroring the glTF 2.0 JSON chunk, whose objects refer to each other by int index
 * into the root's lists: a node's mesh and skin, a primitive's attributes and indices into
 * accessors, an accessor's bufferView, a bufferView's buffer, and a texture's sampler and source
 * image. Reordering any list without renumbering breaks those references.
 */
using System.Collections.Generic;

namespace ALVERIX.SolvaZo.AssetGenerator
{
    /// <summary>
    /// The JSON chunk of a VRM (glTF 2.0 binary) file the VRM creator writes; field names are the
    /// glTF property names.
    /// </summary>
    public class VRMChunk
    {
        public Asset asset;
        public string[] extensionsUsed;
        public Extensions extensions;
        public List<NodeChunk> nodes;
        public List<MeshChunk> meshes;
        public List<SkinChunk> skins;
        public List<MaterialChunk> materials;
        public List<TextureChunk> textures;
        public List<ImageChunk> images;
        public List<Sampler> samplers;
        public List<Accessors> accessors;
        public List<BufferView> bufferViews;
        public List<Buffer> buffers;
    }

    public class Asset
    {
        public string generator;
        public string version;
    }

    public class Accessors
    {
        /// <summary>
        /// componentType takes glTF codes such as 5126 FLOAT or 5123 UNSIGNED_SHORT; type is the
        /// element shape, such as "VEC3"; count is in elements, not bytes.
        /// </summary>
        public int bufferView;
        public int byteOffset;
        public int componentType;
        public int count;
        public string type;
        /// <summary>
        /// Per-component bounds, which glTF requires for POSITION accessors.
        /// </summary>
        public float[] max;
        public float[] min;
    }

    public class BufferView
    {
        public int buffer;
        public int byteOffset;
        public int byteLength;
        /// <summary>
        /// The glTF binding target: 34962 for vertex data, 34963 for indices.
        /// </summary>
        public int target;
    }

    public class Buffer
    {
        /// <summary>
        /// In a .glb, a buffer without a uri is the binary chunk, so this is that chunk's payload
        /// size.
        /// </summary>
        public int byteLength;
    }

    public class ImageChunk
    {
        public string name;
        /// <summary>
        /// The image bytes sit in the binary buffer and are found through this bufferView rather
        /// than a uri.
        /// </summary>
        public int bufferView;
        public string mimeType;
    }

    public class TextureChunk
    {
        public int sampler;
        public int source;
    }

    public class Sampler
    {
        public int magFilter;
        public int minFilter;
        public int wrapS;
        public int wrapT;
    }

    public class MaterialChunk
    {
        public class PbrMetallicRoughness
        {
            public float[] baseColorFactor;
            public Dictionary<string, object> baseColorTexture;
        }

        public string name;
        public PbrMetallicRoughness pbrMetallicRoughness;
        public string alphaMode;
        public float alphaCutoff;
        public bool doubleSided;
    }

    public class MeshChunk
    {
        public class Primitives
        {
            public class Attributes
            {
                public int POSITION;
                public int NORMAL;
                public int TEXCOORD_0;
                public int TEXCOORD_1;
                public int JOINTS_0;
                public int WEIGHTS_0;
            }

            public Attributes attributes;
            public int indices;
            public int material;
            /// <summary>
            /// In glTF, mode 4 means TRIANGLES.
            /// </summary>
            public int mode;
        }

        public string name;
        public List<Primitives> primitives;
    }

    public class NodeChunk
    {
        public string name;
        public float[] translation;
        /// <summary>
        /// rotation is a quaternion in x, y, z, w order, the order BinaryHelper's Quaternion
        /// ToArray produces.
        /// </summary>
        public float[] rotation;
        public float[] scale;
        public int[] children;
        public int mesh;
        public int skin;
    }

    public class SkinChunk
    {
        public int inverseBindMatrices;
        public int[] joints;
        public int skeleton;
    }

    /// <summary>
    /// Four bone indices of a vertex, for an UNSIGNED_SHORT VEC4 accessor.
    /// </summary>
    public struct Vector4UShort
    {
        /// <summary>
        /// Four ushorts in declared order make 8 bytes per vertex, the element size of a JOINTS_0
        /// accessor.
        /// </summary>
        public ushort x;
        public ushort y;
        public ushort z;
        public ushort w;
    }
}
