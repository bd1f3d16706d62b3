/*
 * Custom Unity inspector for FileDeploymentConfig assets. OnEnable builds one ReorderableList per
 * file-list field of the target and stores it in a dictionary keyed by its display label.
 * OnInspectorGUI then draws a left-aligned toggle per category and lays out the matching list only
 * while that toggle is on, between serializedObject.Update and ApplyModifiedProperties. Each list
 * row checks the referenced asset's extension against the category's allowed set and grows to fit
 * a warning when it does not match. Each row also has a Select button that opens a
 * FilteredObjectSelector, which writes the chosen asset back into that row. A drag-and-drop path
 * sorts dropped asset paths into the config's lists by extension and picks a toolbar tab index
 * from the last path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using UnityEngine.Video;

[CustomEditor(typeof(FileDeploymentConfig))]
public class FileDeploymentConfigEditor : Editor
{
    /// <summary>
    /// Cached cast of target, set in OnEnable and used by every drawing and sorting method; the
    /// category toggles and custom text fields are written on it directly rather than through
    /// serialized properties.
    /// </summary>
    private FileDeploymentConfig config;
    /// <summary>
    /// Tab labels, looked up by exact, case-sensitive string through Array.IndexOf in
    /// GetTabIndexForExtension.
    /// </summary>
    private readonly string[] toolbarTabs = {"Scene Files", "JavaScripts", "HeliScripts", "HcslFiles", "Avatars", "Motions", "Fields", "Sounds", "Videos", "Images", "Activities" };
    /// <summary>
    /// Only written by SortAndAddFiles.
    /// </summary>
    private int toolbarIndex = 0;

    /// <summary>
    /// Keyed by the listName label passed to SetupReorderableList, not by the property name, and
    /// OnInspectorGUI indexes it with those same labels. Dictionary.Add throws on a repeated key,
    /// so each label must be unique.
    /// </summary>
    private readonly Dictionary<string, ReorderableList> lists = new();

    void OnEnable()
    {
        // The CustomEditor attribute binds this editor to FileDeploymentConfig, so the cast
        // matches the inspected object.
        config = (FileDeploymentConfig)target;
        
        // Setup ReorderableList
        SetupReorderableList(ref config.sceneFiles, "sceneFiles", "Scene Files", new[] { ".json" });
        // FindProperty resolves the second argument by string, so it must equal the serialized
        // field name on FileDeploymentConfig. The ref list argument only fixes the generic type T,
        // and the third argument becomes the dictionary key and header text.
        SetupReorderableList(ref config.canvasFiles, "canvasFiles", "Canvas Files", new[] { ".json" });
        SetupReorderableList(ref config.csvFiles, "csvFiles", "CSV Files", new[] { ".csv" });
        SetupReorderableList(ref config.tsvFiles, "tsvFiles", "TSV Files", new[] { ".tsv" });
        SetupReorderableList(ref config.txtFiles, "txtFiles", "TXT Files", new[] { ".txt" });
        SetupReorderableList(ref config.javascripts, "javascripts", "JavaScripts", new[] { ".js" });
        SetupReorderableList(ref config.heliscripts, "heliscripts", "HeliScripts", new[] { ".hs" });
        SetupReorderableList(ref config.heliscripts, "hcslFiles", "HcslFiles", new[] { ".hcsl" });
        // A category may accept several extensions; a row is valid if its asset matches any one of
        // them.
        SetupReorderableList(ref config.avatars, "avatars", "Avatars", new[] { ".vrm", ".hrm" });
        SetupReorderableList(ref config.motions, "motions", "Motions", new[] { ".hem" });
        SetupReorderableList(ref config.particles, "particles", "Particles", new[] { ".hep" });
        SetupReorderableList(ref config.fields, "fields", "Fields", new[] { ".heo", ".glb", ".hltf" });
        SetupReorderableList(ref config.sounds, "sounds", "Sounds", new[] { ".mp3" });
        SetupReorderableList(ref config.videos, "videos", "Videos", new[] { ".mp4" });
        SetupReorderableList(ref config.images, "images", "Images", new[] { ".png" });
        SetupReorderableList(ref config.activities, "activities", "Activities", new[] { ".json" });
    }

    public override void OnInspectorGUI()
    {
        // Pulls the object's current state into serializedObject so the lists draw fresh data; the
        // matching ApplyModifiedProperties at the end writes list edits back.
        serializedObject.Update();

        config.toggleSceneFiles = EditorGUILayout.ToggleLeft("Scene Files", config.toggleSceneFiles);
        if (config.toggleSceneFiles)
        {
            // The key must match a label registered in OnEnable exactly, or the dictionary indexer
            // throws KeyNotFoundException.
            lists["Scene Files"].DoLayoutList();
        }

        config.toggleHeliscripts = EditorGUILayout.ToggleLeft("HeliScripts", config.toggleHeliscripts);
        if (config.toggleHeliscripts)
        {
            lists["HeliScripts"].DoLayoutList();
        }

        config.toggleHcslFiles = EditorGUILayout.ToggleLeft("HcslFiles", config.toggleHcslFiles);
        if (config.toggleHcslFiles)
        {
            lists["HcslFiles"].DoLayoutList();
        }

        config.toggleCanvasFiles = EditorGUILayout.ToggleLeft("Canvas Files", config.toggleCanvasFiles);
        if (config.toggleCanvasFiles)
        {
            lists["Canvas Files"].DoLayoutList();
        }

        config.toggleCsvFiles = EditorGUILayout.ToggleLeft("CSV Files", config.toggleCsvFiles);
        if (config.toggleCsvFiles)
        {
            lists["CSV Files"].DoLayoutList();
        }

        config.toggleTsvFiles = EditorGUILayout.ToggleLeft("TSV Files", config.toggleTsvFiles);
        if (config.toggleTsvFiles)
        {
            lists["TSV Files"].DoLayoutList();
        }

        config.toggleTxtFiles = EditorGUILayout.ToggleLeft("TXT Files", config.toggleTxtFiles);
        if (config.toggleTxtFiles)
        {
            lists["TXT Files"].DoLayoutList();
        }

        config.toggleJavascripts = EditorGUILayout.ToggleLeft("JavaScripts", config.toggleJavascripts);
        if (config.toggleJavascripts)
        {
            lists["JavaScripts"].DoLayoutList();

            // The translated warning has every '*' replaced by ',' before it is shown.
            EditorGUILayout.HelpBox(TranslationDatabase.GetTranslation("FileDeploymentConfig_JavaScript_WarningMessage").Replace("*", ","), MessageType.Warning);
        }
        
        config.toggleAvatars = EditorGUILayout.ToggleLeft("Avatars", config.toggleAvatars);
        if (config.toggleAvatars)
        {
            lists["Avatars"].DoLayoutList();
        }
        
        config.toggleMotions = EditorGUILayout.ToggleLeft("Motions", config.toggleMotions);
        if (config.toggleMotions)
        {
            lists["Motions"].DoLayoutList();
        }
        
        config.toggleParticles = EditorGUILayout.ToggleLeft("Particles", config.toggleParticles);
        if (config.toggleParticles)
        {
            lists["Particles"].DoLayoutList();
        }
        
        config.toggleFields = EditorGUILayout.ToggleLeft("Fields", config.toggleFields);
        if (config.toggleFields)
        {
            lists["Fields"].DoLayoutList();
        }
        
        config.toggleSounds = EditorGUILayout.ToggleLeft("Sounds", config.toggleSounds);
        if (config.toggleSounds)
        {
            lists["Sounds"].DoLayoutList();
        }
        
        config.toggleVideos = EditorGUILayout.ToggleLeft("Videos", config.toggleVideos);
        if (config.toggleVideos)
        {
            lists["Videos"].DoLayoutList();
        }
        
        config.toggleImages = EditorGUILayout.ToggleLeft("Images", config.toggleImages);
        if (config.toggleImages)
        {
            lists["Images"].DoLayoutList();
        }

        config.toggleActivities = EditorGUILayout.ToggleLeft("Activities", config.toggleActivities);
        if (config.toggleActivities)
        {
            lists["Activities"].DoLayoutList();
        }
        
        // Custom fields are free text paths rather than a ReorderableList, so they have no entry
        // in the lists dictionary.
        config.toggleCustomFields = EditorGUILayout.ToggleLeft("Custom Fields", config.toggleCustomFields);
        if (config.toggleCustomFields)
        {
            DrawCustomFields();
        }

        serializedObject.ApplyModifiedProperties();
    }

    /// <summary>
    /// Builds a list bound to the serialized property named propertyName, with dragging, header,
    /// add and remove buttons all enabled by the four true flags. A null validExtensions turns off
    /// the extension check, both here and in the height callback.
    /// </summary>
    private void SetupReorderableList<T>(ref List<T> list, string propertyName, string listName, string[] validExtensions = null)
    {
        SerializedProperty property = serializedObject.FindProperty(propertyName);
        ReorderableList reorderableList = new(serializedObject, property, true, true, true, true)
        {
            drawHeaderCallback = rect =>
            {
                EditorGUI.LabelField(rect, listName);
            },
            drawElementCallback = (rect, index, isActive, isFocused) =>
            {
                // The element is re-fetched by index on every draw, so rows follow reordering and
                // removal.
                SerializedProperty element = property.GetArrayElementAtIndex(index);
                bool isInvalid = false;

                // Validate file extension
                if (validExtensions != null && element.objectReferenceValue != null)
                {
                    string path = AssetDatabase.GetAssetPath(element.objectReferenceValue);
                    // Both sides are lowercased before comparing, so "Clip.MP3" matches ".mp3". A
                    // path with no extension yields an empty string, which matches nothing and is
                    // flagged.
                    string extension = Path.GetExtension(path).ToLower();

                    if (!validExtensions.Any(ext => ext.ToLower() == extension))
                    {
                        isInvalid = true;
                    }
                }

                // Draw items
                Rect fieldRect = new(rect.x, rect.y, rect.width - 65, EditorGUIUtility.singleLineHeight);
                Rect buttonRect = new(rect.x + rect.width - 60, rect.y, 60, EditorGUIUtility.singleLineHeight);

                EditorGUI.PropertyField(fieldRect, element, GUIContent.none);
                if (GUI.Button(buttonRect, TranslationDatabase.GetTranslation("General_Select")))
                {
                    // The selector receives this row's SerializedProperty, so its pick lands in
                    // the row whose button was pressed.
                    OpenFilteredObjectSelector(element, validExtensions, listName);
                }

                // Draw error message
                if (isInvalid)
                {
                    // The warning sits 2 px below the first line and spans two lines, which is the
                    // room reserved by elementHeightCallback.
                    Rect errorRect = new(rect.x, rect.y + EditorGUIUtility.singleLineHeight + 2, rect.width, EditorGUIUtility.singleLineHeight * 2);
                    EditorGUI.HelpBox(errorRect, "Invalid file extension. Expected: " + string.Join(", ", validExtensions), MessageType.Warning);
                }
            },
            elementHeightCallback = index =>
            {
                // Repeats the draw callback's extension check so the row height always matches
                // what is drawn. With a 18 px line, an invalid row is 18 × 3 + 4 = 58 px and a
                // valid or empty row is 20 px.
                SerializedProperty element = property.GetArrayElementAtIndex(index);

                if (validExtensions != null && element.objectReferenceValue != null)
                {
                    string filePath = AssetDatabase.GetAssetPath(element.objectReferenceValue);
                    string fileExtension = Path.GetExtension(filePath).ToLower();

                    if (!validExtensions.Any(ext => ext.ToLower() == fileExtension))
                    {
                        return EditorGUIUtility.singleLineHeight * 3 + 4;
                    }
                }
                return EditorGUIUtility.singleLineHeight + 2;
            }
        };
        
        // Registers the list under its display label, which OnInspectorGUI uses to find it.
        lists.Add(listName, reorderableList);
    }

    private void OpenFilteredObjectSelector(SerializedProperty element, string[] validExtensions, string listName)
    {
        // With utility set to true, GetWindow reuses an open FilteredObjectSelector or creates one
        // as a utility window titled "Select".
        FilteredObjectSelector window = (FilteredObjectSelector)EditorWindow.GetWindow(typeof(FilteredObjectSelector), true, "Select");
        // This filter uses a plain case-sensitive EndsWith, unlike the lowercased comparison in
        // the row validation. The callback captures the row's property, assigns the picked asset,
        // applies it and marks the target dirty, since it runs outside OnInspectorGUI's
        // Update/Apply bracket.
        window.Set(s => validExtensions.Any(ext => s.EndsWith(ext)), asset =>
        {
            element.objectReferenceValue = asset;
            serializedObject.ApplyModifiedProperties();
            EditorUtility.SetDirty(target);
        });
    }
    
    private void DrawCustomFields()
    {
        // Each of the three rows follows the same pattern: label, text field capped at 350 px, and
        // a 50 px Open button. Each row has its own change check that marks the target dirty.
        using (var horizontalScope = new EditorGUILayout.HorizontalScope())
        {
            EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOPreferences_CustomHeliodor"));
            EditorGUI.BeginChangeCheck();
            config.customMainhtml = EditorGUILayout.TextField(config.customMainhtml, GUILayout.MaxWidth(350));
            if (GUILayout.Button(TranslationDatabase.GetTranslation("HEOPreferences_CustomOpen"), GUILayout.Width(50)))
            {
                // The dialog starts in the project's Assets folder and filters for "js".
                // Cancelling returns an empty string, which is ignored so the previous value is
                // kept.
                string path = EditorUtility.OpenFilePanel(TranslationDatabase.GetTranslation("HEOPreferences_CustomLoadHeliodor"), Application.dataPath, "js");
                if (!string.IsNullOrEmpty(path)) config.customMainhtml = path;
            }
            if (EditorGUI.EndChangeCheck()) EditorUtility.SetDirty(target);
        }
        
        using (var horizontalScope = new EditorGUILayout.HorizontalScope())
        {
            EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOPreferences_CustomCanvasDatas"));
            EditorGUI.BeginChangeCheck();
            config.customCanvasData = EditorGUILayout.TextField(config.customCanvasData, GUILayout.MaxWidth(350));
            if (GUILayout.Button(TranslationDatabase.GetTranslation("HEOPreferences_CustomOpen"), GUILayout.Width(50)))
            {
                // Folder picker rather than file picker; an empty result from cancelling leaves
                // the stored path unchanged.
                string path = EditorUtility.OpenFolderPanel(TranslationDatabase.GetTranslation("HEOPreferences_CustomLoadCanvasDatas"), Application.dataPath, "");
                if (!string.IsNullOrEmpty(path)) config.customCanvasData = path;
            }
            if (EditorGUI.EndChangeCheck()) EditorUtility.SetDirty(target);
        }
        
        using (var horizontalScope = new EditorGUILayout.HorizontalScope())
        {
            EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOPreferences_CustomGUIDatas"));
            EditorGUI.BeginChangeCheck();
            config.customGUIData = EditorGUILayout.TextField(config.customGUIData, GUILayout.MaxWidth(350));
            if (GUILayout.Button(TranslationDatabase.GetTranslation("HEOPreferences_CustomOpen"), GUILayout.Width(50)))
            {
                string path = EditorUtility.OpenFolderPanel(TranslationDatabase.GetTranslation("HEOPreferences_CustomLoadGUIDatas"), Application.dataPath, "");
                if (!string.IsNullOrEmpty(path)) config.customGUIData = path;
            }
            if (EditorGUI.EndChangeCheck()) EditorUtility.SetDirty(target);
        }
            
    }

    /// <summary>
    /// Reserves a full-width, 100 px box and reacts only to drag events over it. DragUpdated shows
    /// the copy cursor and DragPerform accepts the drop and sorts its paths. evt.Use stops the
    /// event from reaching other controls.
    /// </summary>
    private void HandleDragAndDrop()
    {
        Event evt = Event.current;
        Rect dropArea = GUILayoutUtility.GetRect(0.0f, 1f, GUILayout.ExpandWidth(true), GUILayout.Height(100));
        GUI.Box(dropArea, "Please drag and drop files here");

        if (!dropArea.Contains(evt.mousePosition)) return;

        switch (evt.type)
        {
            case EventType.DragUpdated:
                DragAndDrop.visualMode = DragAndDropVisualMode.Copy;
                evt.Use();
                break;

            case EventType.DragPerform:
                DragAndDrop.AcceptDrag();
                SortAndAddFiles(DragAndDrop.paths);
                evt.Use();
                break;
        }
    }

    /// <summary>
    /// Loads each path through AssetDatabase and appends the asset to the list for its lowercased
    /// extension. The `as` casts add null when the asset is not of the list's type, and unknown
    /// extensions are skipped by continue. ".json" always goes to sceneFiles, never to the other
    /// JSON categories.
    /// </summary>
    private void SortAndAddFiles(string[] paths)
    {
        foreach (var path in paths)
        {
            string extension = Path.GetExtension(path).ToLower();
            var asset = AssetDatabase.LoadAssetAtPath<UnityEngine.Object>(path);

            switch (extension)
            {
                case ".json": // Scene Files
                    config.sceneFiles.Add(asset as TextAsset);
                    break;
                case ".hs":  // Heliscripts
                    config.heliscripts.Add(asset as TextAsset);
                    break;
                case ".hcsl": 
                    config.hcslFiles.Add(asset as TextAsset);
                    break;
                case ".vrm": // Avatars
                    config.avatars.Add(asset);
                    break;
                case ".hrm": // Avatars
                    config.avatars.Add(asset);
                    break;
                case ".hem": // Motions
                    config.motions.Add(asset);
                    break;
                case ".hep": // Particles
                    config.particles.Add(asset);
                    break;
                case ".heo": // Fields
                    config.fields.Add(asset);
                    break;
                case ".glb": // Fields
                    config.fields.Add(asset);
                    break;
                case ".hltf": // Fields
                    config.fields.Add(asset);
                    break;
                case ".mp3": // Sounds
                    config.sounds.Add(asset as AudioClip);
                    break;
                case ".mp4": // Videos
                    config.videos.Add(asset as VideoClip);
                    break;
                case ".png": // Images
                    config.images.Add(asset as Texture2D);
                    break;
                case ".js":  // Javascripts
                    config.javascripts.Add(asset as TextAsset);
                    break;
                default:
                    continue;
            }
        }

        // The tab follows only the last dropped path, even if that path was skipped. For example,
        // dropping a.png then b.mp3 gives ".mp3" and index 7 ("Sounds").
        if (paths.Length > 0)
        {
            var extension = Path.GetExtension(paths[^1]).ToLower();
            toolbarIndex = GetTabIndexForExtension(extension);
        }

        // config was edited directly, so the serializedObject is refreshed to keep the lists from
        // drawing stale data.
        EditorUtility.SetDirty(target);
        serializedObject.Update();
    }

    /// <summary>
    /// Returns Array.IndexOf's result, which is -1 when the named label is not in toolbarTabs.
    /// Unrecognised extensions return 0.
    /// </summary>
    private int GetTabIndexForExtension(string extension)
    {
        switch (extension)
        {
            case ".json":
                return Array.IndexOf(toolbarTabs, "Scene Files");
            case ".hs":
                return Array.IndexOf(toolbarTabs, "Heliscripts");
            case ".hcsl":
                return Array.IndexOf(toolbarTabs, "HcslFiles");
            case ".vrm":
                return Array.IndexOf(toolbarTabs, "Avatars");
            case ".hrm":
                return Array.IndexOf(toolbarTabs, "Avatars");
            case ".hem":
                return Array.IndexOf(toolbarTabs, "Motions");
            case ".hep":
                return Array.IndexOf(toolbarTabs, "Particles");
            case ".heo":
                return Array.IndexOf(toolbarTabs, "Fields");
            case ".glb":
                return Array.IndexOf(toolbarTabs, "Fields");
            case ".hltf":
                return Array.IndexOf(toolbarTabs, "Fields");
            case ".mp3":
                return Array.IndexOf(toolbarTabs, "Sounds");
            case ".mp4":
                return Array.IndexOf(toolbarTabs, "Videos");
            case ".png":
                return Array.IndexOf(toolbarTabs, "Images");
            case ".js":
                return Array.IndexOf(toolbarTabs, "Javascripts");
            default:
                return 0; // Default to Scene Files tab
        }
    }
}
