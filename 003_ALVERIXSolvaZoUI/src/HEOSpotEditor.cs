/*
 * Draws the HEOSpot inspector, with multi-object editing, once the login check passes. The show
 * field and an info box are always visible, while autoloading, clickable, photo-mode and priority
 * sit under a foldout whose open state is the component's serialized _isAdvancedFoldout field, so
 * it is stored with the object. Every edit, including toggling that foldout, goes through the
 * serialized object and is applied at the end only when the change check saw something.
 */
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CanEditMultipleObjects]
    [CustomEditor(typeof(HEOSpot))]
    public class HEOSpotEditor : CustomBaseEditor
    {
        protected override string ComponentTitle => TranslationDatabase.GetTranslation("HEOSpot_Title");
        protected override string HelpButtonURL_Path => $"VKCComponents/VKCItemSpot";
        protected override bool IsCloneButtonVisible => true;

        protected override void DrawCustomInspector()
        {
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }

            using var check = new EditorGUI.ChangeCheckScope();
            serializedObject.Update();

            var spotProperty = serializedObject.FindProperty("_spot");

            EditorGUILayout.PropertyField(spotProperty.FindPropertyRelative("show"),
                new GUIContent(TranslationDatabase.GetTranslation("HEOItem_Show")));
            
            EditorGUILayout.HelpBox(TranslationDatabase.GetTranslation("HEOSpot_InfoBox"), MessageType.Info);
            
            var advancedFold = serializedObject.FindProperty("_isAdvancedFoldout");
            // Writing the foldout result into the serialized property is itself a change, so the
            // apply below stores the open state too.
            advancedFold.boolValue = EditorGUILayout.Foldout(advancedFold.boolValue, TranslationDatabase.GetTranslation("HEOTextPlane_Advanced"));
            if (advancedFold.boolValue)
            {
                using (new EditorGUI.IndentLevelScope())
                {
                    VKCEditorUIHelper.DrawPropertyRelative(spotProperty, "autoloading", "HEOObject_AutoLoading");
                    VKCEditorUIHelper.DrawPropertyRelative(spotProperty, "clickable", "HEOObject_Clickable");
                    VKCEditorUIHelper.DrawPropertyRelative(spotProperty, "showphotomode", "HEOItem_ShowPhotoMode");

                    // Priority is held at 0 or more; int.MaxValue as the upper bound leaves it
                    // otherwise open.
                    VKCEditorUIHelper.DrawLimitedIntProperty(serializedObject, "_Priority", "HEOItem_Priority",
                        min: 0, max: int.MaxValue);
                }
            }

            if (check.changed)
            {
                serializedObject.ApplyModifiedProperties();
            }
        }
    }
}
