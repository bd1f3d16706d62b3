// Stand-in for Unity's Package Manager window API (UnityEditor.PackageManager.UI): registered extensions are kept, and a package's
// samples are the "samples" its package.json lists, imported by copying their folder under Assets/Samples.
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
        /// <summary>The extensions the Package Manager window would call; there is no such window here.</summary>
        internal static readonly List<IPackageManagerExtension> extensions = new List<IPackageManagerExtension>();
        public static void RegisterExtension(IPackageManagerExtension extension) { if (extension != null) extensions.Add(extension); }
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
