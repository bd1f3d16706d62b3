/*
 * Moves mesh renderers off blended reflection probes. The InitializeOnLoad static constructor
 * subscribes a handler that runs on every hierarchy change and sets each loaded MeshRenderer using
 * BlendProbes to Simple.
 */
using UnityEngine;
using UnityEditor;
using UnityEngine.Rendering;

namespace ALVERIX.SolvaZo.UI
{
    [InitializeOnLoad]
    public class DefaultMeshRendererSettings
    {
        static DefaultMeshRendererSettings()
        {
            EditorApplication.hierarchyChanged += OnHierarchyChanged;
        }

        private static void OnHierarchyChanged()
        {
            // Renderers with any other probe setting are left as they are.
            foreach (var go in Object.FindObjectsOfType<MeshRenderer>())
            {
                //value changed because reflectionProbeUsage is no use
                if (go.reflectionProbeUsage == ReflectionProbeUsage.BlendProbes)
                {
                    go.reflectionProbeUsage = ReflectionProbeUsage.Simple;
                }
            }
        }
    }
}
