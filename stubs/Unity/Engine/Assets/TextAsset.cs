// Stand-in for Unity's TextAsset and Resources: a text asset holds a file's bytes; Resources loads from the project's Resources folders
// and lists live objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] data = new byte[0];

        public TextAsset() { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        public TextAsset(ReadOnlySpan<byte> bytes) { data = bytes.ToArray(); }

        /// <summary>The bytes as UTF-8 (or UTF-16/32 when the file starts with that byte order mark), without the mark.</summary>
        public string text
        {
            get
            {
                var d = data;
                if (d.Length >= 3 && d[0] == 0xEF && d[1] == 0xBB && d[2] == 0xBF) return Encoding.UTF8.GetString(d, 3, d.Length - 3);
                if (d.Length >= 2 && d[0] == 0xFF && d[1] == 0xFE) return Encoding.Unicode.GetString(d, 2, d.Length - 2);
                if (d.Length >= 2 && d[0] == 0xFE && d[1] == 0xFF) return Encoding.BigEndianUnicode.GetString(d, 2, d.Length - 2);
                return Encoding.UTF8.GetString(d);
            }
        }
        public byte[] bytes => (byte[])data.Clone();
        public long dataSize => data.Length;
        public override string ToString() => text;
    }

    public static class Resources
    {
        /// <summary>Every live object of the type: scene objects, assets, editor windows and hidden objects alike.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.AllLive().OfType<T>().Where(o => o).ToArray();
        public static Object[] FindObjectsOfTypeAll(Type type) => type == null ? new Object[0] : Object.AllLive().Where(o => o && type.IsInstanceOfType(o)).ToArray();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        /// <summary>The first asset of the type at "path" (without extension) under any Resources folder of the project.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (var assetPath in UnityEditor.AssetDatabase.ResourcesPaths(path))
            {
                var o = UnityEditor.AssetDatabase.LoadAssetAtPath(assetPath, systemTypeInstance);
                if (o != null) return o;
            }
            return null;
        }
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var list = new List<Object>();
            foreach (var assetPath in UnityEditor.AssetDatabase.ResourcesPaths(path, true))
                foreach (var o in UnityEditor.AssetDatabase.LoadAllAssetsAtPath(assetPath))
                    if (o != null && systemTypeInstance.IsInstanceOfType(o) && !list.Contains(o)) list.Add(o);
            return list.ToArray();
        }

        static readonly Dictionary<string, Object> builtins = new Dictionary<string, Object>();
        /// <summary>One of the editor's built-in resources by file name: the primitive meshes, else a plain object of the type with that name.</summary>
        public static T GetBuiltinResource<T>(string path) where T : Object => (T)GetBuiltinResource(typeof(T), path);
        public static Object GetBuiltinResource(Type type, string path)
        {
            var key = type.FullName + "|" + path;
            lock (builtins) if (builtins.TryGetValue(key, out var cached) && cached) return cached;
            Object o = null;
            if (type == typeof(Mesh)) o = Mesh.Builtin(path);
            else if (type == typeof(Shader)) o = Shader.Find(System.IO.Path.GetFileNameWithoutExtension(path));
            else if (!type.IsAbstract && type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                o = (Object)Activator.CreateInstance(type, true);
                o.name = System.IO.Path.GetFileNameWithoutExtension(path);
            }
            if (o == null) return null;
            o.hideFlags = HideFlags.NotEditable;
            lock (builtins) builtins[key] = o;
            return o;
        }

        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
    }
}
