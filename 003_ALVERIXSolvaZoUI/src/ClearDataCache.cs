/*
 * Stores the auto-clear-cache option in the editor user settings and mirrors it into
 * BuildAndRun.autoClearCacheMode. The value is restored once on the first load and toggled from a
 * menu item, which also updates the check mark and repaints the toolbar. A second menu item asks
 * for confirmation, then shuts down every local server and cleans the release folder.
 */
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.Pipeline;
using UnityEditor;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ALVERIX.SolvaZo.UI
{
	[InitializeOnLoadAttribute]
	public class ClearDataCache : UnityEditor.Editor
	{
		static bool _isChecked = false;

		private readonly string MenuPath = "SolvaZo/" + TranslationDatabase.GetTranslation("BuildOption_MenuLabel");

		static ClearDataCache()
		{
			if (!EditorStartData.instance.IsStartUp())
			{
				return;
			}

			// Load is deferred to delayCall and removes itself, so it runs once for each time it
			// is scheduled.
			EditorApplication.delayCall += Load;
		}

		class EditorStartData : ScriptableSingleton<EditorStartData>
		{
			private int _count = 0;
			public bool IsStartUp()
			{
				return _count++ == 0;
			}
		}

		private static void Load()
		{
			_isChecked = !string.IsNullOrEmpty(
				EditorUserSettings.GetConfigValue("EnableAutoClearCache")
			);

			if (_isChecked)
			{
				BuildAndRun.autoClearCacheMode = true;
			}
			else
			{
				BuildAndRun.autoClearCacheMode = false;
			}
			EditorApplication.delayCall -= Load;
		}

		[LocalizedMenuItem("SolvaZo/", "BuildOption_MenuLabel", "", false, 1)]
		public static void autoClearCache()
		{
			// The stored setting, not the static field, decides the current state, so the toggle
			// stays correct even if Load has not run yet.
			_isChecked = !string.IsNullOrEmpty(
				EditorUserSettings.GetConfigValue("EnableAutoClearCache")
			);

			_isChecked = !_isChecked;
			Menu.SetChecked("SolvaZo/" + TranslationDatabase.GetTranslation("BuildOption_MenuLabel"), _isChecked);
			// Writing null clears the value, which Load and the next toggle both read as off.
			EditorUserSettings.SetConfigValue("EnableAutoClearCache", _isChecked ? "true" : null);

			if (_isChecked)
			{
				BuildAndRun.autoClearCacheMode = true;
			}
			else
			{
				BuildAndRun.autoClearCacheMode = false;
			}

			// The toolbar shows this option too, so it is repainted to match the new state.
			CustomToolbar.RepaintToggle();
		}



		[LocalizedMenuItem("SolvaZo/", "ClearCache_MenuLabel", "", false, 2)]
		public static void clearCache()
		{
			bool result = EditorUtility.DisplayDialog(
				TranslationDatabase.GetTranslation("Dialog_ClearDataCache_ClearCache"),
				TranslationDatabase.GetTranslation("Dialog_ClearDataCache_ClearCache_Warning"),
				TranslationDatabase.GetTranslation("Dialog_ClearDataCache_ClearCache_Accept"),
				TranslationDatabase.GetTranslation("Dialog_ClearDataCache_ClearCache_Cancel"));

			if (result)
			{
				// Servers go down before the release folder is cleaned; cancelling the dialog
				// changes nothing.
				LocalServerLauncher.ShutdownAllServers();
				ReleaseFolderCleaner.Clean();
				EditorUtility.DisplayDialog(
					TranslationDatabase.GetTranslation("ClearCache_MenuLabel"),
					TranslationDatabase.GetTranslation("HEOPreferences_ClearDataCache_Success"),
					TranslationDatabase.GetTranslation("HEOPreferences_ClearDataCache_Close"));
			}


		}
	}
}
