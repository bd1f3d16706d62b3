/*
 * Draws an inspector field marked with OverrideFieldAttribute as a checkbox followed by an editor
 * for the wrapped value, which is greyed out while the checkbox is off. The marked field needs
 * child fields named doOverride (a bool) and value.
 */
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
    public class OverrideFieldAttribute : PropertyAttribute
    {
        public OverrideFieldAttribute() { }
    }

    [CustomPropertyDrawer(typeof(OverrideFieldAttribute))]
    public class OverrideFieldPropertyDrawer : PropertyDrawer
    {
        public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
        {
            SerializedProperty doOverride = property.FindPropertyRelative("doOverride");
            SerializedProperty value = property.FindPropertyRelative("value");

            // The checkbox takes the left 20 pixels. The value editor fills the rest and is
            // labelled with the outer field's display name.
            Rect togglePosition = position;
            togglePosition.width = 20f;

            Rect propertyPosition = position;
            propertyPosition.xMin = togglePosition.xMax;

            EditorGUI.PropertyField(togglePosition, doOverride, GUIContent.none);
            EditorGUI.BeginDisabledGroup(!doOverride.boolValue);
            EditorGUI.PropertyField(propertyPosition, value, new GUIContent(property.displayName));
            EditorGUI.EndDisabledGroup();
        }
    }
}
