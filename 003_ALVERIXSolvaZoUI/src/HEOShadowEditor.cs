/*
 * Edits a HEOShadow's caster and receiver flags for one or more selected objects, draws them only
 * after LoginManager reports a login, and copies them onto each object's Renderer. A change to
 * either toggle is applied first, and then UpdateRenderer reads the applied values back from every
 * selected component.
 */
using System.Linq;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;

namespace ALVERIX.SolvaZo.UI
{
    [CanEditMultipleObjects]
    [CustomEditor(typeof(heliodor.HEOShadow))]
    public class HEOShadowEditor : CustomBaseEditor
    {
        protected override string ComponentTitle => TranslationDatabase.GetTranslation("HEOShadow_Title");
        protected override string HelpButtonURL_Path => "VKCComponents/VKCNodeShadow";
        protected override bool IsFooterButtonVisible => false;
        protected override void DrawCustomInspector()
        {
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }

            using (var changeCheck = new EditorGUI.ChangeCheckScope())
            {
                serializedObject.Update();
                EditorGUILayout.PropertyField(serializedObject.FindProperty("IsShadowCaster"),
                                              new GUIContent(TranslationDatabase.GetTranslation("HEOShadow_ShadowCaster")));
                EditorGUILayout.PropertyField(serializedObject.FindProperty("IsShadowReceiver"),
                                              new GUIContent(TranslationDatabase.GetTranslation("HEOShadow_ShadowReceiver")));
                if (changeCheck.changed)
                {
                    // This must run before UpdateRenderer, which reads the component fields rather
                    // than the serialized properties; otherwise the renderers would get the old
                    // values.
                    serializedObject.ApplyModifiedProperties();
                    UpdateRenderer();
                }
            }
        }

        private void UpdateRenderer()
        {
            // Covers every selected object, not only the one shown, since multi-object editing is
            // enabled.
            var targets = base.targets.OfType<heliodor.HEOShadow>();
            foreach (var item in targets)
            {
                // Objects without a Renderer keep their flags, but nothing is copied to a
                // renderer.
                if (item.TryGetComponent<Renderer>(out var renderer))
                {
                    // The caster flag maps only to On or Off, so any other casting mode set
                    // earlier on the renderer is overwritten.
                    renderer.shadowCastingMode = item.IsShadowCaster ? ShadowCastingMode.On : ShadowCastingMode.Off;
                    renderer.receiveShadows = item.IsShadowReceiver;
                }
            }
        }
    }
}
