/*
 * Edits the project's Packages/manifest.json and drives Package Manager installs from async code.
 * AddScopedRegistry appends a registry entry to the manifest when none with the same name exists.
 * InstallPackageIfNeeded checks the manifest's dependencies and starts Client.Add when the package
 * is absent. It then awaits a completion source that PackageInstallationProgress resolves from
 * EditorApplication.update once the request finishes. The request, completion source and
 * isInstalling flag are shared statics, so only one install runs at a time.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEditor;
using UnityEditor.PackageManager;
using UnityEditor.PackageManager.Requests;
using UnityEngine;

public static class ScopedRegistryAdder
{
    private static AddRequest _addRequest;
    private static TaskCompletionSource<bool> _installationCompletionSource;

    /// <summary>
    /// Set for the whole of InstallPackageIfNeeded and cleared in its finally block. A second call
    /// made while it is set returns false at once rather than waiting.
    /// </summary>
    private static bool isInstalling = false;

    public static async Task<bool> AddScopedRegistry(ScopedRegistryInfo registryInfo)
    {
        // dataPath is the Assets folder, so ../Packages/manifest.json points at the project's
        // package manifest.
        string manifestPath = Path.Combine(Application.dataPath, "../Packages/manifest.json");
        if (File.Exists(manifestPath))
        {
            Debug.Log("AddScopedRegistry: manifest.jsonの読み込み開始");
            string json = await Task.Run(() => File.ReadAllText(manifestPath));
            JObject manifestJson = JObject.Parse(json);
            // A manifest with no scopedRegistries key starts from an empty array, which is written
            // back when the new registry is added below.
            JArray scopedRegistries = (JArray)manifestJson["scopedRegistries"] ?? new JArray();

            // Registries are matched by name alone. An existing entry with the same name but a
            // different URL or scopes counts as present and is left unchanged.
            bool registryExists = false;
            foreach (var registry in scopedRegistries)
            {
                if (registry["name"]?.ToString() == registryInfo.RegistryName)
                {
                    registryExists = true;
                    break;
                }
            }

            if (!registryExists)
            {
                Debug.Log("AddScopedRegistry: レジストリ追加中");
                JObject newRegistry = new JObject
                {
                    ["name"] = registryInfo.RegistryName,
                    ["url"] = registryInfo.RegistryUrl,
                    ["scopes"] = new JArray(registryInfo.Scopes)
                };

                scopedRegistries.Add(newRegistry);
                // Reassigning covers the case where the array was newly created and not yet
                // attached to the manifest.
                manifestJson["scopedRegistries"] = scopedRegistries;

                try
                {
                    // JObject.ToString writes indented JSON, so the manifest's original formatting
                    // is replaced.
                    await Task.Run(() => File.WriteAllText(manifestPath, manifestJson.ToString()));
                    Debug.Log($"AddScopedRegistry: Scoped Registry '{registryInfo.RegistryName}' がmanifest.jsonに追加されました。");
                    AssetDatabase.Refresh();
                    return true;
                }
                catch (Exception e)
                {
                    Debug.LogError($"AddScopedRegistry: レジストリの書き込みに失敗しました - {e.Message}");
                    return false;
                }
            }
            else
            {
                Debug.Log($"AddScopedRegistry: Scoped Registry '{registryInfo.RegistryName}' は既に追加されています。");
                // A registry that is already present counts as success.
                return true;
            }
        }
        else
        {
            Debug.LogError("AddScopedRegistry: manifest.jsonが見つかりません");
            return false;
        }
    }

    public static async Task<bool> InstallPackageIfNeeded(string packageName, string packageUrl = null)
    {
        if (isInstalling)
        {
            Debug.LogWarning("InstallPackageIfNeeded: 別のパッケージのインストールが進行中です。");
            return false;
        }

        isInstalling = true;
        bool successFlag = false;

        string manifestPath = Path.Combine(Application.dataPath, "../Packages/manifest.json");
        try
        {
            if (File.Exists(manifestPath))
            {
                string json = await Task.Run(() => File.ReadAllText(manifestPath));
                JObject manifestJson = JObject.Parse(json);
                // Presence is judged only by the package name being a key of dependencies; the
                // version is not compared.
                var dependencies = (JObject)manifestJson["dependencies"];

                if (!dependencies.ContainsKey(packageName))
                {
                    _installationCompletionSource = new TaskCompletionSource<bool>();
                    // A packageUrl, such as a git URL, replaces the name as the identifier passed
                    // to the Package Manager.
                    _addRequest = Client.Add(packageUrl ?? packageName);

                    // The request is polled on each editor frame, and the await below resumes once
                    // PackageInstallationProgress sets a result.
                    EditorApplication.update += PackageInstallationProgress;

                    successFlag = await _installationCompletionSource.Task;
                }
                else
                {
                    Debug.Log($"InstallPackageIfNeeded: パッケージ '{packageName}' は既にインストールされています。");
                    successFlag = true;
                }
            }
            else
            {
                Debug.LogError("InstallPackageIfNeeded: manifest.jsonが見つかりません");
            }
        }
        finally
        {
            // Runs on every exit path, including exceptions, so a failed attempt does not block
            // later installs.
            isInstalling = false;
        }

        return successFlag;
    }

    /// <summary>
    /// Waits for IsCompleted, then maps Success to true and Failure or higher to false. It
    /// unsubscribes itself so it handles a completion only once.
    /// </summary>
    private static void PackageInstallationProgress()
    {
        if (_addRequest.IsCompleted)
        {
            if (_addRequest.Status == StatusCode.Success)
            {
                Debug.Log("PackageInstallationProgress: パッケージのインストールが成功しました: " + _addRequest.Result.packageId);
                _installationCompletionSource.SetResult(true);
            }
            else if (_addRequest.Status >= StatusCode.Failure)
            {
                Debug.LogError("PackageInstallationProgress: パッケージのインストールに失敗しました: " + _addRequest.Error.message);
                _installationCompletionSource.SetResult(false);
            }

            EditorApplication.update -= PackageInstallationProgress;
        }
    }
}
