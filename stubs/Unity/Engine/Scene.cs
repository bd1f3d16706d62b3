// Stand-in for Unity's scenes (UnityEngine.SceneManagement): the open scenes and their root objects, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    internal class SceneData
    {
        public string name = "Untitled";
        public string path = "";
        public bool isDirty;
        public bool isLoaded = true;
        public readonly List<GameObject> roots = new List<GameObject>();
        public int handle;
    }

    public struct Scene
    {
        internal SceneData data;
        internal Scene(SceneData d) { data = d; }
        public string name { get => data?.name ?? ""; set { if (data != null) data.name = value; } }
        public string path => data?.path ?? "";
        public bool isDirty => data?.isDirty ?? false;
        public bool isLoaded => data?.isLoaded ?? false;
        public int rootCount => data?.roots.Count ?? 0;
        /// <summary>
        /// Unity gives the scene's index in the build settings. Here there are none, so every scene
        /// reports -1 and sceneCountInBuildSettings is 0.
        /// </summary>
        public int buildIndex => -1;
        public int handle => data?.handle ?? 0;
        public bool IsValid() => data != null;
        public GameObject[] GetRootGameObjects() => data?.roots.Where(g => g).ToArray() ?? new GameObject[0];
        public void GetRootGameObjects(List<GameObject> list) { list.Clear(); list.AddRange(GetRootGameObjects()); }
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object o) => o is Scene s && s.data == data;
        public override int GetHashCode() => data?.GetHashCode() ?? 0;
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        internal static readonly List<SceneData> scenes = new List<SceneData> { new SceneData { handle = 1 } };
        internal static SceneData active => scenes[0];
        static int nextHandle = 2;

        public static int sceneCount => scenes.Count;
        public static int sceneCountInBuildSettings => 0;
        public static Scene GetActiveScene() => new Scene(active);
        public static Scene GetSceneAt(int i) => new Scene(scenes[i]);
        public static Scene GetSceneByName(string name) => new Scene(scenes.FirstOrDefault(s => s.name == name));
        public static Scene GetSceneByPath(string path) => new Scene(scenes.FirstOrDefault(s => s.path == path));
        /// <summary>
        /// Unity returns false for a scene that is not loaded and raises activeSceneChanged. Here
        /// it always returns true, raises no event, and only moves the scene to the front of the
        /// list, which is what active reads.
        /// </summary>
        public static bool SetActiveScene(Scene s) { scenes.Remove(s.data); scenes.Insert(0, s.data); return true; }
        public static void MoveGameObjectToScene(GameObject go, Scene s) { Detach(go); go.scene = s; Attach(go); }
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;
        public static void LoadScene(string name) { }

        internal static SceneData NewScene(string path, bool additive)
        {
            var d = new SceneData { handle = nextHandle++, path = path ?? "", name = string.IsNullOrEmpty(path) ? "Untitled" : System.IO.Path.GetFileNameWithoutExtension(path) };
            if (!additive)
            {
                foreach (var s in scenes.ToArray()) foreach (var g in s.roots.ToArray()) Object.DestroyImmediate(g);
                scenes.Clear();
            }
            scenes.Add(d);
            if (!additive) sceneLoaded?.Invoke(new Scene(d), LoadSceneMode.Single);
            return d;
        }

        internal static IEnumerable<GameObject> AllRoots() => scenes.SelectMany(s => s.roots.ToArray()).Where(g => g);

        internal static void Attach(GameObject go)
        {
            var d = go.scene.data ?? active;
            go.scene = new Scene(d);
            if (!d.roots.Contains(go)) d.roots.Add(go);
            d.isDirty = true;
            UnityEditor.EditorApplication.RaiseHierarchyChanged();
        }
        internal static void Detach(GameObject go)
        {
            foreach (var s in scenes) if (s.roots.Remove(go)) s.isDirty = true;
            UnityEditor.EditorApplication.RaiseHierarchyChanged();
        }
        internal static int RootIndex(GameObject go) => (go.scene.data ?? active).roots.IndexOf(go);
        internal static void SetRootIndex(GameObject go, int index)
        {
            var roots = (go.scene.data ?? active).roots;
            roots.Remove(go);
            roots.Insert(Math.Max(0, Math.Min(index, roots.Count)), go);
        }
    }
}

