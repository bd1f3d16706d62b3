/*
 * Edits an action holding one number, time, entered through a float field below the title. Any
 * float is accepted, including zero and negative values, and time is written to JSON along with
 * type.
 */
using System;
using ALVERIX.SolvaZo.Builder.Model;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    [Action("Wait", ActionCategory = "Basics")]
    public class Wait : IAction
    {
        public float time;

        public string type => "wait";

        [JsonIgnore] public int fieldLength => 1;
        int IAction.PropertyHeight => 40;

        public void ShowComponentLayout(Rect rect)
        {
            var titleRect = new Rect(rect.x, rect.y, rect.width, 20);
            var itemRect = new Rect(rect.x, rect.y + 20, rect.width, 18);

            EditorGUI.LabelField(titleRect, TranslationDatabase.GetTranslation("HEOActionLabel_Wait"));
            time = EditorGUI.FloatField(itemRect, TranslationDatabase.GetTranslation("HEOAction_Time"), time);
        }

        public void onUpdate(VersionInfo info)
        {
        }

        public IAction clone()
        {
            // time is the only state, so the copy matches the original.
            var action = new Wait
            {
                time = this.time
            };
            return action;
        }
    }
}
