using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ALVERIX.SolvaZo.AssetGenerator
{
    /// <summary>
    /// Conversions of JSON number arrays (such as an item's "pos", "rotate", "scale") to arrays
    /// and vectors.
    /// </summary>
    public static class ArrayExtensions
    {
        public static T[] ConvertToArray<T>(this JArray array)
        {
            return array.Select(token => token.Value<T>()).ToArray();
        }

        /// <summary>The first three values as x, y, z.</summary>
        public static Vector3 ToVector3(this float[] values)
        {
            return new Vector3(values[0], values[1], values[2]);
        }
    }
}
