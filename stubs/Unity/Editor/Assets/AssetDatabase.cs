// Stand-in for Unity's AssetDatabase: works on the project folder on disk (Assets/ and the packages under Packages/), with a .meta per asset
// holding its guid and import settings; ScriptableObject, Material and other native assets are JSON files of their serialized fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEditor.AssetImporters;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public static partial class AssetDatabase
    {
        sealed class Entry { public string guid; public bool folder; public string stamp = ""; public string meta = ""; [JsonIgnore] public Type mainType; }
        // json: the file's text as last read or written; saved: the asset serialized then (a hand-written file may differ from it only in form).
        sealed class Record { public string path; public readonly List<(long id, Object obj)> objects = new List<(long, Object)>(); public string json, saved; public Object main => objects.Count > 0 ? objects[0].obj : null; }

        /// <summary>
        /// Every main object gets this fileID here, whatever its type, and each sprite gets the
        /// second one. In Unity the main object's fileID follows its class ID: a texture's is
        /// 2800000 and a material's 2100000, and 11400000 belongs to the main object of a
        /// ScriptableObject asset.
        /// </summary>
        internal const long MainFileID = 11400000, SpriteFileID = 21300000;
        const string AssetsGuid = "00000000000000001000000000000000";

        static readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>(StringComparer.Ordinal);
        static readonly Dictionary<string, string> byGuid = new Dictionary<string, string>();
        static readonly Dictionary<string, Record> records = new Dictionary<string, Record>(StringComparer.Ordinal);
        static readonly Dictionary<Object, (string path, long id)> owners = new Dictionary<Object, (string, long)>(ReferenceEqualityComparer.Instance);
        static readonly Dictionary<string, AssetImporter> importers = new Dictionary<string, AssetImporter>(StringComparer.Ordinal);
        static readonly Dictionary<AssetImporter, string> importerMeta = new Dictionary<AssetImporter, string>(ReferenceEqualityComparer.Instance);
        static string stateRoot;
        static int batchDepth;
        static bool refreshPending;

        static readonly HashSet<string> TextureExt = new HashSet<string> { ".png", ".jpg", ".jpeg", ".tga", ".bmp", ".gif", ".psd", ".tif", ".tiff", ".hdr", ".exr", ".iff", ".pict" };
        static readonly HashSet<string> ModelExt = new HashSet<string> { ".fbx", ".obj", ".dae", ".3ds", ".dxf", ".blend", ".max", ".ma", ".mb", ".c4d" };
        static readonly HashSet<string> AudioExt = new HashSet<string> { ".wav", ".mp3", ".ogg", ".aif", ".aiff", ".flac", ".mod", ".it", ".s3m", ".xm" };
        static readonly HashSet<string> VideoExt = new HashSet<string> { ".mp4", ".mov", ".webm", ".avi", ".m4v", ".mpg", ".mpeg", ".ogv", ".wmv", ".asf", ".dv", ".vp8" };
        static readonly HashSet<string> FontExt = new HashSet<string> { ".ttf", ".otf", ".dfont", ".ttc" };
        /// <summary>Files that load as TextAssets: Unity's text kinds, plus the SDK's own script and model data files.</summary>
        internal static readonly HashSet<string> TextExt = new HashSet<string> { ".txt", ".json", ".csv", ".tsv", ".bytes", ".html", ".htm", ".xml", ".yaml", ".yml", ".fnt", ".md", ".js", ".javascript", ".hs", ".hcsl", ".heo", ".hep", ".hem", ".hrm", ".vrm" };
        /// <summary>Unity's own (native) asset files, kept here as JSON of the object's serialized fields.</summary>
        static readonly HashSet<string> NativeExt = new HashSet<string> { ".asset", ".mat", ".controller", ".anim", ".overridecontroller", ".mask", ".physicmaterial", ".physicsmaterial2d", ".rendertexture", ".cubemap", ".flare", ".guiskin", ".fontsettings", ".mixer", ".playable", ".signal", ".lighting", ".preset", ".spriteatlas", ".terrainlayer", ".brush", ".mesh" };

        static string Root => Application.projectPath;
        static string Full(string assetPath) => Path.Combine(Root, assetPath);
        static string Ext(string p) => Path.GetExtension(p).ToLowerInvariant();
        static string Stamp(string full) { try { var f = new FileInfo(full); return f.Exists ? f.Length + ":" + f.LastWriteTimeUtc.Ticks : ""; } catch (Exception) { return ""; } }

        // ---- paths ----
        /// <summary>A project-relative asset path with forward slashes; absolute paths inside the project (or a linked package) are made relative.</summary>
        internal static string Normalize(string path)
        {
            if (string.IsNullOrEmpty(path)) return "";
            var p = path.Replace('\\', '/');
            if (Path.IsPathRooted(p))
            {
                var full = Path.GetFullPath(p).Replace('\\', '/').TrimEnd('/');
                var root = Path.GetFullPath(Root).Replace('\\', '/').TrimEnd('/');
                if (full == root) p = "";
                else if (full.StartsWith(root + "/", StringComparison.Ordinal)) p = full.Substring(root.Length + 1);
                else
                    foreach (var pkg in PackageRoots())
                    {
                        string target = null;
                        try { target = new DirectoryInfo(Full(pkg)).ResolveLinkTarget(true)?.FullName; } catch (Exception) { }
                        if (target == null) continue;
                        target = target.Replace('\\', '/').TrimEnd('/');
                        if (full == target) { p = pkg; break; }
                        if (full.StartsWith(target + "/", StringComparison.Ordinal)) { p = pkg + full.Substring(target.Length); break; }
                    }
            }
            while (p.Contains("//")) p = p.Replace("//", "/");
            if (p.StartsWith("./")) p = p.Substring(2);
            return p.TrimEnd('/');
        }

        static IEnumerable<string> PackageRoots()
        {
            var dir = Path.Combine(Root, "Packages");
            if (!Directory.Exists(dir)) return new string[0];
            return Directory.GetDirectories(dir).Where(d => File.Exists(Path.Combine(d, "package.json"))).Select(d => "Packages/" + Path.GetFileName(d)).OrderBy(x => x, StringComparer.Ordinal).ToList();
        }
        static bool IsRoot(string p) => p == "Assets" || p.StartsWith("Packages/") && p.IndexOf('/', 9) < 0;
        static bool Hidden(string name) => name.StartsWith(".") || name.EndsWith("~") || name.Equals("cvs", StringComparison.OrdinalIgnoreCase) || name.EndsWith(".tmp", StringComparison.OrdinalIgnoreCase);

        // ---- .meta files ----
        /// <summary>Where an asset's .meta lives: beside it; for package files that have none beside them, under Library/PackageMetas
        /// (the package folder is the SDK's repository, which is left clean).</summary>
        static string MetaFile(string p)
        {
            var beside = Full(p) + ".meta";
            if (!p.StartsWith("Packages/") || File.Exists(beside)) return beside;
            return Path.Combine(Root, "Library", "PackageMetas", p + ".meta");
        }
        static JObject ReadMeta(string p)
        {
            var file = MetaFile(p);
            if (!File.Exists(file)) return null;
            string text;
            try { text = File.ReadAllText(file); } catch (IOException) { return null; }
            try { return JObject.Parse(text); }
            catch (JsonException)
            {
                // Unity writes a .meta as YAML, which is not JSON, so only its guid is taken here.
                // Unity keeps the importer settings such a file holds. Here they are dropped, and
                // the next import of the asset overwrites the file with a JSON .meta that carries
                // the importer's default settings.
                var m = Regex.Match(text, @"guid:\s*([0-9a-fA-F]{32})");
                return m.Success ? new JObject { ["fileFormatVersion"] = 2, ["guid"] = m.Groups[1].Value.ToLowerInvariant() } : null;
            }
        }
        static void WriteMeta(string p, JObject meta)
        {
            var file = MetaFile(p);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, meta.ToString(Formatting.Indented) + "\n");
        }
        static string NewGuid(string p)
        {
            if (p == "Assets") return AssetsGuid;
            // A package file gets a guid hashed from its path, the same value on every machine and
            // on every rebuild of Library. Unity gives a new file in a local package a random guid
            // and writes it to the .meta beside that file.
            if (!p.StartsWith("Packages/")) return Guid.NewGuid().ToString("N");
            using var md5 = MD5.Create();
            return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(p)).Select(b => b.ToString("x2")));
        }

        // ---- state kept in Library/ ----
        static string StateFile => Path.Combine(Root, "Library", "AssetDatabase.json");
        static void EnsureState()
        {
            if (stateRoot == Root) return;
            stateRoot = Root;
            entries.Clear(); byGuid.Clear(); records.Clear(); owners.Clear(); importers.Clear(); importerMeta.Clear();
            try
            {
                if (File.Exists(StateFile))
                    foreach (var kv in JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(StateFile)))
                    { entries[kv.Key] = kv.Value; if (kv.Value.guid != null) byGuid[kv.Value.guid] = kv.Key; }
            }
            catch (Exception) { entries.Clear(); byGuid.Clear(); }
        }
        static void SaveState()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(StateFile));
                File.WriteAllText(StateFile, JsonConvert.SerializeObject(entries, Formatting.Indented));
            }
            catch (IOException) { }
        }

        static Dictionary<string, (bool folder, string stamp)> Scan()
        {
            var result = new Dictionary<string, (bool, string)>(StringComparer.Ordinal);
            var visited = new HashSet<string>();
            void Walk(string rel, DirectoryInfo dir)
            {
                string real;
                try { real = dir.ResolveLinkTarget(true)?.FullName ?? dir.FullName; } catch (Exception) { real = dir.FullName; }
                if (!visited.Add(real.TrimEnd('/', '\\'))) return;
                List<FileSystemInfo> items;
                try { items = dir.EnumerateFileSystemInfos().ToList(); } catch (Exception) { return; }
                foreach (var fi in items.OrderBy(i => i.Name, StringComparer.Ordinal))
                {
                    if (Hidden(fi.Name)) continue;
                    var child = rel + "/" + fi.Name;
                    if (fi is DirectoryInfo di) { result[child] = (true, ""); Walk(child, di); }
                    else if (!fi.Name.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) result[child] = (false, Stamp(fi.FullName));
                }
            }
            if (Directory.Exists(Full("Assets"))) { result["Assets"] = (true, ""); Walk("Assets", new DirectoryInfo(Full("Assets"))); }
            foreach (var pkg in PackageRoots()) { result[pkg] = (true, ""); Walk(pkg, new DirectoryInfo(Full(pkg))); }
            return result;
        }

        // ---- import ----
        /// <summary>Finds new, changed, moved and deleted files since the last refresh and imports them.</summary>
        public static void Refresh() => Refresh(ImportAssetOptions.Default);
        public static void Refresh(ImportAssetOptions options)
        {
            EnsureState();
            if (batchDepth > 0) { refreshPending = true; return; }
            var now = Scan();
            var gone = entries.Keys.Where(p => !now.ContainsKey(p)).ToList();
            var goneByGuid = new Dictionary<string, string>();
            foreach (var p in gone) if (entries[p].guid != null) goneByGuid[entries[p].guid] = p;
            var toImport = new List<string>();
            var moved = new List<string>(); var movedFrom = new List<string>();
            foreach (var kv in now.OrderBy(k => k.Key, StringComparer.Ordinal))
            {
                var p = kv.Key;
                if (entries.TryGetValue(p, out var e))
                {
                    if (e.folder != kv.Value.folder || e.stamp != kv.Value.stamp || e.meta != Stamp(MetaFile(p)) || (options & ImportAssetOptions.ForceUpdate) != 0) toImport.Add(p);
                    continue;
                }
                var g = (string)ReadMeta(p)?["guid"];
                if (g != null && goneByGuid.TryGetValue(g, out var old) && gone.Remove(old))
                {
                    MoveEntry(old, p, false);
                    moved.Add(p); movedFrom.Add(old);
                    if (entries[p].stamp != kv.Value.stamp) toImport.Add(p);
                    continue;
                }
                toImport.Add(p);
            }
            foreach (var p in gone)
            {
                try { if (File.Exists(MetaFile(p))) File.Delete(MetaFile(p)); } catch (IOException) { }
                RemoveEntry(p);
            }
            if (toImport.Count == 0 && gone.Count == 0 && moved.Count == 0) return;
            RunBatch(toImport, gone, moved, movedFrom);
        }

        public static void ImportAsset(string path) => ImportAsset(path, ImportAssetOptions.Default);
        public static void ImportAsset(string path, ImportAssetOptions options)
        {
            EnsureState();
            var p = Normalize(path);
            var full = Full(p);
            if (!File.Exists(full) && !Directory.Exists(full))
            {
                Debug.LogWarning($"Import of asset failed: '{p}' does not exist.");
                return;
            }
            var list = new List<string>();
            for (var parent = Parent(p); parent != null && !entries.ContainsKey(parent) && parent.Contains("/"); parent = Parent(parent)) list.Insert(0, parent);
            list.Add(p);
            if ((options & ImportAssetOptions.ImportRecursive) != 0 && Directory.Exists(full))
                list.AddRange(Scan().Keys.Where(k => k.StartsWith(p + "/", StringComparison.Ordinal)).OrderBy(k => k, StringComparer.Ordinal));
            RunBatch(list, new List<string>(), new List<string>(), new List<string>());
        }
        static string Parent(string p) { int i = p.LastIndexOf('/'); return i > 0 ? p.Substring(0, i) : null; }

        static void RunBatch(List<string> imported, List<string> deleted, List<string> moved, List<string> movedFrom)
        {
            batchDepth++;
            try
            {
                foreach (var p in imported.ToList()) if (!ImportOne(p)) imported.Remove(p);
                SaveState();
                if (batchDepth < 8) PostprocessAll(imported.ToArray(), deleted.ToArray(), moved.ToArray(), movedFrom.ToArray());
            }
            finally { batchDepth--; }
            EditorApplication.RaiseProjectChanged();
            if (batchDepth == 0 && refreshPending) { refreshPending = false; Refresh(); }
        }

        static bool ImportOne(string p)
        {
            var full = Full(p);
            bool folder = Directory.Exists(full);
            if (!folder && !File.Exists(full)) return false;
            entries.TryGetValue(p, out var e);
            e = e ?? new Entry();
            var meta = ReadMeta(p);
            bool metaChanged = false;
            if (meta == null || meta["guid"] == null)
            {
                meta = new JObject { ["fileFormatVersion"] = 2, ["guid"] = e.guid ?? NewGuid(p) };
                metaChanged = true;
            }
            var guid = (string)meta["guid"];
            if (byGuid.TryGetValue(guid, out var other) && other != p && entries.ContainsKey(other) && (File.Exists(Full(other)) || Directory.Exists(Full(other))))
            {
                guid = NewGuid(p); meta["guid"] = guid; metaChanged = true;
            }
            e.guid = guid; e.folder = folder; e.mainType = null;
            entries[p] = e; byGuid[guid] = p;
            AssetImporter importer = null;
            if (folder) { if (meta["folderAsset"] == null) { meta["folderAsset"] = true; metaChanged = true; } }
            else
            {
                importer = ImporterFor(p, meta);
                if (importer is TextureImporter ti) ti.sourceHasAlpha = HeaderAlpha(full);
                RunInstance("OnPreprocessAsset", p, importer);
                if (importer is TextureImporter) RunInstance("OnPreprocessTexture", p, importer);
                else if (importer is ModelImporter) RunInstance("OnPreprocessModel", p, importer);
                else if (AudioExt.Contains(Ext(p))) RunInstance("OnPreprocessAudio", p, importer);
                var settings = AssetJson.WriteFields(importer, WriteRef);
                var typeName = importer.GetType().Name;
                if ((string)meta["importer"] != typeName || !JToken.DeepEquals(meta["settings"], settings))
                {
                    meta["importer"] = typeName; meta["settings"] = settings; metaChanged = true;
                }
                importer.settingsMissing = false;
            }
            if (metaChanged && !IsRoot(p)) WriteMeta(p, meta);
            e.stamp = folder ? "" : Stamp(full);
            e.meta = Stamp(MetaFile(p));
            if (importer != null) importerMeta[importer] = e.meta;
            if (folder) return true;

            // Only OnPostprocessTexture and OnPostprocessModel are called per asset in this
            // import. Unity also calls OnPostprocessAudio, OnPostprocessSprites,
            // OnPostprocessMaterial and its other per-asset callbacks.
            Reload(p);
            if (importer is ScriptedImporter) Get(p);
            if (importer is TextureImporter && HasInstance("OnPostprocessTexture", 1))
            {
                var tex = Get(p)?.objects.Select(x => x.obj).OfType<Texture2D>().FirstOrDefault();
                if (tex != null) RunInstance("OnPostprocessTexture", p, importer, tex);
            }
            if (importer is ModelImporter && HasInstance("OnPostprocessModel", 1))
            {
                var go = Get(p)?.main as GameObject;
                if (go != null) RunInstance("OnPostprocessModel", p, importer, go);
            }
            return true;
        }

        static bool HeaderAlpha(string full)
        {
            try
            {
                using var s = File.OpenRead(full);
                var info = StbImageSharp.ImageInfo.FromStream(s);
                return info != null && (info.Value.ColorComponents == StbImageSharp.ColorComponents.RedGreenBlueAlpha || info.Value.ColorComponents == StbImageSharp.ColorComponents.GreyAlpha);
            }
            catch (Exception) { return false; }
        }

        // ---- importers, postprocessors, scripted importers ----
        static Dictionary<string, Type> scriptedByExt;
        static List<(Type type, int order)> postprocessors;
        static int scannedAssemblies = -1;
        static void ScanTypes()
        {
            var count = AppDomain.CurrentDomain.GetAssemblies().Length;
            if (count == scannedAssemblies && postprocessors != null) return;
            scannedAssemblies = count;
            scriptedByExt = new Dictionary<string, Type>();
            overridesByExt = new List<(string, Type)>();
            var pps = new List<(Type, int)>();
            foreach (var t in AssetJson.AllTypes())
            {
                if (t.IsAbstract || t.IsGenericTypeDefinition) continue;
                if (typeof(ScriptedImporter).IsAssignableFrom(t))
                    foreach (var a in t.GetCustomAttributes<ScriptedImporterAttribute>(false))
                    {
                        foreach (var ext in a.fileExtensions ?? new string[0]) if (ext != null) scriptedByExt["." + ext.TrimStart('.').ToLowerInvariant()] = t;
                        foreach (var ext in a.overrideFileExtensions ?? new string[0]) overridesByExt.Add(("." + ext.TrimStart('.').ToLowerInvariant(), t));
                    }
                if (typeof(AssetPostprocessor).IsAssignableFrom(t) && t != typeof(AssetPostprocessor))
                {
                    int order = 0;
                    try { order = ((AssetPostprocessor)Activator.CreateInstance(t, true)).GetPostprocessOrder(); } catch (Exception) { }
                    pps.Add((t, order));
                }
            }
            postprocessors = pps.OrderBy(x => x.Item2).ThenBy(x => x.Item1.FullName, StringComparer.Ordinal).ToList();
        }
        static List<(string ext, Type type)> overridesByExt;
        /// <summary>The path's scripted importer: an override importer the .meta names (chosen in Unity's importer selector), else the one for its extension.</summary>
        static Type ScriptedType(string p)
        {
            ScanTypes();
            var chosen = overridesByExt.Any(o => o.ext == Ext(p)) ? (string)ReadMeta(p)?["importer"] : null;
            foreach (var (ext, type) in overridesByExt) if (ext == Ext(p) && type.Name == chosen) return type;
            return scriptedByExt.TryGetValue(Ext(p), out var t) ? t : null;
        }

        static Type ImporterType(string p)
        {
            if (Directory.Exists(Full(p))) return typeof(AssetImporter);
            var scripted = ScriptedType(p);
            if (scripted != null) return scripted;
            var ext = Ext(p);
            if (TextureExt.Contains(ext)) return typeof(TextureImporter);
            if (ModelExt.Contains(ext)) return typeof(ModelImporter);
            // Audio, video, font, shader, script, text and native asset files all get a plain
            // AssetImporter here. Unity gives them AudioImporter, VideoClipImporter,
            // TrueTypeFontImporter, ShaderImporter, MonoImporter, TextScriptImporter or
            // NativeFormatImporter.
            return typeof(AssetImporter);
        }

        /// <summary>The path's importer: the same object until its .meta changes on disk; settings read from the .meta.</summary>
        static AssetImporter ImporterFor(string p, JObject meta)
        {
            var type = ImporterType(p);
            var metaStamp = Stamp(MetaFile(p));
            if (importers.TryGetValue(p, out var imp) && imp && imp.GetType() == type && importerMeta.TryGetValue(imp, out var seen) && seen == metaStamp) return imp;
            if (imp && imp.GetType() == type && !importerMeta.ContainsKey(imp)) return imp;
            imp = (AssetImporter)Activator.CreateInstance(type, true);
            imp.path = p; imp.name = Path.GetFileNameWithoutExtension(p); imp.hideFlags = HideFlags.HideAndDontSave;
            if (meta?["settings"] is JObject s) AssetJson.ReadFields(imp, s, ReadRef); else imp.settingsMissing = true;
            importers[p] = imp;
            importerMeta[imp] = metaStamp;
            return imp;
        }
        internal static AssetImporter ImporterAt(string path)
        {
            EnsureState();
            var p = Normalize(path);
            if (!entries.ContainsKey(p)) return null;
            return ImporterFor(p, ReadMeta(p));
        }

        static MethodInfo Find(Type t, string name, bool isStatic, int args)
        {
            var flags = (isStatic ? BindingFlags.Static : BindingFlags.Instance) | BindingFlags.Public | BindingFlags.NonPublic;
            for (var x = t; x != null && x != typeof(AssetPostprocessor) && x != typeof(object); x = x.BaseType)
                foreach (var m in x.GetMethods(flags | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == args) return m;
            return null;
        }
        static bool HasInstance(string method, int args) { ScanTypes(); return postprocessors.Any(pp => Find(pp.type, method, false, args) != null); }
        static void RunInstance(string method, string p, AssetImporter importer, params object[] args)
        {
            ScanTypes();
            foreach (var (type, _) in postprocessors)
            {
                var m = Find(type, method, false, args.Length);
                if (m == null) continue;
                if (args.Length > 0 && !m.GetParameters()[0].ParameterType.IsInstanceOfType(args[0])) continue;
                try
                {
                    var pp = (AssetPostprocessor)Activator.CreateInstance(type, true);
                    pp.path_ = p; pp.importer_ = importer;
                    m.Invoke(pp, args.Length == 0 ? null : args);
                }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }
        static void PostprocessAll(string[] imported, string[] deleted, string[] moved, string[] movedFrom)
        {
            if (imported.Length + deleted.Length + moved.Length == 0) return;
            ScanTypes();
            foreach (var (type, _) in postprocessors)
            {
                // The five-argument form always receives false for didDomainReload here. Unity
                // passes true on the call that follows a domain reload.
                var m = Find(type, "OnPostprocessAllAssets", true, 4) ?? Find(type, "OnPostprocessAllAssets", true, 5);
                if (m == null) continue;
                var args = m.GetParameters().Length == 4 ? new object[] { imported, deleted, moved, movedFrom } : new object[] { imported, deleted, moved, movedFrom, false };
                try { m.Invoke(null, args); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        // ---- entries ----
        static void RemoveEntry(string p)
        {
            if (entries.TryGetValue(p, out var e)) { entries.Remove(p); if (e.guid != null && byGuid.TryGetValue(e.guid, out var q) && q == p) byGuid.Remove(e.guid); }
            if (importers.TryGetValue(p, out var imp)) { importers.Remove(p); importerMeta.Remove(imp); }
            Unload(p, true);
        }
        static void MoveEntry(string from, string to, bool moveMeta)
        {
            if (entries.TryGetValue(from, out var e)) { entries.Remove(from); entries[to] = e; if (e.guid != null) byGuid[e.guid] = to; }
            if (importers.TryGetValue(from, out var imp)) { importers.Remove(from); importers[to] = imp; imp.path = to; }
            if (records.TryGetValue(from, out var r))
            {
                records.Remove(from); records[to] = r; r.path = to;
                foreach (var (id, obj) in r.objects) owners[obj] = (to, id);
            }
        }
        static void Unload(string p, bool destroy)
        {
            if (!records.TryGetValue(p, out var r)) return;
            records.Remove(p);
            foreach (var (_, obj) in r.objects)
            {
                owners.Remove(obj);
                if (destroy && obj) Object.DestroyImmediate(obj, true);
            }
        }

        // ---- loading ----
        static Record Get(string p)
        {
            EnsureState();
            if (records.TryGetValue(p, out var r) && r.main) return r;
            if (r != null) Unload(p, false);
            bool settings = p.StartsWith("ProjectSettings/") && p.EndsWith(".asset");
            if (!settings && (!entries.ContainsKey(p) || !File.Exists(Full(p)) && !Directory.Exists(Full(p)))) return null;
            r = new Record { path = p };
            records[p] = r;
            try { LoadInto(r); }
            catch (Exception ex) { Debug.LogException(ex); }
            if (r.objects.Count == 0) { records.Remove(p); return null; }
            return r;
        }
        static void Add(Record r, long id, Object o) { r.objects.Add((id, o)); owners[o] = (r.path, id); }

        static void LoadInto(Record r)
        {
            var p = r.path; var full = Full(p); var ext = Ext(p);
            var name = Path.GetFileNameWithoutExtension(p);
            if (Directory.Exists(full)) { Add(r, MainFileID, new DefaultAsset { name = Path.GetFileName(p) }); return; }
            var scripted = ScriptedType(p);
            if (scripted != null)
            {
                var importer = ImporterFor(p, ReadMeta(p)) as ScriptedImporter;
                var ctx = new AssetImportContext(p);
                try { importer?.OnImportAsset(ctx); }
                catch (Exception ex) { Debug.LogException(ex); }
                var main = ctx.main ?? ctx.objects.Select(x => x.obj).FirstOrDefault();
                if (main == null) return;
                var mainEntry = ctx.objects.FirstOrDefault(x => ReferenceEquals(x.obj, main));
                Add(r, IdFor(mainEntry.id ?? "main"), main);
                foreach (var (sid, sub) in ctx.objects) if (!ReferenceEquals(sub, main)) Add(r, IdFor(sid), sub);
                return;
            }
            if (TextureExt.Contains(ext))
            {
                var tex = new Texture2D(0, 0) { name = name };
                ConfigureTexture(tex, p);
                Add(r, MainFileID, tex);
                AddSprite(r, tex);
                return;
            }
            if (TextExt.Contains(ext)) { Add(r, MainFileID, new TextAsset { name = name, data = File.ReadAllBytes(full) }); return; }
            if (ext == ".cs") { Add(r, MainFileID, new MonoScript { name = name, data = File.ReadAllBytes(full) }); return; }
            if (ext == ".unity") { Add(r, MainFileID, new SceneAsset { name = name }); return; }
            if (ext == ".shader") { Add(r, MainFileID, Shader.FromSource(File.ReadAllText(full))); return; }
            if (ext == ".prefab") { LoadHierarchy(r, File.ReadAllText(full)); return; }
            // Every model extension goes through the ASCII FBX reader in LoadModelNodes, so an
            // .obj, .dae, .blend or other model file gives the root object alone. Even an FBX
            // gives only its node tree: no meshes, materials or animation clips are made. Unity's
            // model importer brings in all of these.
            if (ModelExt.Contains(ext))
            {
                var go = SceneManagement.EditorSceneManager.AssetGameObject(name);
                Add(r, MainFileID, go); Add(r, MainFileID + 1, go.transform);
                LoadModelNodes(r, go, File.ReadAllText(full), ImporterFor(p, ReadMeta(p)) as ModelImporter);
                return;
            }
            if (p == InputManager.AssetPath) { Add(r, MainFileID, InputManager.Current); return; }
            if (NativeExt.Contains(ext) || p.StartsWith("ProjectSettings/")) { LoadJson(r, File.Exists(full) ? File.ReadAllText(full) : ""); return; }
            // Audio, video and font files give an object of the named type with only its name set.
            // Nothing here passes the file's contents to it, whereas Unity's importers load the
            // samples, frames or glyphs.
            Type kind = AudioExt.Contains(ext) ? AssetJson.FindType("UnityEngine.AudioClip") : VideoExt.Contains(ext) ? AssetJson.FindType("UnityEngine.Video.VideoClip") : FontExt.Contains(ext) ? AssetJson.FindType("UnityEngine.Font") : null;
            var obj = kind != null ? (Object)Activator.CreateInstance(kind, true) : new DefaultAsset();
            obj.name = name;
            Add(r, MainFileID, obj);
        }
        /// <summary>
        /// The node tree of an ASCII FBX file (its Model objects, their Lcl Translation/Rotation/Scaling and the "OO" connections)
        /// under the file's root object, converted as Unity's importer does (file units to metres, X mirrored); a binary file
        /// gives the root alone. A Humanoid rig gets an Animator whose avatar maps the nodes named like the humanoid bones.
        /// </summary>
        static void LoadModelNodes(Record r, GameObject root, string text, ModelImporter importer)
        {
            var unit = Regex.Match(text, @"P:\s*""UnitScaleFactor""[^\n]*,\s*([-\d.eE+]+)\s*\n");
            var scale = (unit.Success ? float.Parse(unit.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) : 1f) / 100f;
            var nodes = new Dictionary<string, GameObject>();
            long id = MainFileID + 2;
            foreach (Match m in Regex.Matches(text, @"Model:\s*(-?\d+),\s*""Model::([^""]*)""[^{\n]*\{"))
            {
                int depth = 1, end = m.Index + m.Length;
                while (end < text.Length && depth > 0) { if (text[end] == '{') depth++; else if (text[end] == '}') depth--; end++; }
                var body = text.Substring(m.Index + m.Length, end - m.Index - m.Length);
                float[] P(string n, float d)
                {
                    var v = Regex.Match(body, @"P:\s*""Lcl " + n + @""".*?""A[^""]*"",\s*([-\d.eE+]+),\s*([-\d.eE+]+),\s*([-\d.eE+]+)");
                    return v.Success ? new[] { 1, 2, 3 }.Select(i => float.Parse(v.Groups[i].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray() : new[] { d, d, d };
                }
                var node = SceneManagement.EditorSceneManager.AssetGameObject(m.Groups[2].Value);
                var t = P("Translation", 0); var e = P("Rotation", 0); var sc = P("Scaling", 1);
                node.transform.SetLocal(new Vector3(-t[0] * scale, t[1] * scale, t[2] * scale), Quaternion.Euler(e[0], -e[1], -e[2]), new Vector3(sc[0], sc[1], sc[2]));
                nodes[m.Groups[1].Value] = node;
                Add(r, id++, node); Add(r, id++, node.transform);
            }
            var parents = new Dictionary<string, string>();
            foreach (Match c in Regex.Matches(text, @"C:\s*""OO"",\s*(-?\d+),\s*(-?\d+)")) if (nodes.ContainsKey(c.Groups[1].Value)) parents[c.Groups[1].Value] = c.Groups[2].Value;
            foreach (var kv in nodes)
                kv.Value.transform.SetParent(parents.TryGetValue(kv.Key, out var parent) && nodes.TryGetValue(parent, out var pg) ? pg.transform : root.transform, false);
            if (importer == null || importer.animationType != ModelImporterAnimationType.Human) return;
            var bones = root.GetComponentsInChildren<Transform>(true);
            var human = Enum.GetValues(typeof(HumanBodyBones)).Cast<HumanBodyBones>().Where(b => b != HumanBodyBones.LastBone)
                .Select(b => (b, bone: bones.FirstOrDefault(x => string.Equals(x.name.Replace(" ", ""), b.ToString(), StringComparison.OrdinalIgnoreCase))))
                .Where(x => x.bone != null).Select(x => new HumanBone { boneName = x.bone.name, humanName = x.b.ToString() }).ToArray();
            var animator = root.AddComponent<Animator>();
            animator.avatar = AvatarBuilder.BuildHumanAvatar(root, new HumanDescription { human = human, skeleton = new SkeletonBone[0] });
            animator.avatar.name = root.name + "Avatar";
            Add(r, id++, animator); Add(r, id++, animator.avatar);
        }
        static long IdFor(string identifier)
        {
            using var md5 = MD5.Create();
            return BitConverter.ToInt64(md5.ComputeHash(Encoding.UTF8.GetBytes(identifier ?? "")), 0) & long.MaxValue;
        }

        /// <summary>Sets a texture up as the importer says: size (power of two, max size), format, filtering; its pixels are decoded on first use.</summary>
        static void ConfigureTexture(Texture2D tex, string p)
        {
            var full = Full(p);
            var imp = ImporterFor(p, ReadMeta(p)) as TextureImporter ?? new TextureImporter();
            int sw = 0, sh = 0;
            try
            {
                using var s = File.OpenRead(full);
                var info = StbImageSharp.ImageInfo.FromStream(s);
                if (info != null) { sw = info.Value.Width; sh = info.Value.Height; imp.sourceHasAlpha = info.Value.ColorComponents == StbImageSharp.ColorComponents.RedGreenBlueAlpha || info.Value.ColorComponents == StbImageSharp.ColorComponents.GreyAlpha; }
            }
            catch (Exception) { }
            var (w, h) = imp.ImportedSize(sw, sh);
            tex.w = w; tex.h = h; tex.rgba = null;
            tex.SetFormat(imp.ImportedFormat());
            tex.mipChain = imp.mipmapEnabled;
            tex.readable = imp.isReadable;
            tex.filterMode = imp.filterMode; tex.anisoLevel = imp.anisoLevel;
            tex.wrapModeU = imp.wrapModeU; tex.wrapModeV = imp.wrapModeV; tex.wrapModeW = imp.wrapModeW;
            tex.importPath = p;
            tex.pendingLoad = t =>
            {
                var img = Texture2D.Decode(File.Exists(full) ? File.ReadAllBytes(full) : null);
                if (img == null) { t.rgba = new byte[t.w * t.h * 4]; return false; }
                ((Texture2D)t).FillFromImage(img, t.w, t.h);
                return true;
            };
            tex.updateCount++;
        }
        static void AddSprite(Record r, Texture2D tex)
        {
            if (!(ImporterFor(r.path, ReadMeta(r.path)) is TextureImporter imp) || imp.textureType != TextureImporterType.Sprite || imp.spriteImportMode == SpriteImportMode.None) return;
            var sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), imp.spritePivot, imp.spritePixelsPerUnit, 0, SpriteMeshType.Tight, imp.spriteBorder);
            if (sprite != null) Add(r, SpriteFileID, sprite);
        }

        /// <summary>Brings an already loaded asset up to date with its file, keeping the same objects where the kind allows.</summary>
        static void Reload(string p)
        {
            if (!records.TryGetValue(p, out var r) || !r.main) return;
            var main = r.main; var full = Full(p);
            if (main is Texture2D tex && TextureExt.Contains(Ext(p)) && ScriptedType(p) == null)
            {
                ConfigureTexture(tex, p);
                foreach (var s in r.objects.Where(x => x.obj is Sprite).ToList()) { r.objects.Remove(s); owners.Remove(s.obj); Object.DestroyImmediate(s.obj, true); }
                AddSprite(r, tex);
                return;
            }
            if (main is TextAsset ta && r.objects.Count == 1) { ta.data = File.ReadAllBytes(full); return; }
            if (r.json != null)
            {
                var text = File.ReadAllText(full);
                if (text == r.json) return;
                JObject doc = null;
                try { doc = JObject.Parse(text); } catch (JsonException) { }
                var type = AssetJson.FindType((string)doc?["type"]);
                if (doc != null && type == main.GetType() && r.objects.Count == 1)
                {
                    AssetJson.ReadFields(main, doc["fields"] as JObject, ReadRef);
                    ReadTextureData(main, doc);
                    r.json = text;
                    r.saved = Serialize(main);
                    return;
                }
            }
            Unload(p, true);
        }

        // ---- JSON assets ----
        static JToken WriteRef(Object o)
        {
            if (o is null || !o) return JValue.CreateNull();
            var r = RefTo(o);
            return r ?? new JObject { ["instanceID"] = o.GetInstanceID() };
        }
        /// <summary>{"guid", "fileID"} for an object that is (part of) an asset, else null.</summary>
        internal static JObject RefTo(Object o)
        {
            EnsureState();
            if (o is null || !owners.TryGetValue(o, out var own) || !entries.TryGetValue(own.path, out var e)) return null;
            return new JObject { ["guid"] = e.guid, ["fileID"] = own.id };
        }
        internal static Object ReadRef(JObject r, Type type)
        {
            if (r.TryGetValue("guid", out var g)) return LoadObject((string)g, r.TryGetValue("fileID", out var f) ? f.Value<long>() : MainFileID, type);
            if (r.TryGetValue("instanceID", out var i)) return Object.FromId(i.Value<int>());
            return null;
        }
        internal static Object LoadObject(string guid, long fileID, Type type)
        {
            EnsureState();
            if (guid == null || !byGuid.TryGetValue(guid, out var p)) return null;
            var r = Get(p);
            if (r == null) return null;
            foreach (var (id, obj) in r.objects) if (id == fileID && (type == null || type.IsInstanceOfType(obj))) return obj;
            if (fileID == MainFileID && (type == null || type.IsInstanceOfType(r.main))) return r.main;
            return type == null ? null : r.objects.Select(x => x.obj).FirstOrDefault(type.IsInstanceOfType);
        }

        internal static string Serialize(Object o)
        {
            var doc = new JObject { ["type"] = AssetJson.TypeName(o.GetType()), ["name"] = o.name, ["fields"] = AssetJson.WriteFields(o, WriteRef) };
            if (o is Texture2D t)
                doc["texture"] = new JObject { ["width"] = t.width, ["height"] = t.height, ["format"] = (int)t.format, ["mipChain"] = t.mipChain, ["rgba"] = Convert.ToBase64String(t.Pixels()) };
            return doc.ToString(Formatting.Indented) + "\n";
        }
        static void ReadTextureData(Object o, JObject doc)
        {
            if (!(o is Texture2D t) || !(doc["texture"] is JObject td)) return;
            t.Reinitialize((int)td["width"], (int)td["height"], (TextureFormat)(int)td["format"], (bool)td["mipChain"]);
            var data = Convert.FromBase64String((string)td["rgba"] ?? "");
            if (data.Length == t.rgba.Length) t.rgba = data;
        }
        static void LoadJson(Record r, string text)
        {
            JObject doc = null;
            try { doc = JObject.Parse(text); } catch (JsonException) { }
            var type = AssetJson.FindType((string)doc?["type"]);
            if (type == null && Ext(r.path) == ".mat") type = typeof(Material);
            if (type == null || !typeof(Object).IsAssignableFrom(type) || type.IsAbstract) { Add(r, MainFileID, new DefaultAsset { name = Path.GetFileNameWithoutExtension(r.path) }); return; }
            var o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateUninitialized(type) : (Object)Activator.CreateInstance(type, true);
            o.name = Path.GetFileNameWithoutExtension(r.path);
            Add(r, MainFileID, o);
            r.json = doc != null ? text : null;
            if (doc != null) { AssetJson.ReadFields(o, doc["fields"] as JObject, ReadRef); ReadTextureData(o, doc); r.saved = Serialize(o); }
            if (o is ScriptableObject) { Behaviour.Call(o, "Awake"); Behaviour.Call(o, "OnEnable"); }
        }
        static void LoadHierarchy(Record r, string text)
        {
            JObject doc = null;
            try { doc = JObject.Parse(text); } catch (JsonException) { }
            var ids = new Dictionary<Object, long>(ReferenceEqualityComparer.Instance);
            var roots = SceneManagement.HierarchyJson.Read(doc, null, ids);
            if (roots.Count == 0) { Add(r, MainFileID, new DefaultAsset { name = Path.GetFileNameWithoutExtension(r.path) }); return; }
            roots[0].name = Path.GetFileNameWithoutExtension(r.path);
            Add(r, ids.TryGetValue(roots[0], out var rootId) ? rootId : MainFileID, roots[0]);
            foreach (var kv in ids) if (!ReferenceEquals(kv.Key, roots[0]) && (kv.Key is GameObject || kv.Key is Component)) Add(r, kv.Value, kv.Key);
            foreach (var extra in roots.Skip(1)) Object.DestroyImmediate(extra, true);
        }

        // ---- the public API ----
        public static Object LoadAssetAtPath(string assetPath, Type type)
        {
            var r = Get(Normalize(assetPath));
            if (r == null) return null;
            if (type == null || type == typeof(Object)) return r.main;
            foreach (var (_, obj) in r.objects) if (obj && type.IsInstanceOfType(obj)) return obj;
            return null;
        }
        public static T LoadAssetAtPath<T>(string assetPath) where T : Object => LoadAssetAtPath(assetPath, typeof(T)) as T;
        public static Object LoadMainAssetAtPath(string assetPath) => LoadAssetAtPath(assetPath, typeof(Object));
        public static Object[] LoadAllAssetsAtPath(string assetPath)
        {
            var p = Normalize(assetPath);
            if (Ext(p) == ".unity") return new Object[0];
            return Get(p)?.objects.Select(x => x.obj).Where(o => o).ToArray() ?? new Object[0];
        }
        public static Object[] LoadAllAssetRepresentationsAtPath(string assetPath) => LoadAllAssetsAtPath(assetPath).Skip(1).ToArray();

        public static string GetAssetPath(Object assetObject)
        {
            EnsureState();
            if (assetObject is null || !assetObject) return "";
            if (assetObject is AssetImporter ai) return ai.assetPath;
            if (owners.TryGetValue(assetObject, out var own)) return own.path;
            if (assetObject is Component c && c.gameObject && owners.TryGetValue(c.gameObject, out own)) return own.path;
            return "";
        }
        public static string GetAssetPath(int instanceID) => GetAssetPath(Object.FromId(instanceID));
        public static bool Contains(Object obj) => GetAssetPath(obj) != "";
        public static bool Contains(int instanceID) => GetAssetPath(instanceID) != "";
        public static bool IsMainAsset(Object obj) { EnsureState(); return obj && owners.TryGetValue(obj, out var own) && records.TryGetValue(own.path, out var r) && ReferenceEquals(r.main, obj); }
        public static bool IsSubAsset(Object obj) => Contains(obj) && !IsMainAsset(obj);

        public static string GUIDToAssetPath(string guid) { EnsureState(); return guid != null && byGuid.TryGetValue(guid, out var p) && entries.ContainsKey(p) ? p : ""; }
        public static string AssetPathToGUID(string path) { EnsureState(); return entries.TryGetValue(Normalize(path), out var e) ? e.guid : ""; }
        public static bool AssetPathExists(string path) { EnsureState(); return entries.ContainsKey(Normalize(path)); }
        public static string[] GetAllAssetPaths() { EnsureState(); return entries.Keys.OrderBy(k => k, StringComparer.Ordinal).ToArray(); }
        public static bool IsValidFolder(string path)
        {
            EnsureState();
            var p = Normalize(path);
            if (p == "Assets" || p == "Packages") return Directory.Exists(Full(p));
            return entries.TryGetValue(p, out var e) && e.folder && Directory.Exists(Full(p));
        }

        public static Type GetMainAssetTypeAtPath(string assetPath)
        {
            EnsureState();
            var p = Normalize(assetPath);
            if (records.TryGetValue(p, out var r) && r.main) return r.main.GetType();
            if (!entries.TryGetValue(p, out var e)) return null;
            if (e.folder) return typeof(DefaultAsset);
            if (e.mainType != null) return e.mainType;
            var ext = Ext(p);
            Type t = null;
            if (ScriptedType(p) != null) t = Get(p)?.main?.GetType();
            else if (TextureExt.Contains(ext)) t = typeof(Texture2D);
            else if (TextExt.Contains(ext)) t = typeof(TextAsset);
            else if (ext == ".cs") t = typeof(MonoScript);
            else if (ext == ".unity") t = typeof(SceneAsset);
            else if (ext == ".shader") t = typeof(Shader);
            else if (ext == ".prefab" || ModelExt.Contains(ext)) t = typeof(GameObject);
            else if (NativeExt.Contains(ext))
            {
                try { using var reader = new JsonTextReader(new StreamReader(Full(p))); t = AssetJson.FindType((string)JObject.Load(reader)["type"]); } catch (Exception) { }
                t = t ?? (ext == ".mat" ? typeof(Material) : typeof(DefaultAsset));
            }
            else if (AudioExt.Contains(ext)) t = AssetJson.FindType("UnityEngine.AudioClip");
            else if (VideoExt.Contains(ext)) t = AssetJson.FindType("UnityEngine.Video.VideoClip");
            else if (FontExt.Contains(ext)) t = AssetJson.FindType("UnityEngine.Font");
            return e.mainType = t ?? typeof(DefaultAsset);
        }

        /// <summary>Search by "t:Type" (the type or a base of it, any case), "l:label" and name words, under the given folders (all of Assets and Packages if none); guids in path order.</summary>
        public static string[] FindAssets(string filter) => FindAssets(filter, null);
        public static string[] FindAssets(string filter, string[] searchInFolders)
        {
            EnsureState();
            var tokens = (filter ?? "").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            var types = tokens.Where(t => t.StartsWith("t:", StringComparison.OrdinalIgnoreCase)).Select(t => t.Substring(2)).ToList();
            var labels = tokens.Where(t => t.StartsWith("l:", StringComparison.OrdinalIgnoreCase)).Select(t => t.Substring(2)).ToList();
            var words = tokens.Where(t => !(t.Length > 1 && t[1] == ':' || t.Contains(":"))).ToList();
            var folders = searchInFolders?.Select(Normalize).Where(f => f.Length > 0).ToList();
            var result = new List<string>();
            foreach (var p in entries.Keys.OrderBy(k => k, StringComparer.Ordinal).ToList())
            {
                if (folders != null ? !folders.Any(f => p.StartsWith(f + "/", StringComparison.Ordinal)) : IsRoot(p)) continue;
                var e = entries[p];
                var name = e.folder ? Path.GetFileName(p) : Path.GetFileNameWithoutExtension(p);
                if (!words.All(w => NameMatch(name, w))) continue;
                if (types.Count > 0 && !types.Any(t => TypeMatch(p, t))) continue;
                if (labels.Count > 0)
                {
                    var own = (ReadMeta(p)?["labels"] as JArray)?.Select(x => (string)x).ToList() ?? new List<string>();
                    if (!labels.Any(l => own.Any(o => string.Equals(o, l, StringComparison.OrdinalIgnoreCase)))) continue;
                }
                if (!result.Contains(e.guid)) result.Add(e.guid);
            }
            return result.ToArray();
        }
        static bool NameMatch(string name, string word)
        {
            if (!word.Contains("*")) return name.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0;
            return Regex.IsMatch(name, Regex.Escape(word).Replace("\\*", ".*"), RegexOptions.IgnoreCase);
        }
        static bool TypeMatch(string p, string typeName)
        {
            if (entries[p].folder) return typeName.Equals("Folder", StringComparison.OrdinalIgnoreCase) || typeName.Equals("DefaultAsset", StringComparison.OrdinalIgnoreCase);
            bool Is(Type t) { for (; t != null && t != typeof(object); t = t.BaseType) if (t.Name.Equals(typeName, StringComparison.OrdinalIgnoreCase) || t.FullName.Equals(typeName, StringComparison.OrdinalIgnoreCase)) return true; return false; }
            if (Is(GetMainAssetTypeAtPath(p))) return true;
            if (records.TryGetValue(p, out var r)) return r.objects.Any(x => x.obj && Is(x.obj.GetType()));
            if (TextureExt.Contains(Ext(p)) && typeName.Equals("Sprite", StringComparison.OrdinalIgnoreCase))
                return ImporterAt(p) is TextureImporter ti && ti.textureType == TextureImporterType.Sprite;
            return false;
        }

        /// <summary>The assets a scene, prefab or native asset refers to by guid (and, recursively, theirs), with the asset itself.</summary>
        public static string[] GetDependencies(string pathName) => GetDependencies(new[] { pathName }, true);
        public static string[] GetDependencies(string pathName, bool recursive) => GetDependencies(new[] { pathName }, recursive);
        public static string[] GetDependencies(string[] pathNames) => GetDependencies(pathNames, true);
        public static string[] GetDependencies(string[] pathNames, bool recursive)
        {
            EnsureState();
            var result = new List<string>();
            void Visit(string p, bool follow)
            {
                if (string.IsNullOrEmpty(p) || result.Contains(p) || !entries.ContainsKey(p)) return;
                result.Add(p);
                if (!follow) return;
                var ext = Ext(p);
                if (!(ext == ".unity" || ext == ".prefab" || NativeExt.Contains(ext)) || !File.Exists(Full(p))) return;
                JToken doc;
                try { doc = JToken.Parse(File.ReadAllText(Full(p))); } catch (Exception) { return; }
                foreach (var g in AssetJson.Guids(doc).Distinct()) Visit(GUIDToAssetPath(g), recursive);
            }
            foreach (var p in pathNames ?? new string[0]) Visit(Normalize(p), true);
            return result.ToArray();
        }

        // ---- creating, saving, deleting, moving ----
        public static void CreateAsset(Object asset, string path)
        {
            EnsureState();
            if (asset is null) throw new ArgumentNullException(nameof(asset));
            var p = Normalize(path);
            if (owners.ContainsKey(asset)) { Debug.LogError($"Couldn't create asset file because the object {asset.name} is already an asset ({GetAssetPath(asset)})."); return; }
            var dir = Parent(p);
            if (dir == null || !Directory.Exists(Full(dir)) || !(p.StartsWith("Assets/") || p.StartsWith("Packages/")))
                throw new UnityException($"Creating asset at path {path} failed.");
            if (asset is GameObject) throw new ArgumentException("Use PrefabUtility.SaveAsPrefabAsset to create a prefab asset from a GameObject.");
            if (records.ContainsKey(p)) Unload(p, true);
            asset.name = Path.GetFileNameWithoutExtension(p);
            var r = new Record { path = p };
            Add(r, MainFileID, asset);
            records[p] = r;
            r.json = r.saved = Serialize(asset);
            File.WriteAllText(Full(p), r.json);
            ImportAsset(p);
        }

        /// <summary>Writes every loaded native asset whose serialized fields changed (or that is marked dirty) to its file.</summary>
        public static void SaveAssets()
        {
            EnsureState();
            var written = new List<string>();
            foreach (var r in records.Values.ToList())
            {
                var main = r.main;
                if (main is InputManager im)
                {
                    var axes = JsonConvert.SerializeObject(im.m_Axes, Formatting.Indented);
                    if (EditorUtility.dirty.Contains(im) || !File.Exists(Full(r.path)) || File.ReadAllText(Full(r.path)) != axes) im.Save();
                    EditorUtility.dirty.Remove(im);
                    continue;
                }
                // A package's assets are read-only, as those of a package installed from a registry are in Unity.
                if (!main || r.objects.Count != 1 || r.path.StartsWith("Packages/")) continue;
                var ext = Ext(r.path);
                if (!(NativeExt.Contains(ext) || r.path.StartsWith("ProjectSettings/")) || main is DefaultAsset) continue;
                var text = Serialize(main);
                // A field changed without SetDirty is still written here, because the fresh
                // serialization differs from the saved text. Unity's SaveAssets writes only assets
                // marked dirty.
                if (text != (r.saved ?? r.json) || EditorUtility.dirty.Contains(main))
                {
                    File.WriteAllText(Full(r.path), text);
                    r.json = r.saved = text;
                    if (entries.ContainsKey(r.path)) written.Add(r.path);
                }
                EditorUtility.dirty.Remove(main);
            }
            if (written.Count > 0) RunBatch(written, new List<string>(), new List<string>(), new List<string>());
        }
        /// <summary>
        /// The object is ignored, and every loaded asset is saved as SaveAssets does. Unity's
        /// SaveAssetIfDirty writes only the asset holding that object, and only if that asset is
        /// dirty.
        /// </summary>
        public static void SaveAssetIfDirty(Object obj) => SaveAssets();
        /// <summary>
        /// This saves only what SaveAssets would save. Unity's ForceReserializeAssets rewrites
        /// every asset whether it changed or not.
        /// </summary>
        public static void ForceReserializeAssets() => SaveAssets();

        public static bool DeleteAsset(string path)
        {
            EnsureState();
            var p = Normalize(path);
            if (!entries.ContainsKey(p) || IsRoot(p)) return false;
            var all = entries.Keys.Where(k => k == p || k.StartsWith(p + "/", StringComparison.Ordinal)).OrderByDescending(k => k.Length).ToList();
            try
            {
                foreach (var k in all) if (File.Exists(MetaFile(k))) File.Delete(MetaFile(k));
                if (Directory.Exists(Full(p))) Directory.Delete(Full(p), true); else if (File.Exists(Full(p))) File.Delete(Full(p));
            }
            catch (IOException ex) { Debug.LogError(ex.Message); return false; }
            foreach (var k in all) RemoveEntry(k);
            RunBatch(new List<string>(), all.OrderBy(k => k, StringComparer.Ordinal).ToList(), new List<string>(), new List<string>());
            return true;
        }

        public static string MoveAsset(string oldPath, string newPath)
        {
            EnsureState();
            var o = Normalize(oldPath); var n = Normalize(newPath);
            if (!entries.ContainsKey(o)) return $"Trying to move asset at path {o}, which is not part of the project.";
            if (o == n) return "";
            if (File.Exists(Full(n)) || Directory.Exists(Full(n))) return $"Destination path name does already exist: {n}";
            var parent = Parent(n);
            if (parent == null || !IsValidFolder(parent)) return $"Parent directory is not in asset database: {n}";
            var all = entries.Keys.Where(k => k == o || k.StartsWith(o + "/", StringComparison.Ordinal)).OrderBy(k => k, StringComparer.Ordinal).ToList();
            var metas = all.Select(k => (k, from: MetaFile(k))).ToList();
            try
            {
                if (Directory.Exists(Full(o))) Directory.Move(Full(o), Full(n)); else File.Move(Full(o), Full(n));
                foreach (var (k, from) in metas)
                {
                    var to = n + k.Substring(o.Length);
                    if (!File.Exists(from)) continue;
                    var dest = MetaFile(to);
                    if (from.StartsWith(Full(o) + "/") || from.StartsWith(Full(o) + "\\")) continue;   // moved with its folder
                    Directory.CreateDirectory(Path.GetDirectoryName(dest));
                    if (File.Exists(dest)) File.Delete(dest);
                    File.Move(from, dest);
                }
            }
            catch (IOException ex) { return ex.Message; }
            var moved = new List<string>();
            foreach (var k in all) { var to = n + k.Substring(o.Length); MoveEntry(k, to, true); moved.Add(to); }
            foreach (var to in moved) if (entries.TryGetValue(to, out var e)) { e.stamp = e.folder ? "" : Stamp(Full(to)); e.meta = Stamp(MetaFile(to)); }
            RunBatch(new List<string>(), new List<string>(), moved, all);
            return "";
        }

        /// <summary>Renames a file or folder (the new name without extension); "" on success, else the reason.</summary>
        public static string RenameAsset(string pathName, string newName)
        {
            var o = Normalize(pathName);
            if (string.IsNullOrEmpty(newName) || newName.IndexOfAny(new[] { '/', '\\', ':' }) >= 0) return $"Invalid file name: {newName}";
            bool folder = Directory.Exists(Full(o));
            var n = (Parent(o) ?? "") + "/" + newName + (folder ? "" : Path.GetExtension(o));
            var error = MoveAsset(o, n);
            if (error == "" && records.TryGetValue(n, out var r) && r.main && !(r.main is GameObject)) r.main.name = newName;
            else if (error == "" && records.TryGetValue(n, out r) && r.main is GameObject go) go.name = newName;
            return error;
        }

        public static bool CopyAsset(string path, string newPath)
        {
            EnsureState();
            var o = Normalize(path); var n = Normalize(newPath);
            if (!entries.ContainsKey(o) || File.Exists(Full(n)) || Directory.Exists(Full(n)) || Directory.Exists(Full(o))) return false;
            File.Copy(Full(o), Full(n));
            var meta = ReadMeta(o);
            if (meta != null) { meta["guid"] = NewGuid(n); WriteMeta(n, meta); }
            ImportAsset(n);
            return true;
        }

        /// <summary>Makes a folder (with a number added if the name is taken) and returns its guid, or "" if the parent is no folder.</summary>
        public static string CreateFolder(string parentFolder, string newFolderName)
        {
            EnsureState();
            var parent = Normalize(parentFolder);
            if (!IsValidFolder(parent) || string.IsNullOrEmpty(newFolderName)) { Debug.LogError($"Parent directory must exist before creating folder: {parentFolder}"); return ""; }
            var p = GenerateUniqueAssetPath(parent + "/" + newFolderName);
            Directory.CreateDirectory(Full(p));
            ImportAsset(p);
            return AssetPathToGUID(p);
        }

        public static string GenerateUniqueAssetPath(string path)
        {
            EnsureState();
            var p = Normalize(path);
            if (p == "") return "";
            if (!File.Exists(Full(p)) && !Directory.Exists(Full(p)) && !entries.ContainsKey(p)) return p;
            var dir = Parent(p) ?? "";
            var ext = Directory.Exists(Full(p)) ? "" : Path.GetExtension(p);
            var stem = ext.Length > 0 ? Path.GetFileNameWithoutExtension(p) : Path.GetFileName(p);
            var m = Regex.Match(stem, @"^(.*) (\d+)$");
            int i = 1;
            if (m.Success) { stem = m.Groups[1].Value; i = int.Parse(m.Groups[2].Value) + 1; }
            for (; ; i++)
            {
                var candidate = $"{dir}/{stem} {i}{ext}";
                if (!File.Exists(Full(candidate)) && !Directory.Exists(Full(candidate)) && !entries.ContainsKey(candidate)) return candidate;
            }
        }

        public static string[] GetLabels(Object obj)
        {
            var p = GetAssetPath(obj);
            return (ReadMeta(p)?["labels"] as JArray)?.Select(x => (string)x).ToArray() ?? new string[0];
        }
        public static void SetLabels(Object obj, string[] labels)
        {
            var p = GetAssetPath(obj);
            var meta = p == "" ? null : ReadMeta(p);
            if (meta == null) return;
            meta["labels"] = new JArray((labels ?? new string[0]).Distinct().ToArray());
            WriteMeta(p, meta);
            if (entries.TryGetValue(p, out var e)) e.meta = Stamp(MetaFile(p));
            if (importers.TryGetValue(p, out var imp)) importerMeta[imp] = Stamp(MetaFile(p));
        }
        public static void ClearLabels(Object obj) => SetLabels(obj, new string[0]);

        /// <summary>
        /// Here only Refresh waits for the matching StopAssetEditing. ImportAsset, CreateAsset,
        /// MoveAsset and the other calls still import at once, whereas Unity queues those imports
        /// until editing stops.
        /// </summary>
        public static void StartAssetEditing() { batchDepth++; }
        public static void StopAssetEditing() { if (batchDepth > 0) batchDepth--; if (batchDepth == 0 && refreshPending) { refreshPending = false; Refresh(); } }
        /// <summary>
        /// This does nothing here. Unity closes the file handles it keeps open on assets.
        /// </summary>
        public static void ReleaseCachedFileHandles() { }
        /// <summary>
        /// Both overloads always return true here. Unity asks the version control provider, and can
        /// return false for a file that is not checked out.
        /// </summary>
        public static bool IsOpenForEdit(string assetOrMetaFilePath) => true;
        public static bool IsOpenForEdit(Object assetObject) => true;

        // ---- for the rest of the stand-in ----
        /// <summary>Asset paths under any Resources folder: the one named by path (without extension), or (all) everything under it.</summary>
        internal static IEnumerable<string> ResourcesPaths(string path, bool all = false)
        {
            EnsureState();
            var want = (path ?? "").Replace('\\', '/').Trim('/');
            foreach (var p in entries.Where(kv => !kv.Value.folder).Select(kv => kv.Key).OrderBy(k => k, StringComparer.Ordinal).ToList())
            {
                for (int i = p.IndexOf("/Resources/", StringComparison.Ordinal); i >= 0; i = p.IndexOf("/Resources/", i + 1, StringComparison.Ordinal))
                {
                    var rest = p.Substring(i + 11);
                    var noExt = Path.ChangeExtension(rest, null);
                    if (string.Equals(noExt, want, StringComparison.OrdinalIgnoreCase) || all && (want == "" || rest.StartsWith(want + "/", StringComparison.OrdinalIgnoreCase)))
                    { yield return p; break; }
                }
            }
        }

        /// <summary>Registers objects built for a prefab or scene file as that asset (used when a prefab is saved).</summary>
        internal static void Adopt(string path, IEnumerable<(long id, Object obj)> objects)
        {
            var p = Normalize(path);
            if (records.ContainsKey(p)) Unload(p, true);
            var r = new Record { path = p };
            foreach (var (id, obj) in objects) Add(r, id, obj);
            records[p] = r;
        }

        /// <summary>The .cs asset declaring a script class (file named after the class), else a script object that is no asset.</summary>
        internal static MonoScript ScriptFor(Type t)
        {
            EnsureState();
            if (t == null) return null;
            MonoScript fallback = null;
            foreach (var p in entries.Keys.Where(k => k.EndsWith("/" + t.Name + ".cs", StringComparison.Ordinal)).OrderBy(k => k, StringComparer.Ordinal).ToList())
            {
                var ms = LoadAssetAtPath<MonoScript>(p);
                if (ms == null) continue;
                if (ms.GetClass() == t) return ms;
                fallback = fallback ?? ms;
            }
            return fallback ?? new MonoScript { name = t.Name, type = t };
        }
    }

    public static class FileUtil
    {
        /// <summary>The path relative to the project folder, or "" for a path outside it.</summary>
        public static string GetProjectRelativePath(string path)
        {
            if (string.IsNullOrEmpty(path)) return "";
            var full = Path.GetFullPath(path).Replace('\\', '/');
            var root = Path.GetFullPath(Application.projectPath).Replace('\\', '/').TrimEnd('/');
            return full.StartsWith(root + "/", StringComparison.Ordinal) ? full.Substring(root.Length + 1) : "";
        }
    }

    public static class ProjectWindowUtil
    {
        /// <summary>Creates the asset under a free name in the project window's folder (the selected folder, else the selected asset's folder, else Assets) and selects it; the in-place rename is taken as accepted.</summary>
        public static void CreateAsset(Object asset, string pathName)
        {
            var folder = AssetDatabase.GetAssetPath(Selection.activeObject);
            if (!AssetDatabase.IsValidFolder(folder)) folder = Path.GetDirectoryName(folder)?.Replace('\\', '/');
            if (string.IsNullOrEmpty(folder) || !AssetDatabase.IsValidFolder(folder)) folder = "Assets";
            var path = pathName.StartsWith("Assets/") || pathName.StartsWith("Packages/") ? pathName : folder + "/" + pathName;
            AssetDatabase.CreateAsset(asset, AssetDatabase.GenerateUniqueAssetPath(path));
            Selection.activeObject = asset;
        }
    }

    /// <summary>A folder, or a file of a kind Unity has no importer for.</summary>
    public class DefaultAsset : Object { }

}
