/*
 * Replaces the default inspector for HEOScriptObject with a single editable field bound to its
 * serialized "Text" property.
 */
using ALVERIX.SolvaZo.FileManagement;
using UnityEditor;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(HEOScriptObject))]
    public class HEOScriptObjectEditor : UnityEditor.Editor
    {
        public override void OnInspectorGUI()
        {
            serializedObject.Update();
            EditorGUILayout.PropertyField(serializedObject.FindProperty("Text"));
            serializedObject.ApplyModifiedProperties();
        }
    }
}
