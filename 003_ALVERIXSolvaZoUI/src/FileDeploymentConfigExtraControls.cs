/*
 * Adds two localized SolvaZo menu commands that build or update FileDeploymentConfig assets from
 * the current Project-window selection, each enabled by a validator only while something is
 * selected. Both expand the selection into asset paths, with folders contributing every asset
 * beneath them. AddAssetsFromList then filters those paths by extension into the config's typed
 * lists, sets each category's toggle by whether anything matched, and saves. Updating an existing
 * config first lets the user choose among all FileDeploymentConfig assets in the project through
 * an awaited selection window.
 */
using System.Collections.Generic;
using System.Linq;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

public static class FileDeploymentConfigExtraControls
{
    /// <summary>
    /// The true flag marks this as the validator for the command registered below with the same key
    /// and priority 90.
    /// </summary>
    [LocalizedMenuItem("SolvaZo/", "FileDeploymentConfig_CreateFromFiles", "", true, 90)]
    private static bool ValidateCreateConfigFileFromFiles()
    {
        return Selection.objects.Length > 0;
    }

    [LocalizedMenuItem("SolvaZo/", "FileDeploymentConfig_CreateFromFiles", "", false, 90)]
    private static void CreateConfigFileFromFiles()
    {
        // Create a new empty asset
        string fullName = EditorUtility.SaveFilePanelInProject("Creating new FileDeploymentConfig file", "FileDeploymentConfig_New", "asset", "Choose where to save new FileDeploymentConfig file");
        // A cancelled panel returns an empty path; the dialog is shown and nothing is created.
        if (string.IsNullOrEmpty(fullName) || !fullName.EndsWith(".asset"))
        {
            EditorUtility.DisplayDialog("File creation cancelled", "Creation process of new FileDeploymentConfig was cancelled. Please provide valid filename and path.", "OK");
            return;
        }

        FileDeploymentConfig newConfig = ScriptableObject.CreateInstance<FileDeploymentConfig>();
        // The asset is created before filling, so the Undo record and SetDirty in
        // AddAssetsFromList act on a saved asset.
        AssetDatabase.CreateAsset(newConfig, fullName);

        List<string> allObjectsAsPaths = GetPathsOfSelectedObjectsRecursively();
        AddAssetsFromList(ref newConfig, ref allObjectsAsPaths);
        
        // Go to created file in Project Window
        Selection.activeObject = newConfig;
        EditorUtility.DisplayDialog("File creation success", "New FileDeploymentConfig has been created from selected files.", "OK");
    }

    private static void AddAssetsFromList(ref FileDeploymentConfig config, ref List<string> assetPaths)
    {
        // Records the config so the list replacement can be undone.
        Undo.RecordObject(config, "Add selected assets to FileDeploymentConfig");
        
        // Each field is assigned a freshly built list, so earlier entries in these fields are
        // replaced, not appended to. Each toggle becomes true only if its category matched
        // something, and sceneFiles and the other JSON/text lists are left untouched.
        config.heliscripts = LoadAssetsViaPathList<TextAsset>(assetPaths, out config.toggleHeliscripts, ".hs");
        config.hcslFiles = LoadAssetsViaPathList<TextAsset>(assetPaths, out config.toggleHcslFiles, ".hcsl");
        config.avatars = LoadAssetsViaPathList<Object>(assetPaths, out config.toggleAvatars, ".vrm", ".hrm");
        config.motions = LoadAssetsViaPathList<Object>(assetPaths, out config.toggleMotions, ".hem");
        config.particles = LoadAssetsViaPathList<Object>(assetPaths, out config.toggleParticles, ".hep");
        config.fields = LoadAssetsViaPathList<Object>(assetPaths, out config.toggleFields, ".heo", ".glb", "hltf");
        config.sounds = LoadAssetsViaPathList<AudioClip>(assetPaths, out config.toggleSounds, ".mp3");
        config.videos = LoadAssetsViaPathList<UnityEngine.Video.VideoClip>(assetPaths, out config.toggleVideos, ".mp4");
        config.images = LoadAssetsViaPathList<Texture2D>(assetPaths, out config.toggleImages, ".png");
        config.javascripts = LoadAssetsViaPathList<Object>(assetPaths, out config.toggleJavascripts, ".js");
        
        EditorUtility.SetDirty(config);
        // Writes the dirty config to disk and refreshes the asset database.
        AssetDatabase.SaveAssets();
        AssetDatabase.Refresh();
    }
    
    [LocalizedMenuItem("SolvaZo/", "FileDeploymentConfig_AddExtraFiles", "", true, 91)]
    private static bool ValidateAddFilesToExistingConfig()
    {
        return Selection.objects.Length > 0;
    }
    
    [LocalizedMenuItem("SolvaZo/", "FileDeploymentConfig_AddExtraFiles", "", false, 91)]
    private static async void AddFilesToExistingConfig()
    {
        // The "t:" filter finds assets of that type anywhere in the project; each GUID is resolved
        // to a path and loaded.
        var availableConfigs = AssetDatabase.FindAssets("t:FileDeploymentConfig").Select(guid => AssetDatabase.LoadAssetAtPath<FileDeploymentConfig>(AssetDatabase.GUIDToAssetPath(guid))).ToList();
        Debug.Log(string.Join(",", availableConfigs));
        Debug.Log(availableConfigs.Count);

        if (availableConfigs.Count == 0)
        {
            EditorUtility.DisplayDialog("FileDeploymentConfig not found", "There are no existing FileDeploymentConfig assets. Please create a new one instead.", "OK");
            return;
        }
        
        // Keys are asset paths, which are unique per asset, so ToDictionary cannot hit a duplicate
        // key.
        var assetsByNames = availableConfigs.ToDictionary(AssetDatabase.GetAssetPath);
        string chosenConfigPath = await FileDeploymentConfigSelectionWindow.ShowWindowAsync(assetsByNames.Keys.ToArray());

        // The path returned by the window is used directly as the dictionary key.
        FileDeploymentConfig chosenConfig = assetsByNames[chosenConfigPath];
        List<string> allObjectsAsPaths = GetPathsOfSelectedObjectsRecursively();
        AddAssetsFromList(ref chosenConfig, ref allObjectsAsPaths);
        
        // Go to updated file in Project Window
        Selection.activeObject = chosenConfig;
        EditorUtility.DisplayDialog("File update process success", "Chosen FileDeploymentConfig has been updated from selected files.", "OK");
    }
    
    private static List<string> GetPathsOfSelectedObjectsRecursively()
    {
        // Selected objects without an asset path are dropped. A folder is expanded with an empty
        // FindAssets filter, which lists every asset beneath it, subfolders included. Distinct
        // removes repeats, for example when a file and its parent folder are both selected.
        return Selection.objects
            .SelectMany(obj =>
            {
                string path = AssetDatabase.GetAssetPath(obj);
                if (string.IsNullOrEmpty(path)) return Enumerable.Empty<string>();
                return !AssetDatabase.IsValidFolder(path) ? new[] {path} : AssetDatabase.FindAssets(string.Empty, new[] {path}).Select(AssetDatabase.GUIDToAssetPath);
            })
            .Distinct().ToList();
    }
    
    /// <summary>
    /// Paths are lowercased before the EndsWith test, so only lowercase allowed extensions can
    /// match; "Assets/A.MP3" matches ".mp3". LoadAssetAtPath&lt;T&gt; yields null for an asset that
    /// is not a T, and that null is kept in the list.
    /// </summary>
    private static List<T> LoadAssetsViaPathList<T>(List<string> selectedObjects, out bool isFoundAnyAssets, params string[] allowedExtensions) where T : Object
    {
        var result = selectedObjects
            .Where(path => allowedExtensions.Any(path.ToLower().EndsWith))
            .Select(AssetDatabase.LoadAssetAtPath<T>).ToList();
            
        // Reports whether the filtered list is non-empty, which drives the category toggle.
        isFoundAnyAssets = result.Count > 0;
        return result;
    }
}
