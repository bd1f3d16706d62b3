/*
 * Counts the components in loaded scenes whose types share this class's top-level namespace.
 * GetSDKComponentMap walks the active GameObjects returned by FindObjectsOfType. It keys each
 * matching component by its short type name and increments a counter. GetBaseNamespace cuts a
 * namespace down to its first s_depth parts for the comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
    public static class ComponentAnalytics
    {
        /// <summary>
        /// s_depth is a const, so its value 2 is fixed even though it is declared below, and this
        /// yields "ALVERIX.SolvaZo".
        /// </summary>
        private static readonly string s_targetNamespace = GetBaseNamespace(typeof(ComponentAnalytics), s_depth);

        private const int s_depth = 2;
        public static Dictionary<string, int> GetSDKComponentMap()
        {
            GameObject[] gameObjects = GameObject.FindObjectsOfType<GameObject>();

            Dictionary<string, int> result = new Dictionary<string, int>();
            if (gameObjects == null || gameObjects.Length == 0)
                return result;
            
            foreach (var item in gameObjects)
            {
                if (item == null)
                    continue;
                
                var components = item.GetComponents<Component>();

                if (components == null || components.Length <= 0)
                    continue;

                foreach (var itemComponent in components)
                {
                    if (itemComponent == null)
                        continue;

                    // Example: a component in ALVERIX.SolvaZo.Core trims to ALVERIX.SolvaZo and is
                    // counted, while one in UnityEngine is skipped.
                    if (GetBaseNamespace(itemComponent.GetType(), s_depth) != s_targetNamespace)
                        continue;

                    // Keys use the short type name only, so same-named types from different
                    // sub-namespaces share one count.
                    string typeName = itemComponent.GetType().Name;

                    if (result.ContainsKey(typeName))
                    {
                        result[typeName]++;
                    }
                    else
                    {
                        result.Add(typeName, 1);
                    }
                }
            }

            return result;
        }

        private static string GetBaseNamespace(Type type, int depth)
        {
            if (type == null)
                throw new ArgumentNullException("type");
        
            if (depth <= 0)
                throw new ArgumentOutOfRangeException("depth");
        
            string namespaceOfType = type.Namespace;
            // Types in the global namespace map to an empty string and so never match the target.
            if (string.IsNullOrEmpty(namespaceOfType))
                return string.Empty;
        
            var namespaceParts = namespaceOfType.Split('.');
            // A namespace with fewer parts than depth is returned whole; for example, "ALVERIX"
            // with depth 2 stays "ALVERIX".
            if (namespaceParts.Length < depth)
                return type.Namespace;
        
            return string.Join(".", namespaceParts.Take(depth));
        }
    }
}
