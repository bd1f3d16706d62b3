using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ALVERIX.SolvaZo.FileManagement
{
    /// <summary>
    /// Builds a preview of a model file in the scene. An HEO file is read in the plain JSON form
    /// the exporter writes:
    /// { "nodes": [ { "name", "position": [x,y,z], "rotation": [x,y,z,w], "scale": [x,y,z],
    ///   "mesh": { "vertices": [x,y,z,...], "triangles": [...], "uvs": [u,v,...] },
    ///   "materials": ["name", ...], "textures": ["name", ...], "children": [ ...nodes ] } ] }.
    /// A VRM or GLB file (binary glTF), or an avatar converted from one (HRM, HLTF), gives its node
    /// tree (names and local transforms); a VRM, a humanoid model, also gets an Animator on the parent.
    /// </summary>
    public class HEOPreview : IDisposable
    {
        private readonly bool _hideInHierarchy;
        private readonly List<GameObject> _roots = new List<GameObject>();
        private readonly List<UnityEngine.Object> _created = new List<UnityEngine.Object>();

        /// <summary>
        /// The parsed file when a VRM or GLB was read; null for an HEO file.
        /// </summary>
        public VRMParserCore VRMCore { get; private set; }

        public HEOPreview() : this(false)
        {
        }

        /// <param name="hideInHierarchy">Hide the preview's objects from the hierarchy.</param>
        public HEOPreview(bool hideInHierarchy)
        {
            _hideInHierarchy = hideInHierarchy;
        }

        public GameObject CreateParentObject(Transform parent, string name, HideFlags hideFlags)
        {
            var go = new GameObject(name) { hideFlags = hideFlags };
            if (parent != null) go.transform.SetParent(parent, false);
            _roots.Add(go);
            return go;
        }

        public void ReadHEOFile(GameObject parent, string path)
        {
            var ext = Path.GetExtension(path).ToLower();
            if (ext == ".vrm" || ext == ".glb" || ext == ".hrm" || ext == ".hltf")
            {
                VRMCore = new VRMParserCore(path);
                var gltf = JObject.Parse(VRMCore.GetJSONChunk().JSONText);
                var nodes = (JArray)gltf["nodes"] ?? new JArray();
                var scene = gltf["scenes"]?[(int?)gltf["scene"] ?? 0];
                foreach (var index in (JArray)scene?["nodes"] ?? new JArray())
                    CreateGltfNode(parent.transform, nodes, (int)index);
                if (ext == ".vrm") parent.AddComponent<Animator>();
                return;
            }
            var root = JObject.Parse(File.ReadAllText(path));
            foreach (var node in (JArray)root["nodes"] ?? new JArray())
                CreateNode(parent.transform, (JObject)node);
        }

        /// <summary>
        /// Reads a model file under a new root object named after the file; null when the file
        /// can't be read.
        /// </summary>
        public System.Threading.Tasks.Task<GameObject> ReadHEOFile(string path)
        {
            var root = CreateParentObject(null, Path.GetFileNameWithoutExtension(path), _hideInHierarchy ? HideFlags.HideInHierarchy : HideFlags.None);
            try
            {
                ReadHEOFile(root, path);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e.Message);
                _roots.Remove(root);
                UnityEngine.Object.DestroyImmediate(root);
                root = null;
            }
            return System.Threading.Tasks.Task.FromResult(root);
        }

        /// <summary>
        /// Takes the colliders off the preview's objects, so the preview is never hit by physics
        /// or picking.
        /// </summary>
        public void RemoveColliders()
        {
            foreach (var root in _roots)
            {
                if (root == null) continue;
                foreach (var collider in root.GetComponentsInChildren<Collider>(true))
                    UnityEngine.Object.DestroyImmediate(collider);
            }
        }

        /// <summary>
        /// Keeps skinned meshes animating while they are out of the camera's view.
        /// </summary>
        public void AllowUpdateWhenOffScreen()
        {
            foreach (var root in _roots)
            {
                if (root == null) continue;
                foreach (var renderer in root.GetComponentsInChildren<SkinnedMeshRenderer>(true))
                    renderer.updateWhenOffscreen = true;
            }
        }

        /// <summary>
        /// Destroys the meshes and materials the preview made.
        /// </summary>
        public void Dispose()
        {
            foreach (var obj in _created)
                if (obj != null) UnityEngine.Object.DestroyImmediate(obj);
            _created.Clear();
        }

        private void CreateNode(Transform parent, JObject node)
        {
            var go = new GameObject((string)node["name"] ?? "node");
            if (_hideInHierarchy) go.hideFlags = HideFlags.HideInHierarchy;
            go.transform.SetParent(parent, false);
            var p = Floats(node["position"]);
            var r = Floats(node["rotation"]);
            var s = Floats(node["scale"]);
            if (p != null) go.transform.localPosition = new Vector3(p[0], p[1], p[2]);
            if (r != null) go.transform.localRotation = new Quaternion(r[0], r[1], r[2], r[3]);
            if (s != null) go.transform.localScale = new Vector3(s[0], s[1], s[2]);

            if (node["mesh"] is JObject meshJson)
            {
                var mesh = new Mesh { name = go.name };
                var v = Floats(meshJson["vertices"]) ?? new float[0];
                var vertices = new Vector3[v.Length / 3];
                for (int i = 0; i < vertices.Length; i++) vertices[i] = new Vector3(v[i * 3], v[i * 3 + 1], v[i * 3 + 2]);
                mesh.vertices = vertices;
                var uv = Floats(meshJson["uvs"]);
                if (uv != null)
                {
                    var uvs = new Vector2[uv.Length / 2];
                    for (int i = 0; i < uvs.Length; i++) uvs[i] = new Vector2(uv[i * 2], uv[i * 2 + 1]);
                    mesh.uv = uvs;
                }
                mesh.triangles = meshJson["triangles"]?.ToObject<int[]>() ?? new int[0];
                _created.Add(mesh);
                go.AddComponent<MeshFilter>().sharedMesh = mesh;

                var materials = new List<Material>();
                var textures = node["textures"]?.ToObject<string[]>() ?? new string[0];
                foreach (var name in node["materials"]?.ToObject<string[]>() ?? new string[0])
                {
                    var material = new Material(Shader.Find("Standard")) { name = name };
                    if (materials.Count < textures.Length) material.mainTexture = new Texture2D(2, 2) { name = textures[materials.Count] };
                    _created.Add(material);
                    materials.Add(material);
                }
                go.AddComponent<MeshRenderer>().sharedMaterials = materials.ToArray();
            }

            foreach (var child in (JArray)node["children"] ?? new JArray())
                CreateNode(go.transform, (JObject)child);
        }

        private void CreateGltfNode(Transform parent, JArray nodes, int index)
        {
            var node = (JObject)nodes[index];
            var go = new GameObject((string)node["name"] ?? "node" + index);
            if (_hideInHierarchy) go.hideFlags = HideFlags.HideInHierarchy;
            go.transform.SetParent(parent, false);
            var t = Floats(node["translation"]);
            var r = Floats(node["rotation"]);
            var s = Floats(node["scale"]);
            // glTF is right-handed: X is mirrored into Unity's left-handed space.
            if (t != null) go.transform.localPosition = new Vector3(-t[0], t[1], t[2]);
            if (r != null) go.transform.localRotation = new Quaternion(r[0], -r[1], -r[2], r[3]);
            if (s != null) go.transform.localScale = new Vector3(s[0], s[1], s[2]);
            foreach (var child in (JArray)node["children"] ?? new JArray())
                CreateGltfNode(go.transform, nodes, (int)child);
        }

        private static float[] Floats(JToken token) => token?.ToObject<float[]>();
    }
}
