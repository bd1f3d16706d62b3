/*
 * Draws a title-only inspector for HEOMeshCollider that shows a login alert when there is no login
 * and draws no fields otherwise.
 */
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(heliodor.HEOMeshCollider))]
    class HEOMeshColliderEditor : CustomBaseEditor
    {
        protected override string ComponentTitle => TranslationDatabase.GetTranslation("HEOMeshCollider_Title");
        protected override string HelpButtonURL_Path => "VKCComponents/VKCNodeMeshCollider";
        protected override bool IsFooterButtonVisible => false;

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
