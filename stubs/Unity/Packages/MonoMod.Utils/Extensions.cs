// Stand-in for MonoMod.Utils' collection extensions: AddRange copies one dictionary's entries into another.
using System.Collections;

namespace MonoMod.Utils
{
    public static class Extensions
    {
        /// <summary>Adds each entry of other whose key dict does not hold yet.</summary>
        public static void AddRange(this IDictionary dict, IDictionary other)
        {
            foreach (DictionaryEntry entry in other)
                if (!dict.Contains(entry.Key)) dict.Add(entry.Key, entry.Value);
        }
    }
}
