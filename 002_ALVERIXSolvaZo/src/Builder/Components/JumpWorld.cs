/*
 * Editor-side model of a "jumpworld" action with a single name, edited in one text field under a
 * heading and copied as-is by clone.
 */
using System;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    public class JumpWorld : IAction
    {
        public string name;

        public string type => "jumpworld";

        [JsonIgnore]
        public int fieldLength => 1;

        /// <summary>
        /// 40 pixels: the heading row and the name row at y + 20, which spans the full width since
        /// there is no Select button.
        /// </summary>
        int IAction.PropertyHeight => 40;

        public void ShowComponentLayout(Rect rect)
        {
            Rect left = new Rect(rect.x, rect.y, rect.width, 20);
            Rect r0 = new Rect(rect.x, rect.y + 20, rect.width, 18);

            EditorGUI.LabelField(left, TranslationDatabase.GetTranslation("HEOActionLabel_JumpWorld"));
            name = EditorGUI.TextField(r0, TranslationDatabase.GetTranslation("HEOAction_Name"), name);
        }

        public void onUpdate(VersionInfo info)
        {
        }

        public IAction clone()
        {
            var clone = new JumpWorld() {
                name = name
            };
            return clone;
        }
    }
}
