// Stand-in for Unity's GameObjectUtility static flags and Lightmapping: static flags kept per object, and a bake that has nothing to
// compute, so it completes at once and raises its events (the Lighting window's Generate Lighting, a menu item here).
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UnityEditor
{
    [Flags]
    public enum StaticEditorFlags
    {
        ContributeGI = 1, LightmapStatic = 1, OccluderStatic = 2, BatchingStatic = 4, NavigationStatic = 8, OccludeeStatic = 16, OffMeshLinkGeneration = 32, ReflectionProbeStatic = 64
    }

    public static class GameObjectUtility
    {
        sealed class Flags { public StaticEditorFlags value; }
        static readonly ConditionalWeakTable<GameObject, Flags> flags = new ConditionalWeakTable<GameObject, Flags>();
        const StaticEditorFlags All = StaticEditorFlags.ContributeGI | StaticEditorFlags.OccluderStatic | StaticEditorFlags.BatchingStatic | StaticEditorFlags.NavigationStatic
            | StaticEditorFlags.OccludeeStatic | StaticEditorFlags.OffMeshLinkGeneration | StaticEditorFlags.ReflectionProbeStatic;

        /// <summary>The object's static flags; an object marked isStatic has them all, as in Unity's Static checkbox.</summary>
        public static StaticEditorFlags GetStaticEditorFlags(GameObject go)
        {
            if (flags.TryGetValue(go, out var f)) return f.value;
            return go.isStatic ? All : 0;
        }
        public static void SetStaticEditorFlags(GameObject go, StaticEditorFlags value)
        {
            flags.GetOrCreateValue(go).value = value;
            go.isStatic = value != 0;
        }
        public static bool AreStaticEditorFlagsSet(GameObject go, StaticEditorFlags f) => (GetStaticEditorFlags(go) & f) == f;
        public static void SetParentAndAlign(GameObject child, GameObject parent)
        {
            if (parent == null) return;
            child.transform.SetParent(parent.transform, false);
            child.transform.localPosition = Vector3.zero; child.transform.localRotation = Quaternion.identity; child.transform.localScale = Vector3.one;
            child.layer = parent.layer;
        }
        public static string GetUniqueNameForSibling(Transform parent, string name)
        {
            bool Taken(string n)
            {
                if (parent != null) { foreach (Transform t in parent) if (t.name == n) return true; return false; }
                foreach (var root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects()) if (root.name == n) return true;
                return false;
            }
            if (!Taken(name)) return name;
            int i = 1; while (Taken($"{name} ({i})")) i++;
            return $"{name} ({i})";
        }
    }

    public enum LightmapBakeQuality { Low, High }

    public static class Lightmapping
    {
        public enum GIWorkflowMode { Iterative, OnDemand, Legacy }
        public static event Action bakeStarted;
        public static event Action bakeCompleted;
        public static event Action lightingDataUpdated;
        public static bool isRunning => false;
        public static bool realtimeGI { get; set; }
        public static bool bakedGI { get; set; } = true;
        public static GIWorkflowMode giWorkflowMode { get; set; } = GIWorkflowMode.OnDemand;
        /// <summary>Nothing is baked; the bake finishes at once and raises bakeStarted, lightingDataUpdated and bakeCompleted. As Unity's, it keeps
        /// a saved scene's lighting data in a folder named after the scene, beside it.</summary>
        public static bool Bake()
        {
            bakeStarted?.Invoke();
            var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().path;
            string parent = System.IO.Path.GetDirectoryName(scene), name = System.IO.Path.GetFileNameWithoutExtension(scene);
            if (scene != "" && !AssetDatabase.IsValidFolder(parent + "/" + name)) AssetDatabase.CreateFolder(parent, name);
            lightingDataUpdated?.Invoke();
            bakeCompleted?.Invoke();
            return true;
        }
        public static bool BakeAsync() => Bake();
        public static void Cancel() { }
        public static void Clear() { }
        public static void ClearDiskCache() { }
    }

    public static class LightmapEditorSettings
    {
        public static int maxAtlasSize { get; set; } = 1024;
        public static float bakeResolution { get; set; } = 40f;
        public static int padding { get; set; } = 2;
    }
}
