// Stand-in for Unity's Package Manager window API (UnityEditor.PackageManager.UI): registered extensions hear of added and updated
// packages, and a package's samples are the "samples" its package.json lists, imported by copying their folder under Assets/Samples.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UIElements;

namespace UnityEditor.PackageManager.UI
{
    public interface IPackageManagerExtension
    {
        VisualElement CreateExtensionUI();
        void OnPackageAddedOrUpdated(PackageInfo packageInfo);
        void OnPackageRemoved(PackageInfo packageInfo);
        void OnPackageSelectionChange(PackageInfo packageInfo);
    }

    public static class PackageManagerExtensions
    {
        /// <summary>The extensions the Package Manager calls; it has no window here.</summary>
        internal static readonly List<IPackageManagerExtension> extensions = new List<IPackageManagerExtension>();
        public static void RegisterExtension(IPackageManagerExtension extension) { if (extension != null) extensions.Add(extension); }

        /// <summary>Tells each extension that a package was added or updated.</summary>
        internal static void AddedOrUpdated(PackageInfo packageInfo)
        {
            foreach (var e in extensions.ToArray())
            {
                try { e.OnPackageAddedOrUpdated(packageInfo); } catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        /// <summary>At start: a package in the project's Packages folder whose version changed since the last start (kept in
        /// Library/PackageVersions.json) counts as updated.</summary>
        internal static void CheckUpdated(string packageName)
        {
            var info = PackageInfo.Embedded(packageName);
            var file = Path.Combine(Application.projectPath, "Library", "PackageVersions.json");
            var seen = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
            if (info == null || (string)seen[packageName] == info.version) return;
            var updated = seen[packageName] != null;
            seen[packageName] = info.version;
            File.WriteAllText(file, seen.ToString());
            if (updated) AddedOrUpdated(info);
        }
    }

    public struct Sample
    {
        [Flags] public enum ImportOptions { None = 0, OverridePreviousImports = 1, HideImportWindow = 2 }

        public string displayName { get; private set; }
        /// <summary>The sample's folder inside the package, and the folder it is imported to (Assets/Samples/&lt;package&gt;/&lt;version&gt;/&lt;sample&gt;), both full paths.</summary>
        public string resolvePath { get; private set; }
        public string importPath { get; private set; }

        /// <summary>The samples package.json lists for the package in the project's Packages folder; none if that is not the version given.</summary>
        public static IEnumerable<Sample> FindByPackage(string packageName, string packageVersion)
        {
            var info = PackageInfo.Embedded(packageName);
            var list = new List<Sample>();
            if (info == null || !string.IsNullOrEmpty(packageVersion) && packageVersion != info.version) return list;
            if (!(info.manifest["samples"] is JArray samples)) return list;
            foreach (var s in samples)
            {
                var name = (string)s["displayName"] ?? "";
                var rel = ((string)s["path"] ?? "").TrimStart('/');
                list.Add(new Sample
                {
                    displayName = name,
                    resolvePath = Path.Combine(info.resolvedPath, rel).Replace('\\', '/'),
                    importPath = string.Join("/", Application.dataPath, "Samples", info.displayName, info.version, name),
                });
            }
            return list;
        }

        /// <summary>Copies the sample's folder to importPath (replacing an earlier import if told so) and refreshes the assets.</summary>
        public bool Import(ImportOptions options = ImportOptions.None)
        {
            if (!Directory.Exists(resolvePath)) return false;
            if (Directory.Exists(importPath))
            {
                if ((options & ImportOptions.OverridePreviousImports) == 0) return false;
                Directory.Delete(importPath, true);
            }
            Copy(resolvePath, importPath);
            AssetDatabase.Refresh();
            return true;
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)), true);
            foreach (var d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }
    }
}
