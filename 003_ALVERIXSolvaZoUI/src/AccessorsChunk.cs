/*
 * Plain data holders for a typed view into a buffer: which buffer view it reads, its starting byte
 * offset, element count, component and element types, optional per-component bounds and a
 * normalized flag. AccessorsGroup pairs one such chunk with an index.
 */
using System;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class AccessorsChunk
    {
        public int bufferView;

        public int byteOffset;

        /// <summary>
        /// Holds the numeric code; the ComponentType enum lists the named values, but nothing here
        /// checks it.
        /// </summary>
        public int componentType;

        public int count;

        public float[] min;

        public float[] max;

        public bool normalized;

        public string type;

        public enum ComponentType
        {
            BYTE = 5120,
            UNSIGNED_BYTE = 5121,
            SHORT = 5122,
            UNSIGNED_SHORT = 5123,
            UNSIGNED_INT = 5125,
            FLOAT = 5126,
        }

        public enum Type
        {
            SCALAR = 0,
            VEC2 = 1,
            VEC3 = 2,
            VEC4 = 3,
            MAT2 = 4,
            MAT3 = 5,
            MAT4 = 6,
        }
    }

    public class AccessorsGroup
    {
        public ALVERIX.SolvaZo.UI.AccessorsChunk AccessorsChunk;

        public int AccessorsIndex;
    }
}
