/*
 * Draws the inspector for DespawnHeightSetting components and lets the user edit areaSize on one
 * component or on several selected at once. Nothing is drawn until the login check passes. When
 * the field changes, the value from the primary target is copied to every selected
 * DespawnHeightSetting, and each copy is recorded for undo and marked dirty.
 */
using System.Linq;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.Builder.Components;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(DespawnHeightSetting))]
    [CanEditMultipleObjects]
    public class DespawnHeightSettingEditor : CustomBaseEditor
    {

        protected override string ComponentTitle => TranslationDatabase.GetTranslation("DespawnHeightSetting_Title");
        protected override string HelpButtonURL_Path => "DalnevikCloudSettings/DespawnHeightSettings";
        protected override bool IsFooterButtonVisible => false;

        protected override void DrawCustomInspector()
        {
            // When no user is logged in, only the alert is drawn and the field stays hidden.
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }
            //Initialized
            DespawnHeightSetting setting = target as DespawnHeightSetting;

            EditorGUI.BeginChangeCheck();

            // Undo is recorded before the field is drawn so the edit it makes can be undone.
            Undo.RecordObject(setting, "Set value");

            setting.areaSize = EditorGUILayout.Vector2Field(TranslationDatabase.GetTranslation("HEODespawnHeight_AreaSize"), setting.areaSize);

            if (EditorGUI.EndChangeCheck())
            {
                EditorUtility.SetDirty(setting);
                // targets includes the primary object, so every selected component ends up with
                // the same areaSize.
                foreach (var s in targets.OfType<DespawnHeightSetting>())
                {
                    Undo.RecordObject(s, "Set value");
                    s.areaSize = setting.areaSize;
                    EditorUtility.SetDirty(s);
                }
            }
        }
    }

}
