/*
 * Editor-side model of an "ifneqret" action storing a name and an integer. ShowComponentLayout
 * writes whatever the two fields return back into name and nvalue on every draw, and clone
 * duplicates them into a new instance with an empty source.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Action("IfNotEqual", ActionCategory = "Operation")]
    [Serializable]
    public class IfNotEqual : IAction
    {
        public string name;
        public int nvalue;

        [JsonIgnore]
        public List<IAction> source = new List<IAction>();

        public string type => "ifneqret";

        /// <summary>
        /// Two, matching the serialized data fields name and nvalue; JsonIgnore keeps the count
        /// itself out of the JSON.
        /// </summary>
        [JsonIgnore]
        public int fieldLength => 2;

        int IAction.PropertyHeight => 60;

        public void ShowComponentLayout(Rect rect)
        {
            // Lookups give -1 when nothing matches, e.g. for an empty source.
            var s0 = source.FindIndex(action => action == this);
            var s1 = source.FindIndex(action => action.type == "setvar");

            Rect left = new Rect(rect.x, rect.y, rect.width, 20);
            Rect r0 = new Rect(rect.x, rect.y + 20, rect.width, 18);
            Rect r1 = new Rect(rect.x, rect.y + 40, rect.width, 18);

            EditorGUI.LabelField(left, TranslationDatabase.GetTranslation("HEOActionLabel_IfNotEqual"));
            name = EditorGUI.TextField(r0, TranslationDatabase.GetTranslation("HEOAction_NameA"), name);
            nvalue = EditorGUI.IntField(r1, TranslationDatabase.GetTranslation("HEOAction_ValueB"), nvalue);
        }

        public void onUpdate(VersionInfo info)
        {
        }

        public IAction clone()
        {
            var clone = new IfNotEqual() {
                name = name,
                nvalue = nvalue
            };
            return clone;
        }
    }
}
