/*
 * NotLoginAlert draws a translated warning help box, which the editors show instead of their
 * fields when not logged in.
 */
using ALVERIX.SolvaZo.Core;
using UnityEditor;

namespace ALVERIX.SolvaZo.UI
{
    public class HEOEditorCommon : UnityEditor.Editor
    {
        public static void NotLoginAlert()
        {
            EditorGUILayout.HelpBox(TranslationDatabase.GetTranslation("Editor_Common_NotLoginAlert"), MessageType.Warning);
        }
    }
}
