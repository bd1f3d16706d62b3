/*
 * Editor action holding a single time value. The Action attribute tags it WhiteOut in the Fade
 * category, and it serializes with type whiteout. ShowComponentLayout writes the edited value
 * straight back into time, and clone returns an independent copy.
 */
using System;
using UnityEditor;
using UnityEngine;
using Newtonsoft.Json;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    [ALVERIX.SolvaZo.Builder.Components.Action("WhiteOut", ActionCategory = "Fade")]
    public class WhiteOut: IAction
    {
        public string type { get => "whiteout"; }
        public float time;
        [JsonIgnore] public int fieldLength { get => 1; }

        /// <summary>
        /// 40 pixels covers the 20-pixel label row and the 18-pixel float field beneath it, with 2
        /// left over.
        /// </summary>
        int IAction.PropertyHeight => 40;

        public void ShowComponentLayout(Rect rect)
        {
            Rect labelRect = new Rect(rect.x, rect.y, rect.width, 20f);
            Rect fieldRect = new Rect(rect.x, rect.y + 20f, rect.width, 18f);
            EditorGUI.LabelField(labelRect, TranslationDatabase.GetTranslation("HEOActionLabel_WhiteOut"));
            time = EditorGUI.FloatField(fieldRect, TranslationDatabase.GetTranslation("HEOAction_Time"), time);
        }

        public void onUpdate(VersionInfo info)
        {
            
        }

        public IAction clone()
        {
            var action = new WhiteOut
            {
                time = this.time
            };
            return action;
        }
    }
}
