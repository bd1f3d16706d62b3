/*
 * Shows an inspector for HEOPointLight components once the login check passes. Through serialized
 * properties it covers show, color, optional per-channel enhancement values and range, applying
 * them only when a control changed. OnEnable counts the HEOPointLight objects found, and when
 * there are more than four, a warning help box appears under the fields.
 */
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEngine;
using UnityEditor;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(HEOPointLight))]
    [CanEditMultipleObjects]
    public class HEOPointLightEditor : CustomBaseEditor
    {
        private bool _showHelpBox;

        protected override string HelpButtonURL_Path => "VKCComponents/VKCItemPointLight";

        protected override string ComponentTitle
        {
            get
            {
                return TranslationDatabase.GetTranslation("HEOPointLight_Title");
            }
        }


        private void OnEnable()
        {
            // Counted once per OnEnable, so adding or removing lights while the inspector stays
            // open doesn't change the warning. With five lights, 5 > 4 turns the warning on; with
            // exactly four it stays off.
            var lights = FindObjectsByType<HEOPointLight>(FindObjectsSortMode.None);
            _showHelpBox = lights.Length > 4;
        }

        protected override void DrawCustomInspector()
        {

            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }

            using (var changed = new EditorGUI.ChangeCheckScope())
            {
                // _color is top-level, while range and show sit under _pointLight. If _pointLight
                // isn't found, none of these fields are drawn and only the help box can appear.
                var colorProp = serializedObject.FindProperty("_color");
                var heoLightProp = serializedObject.FindProperty("_pointLight");
                if (heoLightProp != null)
                {
                    var rangeProp = heoLightProp.FindPropertyRelative("range");
                    var showProp = heoLightProp.FindPropertyRelative("show");
                    


                    showProp.boolValue = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOTextPlane_Show"), showProp.boolValue);
                    colorProp.colorValue = EditorGUILayout.ColorField(TranslationDatabase.GetTranslation("HEOPointLight_Color"), colorProp.colorValue);
                    // Drawn between color and range, so the enhancement block appears directly
                    // under the color field.
                    DrawEnhanceColor();
                    rangeProp.floatValue = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOPointLight_Range"), rangeProp.floatValue);
                }

                if (_showHelpBox)
                {
                    EditorGUILayout.HelpBox(TranslationDatabase.GetTranslation("HEOPointLight_HelpBox"), MessageType.Warning);
                }
                
                if (changed.changed)
                {
                    serializedObject.ApplyModifiedProperties();
                }
            }
        }

        private void DrawEnhanceColor()
        {
            // The red, green and blue values are drawn only while _shouldEnhance is on. Turning it
            // off hides them but leaves their stored values as they were.
            var shouldEnhanceProperty = serializedObject.FindProperty("_shouldEnhance");
            shouldEnhanceProperty.boolValue = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOPointLight_ColorEnhancer"), shouldEnhanceProperty.boolValue);

            if (shouldEnhanceProperty.boolValue)
            {
                EditorGUI.indentLevel++;
                var enhanceRedProperty = serializedObject.FindProperty("_enhanceRed");
                enhanceRedProperty.floatValue = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOPointLight_ColorEnhancer_Red"), enhanceRedProperty.floatValue);

                var enhanceGreenProperty = serializedObject.FindProperty("_enhanceGreen");
                enhanceGreenProperty.floatValue = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOPointLight_ColorEnhancer_Green"), enhanceGreenProperty.floatValue);

                var enhanceBlueProperty = serializedObject.FindProperty("_enhanceBlue");
                enhanceBlueProperty.floatValue = EditorGUILayout.FloatField(TranslationDatabase.GetTranslation("HEOPointLight_ColorEnhancer_Blue"), enhanceBlueProperty.floatValue);

                EditorGUI.indentLevel--;
            }
        }
    }
}
