/*
 * Takes the selection through a save panel to HEOExporterInternal.Export, then shows a success or
 * error dialog and refreshes the assets.
 */
using ALVERIX.SolvaZo.Core;
using HEOExporter.HEO;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.FileManagement
{
    /// <summary>
    /// Exports the selected GameObject as an HEO field file to a path the user picks.
    /// </summary>
    public static class HEOExporter
    {
        /// <summary>
        /// async void: the caller regains control at the first await and cannot await the export or
        /// catch its exceptions.
        /// </summary>
        public static async void Export(HEODracoSettings settings)
        {
            var target = Selection.activeObject as GameObject;
            if (target == null) return;
            var savePath = EditorUtility.SaveFilePanel("Save HEO", string.Empty, target.name + ".heo", "heo");
            if (string.IsNullOrEmpty(savePath)) return;
            var (status, _) = await HEOExporterInternal.Export(target, savePath, settings);
            EditorUtility.DisplayDialog("HEOExporter",
                TranslationDatabase.GetTranslation(status ? "Dialog_HEOExporter_Success" : "Dialog_HEOExporter_Error"),
                TranslationDatabase.GetTranslation("Dialog_HEOExporter_Close"));
            // Refresh lets Unity import a file saved under Assets.
            AssetDatabase.Refresh();
        }
    }
}
