/*
 * Draws the inspector for HEOClone: when the user is logged in, it shows one object field bound to
 * `_cloneSource` with a translated label, and applies the edit through serializedObject when the
 * field changes.
 */
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CanEditMultipleObjects]
    [CustomEditor(typeof(HEOClone))]
    public class HEOCloneEditor : CustomBaseEditor
    {
        protected override string ComponentTitle
        {
            get { return TranslationDatabase.GetTranslation("HEOClone_Title"); }
        }

        protected override string HelpButtonURL_Path
        {
            get { return "VKCComponents/VKCItemClone"; }
        }

        protected override bool IsFooterButtonVisible
        {
            get { return false; }
        }

        protected override void DrawCustomInspector()
        {
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }

            using (var scope = new EditorGUI.ChangeCheckScope())
            {
                var script = serializedObject.FindProperty("_cloneSource");
                string label = TranslationDatabase.GetTranslation("HEOClone_Label");
                EditorGUILayout.ObjectField(script, new GUIContent(label));
                // The scope covers only the object field, so it reports a change only when a new
                // clone source is picked.
                if (scope.changed)
                {
                    serializedObject.ApplyModifiedProperties();
                }
            }
        }
    }
}
