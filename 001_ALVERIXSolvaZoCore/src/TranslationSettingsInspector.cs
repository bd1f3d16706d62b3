/*
 * Custom inspector for the translation settings, drawn only while logged in. It shows the CSV
 * field and an Import button that turns the CSV into per-language assets.
 */
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;

namespace ALVERIX.SolvaZo.Core
{
	[CustomEditor(typeof(TranslationSettings))]
	public class TranslationSettingsInspector : UnityEditor.Editor
	{
        public override void OnInspectorGUI()
        {
            // When logged out, the inspector draws nothing.
            if (!LoginManager.getLogin())
            {
                return;
            }
            var settings = target as TranslationSettings;
            using (new EditorGUILayout.HorizontalScope())
            {
                settings.TranslationCSV = (TextAsset)EditorGUILayout.ObjectField("TranslationCSV", settings.TranslationCSV, typeof(TextAsset), false);
                if (GUILayout.Button("Import", GUILayout.Width(60)))
                {
                    // Order matters: create the assets, refresh the AssetDatabase, then rebuild
                    // the cache so the new assets are loaded.
                    settings.Update();
                    AssetDatabase.Refresh();
                    
                    TranslationDatabase.UpdateDatabase();
                }
            }
        }
	}
}
