/*
 * Holds a named list of string key/value pairs and draws them in the Unity editor as a label row
 * with one text field per pair under it. It has two drawing paths: one edits this instance's own
 * fields, and one edits a SerializedProperty that points at a stored copy. Both paths lay out
 * 20-unit rows from rect.y, so PropertyHeight covers the label plus every pair. Only type and
 * itemname are left for JSON output, because dict and the height carry JsonIgnore. SetFilePath has
 * an empty body.
 */
using System;
using System.Collections.Generic;
using ALVERIX.SolvaZo.Builder.Components;
using UnityEditor;
using UnityEngine;
using Newtonsoft.Json;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [System.Serializable]
    public class ActivityOverrides: IOverRides, IExportable
    {
        public string type = "property";
        public string itemname = "";
        [JsonIgnore]
        public List<SerializableKeyValuePair> dict = new List<SerializableKeyValuePair>();

        [JsonIgnore]
        public int PropertyHeight => dict == null ? 20 : (dict.Count + 1) * 20;

        public void SetFilePath(bool isUpload)
        {
        }

        void IOverRides.DorwLayout(Rect rect, int index, bool isActive, bool isFocused, IOverRides content)
        {
            var Row0 = new Rect(rect.x, rect.y, rect.width, 20);
            EditorGUI.LabelField(Row0, itemname);
            using (new EditorGUI.IndentLevelScope())
            {
                for (var i = 0; i < dict.Count; i++)
                {
                    var pair = dict[i];
                    // Row i sits one row below the previous one: i = 0 starts at rect.y + 20, just
                    // under the label.
                    var Row = new Rect(rect.x, rect.y + Row0.height * (i + 1), rect.width, 20);
                    // SerializableKeyValuePair is a class, so assigning pair.Value changes the
                    // element held in dict itself.
                    pair.Value = EditorGUI.TextField(Row, pair.Key, pair.Value);
                }
            }
        }

        public void DrowLayoutSerializedObject(SerializedProperty prop, Rect rect, bool isActive, bool isFocused, IOverRides content)
        {
            var Row0 = new Rect(rect.x, rect.y, rect.width, 20);
            // nameof keeps the property lookup tied to the field name if the field is renamed.
            EditorGUI.LabelField(Row0, prop.FindPropertyRelative(nameof(itemname)).stringValue);

            using (new EditorGUI.IndentLevelScope())
            {
                var dictProperty = prop.FindPropertyRelative(nameof(dict));
                for (var i = 0; i < dictProperty.arraySize; i++)
                {
                    var pairProperty = dictProperty.GetArrayElementAtIndex(i);
                    // These strings must match the field names of SerializableKeyValuePair, or
                    // FindPropertyRelative finds nothing.
                    var keyProperty = pairProperty.FindPropertyRelative("Key");
                    var valueProperty = pairProperty.FindPropertyRelative("Value");
                    var Row = new Rect(rect.x, rect.y + Row0.height * (i + 1), rect.width, 20);
                    valueProperty.stringValue = EditorGUI.TextField(Row, keyProperty.stringValue, valueProperty.stringValue);
                }
            }
        }
    }

    /// <summary>
    /// A plain serializable class, so that the list can be stored by Unity and reached element by
    /// element through SerializedProperty.
    /// </summary>
    [System.Serializable]
    public class SerializableKeyValuePair
    {
        public string Key;
        public string Value;
    }
}
