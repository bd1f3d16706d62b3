/*
 * Provides an editor window that collects scene assets, by drag and drop or through object fields,
 * and then opens and composes each one in turn. The list is a static field, so every open instance
 * of the window shows and edits the same scenes. OnGUI draws the drop box, one row per scene and
 * the build button. The button starts OpenAndExport, which awaits ComposeProject for each scene
 * before opening the next. SceneObject and its drawer are a separate serializable field that
 * stores a scene by name; its inspector accepts only scenes listed in the build settings.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ALVERIX.SolvaZo.UI
{
    public class ContinuousBuilder : EditorWindow
    {
        private const string MENU_NAME = "SolvaZo/Continuous Builder";
        private static readonly List<SceneAsset> sceneAssets = new();

        [Serializable]
        public class SceneObject
        {
            /// <summary>
            /// Only the scene name is stored, not a reference. The implicit conversions let the
            /// wrapper be used where a string is expected and be assigned from a string.
            /// </summary>
            [SerializeField] private string m_SceneName;
            public static implicit operator string(SceneObject sceneObject)
            {
                return sceneObject.m_SceneName;
            }
            public static implicit operator SceneObject(string sceneName)
            {
                return new SceneObject { m_SceneName = sceneName };
            }
        }

        [CustomPropertyDrawer(typeof(SceneObject))]
        public class SceneObjectEditor : PropertyDrawer
        {
            /// <summary>
            /// Returns the first build-settings scene whose path contains the name anywhere. For
            /// example, "Main" also matches "Assets/Scenes/MainMenu.unity" if that scene is listed
            /// first. A null or empty name returns null without logging; a name that is not found
            /// is logged and also returns null.
            /// </summary>
            protected SceneAsset GetSceneObject(string sceneObjectName)
            {
                if (string.IsNullOrEmpty(sceneObjectName))
                { return null; }
                for (int i = 0; i < UnityEditor.EditorBuildSettings.scenes.Length; ++i)
                {
                    EditorBuildSettingsScene scene = UnityEditor.EditorBuildSettings.scenes[i];
                    if (scene.path.IndexOf(sceneObjectName) != -1)
                    {
                        return AssetDatabase.LoadAssetAtPath(scene.path, typeof(SceneAsset)) as SceneAsset;
                    }
                }
                Debug.Log("Scene [" + sceneObjectName + "] cannot be used. Add this scene to the 'Scenes in the Build' in the build settings.");
                return null;
            }
            public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
            {
                SceneAsset sceneObject = GetSceneObject(property.FindPropertyRelative("m_SceneName").stringValue);
                // Clearing the field empties the stored name. A newly picked scene is stored only
                // when it appears in the build settings; otherwise a warning is logged and the old
                // name is kept.
                UnityEngine.Object scene = EditorGUI.ObjectField(position, label, sceneObject, typeof(SceneAsset), false);
                if (scene == null)
                {
                    property.FindPropertyRelative("m_SceneName").stringValue = "";
                    return;
                }
                if (scene.name != property.FindPropertyRelative("m_SceneName").stringValue)
                {
                    SceneAsset obj = GetSceneObject(scene.name);
                    if (obj == null)
                    {
                        Debug.LogWarning("The scene " + scene.name + " cannot be used. To use this scene add it to the build settings for the project.");
                        return;
                    }
                    property.FindPropertyRelative("m_SceneName").stringValue = scene.name;
                }
            }
        }

        private void OnGUI()
        {
            var dropArea = GUILayoutUtility.GetRect(0.0f, 50.0f, GUILayout.ExpandWidth(true));
            GUI.Box(dropArea, "Drag and Drop(.unity)");

            // Drag events are handled only while the pointer is over the box. Use marks each event
            // as consumed so other controls do not react to it.
            if (dropArea.Contains(Event.current.mousePosition))
            {
                switch (Event.current.type)
                {
                    case EventType.DragUpdated:
                        DragAndDrop.visualMode = DragAndDropVisualMode.Copy;
                        Event.current.Use();
                        break;
                    case EventType.DragPerform:
                        DragAndDrop.AcceptDrag();
                        // Only the first dragged object is added, and it is cast to SceneAsset.
                        var objectReferences = DragAndDrop.objectReferences;
                        sceneAssets.Add((SceneAsset)objectReferences[0]);
                        DragAndDrop.activeControlID = 0;

                        Event.current.Use();
                        break;
                }
            }

            for (var i = 0; i < sceneAssets.Count; i++)
            {
                using (new EditorGUILayout.HorizontalScope())
                {
                    // Each row lets its slot be changed in place. Labels count from 1, so index 0
                    // shows as "Scene1".
                    sceneAssets[i] = (SceneAsset)EditorGUILayout.ObjectField("Scene" + (i + 1), sceneAssets[i], typeof(SceneAsset), false);
                    if (GUILayout.Button("Remove"))
                    {
                        sceneAssets.RemoveAt(i);
                    }
                }
            }

            if (GUILayout.Button("Continuous Build"))
            {
                OpenAndExport();
            }
        }

        /// <summary>
        /// Scenes are processed one after another. The user is asked to save changes to the current
        /// scene before the first open, and each compose is awaited before the next scene opens.
        /// </summary>
        private async void OpenAndExport()
        {
            // Nothing is opened if the user cancels the save prompt.
            if (!EditorSceneManager.SaveCurrentModifiedScenesIfUserWantsTo())
            { return; }
            for (var i = 0; i < sceneAssets.Count; i++)
            {
                // Single mode closes the current scenes before loading this one. OnGUI returns at
                // the first await, and the later scenes are opened as continuations.
                EditorSceneManager.OpenScene(AssetDatabase.GetAssetPath(sceneAssets[i]), OpenSceneMode.Single);
                await BuildAndRun.ComposeProject(false);
            }
        }
    }
}
