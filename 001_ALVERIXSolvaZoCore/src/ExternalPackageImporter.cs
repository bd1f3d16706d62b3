/*
 * On every editor load, this code makes sure Packages/manifest.json lists two scoped registries
 * with a pinned dependency for each, and defines a compile symbol for each package. The static
 * constructor calls InitializeAsync, which passes each registry to AddScopedRegistry. That method
 * reads the manifest into ManifestJson, changes it only when no registry of that name exists yet,
 * writes it back and refreshes the AssetDatabase. The classes above model an npm registry document
 * whose dist-tags give the latest version. StartRequest and StartBackgroundTask let a web-request
 * coroutine run one step per editor update.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEditor;
using UnityEngine;
using UnityEngine.Networking;

namespace ALVERIX.SolvaZo.Core
{



    #region ETS,DeepLink用のJson

    /// <summary>
    /// Shape of the package document returned by the npm registry; fields not declared here are
    /// ignored when it is parsed.
    /// </summary>
    [System.Serializable]
    public class RootObject
    {
        public string _id;

        /// <summary>
        /// The registry key contains a hyphen, so it is mapped to a C# field name explicitly.
        /// </summary>
        [JsonProperty("dist-tags")]
        public DistTags distTags;

        /// <summary>
        /// Keyed by version string, for example "1.0.1".
        /// </summary>
        public System.Collections.Generic.Dictionary<string, ExternalVersionInfo> versions;
    }

    [System.Serializable]
    public class DistTags
    {
        public string latest;
        public string stable;
    }

    [System.Serializable]
    public class ExternalVersionInfo
    {
        public string name;
        public string deprecated;
    }
    #endregion



    [InitializeOnLoad]
    public class ExternalPackageImporter
    {
        #region DataField

        /// <summary>
        /// Holds the "latest" dist-tag once parsed; while it is empty, InitializeAsync falls back
        /// to version "1.0.1".
        /// </summary>
        private static string _latestETSVersion = "";
        /// <summary>
        /// ETSのバージョンのJsonが入っている
        /// </summary>
        private readonly static string jsonETS;
        /// <summary>
        /// ETSパッケージ情報のURL
        /// </summary>
        private readonly static string npmjsETSURL = WebServiceUrl.Map("https://registry.npmjs.org/com.alverix.editortutorialsystem");
        /// <summary>
        /// Shared request used by StartRequest; the using block disposes it when the coroutine
        /// finishes.
        /// </summary>
        static UnityWebRequest www;

        #endregion



        static void ParseETSJsonData(string json)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                MissingMemberHandling = MissingMemberHandling.Ignore // 未知のプロパティを無視
            };

            // A null body leaves the previously stored version unchanged.
            if (json != null)
            {
                _latestETSVersion = JsonConvert.DeserializeObject<RootObject>(json, settings).distTags.latest;
            }
        }

        /// <summary>
        /// Polls the request every 100 ms and then returns the body text, without checking the
        /// result status.
        /// </summary>
        static async Task<string> FetchETSVersions()
        {
            using (UnityWebRequest www = UnityWebRequest.Get(npmjsETSURL))
            {
                var operation = www.SendWebRequest();

                while (!operation.isDone)
                {
                    await Task.Delay(100);
                }

                return www.downloadHandler.text;
            }
        }

        /// <summary>
        /// Success is called only when the result is neither a connection error nor a protocol
        /// error; otherwise the error is logged.
        /// </summary>
        public static System.Collections.IEnumerator StartRequest(string url, Action success = null)
        {
            using (www = UnityWebRequest.Get(url))
            {
                yield return www.SendWebRequest();

                // StartBackgroundTask ignores the yielded operation and resumes on the next editor
                // update, so this loop keeps the coroutine waiting until the request is done.
                while (!www.isDone)
                {
                    yield return null;
                }

                if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
                {
                    Debug.LogError("Request error: " + www.error);
                }
                else
                {
                    if (success != null) success();
                }
            }
        }

        /// <summary>
        /// Advances the enumerator once per EditorApplication.update tick. The end callback runs
        /// once, either when MoveNext returns false or when it throws, and the callback is
        /// unsubscribed in both cases.
        /// </summary>
        public static void StartBackgroundTask(System.Collections.IEnumerator update, Action end = null)
        {
            // Declared null first so the lambda can refer to itself when it unsubscribes.
            EditorApplication.CallbackFunction closureCallback = null;

            closureCallback = () =>
            {
                try
                {
                    if (update.MoveNext() == false)
                    {
                        if (end != null) end();
                        EditorApplication.update -= closureCallback;
                    }
                }
                catch (Exception ex)
                {
                    // End runs before the exception is logged, so callers are notified even on
                    // failure.
                    if (end != null) end();
                    Debug.LogException(ex);

                    EditorApplication.update -= closureCallback;
                }
            };

            EditorApplication.update += closureCallback;
        }



        #region パッケージのimport
        /// <summary>
        /// InitializeOnLoad makes this run after every script reload, so the manifest check repeats
        /// each time.
        /// </summary>
        static ExternalPackageImporter()
        {
            InitializeAsync();
        }

        /// <summary>
        /// Runs synchronously. Each registry is added only once, because AddScopedRegistry returns
        /// early when a registry of that name is already in the manifest.
        /// </summary>
        static void InitializeAsync()
        {
            // Deeplinkのスコープと依存関係を追加
            var deeplinkScope = new ScopedRegistry
            {
                name = "Deeplink",
                url = "https://package.openupm.com",
                scopes = new[] { "com.needle.deeplink" }
            };

            // Pinned version; it is written only when the Deeplink registry is first added.
            AddScopedRegistry(deeplinkScope, "com.needle.deeplink", "1.2.1");
            // Called even when the registry already existed; AddSymbol returns early if the symbol
            // is already defined.
            CreateSymbol.AddSymbol("DEEPLINK");

            // ETSのスコープと依存関係を追加
            var version = string.IsNullOrEmpty(_latestETSVersion) ? "1.0.1" : _latestETSVersion;

            // Same pattern as Deeplink, using the npm registry itself as the scope source.
            var etsScope = new ScopedRegistry
            {
                name = "EditorTutorialSystem",
                url = "https://registry.npmjs.org",
                scopes = new[] { "com.alverix.editortutorialsystem" }
            };

            AddScopedRegistry(etsScope, "com.alverix.editortutorialsystem", version);
            CreateSymbol.AddSymbol("EDITORTUTORIALSYSTEM");
        }
        /// <summary>
        /// マニフェストファイルにスコープとパッケージの依存関係を追加する
        /// </summary>
        /// <param name="pScopeRegistry"></param>
        /// <param name="packageName"></param>
        /// <param name="version"></param>
        public static void AddScopedRegistry(ScopedRegistry pScopeRegistry, string packageName, string version)
        {
            // マニフェストファイルのパスを取得
            string manifestPath = Path.Combine(Application.dataPath, "..", "Packages/manifest.json");

            // マニフェストファイルを読み込み
            string manifestJson = File.ReadAllText(manifestPath);
            // Only dependencies and scopedRegistries are modeled; any other manifest fields are
            // carried through extension data when the file is rewritten.
            ManifestJson manifest = JsonConvert.DeserializeObject<ManifestJson>(manifestJson);

            // Registries are matched by name only. If one named "Deeplink" already exists, neither
            // its url nor the dependency version is changed.
            if (manifest.scopedRegistries.Find((n) => n.name == pScopeRegistry.name) == null)
            {
                Debug.Log($"{pScopeRegistry.name}_Importing");
                manifest.scopedRegistries.Add(pScopeRegistry);

                // An existing dependency entry is overwritten with the given version rather than
                // duplicated.
                if (manifest.dependencies.ContainsKey($"{packageName}"))
                {
                    manifest.dependencies[$"{packageName}"] = $"{version}";
                }
                else
                {
                    manifest.dependencies.Add($"{packageName}", $"{version}");
                }

                // The whole manifest is rewritten as indented JSON, so its original formatting is
                // not kept.
                File.WriteAllText(manifestPath, JsonConvert.SerializeObject(manifest, Newtonsoft.Json.Formatting.Indented));
            }
            else
            {
                // Without a write, no refresh is needed.
                return;
            }
            // Reached only after a write, so Unity re-reads the changed manifest.
            AssetDatabase.Refresh();
        }


        /// <summary>
        /// Field names match the manifest keys name, url and scopes, so the object is written in
        /// the format Unity reads.
        /// </summary>
        public class ScopedRegistry
        {
            public string name;
            public string url;
            public string[] scopes;
        }

        /// <summary>
        /// Starts with empty collections, so a manifest with no scopedRegistries key still gives a
        /// list that Find and Add can use.
        /// </summary>
        public class ManifestJson
        {
            public System.Collections.Generic.Dictionary<string, string> dependencies = new System.Collections.Generic.Dictionary<string, string>();
            public System.Collections.Generic.List<ScopedRegistry> scopedRegistries = new System.Collections.Generic.List<ScopedRegistry>();

            [JsonExtensionData]
            public System.Collections.Generic.Dictionary<string, Newtonsoft.Json.Linq.JToken> otherFields = new System.Collections.Generic.Dictionary<string, Newtonsoft.Json.Linq.JToken>();
        }
        #endregion
    }
}
