/*
 * Restores BuildAndRun.canvasEmptyMode from the EnableCanvasEmpty user setting on the first load
 * counted by EditorStartCanvasData, and autoClearCache flips that setting, the menu check mark and
 * the mode together.
 */
using ALVERIX.SolvaZo.Core;
using UnityEditor;

namespace ALVERIX.SolvaZo.UI
{
	[InitializeOnLoad]
	public class CanvasListOption : UnityEditor.Editor
	{
		static bool _isChecked = false;

		static CanvasListOption()
		{
			if (!EditorStartCanvasData.instance.IsStartUp())
			{
				return;
			}

			// Deferred with delayCall until the editor finishes loading; Load then unsubscribes
			// itself.
			EditorApplication.delayCall += Load;
		}

		class EditorStartCanvasData : ScriptableSingleton<EditorStartCanvasData>{
			private int _count = 0;
			public bool IsStartUp(){
				// Post-increment means only the first call sees 0 and returns true.
				return _count++ == 0;
			}
		}

		private static void Load()
		{
			_isChecked = !string.IsNullOrEmpty(
				EditorUserSettings.GetConfigValue("EnableCanvasEmpty")
			);

			if (_isChecked)
			{
				BuildAndRun.canvasEmptyMode = true;
			}
			else
			{
				BuildAndRun.canvasEmptyMode = false;
			}		
			EditorApplication.delayCall -= Load;
		}

		public static void autoClearCache()
		{
			_isChecked = !string.IsNullOrEmpty(
				EditorUserSettings.GetConfigValue("EnableCanvasEmpty")
			);

			_isChecked = !_isChecked;
			Menu.SetChecked("SolvaZo/" + TranslationDatabase.GetTranslation("BuildOption_CanvasMenuLabel"), _isChecked);
			// "true" marks the option on and null clears it; Load treats any non-empty value as
			// on.
			EditorUserSettings.SetConfigValue("EnableCanvasEmpty", _isChecked ? "true" : null);

			if (_isChecked)
			{
				BuildAndRun.canvasEmptyMode = true;
			}
			else
			{
				BuildAndRun.canvasEmptyMode = false;
			}


		}


	}

}
