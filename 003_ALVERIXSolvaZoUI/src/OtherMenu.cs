/*
 * Adds SolvaZo menu entries that export motion or a field for the selection. Motion export calls
 * HEMExporter directly. Field export first opens a Draco settings window and exports only when
 * that window invokes the callback with its settings.
 */
using HEOExporter.HEO;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.FileManagement;
using ALVERIX.SolvaZo.Utilities;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI {
    class OtherMenu : UnityEditor.Editor {
        #region Motion
        [LocalizedMenuItem("SolvaZo/", "ExportMotion_Title", "", false, 70)]
        public static bool exportValidateMotion() {
            // Returns true only when the active selection is a GameObject; a null selection or any
            // other asset type yields false.
            return Selection.activeObject != null && Selection.activeObject is GameObject;
        }

        [LocalizedMenuItem("SolvaZo/", "ExportMotion_Title", "", false, 70)]
        public static void exportMotion() {
            HEMExporter.Export(true);
        }
        #endregion

        #region Field
        [LocalizedMenuItem("SolvaZo/", "ExportField_Title", "", false, 71)]
        public static bool exportValidateField() {
            return Selection.activeObject != null && Selection.activeObject is GameObject;
        }

        [LocalizedMenuItem("SolvaZo/", "ExportField_Title", "", false, 71)]
        public static void exportField() {
            DracoSettingWindow
                .Open()
                .SetCallback(OnExported);
        }

        private static void OnExported(HEODracoSettings settings) {
            FileManagement.HEOExporter.Export(settings);
        }

        #endregion
          
    }
}
