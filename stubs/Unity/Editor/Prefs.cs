// Stand-in for Unity's EditorPrefs, PlayerPrefs and EditorUserSettings: JSON files in the project's Library/ folder.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal class PrefStore
    {
        readonly string file;
        JObject data;
        public PrefStore(string file) { this.file = file; }
        string Path => System.IO.Path.Combine(Application.projectPath, "Library", file);
        JObject Data
        {
            get
            {
                if (data == null) data = File.Exists(Path) ? JObject.Parse(File.ReadAllText(Path)) : new JObject();
                return data;
            }
        }
        public void Reload() => data = null;
        public void Save() { Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path)); File.WriteAllText(Path, Data.ToString(Formatting.Indented)); }
        public bool Has(string key) => Data.ContainsKey(key);
        public T Get<T>(string key, T def)
        {
            var t = Data[key];
            if (t == null) return def;
            // A value stored as another type is converted when Newtonsoft.Json can convert it, so
            // an int read by GetString gives its text; Unity's prefs give the default value
            // instead.
            try { return t.ToObject<T>(); } catch { return def; }
        }
        /// <summary>
        /// Each Set and Delete rewrites the file at once, so PlayerPrefs.Save only writes the same
        /// data again; Unity's PlayerPrefs keep changes in memory until Save is called or the
        /// application quits.
        /// </summary>
        public void Set<T>(string key, T value) { Data[key] = JToken.FromObject(value); Save(); }
        public void Delete(string key) { if (Data.Remove(key)) Save(); }
        public void Clear() { data = new JObject(); Save(); }
    }

    public static class PlayerPrefs
    {
        internal static readonly PrefStore store = new PrefStore("PlayerPrefs.json");
        public static int GetInt(string key, int defaultValue = 0) => store.Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => store.Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => store.Get(key, defaultValue);
        public static void SetInt(string key, int value) => store.Set(key, value);
        public static void SetFloat(string key, float value) => store.Set(key, value);
        public static void SetString(string key, string value) => store.Set(key, value);
        public static bool HasKey(string key) => store.Has(key);
        public static void DeleteKey(string key) => store.Delete(key);
        public static void DeleteAll() => store.Clear();
        public static void Save() => store.Save();
    }
}

namespace UnityEditor
{
    using UnityEngine;

    public static class EditorPrefs
    {
        internal static readonly PrefStore store = new PrefStore("EditorPrefs.json");
        public static int GetInt(string key, int defaultValue = 0) => store.Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => store.Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => store.Get(key, defaultValue);
        public static bool GetBool(string key, bool defaultValue = false) => store.Get(key, defaultValue);
        public static void SetInt(string key, int value) => store.Set(key, value);
        public static void SetFloat(string key, float value) => store.Set(key, value);
        public static void SetString(string key, string value) => store.Set(key, value);
        public static void SetBool(string key, bool value) => store.Set(key, value);
        public static bool HasKey(string key) => store.Has(key);
        public static void DeleteKey(string key) => store.Delete(key);
        public static void DeleteAll() => store.Clear();
    }

    public static class EditorUserSettings
    {
        internal static readonly PrefStore store = new PrefStore("EditorUserSettings.json");
        public static string GetConfigValue(string name) => store.Get<string>(name, null);
        public static void SetConfigValue(string name, string value) { if (value == null) store.Delete(name); else store.Set(name, value); }
    }
}
