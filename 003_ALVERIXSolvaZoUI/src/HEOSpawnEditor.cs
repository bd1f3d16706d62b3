/*
 * Shows a read-only inspector for HEOSpawn behind the same login check. It prints the target
 * transform's world position and Euler rotation as comma-joined x, y, z values after translated
 * labels; only label fields are drawn, so nothing on the component is edited here.
 */
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(HEOSpawn))]
    public class HEOSpawnEditor : CustomBaseEditor
    {
        protected override string ComponentTitle => TranslationDatabase.GetTranslation("HEOSpawn_Title");
        protected override string HelpButtonURL_Path => $"VKCComponents/VKCSettingSpawn";
        protected override bool IsFooterButtonVisible => false;

        protected override void DrawCustomInspector()
        {
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }
            var _script = target as HEOSpawn;

            EditorGUI.BeginChangeCheck();
            // Values use the default float-to-string conversion, so a position of (1.5, 0, -2)
            // prints as "1.5,0,-2".
            EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOSpawn_WorldPosition") + ": " + _script.transform.position.x + "," + _script.transform.position.y + "," + _script.transform.position.z);
            EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOSpawn_WorldRotation") + ": " + _script.transform.eulerAngles.x + "," + _script.transform.eulerAngles.y + "," + _script.transform.eulerAngles.z);
            Undo.RecordObject(_script, "Set value");

            if (EditorGUI.EndChangeCheck())
            {
                EditorUtility.SetDirty(_script);
            }
        }
    }
}
