/*
 * Finds assets under Assets/ whose file names contain characters outside a small ASCII set and has
 * the user rename them. The import callback records the GUIDs of imported and moved assets in a
 * shared static list. A deferred pass then checks each one, lets a registered event veto the
 * rename, and reopens a save dialog until a valid unused name is typed. It renames the asset,
 * schedules a database refresh if anything changed, and clears the list.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEditor;
using UnityEngine.SceneManagement;

namespace ALVERIX.SolvaZo.Core
{
    /// <summary>
    ///     アセット保存時に日本語フォルダが生成されているとオブジェクト名がぐちゃぐちゃになるので回避する為のスクリプト
    /// </summary>
    public class AssetNameValidator : AssetPostprocessor
    {
        static readonly List<string> guidList = new List<string>();
        static readonly string[] ignoreFolders = {"Assets/TextMesh Pro"};

        static void OnPostprocessAllAssets(string[] importedAssetPaths, string[] deletedAssetPaths,
            string[] movedAssetPaths, string[] movedFromAssetPaths)
        {
            foreach (var path in importedAssetPaths)
            {
                var guid = AssetDatabase.AssetPathToGUID(path);
                if (!guidList.Contains(guid)) guidList.Add(guid);
            }

            foreach (var path in movedAssetPaths)
            {
                var guid = AssetDatabase.AssetPathToGUID(path);
                if (!guidList.Contains(guid)) guidList.Add(guid);
            }

            // Deferred so that dialogs and renames run after the import callback. A pass that runs
            // after another pass has already cleared the list does nothing.
            EditorApplication.delayCall += ValidationProcess;
        }

        static void ValidationProcess()
        {
            var doAssetDatabaseRefresh = false;
            foreach (var guid in guidList) doAssetDatabaseRefresh |= ValidationPath(guid);

            if (doAssetDatabaseRefresh) EditorApplication.delayCall += AssetDatabase.Refresh;

            guidList.Clear();
        }

        static bool ValidationPath(string guid)
        {
            var path = AssetDatabase.GUIDToAssetPath(guid);
            // Keeps the trailing slash: "Assets/Tex/a.png" gives "Assets/Tex/", "a" and ".png", so
            // directoryName + newFileName + extension rebuilds a full path.
            var directoryName = path.Substring(0, path.LastIndexOf('/') + 1);
            var fileName = Path.GetFileNameWithoutExtension(path);
            var extension = Path.GetExtension(path);

            if (!directoryName.StartsWith("Assets/")) return false;

            foreach (var ignoreFolder in ignoreFolders)
                if (directoryName.StartsWith(ignoreFolder))
                    return false;

            if (!Validation(fileName))
            {
                while (true)
                {
                    // The event is asked again after each invalid typed name; Skip leaves the
                    // asset with its current name.
                    if (EventBridge.InvokeDetectedProhibitedAssetName(fileName) == ProhibitedAsestNameAction.Skip)
                        return false; //登録イベントによって置換を防ぐことが出来る

                    string newFileName;
                    while (true)
                    {
                        newFileName = Path.GetFileName(EditorUtility.SaveFilePanel(
                            TranslationDatabase.GetTranslation("AssetNameValidator_InputNewFileName"),
                            directoryName, fileName, ""));
                        // Cancelling returns an empty name and keeps the old one. The same name,
                        // or a name already taken in this folder, reopens the dialog.
                        if (string.IsNullOrEmpty(newFileName)) return false;
                        if (newFileName == fileName) continue;
                        if (AssetDatabase.LoadAssetAtPath(directoryName + newFileName + extension, typeof(UnityEngine.Object)) != null) continue;
                        break;
                    }

                    fileName = newFileName;
                    if (Validation(fileName)) break;
                }

                if (!string.IsNullOrEmpty(fileName))
                {
                    AssetDatabase.RenameAsset(path, fileName);
                    return true;
                }
            }

            return false;
        }

        static bool Validation(string fileName)
        {
            // "Tex_01 (1)" passes, while any Japanese character fails.
            return !Regex.IsMatch(fileName, "[^a-zA-Z0-9-_.() ]");
        }
    }
}
