/*
 * Shows an inspector for HEOObjectType components, but only after the login check passes. It
 * offers one localized popup with two choices, bound to the serialized "objectType" enum. OnEnable
 * caches the property and the labels, and DrawCustomInspector writes the chosen index back,
 * applying only when the popup changed.
 */
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using heliodor;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(HEOObjectType))]
    [CanEditMultipleObjects]
    public class HEOObjectTypeEditor : CustomBaseEditor
    {
        private string[] _options;
        private SerializedProperty _objectType;

        protected override string ComponentTitle
        {
            get
            {
                return TranslationDatabase.GetTranslation("HEOObjectType_Title");
            }
        }

        protected override string HelpButtonURL_Path => "VKCComponents/VKCNodeReflectionProbeType";

        protected override bool IsFooterButtonVisible => false;


        private void OnEnable()
        {
            _objectType = serializedObject.FindProperty("objectType");
            // The popup index is written straight into enumValueIndex, so option 0 labels enum
            // value 0 and option 1 labels value 1; the order here must follow the enum's order.
            _options = new string[2]
            {
                TranslationDatabase.GetTranslation("HEOObjectType_Static"),
                TranslationDatabase.GetTranslation("HEOObjectType_Dynamic")
            };
        }

        protected override void DrawCustomInspector()
        {
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }

            EditorGUI.BeginChangeCheck();
            _objectType.enumValueIndex = EditorGUILayout.Popup(TranslationDatabase.GetTranslation("HEOObjectType"), _objectType.enumValueIndex, _options);

            if (EditorGUI.EndChangeCheck())
            {
                serializedObject.ApplyModifiedProperties();
            }
        }
    }
}
