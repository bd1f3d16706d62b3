// Stand-in for Unity's PreviewRenderUtility: a preview scene of its own with a camera and lights; drawing the preview records
// the objects it shows (names, local transforms, mesh sizes) as lines instead of pixels.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public class PreviewRenderUtility
    {
        readonly SceneData scene = new SceneData { name = "Preview Scene", handle = -1 };
        readonly List<GameObject> objects = new List<GameObject>();
        readonly List<GameObject> shown = new List<GameObject>();
        public Camera camera { get; }
        public Light[] lights { get; }
        public Color ambientColor { get; set; } = new Color(0.1f, 0.1f, 0.1f, 0f);
        public float cameraFieldOfView { get => camera.fieldOfView; set => camera.fieldOfView = value; }

        public PreviewRenderUtility() : this(false) { }
        public PreviewRenderUtility(bool renderFullScene) : this(renderFullScene, false) { }
        /// <summary>
        /// Both flags are ignored here.
        /// </summary>
        public PreviewRenderUtility(bool renderFullScene, bool pixelPerfect)
        {
            camera = Take(new GameObject("Preview Camera")).AddComponent<Camera>();
            lights = new[] { Take(new GameObject("Preview Light 0")).AddComponent<Light>(), Take(new GameObject("Preview Light 1")).AddComponent<Light>() };
        }

        /// <summary>Moves an object out of the open scenes into the preview scene, as Unity does.</summary>
        GameObject Take(GameObject go)
        {
            if (go.transform.parent != null) go.transform.SetParent(null, true);
            SceneManager.Detach(go);
            go.scene = new Scene(scene);
            if (!scene.roots.Contains(go)) scene.roots.Add(go);
            go.hideFlags = HideFlags.HideAndDontSave;
            objects.Add(go);
            return go;
        }
        public void AddSingleGO(GameObject go) => shown.Add(Take(go));
        public GameObject InstantiatePrefabInScene(GameObject prefab) { var go = Take(Object.Instantiate(prefab)); shown.Add(go); return go; }
        public void AddManagedGO(GameObject go) => shown.Add(Take(go));
        public void BeginPreview(Rect r, GUIStyle previewBackground) { }
        public void BeginStaticPreview(Rect r) { }
        /// <summary>
        /// Nothing is rendered here: EndPreview gives null and EndStaticPreview a blank 1×1
        /// texture, where Unity returns the rendered image. Render and DrawMesh do nothing, and
        /// EndAndDrawPreview records the shown objects as lines instead.
        /// </summary>
        public Texture EndPreview() => null;
        public Texture2D EndStaticPreview() => new Texture2D(1, 1);
        public void EndAndDrawPreview(Rect r) { foreach (var go in shown) if (go) Record(go.transform); }
        static void Record(Transform t)
        {
            var mesh = t.GetComponent<MeshFilter>()?.sharedMesh;
            GUIRecorder.Line("model", t.name, $"{t.localPosition} {t.localRotation} {t.localScale}" + (mesh != null ? $" mesh {mesh.vertexCount} vertices" : ""));
            GUIRecorder.indent++;
            foreach (Transform c in t) Record(c);
            GUIRecorder.indent--;
        }
        public void Render(bool allowScriptableRenderPipeline = false, bool updatefov = true) { }
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material mat, int subMeshIndex) { }
        public void DrawMesh(Mesh mesh, Vector3 pos, Quaternion rot, Material mat, int subMeshIndex) { }
        public float GetScaleFactor(float width, float height) => 1f;
        public void Cleanup()
        {
            foreach (var go in objects) if (go) Object.DestroyImmediate(go);
            objects.Clear();
            shown.Clear();
            scene.roots.Clear();
        }
    }
}
