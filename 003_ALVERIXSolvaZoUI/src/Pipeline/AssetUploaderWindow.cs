using System;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.UI;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Pipeline
{
    /// <summary>
    /// Lists the account's worlds after an upload build; choosing one profiles the build
    /// (WorldProfilerWindow) and, once confirmed, uploads it to that world.
    /// </summary>
    public class AssetUploaderWindow : EditorWindow
    {
        public static Worlds Worlds;

        private Vector2 _scroll;

        private void OnEnable() => AddWorldWindow.WorldCreated += OnWorldCreated;

        private void OnDisable() => AddWorldWindow.WorldCreated -= OnWorldCreated;

        /// <summary>
        /// A world made in AddWorldWindow joins the list: the account's worlds are fetched again.
        /// </summary>
        private async void OnWorldCreated()
        {
            if (Worlds == null) return;
            try
            {
                await Worlds.GetWorldsAsync();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            Repaint();
        }

        private void OnGUI()
        {
            if (Worlds == null || Worlds.List.Count == 0)
            {
                EditorGUILayout.HelpBox(TranslationDatabase.GetTranslation("WorldUpload_AddWorld"), MessageType.Info);
            }
            else
            {
                _scroll = EditorGUILayout.BeginScrollView(_scroll);
                foreach (var world in Worlds.List)
                {
                    if (GUILayout.Button(world.name))
                    {
                        var worlds = Worlds;
                        // The profiler measures the upload folder, the one that is sent.
                        SceneSizeReader.MeasuringFolder(PathManager.GetUploadFolderPath, () => WorldProfilerWindow.ShowWindow().ProfileWorld(world, true, async confirmed =>
                        {
                            if (!confirmed) return;
                            try
                            {
                                await AssetUploader.UploadToWorld(worlds, world);
                            }
                            catch (Exception e)
                            {
                                EditorUtility.DisplayDialog("SolvaZo", TranslationDatabase.GetTranslation("WorldUpload_ProcessAborted") + "\n" + e.Message, "OK");
                            }
                        }));
                    }
                }
                EditorGUILayout.EndScrollView();
            }

            if (GUILayout.Button(TranslationDatabase.GetTranslation("WorldUpload_AddWorld")))
            {
                AddWorldWindow.ShowWindow(0);
            }
        }
    }
}
