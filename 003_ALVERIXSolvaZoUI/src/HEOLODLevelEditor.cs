/*
 * Draws the inspector for HEOLODLevel components as a single popup for the export LOD level.
 * Access is gated by a login check. The chosen level is copied to every selected component when it
 * changes.
 */
using System.Linq;
using ALVERIX.SolvaZo.Core;
using UnityEditor;

namespace ALVERIX.SolvaZo.UI
{
    [CanEditMultipleObjects, CustomEditor(typeof(heliodor.HEOLODLevel))]
    public class HEOLODLevelEditor : CustomBaseEditor
    {
        protected override string ComponentTitle => TranslationDatabase.GetTranslation("HEOLODLevel_Title");
        protected override string HelpButtonURL_Path => "VKCComponents/VKCNodeLODLevel";
        protected override bool IsFooterButtonVisible => false;

        protected override void DrawCustomInspector()
        {
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }
            var script = (target as heliodor.HEOLODLevel)!;

            EditorGUI.BeginChangeCheck();

            // The index is cast straight to the LODLevel enum, so these ten labels have to follow
            // its order. Indices 0 to 7 are single levels, 8 is ALL and 9 is NONE.
            var exportLODForDropDown = new[]
            {
                TranslationDatabase.GetTranslation("HEOLODLevel_LOD0"),
                TranslationDatabase.GetTranslation("HEOLODLevel_LOD1"),
                TranslationDatabase.GetTranslation("HEOLODLevel_LOD2"),
                TranslationDatabase.GetTranslation("HEOLODLevel_LOD3"),
                TranslationDatabase.GetTranslation("HEOLODLevel_LOD4"),
                TranslationDatabase.GetTranslation("HEOLODLevel_LOD5"),
                TranslationDatabase.GetTranslation("HEOLODLevel_LOD6"),
                TranslationDatabase.GetTranslation("HEOLODLevel_LOD7"),
                TranslationDatabase.GetTranslation("HEOLODLevel_ALL"),
                TranslationDatabase.GetTranslation("HEOLODLevel_NONE"),
            };
            int current = (int)script.ExportLODLevel;
            current = EditorGUILayout.Popup(TranslationDatabase.GetTranslation("HEOLODLevel"), current, exportLODForDropDown);
            // The undo state is recorded before the value is assigned, so it holds the
            // previous level.
            Undo.RecordObjects(targets, "Set value");
            script.ExportLODLevel = (HEOExporter.HEOComponent.LODLevel)current;
            if (EditorGUI.EndChangeCheck())
            {
                EditorUtility.SetDirty(script);
                // The new level is written to each selected component, but only the primary target
                // is marked dirty here.
                foreach (var heoLODLevel in targets.OfType<heliodor.HEOLODLevel>())
                {
                    heoLODLevel.ExportLODLevel = script.ExportLODLevel;
                }
            }
        }
    }
}
