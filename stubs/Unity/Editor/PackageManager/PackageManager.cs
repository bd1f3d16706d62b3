// Stand-in for Unity's Package Manager (UnityEditor.PackageManager): packages are the folders under <project>/Packages with a
// package.json, the SDK's assemblies belong to com.alverix.solvazo, and Client.Add records the package in Packages/manifest.json.
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEditor.PackageManager.Requests;
using UnityEngine;

namespace UnityEditor.PackageManager
{
    public enum StatusCode { InProgress, Success, Failure }

    public sealed class Error
    {
        public string message { get; }
        internal Error(string message) { this.message = message; }
    }

    public sealed class VersionsInfo
    {
        /// <summary>The newest version a registry offers; "" when no registry knows the package (as for a package in the project's Packages folder).</summary>
        public string latest { get; }
        internal VersionsInfo(string latest) { this.latest = latest ?? ""; }
    }

    public sealed class PackageInfo
    {
        public string name { get; private set; }
        public string displayName { get; private set; }
        public string version { get; private set; }
        public string packageId => name + "@" + version;
        public VersionsInfo versions { get; private set; } = new VersionsInfo("");
        /// <summary>The package folder on disk, and as an asset path ("Packages/name").</summary>
        public string resolvedPath { get; private set; }
        public string assetPath { get; private set; }
        internal JObject manifest;

        /// <summary>The SDK's own package, whose package.json sits behind the project's Packages/com.alverix.solvazo link.</summary>
        internal const string SdkPackage = "com.alverix.solvazo";
        const string SdkAssemblyPrefix = "ALVERIXSolvaZo";

        /// <summary>The package an assembly was built from: the SDK's assemblies (ALVERIXSolvaZo*) belong to the SDK package; others to none.</summary>
        public static PackageInfo FindForAssembly(Assembly assembly)
        {
            if (assembly == null) throw new ArgumentNullException(nameof(assembly));
            var n = assembly.GetName().Name ?? "";
            return n.StartsWith(SdkAssemblyPrefix, StringComparison.Ordinal) ? Embedded(SdkPackage) : null;
        }

        /// <summary>Reads Packages/&lt;name&gt;/package.json; null when there is none.</summary>
        internal static PackageInfo Embedded(string packageName)
        {
            var dir = Path.Combine(Application.projectPath, "Packages", packageName);
            var file = Path.Combine(dir, "package.json");
            if (!File.Exists(file)) return null;
            var json = JObject.Parse(File.ReadAllText(file));
            var name = (string)json["name"] ?? packageName;
            return new PackageInfo
            {
                name = name,
                displayName = (string)json["displayName"] ?? name,
                version = (string)json["version"] ?? "",
                resolvedPath = dir.Replace('\\', '/'),
                assetPath = "Packages/" + packageName,
                manifest = json,
            };
        }

        internal static PackageInfo Recorded(string name, string version) => new PackageInfo { name = name, displayName = name, version = version };
    }

    public static class Client
    {
        /// <summary>Adds a package by "name", "name@version" or URL: records it under "dependencies" in Packages/manifest.json
        /// (a URL under its own text, a bare name as "latest"); the request is complete at once, and the extensions hear of the package.</summary>
        public static AddRequest Add(string identifier)
        {
            var request = new AddRequest();
            try
            {
                if (string.IsNullOrWhiteSpace(identifier)) throw new ArgumentException("No package identifier given");
                string name = identifier, version = "latest";
                int at = identifier.LastIndexOf('@');
                if (identifier.Contains("://") || identifier.StartsWith("git@") || identifier.StartsWith("file:")) version = identifier;
                else if (at > 0) { name = identifier.Substring(0, at); version = identifier.Substring(at + 1); }

                var path = Path.Combine(Application.projectPath, "Packages", "manifest.json");
                var manifest = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
                if (!(manifest["dependencies"] is JObject deps)) manifest["dependencies"] = deps = new JObject();
                deps[name] = version;
                File.WriteAllText(path, manifest.ToString() + "\n");
                request.Complete(PackageInfo.Recorded(name, version));
                UI.PackageManagerExtensions.AddedOrUpdated(request.Result);
            }
            catch (Exception e) { request.Fail(new Error(e.Message)); }
            return request;
        }
    }
}

namespace UnityEditor.PackageManager.Requests
{
    public abstract class Request
    {
        public bool IsCompleted => Status != StatusCode.InProgress;
        public StatusCode Status { get; private set; } = StatusCode.InProgress;
        public Error Error { get; private set; }
        internal void Fail(Error error) { Error = error; Status = StatusCode.Failure; }
        internal void Succeed() => Status = StatusCode.Success;
    }

    public abstract class Request<T> : Request
    {
        public T Result { get; private set; }
        internal void Complete(T result) { Result = result; Succeed(); }
    }

    public sealed class AddRequest : Request<PackageInfo> { internal AddRequest() { } }
}
