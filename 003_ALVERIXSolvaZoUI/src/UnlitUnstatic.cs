/*
 * Changes the static editor flags on every scene MeshRenderer that has a shared material whose
 * shader name contains "Unlit".
 */
using System;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;
namespace ALVERIX.SolvaZo.UI
{
    public class UnlitUnstatic : UnityEditor.Editor
    {
        [LocalizedMenuItem("SolvaZo/", "UnlitUnstatic_Title", "", false, 61)]
        public static void Staticalise()
        {
            var MeshRenderers = FindObjectsOfType<MeshRenderer>();
            for (var i = 0; i < MeshRenderers.Length; i++)
            {
                // A null slot in sharedMaterials is skipped by the check.
                if (Array.Find(MeshRenderers[i].sharedMaterials, n => n != null && n.shader.name.Contains("Unlit")) != null)
                {
                    StaticEditorFlags staticFlags = GameObjectUtility.GetStaticEditorFlags(MeshRenderers[i].gameObject);
                    // ANDing with this mask keeps only those of the four listed flags the object
                    // already had and clears every other static flag. The result is logged and
                    // then applied.
                    StaticEditorFlags flags = StaticEditorFlags.OccluderStatic | StaticEditorFlags.BatchingStatic | StaticEditorFlags.OccludeeStatic | StaticEditorFlags.ReflectionProbeStatic;
                    Debug.Log(staticFlags & flags);
                    GameObjectUtility.SetStaticEditorFlags(MeshRenderers[i].gameObject, staticFlags & flags);
                }
            }
        }
    }
}
