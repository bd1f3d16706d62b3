// Stand-in for Unity's editor scene handling (EditorSceneManager, PrefabUtility, EditorBuildSettings) and the script/scene asset types:
// a .unity scene or .prefab is a JSON file of its GameObjects (name, tag, layer, active, local TRS, children) and their components'
// serialized fields; references go to assets by guid and to objects of the same file by id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public sealed class SceneAsset : Object { }

    public class MonoScript : TextAsset
    {
        internal Type type;
        bool resolved;

        /// <summary>The class the script declares: the type named after the file, in the namespace the file names.</summary>
        public Type GetClass()
        {
            if (resolved || type != null) return type;
            resolved = true;
            var text = this.text;
            var ns = Regex.Match(text, @"^\s*namespace\s+([\w.]+)", RegexOptions.Multiline);
            if (ns.Success) type = AssetJson.FindType(ns.Groups[1].Value + "." + name);
            if (type == null && Regex.IsMatch(text, @"\b(class|struct|interface|enum)\s+" + Regex.Escape(name) + @"\b"))
                type = AssetJson.AllTypes().FirstOrDefault(t => t.Name == name && !t.IsNested && (typeof(MonoBehaviour).IsAssignableFrom(t) || typeof(ScriptableObject).IsAssignableFrom(t)))
                    ?? AssetJson.AllTypes().FirstOrDefault(t => t.Name == name && !t.IsNested);
            return type;
        }
        public static MonoScript FromMonoBehaviour(MonoBehaviour behaviour) => behaviour is null ? null : AssetDatabase.ScriptFor(behaviour.GetType());
        public static MonoScript FromScriptableObject(ScriptableObject scriptableObject) => scriptableObject is null ? null : AssetDatabase.ScriptFor(scriptableObject.GetType());
    }

    /// <summary>
    /// Unlike Unity's EditorBuildSettingsScene, this class has no guid member, although the scenes
    /// setter writes each scene's guid into the settings file.
    /// </summary>
    public class EditorBuildSettingsScene
    {
        public string path = "";
        public bool enabled;
        public EditorBuildSettingsScene() { }
        public EditorBuildSettingsScene(string path, bool enabled) { this.path = path ?? ""; this.enabled = enabled; }
    }

    /// <summary>The build's scene list, kept in ProjectSettings/EditorBuildSettings.asset.</summary>
    public sealed class EditorBuildSettings
    {
        public static event Action sceneListChanged;
        static string SettingsFile => Path.Combine(Application.projectPath, "ProjectSettings", "EditorBuildSettings.asset");
        public static EditorBuildSettingsScene[] scenes
        {
            get
            {
                try
                {
                    if (!File.Exists(SettingsFile)) return new EditorBuildSettingsScene[0];
                    // The settings file is read as JSON. Unity keeps EditorBuildSettings.asset as
                    // a YAML-serialized asset, so a file Unity wrote fails to parse here and gives
                    // an empty scene list.
                    var doc = JObject.Parse(File.ReadAllText(SettingsFile));
                    return (doc["scenes"] as JArray ?? new JArray()).Select(s => new EditorBuildSettingsScene((string)s["path"], (bool?)s["enabled"] ?? true)).ToArray();
                }
                catch (JsonException) { return new EditorBuildSettingsScene[0]; }
            }
            set
            {
                var arr = new JArray((value ?? new EditorBuildSettingsScene[0]).Where(s => s != null).Select(s => new JObject { ["path"] = s.path, ["enabled"] = s.enabled, ["guid"] = AssetDatabase.AssetPathToGUID(s.path) }));
                Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
                File.WriteAllText(SettingsFile, new JObject { ["scenes"] = arr }.ToString(Formatting.Indented) + "\n");
                sceneListChanged?.Invoke();
            }
        }
    }
}

namespace UnityEditor.SceneManagement
{
    public enum NewSceneSetup { EmptyScene = 0, DefaultGameObjects = 1 }
    public enum NewSceneMode { Single = 0, Additive = 1 }
    public enum OpenSceneMode { Single = 0, Additive = 1, AdditiveWithoutLoading = 2 }

    /// <summary>Writes GameObject hierarchies as JSON and builds them back.</summary>
    internal static class HierarchyJson
    {
        static readonly FieldInfo enabledField = typeof(Behaviour).GetField("enabled_", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly FieldInfo activeField = typeof(GameObject).GetField("activeSelf_", BindingFlags.Instance | BindingFlags.NonPublic);

        static JArray V(params float[] f) => new JArray(f.Cast<object>().ToArray());
        static float[] F(JToken t, params float[] def) => t is JArray a ? a.Select(x => x.Value<float>()).ToArray() : def;

        /// <summary>{"roots": [...], "objects": [...]}: the hierarchies, and the objects they use that are neither assets nor in the file.</summary>
        public static JObject Write(IEnumerable<GameObject> roots, Dictionary<Object, long> ids = null)
        {
            ids = ids ?? new Dictionary<Object, long>(ReferenceEqualityComparer.Instance);
            long next = ids.Count == 0 ? 1 : ids.Values.Max() + 1;
            var rootList = roots.Where(g => g).ToList();
            void Assign(GameObject g)
            {
                if (!ids.ContainsKey(g)) ids[g] = next++;
                foreach (var c in g.components) if (c && !ids.ContainsKey(c)) ids[c] = next++;
                foreach (var child in g.transform.children) Assign(child.gameObject);
            }
            foreach (var r in rootList) Assign(r);
            var embedded = new JArray();
            var embeddedIds = new Dictionary<Object, long>(ReferenceEqualityComparer.Instance);
            JToken Ref(Object o)
            {
                if (ids.TryGetValue(o, out var id)) return new JObject { ["id"] = id };
                var asset = AssetDatabase.RefTo(o);
                if (asset != null) return asset;
                if (o is GameObject || o is Component || o is EditorWindow || o is AssetImporter) return new JObject { ["instanceID"] = o.GetInstanceID() };
                if (embeddedIds.TryGetValue(o, out var eid)) return new JObject { ["embedded"] = eid };
                if (o.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return new JObject { ["instanceID"] = o.GetInstanceID() };
                eid = embeddedIds[o] = embeddedIds.Count + 1;
                var entry = new JObject { ["embedded"] = eid, ["type"] = AssetJson.TypeName(o.GetType()), ["name"] = o.name };
                embedded.Add(entry);
                entry["fields"] = AssetJson.WriteFields(o, Ref);
                return new JObject { ["embedded"] = eid };
            }
            JObject Go(GameObject g)
            {
                var t = g.transform;
                var tj = new JObject { ["id"] = ids[t], ["position"] = V(t.localPosition.x, t.localPosition.y, t.localPosition.z), ["rotation"] = V(t.localRotation.x, t.localRotation.y, t.localRotation.z, t.localRotation.w), ["scale"] = V(t.localScale.x, t.localScale.y, t.localScale.z) };
                if (t.GetType() != typeof(Transform)) { tj["type"] = AssetJson.TypeName(t.GetType()); tj["fields"] = AssetJson.WriteFields(t, Ref); }
                var o = new JObject { ["id"] = ids[g], ["name"] = g.name, ["tag"] = g.tag, ["layer"] = g.layer, ["active"] = g.activeSelf, ["static"] = g.isStatic, ["hideFlags"] = (int)g.hideFlags, ["transform"] = tj };
                var src = PrefabUtility.SourceOf(g);
                if (src != null && AssetDatabase.RefTo(src) is JObject sr) o["source"] = sr;
                var comps = new JArray();
                foreach (var c in g.components.Skip(1).Where(c => c))
                {
                    var cj = new JObject { ["id"] = ids[c], ["type"] = AssetJson.TypeName(c.GetType()) };
                    if (c is Behaviour b) cj["enabled"] = b.enabled;
                    var cs = PrefabUtility.SourceOf(c);
                    if (cs != null && AssetDatabase.RefTo(cs) is JObject csr) cj["source"] = csr;
                    cj["fields"] = AssetJson.WriteFields(c, Ref);
                    comps.Add(cj);
                }
                o["components"] = comps;
                o["children"] = new JArray(t.children.Where(x => x).Select(x => (object)Go(x.gameObject)).ToArray());
                return o;
            }
            var rootsJson = new JArray(rootList.Select(g => (object)Go(g)).ToArray());
            return new JObject { ["roots"] = rootsJson, ["objects"] = embedded };
        }

        /// <summary>Builds the hierarchies of a document: into a scene (components wake up), or as asset objects in no scene (scene null).</summary>
        public static List<GameObject> Read(JObject doc, SceneData scene, Dictionary<Object, long> idsOut = null, bool wake = false)
        {
            var result = new List<GameObject>();
            if (doc == null) return result;
            var byId = new Dictionary<long, Object>();
            var embedded = new Dictionary<long, Object>();
            var pending = new List<(object target, JObject fields)>();
            var created = new List<Component>();
            var dirty = SceneManager.scenes.Select(s => s.isDirty).ToList();

            foreach (var e in doc["objects"] as JArray ?? new JArray())
            {
                var type = AssetJson.FindType((string)e["type"]);
                if (type == null || type.IsAbstract) continue;
                var o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateUninitialized(type) : (Object)Activator.CreateInstance(type, true);
                o.name = (string)e["name"] ?? "";
                embedded[(long)e["embedded"]] = o;
                pending.Add((o, e["fields"] as JObject));
            }

            GameObject Build(JObject j, Transform parent)
            {
                var g = new GameObject((string)j["name"] ?? "GameObject");
                if (activeField != null && (bool?)j["active"] == false) activeField.SetValue(g, false);
                var tj = j["transform"] as JObject ?? new JObject();
                var ttype = AssetJson.FindType((string)tj["type"]);
                if (ttype != null && ttype != typeof(Transform) && typeof(Transform).IsAssignableFrom(ttype))
                {
                    var old = g.transform;
                    var nt = (Transform)Activator.CreateInstance(ttype, true);
                    nt._go = g;
                    old.OnDestroyInternal();
                    g.components.Insert(0, nt);
                    if (tj["fields"] is JObject tf) pending.Add((nt, tf));
                }
                if (parent != null) g.transform.SetParent(parent, false);
                else if (scene == null) { SceneManager.Detach(g); g.scene = default; }
                else if (scene != SceneManager.active) SceneManager.MoveGameObjectToScene(g, new Scene(scene));
                g.tag = (string)j["tag"] ?? "Untagged";
                g.layer = (int?)j["layer"] ?? 0;
                g.isStatic = (bool?)j["static"] ?? false;
                g.hideFlags = (HideFlags)((int?)j["hideFlags"] ?? 0);
                var p = F(tj["position"], 0, 0, 0); var r = F(tj["rotation"], 0, 0, 0, 1); var s = F(tj["scale"], 1, 1, 1);
                g.transform.SetLocal(new Vector3(p[0], p[1], p[2]), new Quaternion(r[0], r[1], r[2], r[3]), new Vector3(s[0], s[1], s[2]));
                if (j["id"] != null) byId[(long)j["id"]] = g;
                if (tj["id"] != null) byId[(long)tj["id"]] = g.transform;
                if (j["source"] is JObject gs) PrefabUtility.Link(g, AssetDatabase.ReadRef(gs, typeof(GameObject)));
                foreach (JObject cj in j["components"] as JArray ?? new JArray())
                {
                    var type = AssetJson.FindType((string)cj["type"]);
                    if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                    {
                        Debug.LogWarning($"The referenced script ({(string)cj["type"]}) on this Behaviour is missing!");
                        continue;
                    }
                    var c = (Component)Activator.CreateInstance(type, true);
                    Serialization.InitCollections(c);
                    c._go = g; c.name = g.name;
                    g.components.Add(c);
                    if (c is Behaviour b && (bool?)cj["enabled"] == false && enabledField != null) enabledField.SetValue(b, false);
                    if (cj["id"] != null) byId[(long)cj["id"]] = c;
                    if (cj["source"] is JObject cs) PrefabUtility.Link(c, AssetDatabase.ReadRef(cs, type));
                    pending.Add((c, cj["fields"] as JObject));
                    created.Add(c);
                }
                foreach (JObject child in j["children"] as JArray ?? new JArray()) Build(child, g.transform);
                return g;
            }
            foreach (JObject rj in doc["roots"] as JArray ?? new JArray()) result.Add(Build(rj, null));

            Object ReadRef(JObject r, Type type)
            {
                if (r.TryGetValue("id", out var id)) return byId.TryGetValue((long)id, out var o) ? o : null;
                if (r.TryGetValue("embedded", out var eid)) return embedded.TryGetValue((long)eid, out var o) ? o : null;
                return AssetDatabase.ReadRef(r, type);
            }
            foreach (var (target, fields) in pending) AssetJson.ReadFields(target, fields, ReadRef);
            foreach (var o in embedded.Values.OfType<ScriptableObject>()) { Behaviour.Call(o, "Awake"); Behaviour.Call(o, "OnEnable"); }
            if (wake)
                foreach (var c in created)
                {
                    if (!c) continue;
                    Behaviour.Call(c, "Awake");
                    if (c && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) Behaviour.Call(c, "OnEnable");
                }
            if (scene == null) for (int i = 0; i < dirty.Count && i < SceneManager.scenes.Count; i++) SceneManager.scenes[i].isDirty = dirty[i];
            if (idsOut != null) foreach (var kv in byId) idsOut[kv.Value] = kv.Key;
            return result;
        }
    }

    public sealed class EditorSceneManager
    {
        public delegate void SceneOpeningCallback(string path, OpenSceneMode mode);
        public delegate void SceneOpenedCallback(Scene scene, OpenSceneMode mode);
        public delegate void NewSceneCreatedCallback(Scene scene, NewSceneSetup setup, NewSceneMode mode);
        public delegate void SceneSavingCallback(Scene scene, string path);
        public delegate void SceneSavedCallback(Scene scene);
        public delegate void SceneClosingCallback(Scene scene, bool removingScene);
        public delegate void SceneClosedCallback(Scene scene);
        public delegate void SceneDirtiedCallback(Scene scene);

        public static event SceneOpeningCallback sceneOpening;
        public static event SceneOpenedCallback sceneOpened;
        public static event NewSceneCreatedCallback newSceneCreated;
        public static event SceneSavingCallback sceneSaving;
        public static event SceneSavedCallback sceneSaved;
        public static event SceneClosingCallback sceneClosing;
        public static event SceneClosedCallback sceneClosed;
        public static event SceneDirtiedCallback sceneDirtied;

        public static int sceneCount => SceneManager.sceneCount;
        public static int loadedSceneCount => SceneManager.scenes.Count(s => s.isLoaded);
        public static Scene GetActiveScene() => SceneManager.GetActiveScene();
        public static Scene GetSceneAt(int index) => SceneManager.GetSceneAt(index);
        public static Scene GetSceneByPath(string path) => SceneManager.GetSceneByPath(AssetDatabase.Normalize(path));
        public static bool SetActiveScene(Scene scene) => SceneManager.SetActiveScene(scene);

        static void Closing(bool single)
        {
            if (!single) return;
            foreach (var s in SceneManager.scenes.ToList()) sceneClosing?.Invoke(new Scene(s), true);
        }
        static void Closed(List<SceneData> old) { foreach (var s in old) sceneClosed?.Invoke(new Scene(s)); }

        public static Scene NewScene(NewSceneSetup setup) => NewScene(setup, NewSceneMode.Single);
        public static Scene NewScene(NewSceneSetup setup, NewSceneMode mode)
        {
            var old = mode == NewSceneMode.Single ? SceneManager.scenes.ToList() : new List<SceneData>();
            Closing(mode == NewSceneMode.Single);
            var d = SceneManager.NewScene(null, mode == NewSceneMode.Additive);
            Closed(old);
            var scene = new Scene(d);
            if (setup == NewSceneSetup.DefaultGameObjects)
            {
                var active = SceneManager.active;
                var cam = new GameObject("Main Camera") { tag = "MainCamera" };
                AddByName(cam, "UnityEngine.Camera"); AddByName(cam, "UnityEngine.AudioListener");
                cam.transform.localPosition = new Vector3(0, 1, -10);
                var light = new GameObject("Directional Light");
                var l = AddByName(light, "UnityEngine.Light");
                var typeProp = l?.GetType().GetProperty("type");
                if (typeProp != null && typeProp.PropertyType.IsEnum) try { typeProp.SetValue(l, Enum.Parse(typeProp.PropertyType, "Directional")); } catch (Exception) { }
                light.transform.localPosition = new Vector3(0, 3, 0);
                light.transform.localRotation = Quaternion.Euler(50, -30, 0);
                if (active != d) { SceneManager.MoveGameObjectToScene(cam, scene); SceneManager.MoveGameObjectToScene(light, scene); }
            }
            d.isDirty = false;
            newSceneCreated?.Invoke(scene, setup, mode);
            return scene;
        }
        static Component AddByName(GameObject g, string typeName)
        {
            var t = AssetJson.FindType(typeName);
            return t == null ? null : g.AddComponent(t);
        }

        public static Scene OpenScene(string scenePath) => OpenScene(scenePath, OpenSceneMode.Single);
        public static Scene OpenScene(string scenePath, OpenSceneMode mode)
        {
            var p = AssetDatabase.Normalize(scenePath);
            if (!File.Exists(Path.Combine(Application.projectPath, p))) throw new ArgumentException($"Scene file not found: '{scenePath}'.");
            var existing = SceneManager.scenes.FirstOrDefault(s => s.path == p);
            if (existing != null && mode != OpenSceneMode.Single) return new Scene(existing);
            sceneOpening?.Invoke(p, mode);
            JObject doc = null;
            try { var text = File.ReadAllText(Path.Combine(Application.projectPath, p)); if (text.Trim().Length > 0) doc = JObject.Parse(text); }
            catch (JsonException) { Debug.LogError($"Unable to parse file {p}: it is not a scene file this editor wrote."); }
            var old = mode == OpenSceneMode.Single ? SceneManager.scenes.ToList() : new List<SceneData>();
            Closing(mode == OpenSceneMode.Single);
            var d = SceneManager.NewScene(p, mode != OpenSceneMode.Single);
            Closed(old);
            d.isLoaded = mode != OpenSceneMode.AdditiveWithoutLoading;
            if (d.isLoaded) HierarchyJson.Read(doc, d, null, true);
            d.isDirty = false;
            var scene = new Scene(d);
            sceneOpened?.Invoke(scene, mode);
            return scene;
        }

        public static bool CloseScene(Scene scene, bool removeScene)
        {
            if (scene.data == null || SceneManager.scenes.Count <= 1 && removeScene) return false;
            sceneClosing?.Invoke(scene, removeScene);
            foreach (var g in scene.data.roots.ToArray()) Object.DestroyImmediate(g);
            scene.data.isLoaded = false;
            if (removeScene) SceneManager.scenes.Remove(scene.data);
            sceneClosed?.Invoke(scene);
            return true;
        }

        public static bool SaveScene(Scene scene) => SaveScene(scene, "", false);
        public static bool SaveScene(Scene scene, string dstScenePath) => SaveScene(scene, dstScenePath, false);
        /// <summary>Writes the scene's hierarchy to its .unity file (for an untitled scene, to the path the save panel answers) and imports it.</summary>
        public static bool SaveScene(Scene scene, string dstScenePath, bool saveAsCopy)
        {
            if (scene.data == null || Application.isPlaying) return false;
            var p = AssetDatabase.Normalize(string.IsNullOrEmpty(dstScenePath) ? scene.path : dstScenePath);
            if (p == "")
            {
                p = AssetDatabase.Normalize(EditorUtility.SaveFilePanelInProject("Save Scene", scene.name, "unity", ""));
                if (p == "") return false;
                if (!p.EndsWith(".unity")) p += ".unity";
            }
            sceneSaving?.Invoke(scene, p);
            var full = Path.Combine(Application.projectPath, p);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllText(full, HierarchyJson.Write(scene.GetRootGameObjects()).ToString(Formatting.Indented) + "\n");
            if (!saveAsCopy)
            {
                scene.data.path = p;
                scene.data.name = Path.GetFileNameWithoutExtension(p);
                scene.data.isDirty = false;
            }
            if (p.StartsWith("Assets/") || p.StartsWith("Packages/")) AssetDatabase.ImportAsset(p);
            sceneSaved?.Invoke(scene);
            return true;
        }
        public static bool SaveScenes(Scene[] scenes) => (scenes ?? new Scene[0]).Aggregate(true, (ok, s) => SaveScene(s) && ok);
        public static bool SaveOpenScenes() => SaveScenes(SceneManager.scenes.Where(s => s.isDirty && s.isLoaded).Select(s => new Scene(s)).ToArray());
        /// <summary>Asks nothing: the modified scenes are kept as they are and the caller goes on.</summary>
        public static bool SaveCurrentModifiedScenesIfUserWantsTo() => true;
        /// <summary>
        /// Returns true without asking. Unity prompts the user to save the given scenes if they are
        /// modified, and returns false when the user cancels.
        /// </summary>
        public static bool SaveModifiedScenesIfUserWantsTo(Scene[] scenes) => true;

        public static bool MarkSceneDirty(Scene scene)
        {
            if (scene.data == null || Application.isPlaying) return false;
            scene.data.isDirty = true;
            sceneDirtied?.Invoke(scene);
            return true;
        }
        public static void MarkAllScenesDirty() { foreach (var s in SceneManager.scenes.ToList()) MarkSceneDirty(new Scene(s)); }

        // ---- for the rest of the stand-in ----
        /// <summary>A GameObject that belongs to no scene, as the objects of a prefab or model asset do.</summary>
        internal static GameObject AssetGameObject(string name)
        {
            var dirty = SceneManager.scenes.Select(s => s.isDirty).ToList();
            var g = new GameObject(name);
            SceneManager.Detach(g);
            g.scene = default;
            for (int i = 0; i < dirty.Count && i < SceneManager.scenes.Count; i++) SceneManager.scenes[i].isDirty = dirty[i];
            return g;
        }

        /// <summary>The open scenes as text (what entering play mode keeps to restore afterwards).</summary>
        internal static string SnapshotOpenScene()
        {
            var ids = new Dictionary<Object, long>(ReferenceEqualityComparer.Instance);
            var scenes = new JArray();
            foreach (var s in SceneManager.scenes)
            {
                var doc = HierarchyJson.Write(s.roots.Where(g => g).ToList(), ids);
                doc["path"] = s.path; doc["name"] = s.name; doc["isDirty"] = s.isDirty; doc["isLoaded"] = s.isLoaded;
                scenes.Add(doc);
            }
            return new JObject { ["scenes"] = scenes }.ToString(Formatting.None);
        }
        /// <summary>Replaces the open scenes with the ones a snapshot holds.</summary>
        internal static void RestoreSnapshot(string snapshot)
        {
            var doc = JObject.Parse(snapshot);
            bool first = true;
            foreach (JObject s in doc["scenes"] as JArray ?? new JArray())
            {
                var d = SceneManager.NewScene((string)s["path"], !first);
                first = false;
                d.name = (string)s["name"] ?? d.name;
                d.isLoaded = (bool?)s["isLoaded"] ?? true;
                HierarchyJson.Read(s, d, null, true);
                d.isDirty = (bool?)s["isDirty"] ?? false;
            }
            if (first) SceneManager.NewScene(null, false).isDirty = false;
            EditorApplication.RaiseHierarchyChanged();
        }
    }
}

namespace UnityEditor
{
    using UnityEditor.SceneManagement;

    public enum PrefabAssetType { NotAPrefab = 0, Regular = 1, Model = 2, Variant = 3, MissingAsset = 4 }
    public enum PrefabInstanceStatus { NotAPrefab = 0, Connected = 1, Disconnected = 2, MissingAsset = 3 }
    public enum PrefabUnpackMode { OutermostRoot = 0, Completely = 1 }
    public enum InteractionMode { AutomatedAction = 0, UserAction = 1 }

    /// <summary>Prefab assets (.prefab files and models) and their instances in scenes: each instance object remembers the asset object it came from.</summary>
    public static class PrefabUtility
    {
        public delegate void PrefabInstanceUpdated(GameObject instance);
        public static PrefabInstanceUpdated prefabInstanceUpdated;

        static readonly ConditionalWeakTable<Object, Object> sources = new ConditionalWeakTable<Object, Object>();
        internal static Object SourceOf(Object o) => o is null ? null : sources.TryGetValue(o, out var s) && s ? s : null;
        internal static void Link(Object instance, Object source) { if (instance is null) return; sources.Remove(instance); if (source) sources.Add(instance, source); }

        static GameObject GO(Object o) => o as GameObject ?? (o as Component)?.gameObject;
        public static bool IsPartOfPrefabAsset(Object componentOrGameObject)
        {
            var g = GO(componentOrGameObject);
            return g && AssetDatabase.Contains(g) && !g.scene.IsValid();
        }
        public static bool IsPartOfPrefabInstance(Object componentOrGameObject) => SourceOf(componentOrGameObject) != null || GO(componentOrGameObject) is GameObject g && SourceOf(g) != null;
        public static bool IsPartOfAnyPrefab(Object componentOrGameObject) => IsPartOfPrefabAsset(componentOrGameObject) || IsPartOfPrefabInstance(componentOrGameObject);
        public static bool IsAnyPrefabInstanceRoot(GameObject gameObject) => gameObject && SourceOf(gameObject) != null && (gameObject.transform.parent == null || SourceOf(gameObject.transform.parent.gameObject) == null);

        public static TObject GetCorrespondingObjectFromSource<TObject>(TObject componentOrGameObject) where TObject : Object => SourceOf(componentOrGameObject) as TObject;
        /// <summary>The asset object at the end of the source chain; an asset object is its own original source; null for plain scene objects.</summary>
        public static TObject GetCorrespondingObjectFromOriginalSource<TObject>(TObject componentOrGameObject) where TObject : Object
        {
            if (componentOrGameObject is null || !componentOrGameObject) return null;
            Object cur = componentOrGameObject;
            for (int i = 0; i < 32; i++) { var next = SourceOf(cur); if (next == null) break; cur = next; }
            if (ReferenceEquals(cur, componentOrGameObject) && !IsPartOfPrefabAsset(cur)) return null;
            return cur as TObject;
        }

        public static GameObject GetNearestPrefabInstanceRoot(Object componentOrGameObject)
        {
            var g = GO(componentOrGameObject);
            if (!g || SourceOf(g) == null) return null;
            var src = SourceOf(g) as GameObject;
            while (src && src.transform.parent != null && g.transform.parent != null && SourceOf(g.transform.parent.gameObject) != null) { g = g.transform.parent.gameObject; src = SourceOf(g) as GameObject; }
            return g;
        }
        public static GameObject GetOutermostPrefabInstanceRoot(Object componentOrGameObject)
        {
            var g = GetNearestPrefabInstanceRoot(componentOrGameObject);
            while (g && g.transform.parent != null && SourceOf(g.transform.parent.gameObject) != null) g = GetNearestPrefabInstanceRoot(g.transform.parent.gameObject);
            return g;
        }
        /// <summary>The asset path of the prefab an instance comes from; for an asset object, its own asset's path.</summary>
        public static string GetPrefabAssetPathOfNearestInstanceRoot(Object instanceComponentOrGameObject)
        {
            if (instanceComponentOrGameObject is null || !instanceComponentOrGameObject) return "";
            if (IsPartOfPrefabAsset(instanceComponentOrGameObject)) return AssetDatabase.GetAssetPath(GO(instanceComponentOrGameObject));
            var root = GetNearestPrefabInstanceRoot(instanceComponentOrGameObject);
            return root ? AssetDatabase.GetAssetPath(SourceOf(root)) : "";
        }
        public static PrefabAssetType GetPrefabAssetType(Object componentOrGameObject)
        {
            var g = GO(componentOrGameObject);
            var asset = IsPartOfPrefabAsset(g) ? g : GO(GetCorrespondingObjectFromOriginalSource(g));
            if (!asset) return PrefabAssetType.NotAPrefab;
            // Only NotAPrefab, Regular or Model comes back here: a .prefab path is always Regular.
            // Unity also reports Variant for a prefab variant and MissingAsset when the asset is
            // gone; this stub never does.
            return AssetDatabase.GetAssetPath(asset).EndsWith(".prefab", StringComparison.OrdinalIgnoreCase) ? PrefabAssetType.Regular : PrefabAssetType.Model;
        }
        /// <summary>
        /// Only NotAPrefab or Connected comes back here; Unlike Unity, this never reports
        /// Disconnected or MissingAsset, even when the source asset object has been destroyed,
        /// because SourceOf then gives null and the object counts as no prefab.
        /// </summary>
        public static PrefabInstanceStatus GetPrefabInstanceStatus(Object componentOrGameObject) => IsPartOfPrefabInstance(componentOrGameObject) ? PrefabInstanceStatus.Connected : PrefabInstanceStatus.NotAPrefab;

        /// <summary>A copy of a prefab asset in the active scene (or under parent), linked object by object to the asset.</summary>
        public static Object InstantiatePrefab(Object assetComponentOrGameObject) => InstantiatePrefab(assetComponentOrGameObject, (Transform)null);
        public static Object InstantiatePrefab(Object assetComponentOrGameObject, Scene destinationScene)
        {
            var o = InstantiatePrefab(assetComponentOrGameObject, (Transform)null);
            var g = GO(o);
            if (g && destinationScene.IsValid()) SceneManager.MoveGameObjectToScene(g, destinationScene);
            return o;
        }
        public static Object InstantiatePrefab(Object assetComponentOrGameObject, Transform parent)
        {
            var asset = GO(assetComponentOrGameObject);
            if (!asset || !IsPartOfPrefabAsset(asset)) return null;
            var copy = asset.Clone(parent, false);
            LinkTree(copy, asset);
            Undo.RegisterCreatedObjectUndo(copy, "Instantiate Prefab");
            if (assetComponentOrGameObject is Component c) return copy.GetComponent(c.GetType());
            return copy;
        }
        static void LinkTree(GameObject instance, GameObject source)
        {
            Link(instance, source);
            for (int i = 0; i < instance.components.Count && i < source.components.Count; i++) Link(instance.components[i], source.components[i]);
            for (int i = 0; i < instance.transform.childCount && i < source.transform.childCount; i++) LinkTree(instance.transform.GetChild(i).gameObject, source.transform.GetChild(i).gameObject);
        }
        static void UnlinkTree(GameObject g, bool completely)
        {
            foreach (var c in g.components) sources.Remove(c);
            sources.Remove(g);
            foreach (Transform child in g.transform) UnlinkTree(child.gameObject, completely);
        }
        public static void UnpackPrefabInstance(GameObject instanceRoot, PrefabUnpackMode unpackMode, InteractionMode action)
        {
            if (!instanceRoot || SourceOf(instanceRoot) == null) throw new ArgumentException("UnpackPrefabInstance must be called with a Prefab instance.");
            // The unpack mode has no effect: UnlinkTree removes the source link of every object
            // and component below the root, whatever its completely argument says. In Unity,
            // OutermostRoot keeps nested prefab instances connected to their own assets, and only
            // Completely unpacks them too.
            UnlinkTree(instanceRoot, unpackMode == PrefabUnpackMode.Completely);
        }

        /// <summary>Writes a hierarchy as a .prefab asset and returns the asset's root.</summary>
        public static GameObject SaveAsPrefabAsset(GameObject instanceRoot, string assetPath) => SaveAsPrefabAsset(instanceRoot, assetPath, out _);
        public static GameObject SaveAsPrefabAsset(GameObject instanceRoot, string assetPath, out bool success)
        {
            success = false;
            var p = AssetDatabase.Normalize(assetPath);
            if (!instanceRoot || !p.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase) || !Directory.Exists(Path.Combine(Application.projectPath, Path.GetDirectoryName(p) ?? "")))
            {
                Debug.LogError($"Saving Prefab to path '{assetPath}' failed.");
                return null;
            }
            var doc = HierarchyJson.Write(new[] { instanceRoot });
            File.WriteAllText(Path.Combine(Application.projectPath, p), doc.ToString(Formatting.Indented) + "\n");
            AssetDatabase.Adopt(p, new (long, Object)[0]);
            AssetDatabase.ImportAsset(p);
            var asset = AssetDatabase.LoadAssetAtPath<GameObject>(p);
            success = asset != null;
            return asset;
        }
        public static GameObject SaveAsPrefabAssetAndConnect(GameObject instanceRoot, string assetPath, InteractionMode action) => SaveAsPrefabAssetAndConnect(instanceRoot, assetPath, action, out _);
        public static GameObject SaveAsPrefabAssetAndConnect(GameObject instanceRoot, string assetPath, InteractionMode action, out bool success)
        {
            var asset = SaveAsPrefabAsset(instanceRoot, assetPath, out success);
            if (asset != null) { LinkTree(instanceRoot, asset); prefabInstanceUpdated?.Invoke(instanceRoot); }
            return asset;
        }
    }
}
