/*
 * Plain data for the VRM 0.x part of the glTF JSON, reached through VRMChunk.extensions. As in the
 * root chunk, field names are the JSON keys, and int fields are indices into the root chunk's
 * lists.
 */
using System.Collections.Generic;

namespace ALVERIX.SolvaZo.AssetGenerator
{
    /// <summary>
    /// The glTF "extensions" object of a VRM file: the VRM 0.x extension with its meta,
    /// humanoid bone map, material properties and blend shape groups.
    /// </summary>
    public class Extensions
    {
        /// <summary>
        /// Nested, so inside Extensions the name VRMChunk means this class, not the root chunk of
        /// the same name in this namespace.
        /// </summary>
        public class VRMChunk
        {
            public string specVersion;
            public string exporterVersion;
            public Dictionary<string, object> meta;
            public Humanoid humanoid;
            public List<MaterialProperty> materialProperties;
            public BlendShapeMaster blendShapeMaster;
        }

        public class Humanoid
        {
            public class HumanBone
            {
                public string bone;
                /// <summary>
                /// Index into the root chunk's nodes list of the node that carries this bone.
                /// </summary>
                public int node;
                public bool useDefaultValues;
            }

            public List<HumanBone> humanBones;
            public float armStretch;
            public float legStretch;
            public float upperArmTwist;
            public float lowerArmTwist;
            public float upperLegTwist;
            public float lowerLegTwist;
            public float feetSpacing;
            public bool hasTranslationDoF;
        }

        public class MaterialProperty
        {
            public string name;
            public string shader;
            public int renderQueue;
            public Dictionary<string, float> floatProperties;
            public Dictionary<string, float[]> vectorProperties;
            /// <summary>
            /// Maps a shader texture property to an index into the root chunk's textures list.
            /// </summary>
            public Dictionary<string, int> textureProperties;
            public Dictionary<string, bool> keywordMap;
            public Dictionary<string, string> tagMap;
        }

        public class BlendShapeMaster
        {
            public class BlendShapeGroup
            {
                public class Bind
                {
                    /// <summary>
                    /// mesh indexes the root chunk's meshes, and index picks a blend shape (morph
                    /// target) of that mesh; in VRM 0.x, weight runs from 0 to 100.
                    /// </summary>
                    public int mesh;
                    public int index;
                    public float weight;
                }

                public string name;
                public string presetName;
                public List<Bind> binds;
            }

            /// <summary>
            /// Starts as an empty list, unlike the other lists here, which stay null until
            /// assigned.
            /// </summary>
            public List<BlendShapeGroup> blendShapeGroups = new List<BlendShapeGroup>();
        }

        public VRMChunk VRM;
    }
}
