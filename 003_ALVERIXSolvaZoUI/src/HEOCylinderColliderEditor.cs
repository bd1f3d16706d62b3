/*
 * Draws the inspector for HEOCylinderCollider. It gives the base editor a title, a help path and a
 * false footer flag, and its own drawing only shows the login warning when the user is not logged
 * in.
 */
using heliodor;
using ALVERIX.SolvaZo.Core;
using UnityEditor;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(HEOCylinderCollider))]
    [CanEditMultipleObjects]
    internal class HEOCylinderColliderEditor : CustomBaseEditor
    {
        protected override string ComponentTitle
        {
            get { return TranslationDatabase.GetTranslation("HEOCylinderCollider_Title"); }
        }

        protected override string HelpButtonURL_Path
        {
            get { return "VKCComponents/VKCNodeCylinderCollider"; }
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
        }
    }
}
