/*
 * Draws the inspector for the obsolete HEODespawnHeight. When the user is logged in, it edits
 * areaSize directly on the primary target with a Vector2 field, records Undo for that target, and
 * copies the new value to every selected object.
 */
using System.Linq;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;

namespace ALVERIX.SolvaZo.UI
{
    [CanEditMultipleObjects]
    [CustomEditor(typeof(HEODespawnHeight))]
    [System.Obsolete()]
    public class HEODespawnHeightEditor : CustomBaseEditor
    {
        protected override string ComponentTitle
        {
            get { return TranslationDatabase.GetTranslation("HEODespawnHeight_Title"); }
        }

        protected override string HelpButtonURL_Path
        {
            get { return "VKCComponents/HEODespawnHeight"; }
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

            var tagName = target as HEODespawnHeight;
            // Undo is recorded only for the primary target, before its field is written.
            Undo.RecordObject(tagName, "Set value");
            EditorGUI.BeginChangeCheck();
            {
                tagName.areaSize = EditorGUILayout.Vector2Field(
                    TranslationDatabase.GetTranslation("HEODespawnHeight_AreaSize"),
                    tagName.areaSize);
            }
            if (EditorGUI.EndChangeCheck())
            {
                // Only the primary target is marked dirty; the loop below only assigns values.
                EditorUtility.SetDirty(tagName);
                // Mutipul Edit
                foreach (var item in targets.OfType<HEODespawnHeight>())
                {
                    // The loop includes the primary target, which already holds this value.
                    item.areaSize = tagName.areaSize;
                }
            }
        }
    }
}
