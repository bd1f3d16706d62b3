/*
 * Editor-side action that edits a named tag block with a growing list of string parameters,
 * written to JSON under "gtag" with its name and "params". ShowComponentLayout draws a heading,
 * the name field, one text field per parameter and an Add/Delete button row. It then stores the
 * row count in _fieldLength, which PropertyHeight turns into pixels. gTagBlock has to be assigned
 * before drawing or cloning, because both read it directly.
 */
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [System.Serializable]
    public class GTag : IAction
    {
        [JsonIgnore]
        public string type { get => "GTag"; }

        [JsonIgnore]
        private int _fieldLength;

        [JsonIgnore]
        public int fieldLength
        {
            get { return _fieldLength; }
            set { _fieldLength = value; }
        }

        /// <summary>
        /// After a draw, _fieldLength is params.Count + 2, so the height covers Count + 3 rows;
        /// with 2 parameters it is 4, giving 100 pixels for rows at offsets 0, 20, 40, 60 and 80.
        /// Before the first draw it is 0, and only one row is reserved.
        /// </summary>
        int IAction.PropertyHeight { get => (_fieldLength + 1) * 20; }

        [JsonProperty("gtag")]
        public GTagBlock gTagBlock;

        [System.Serializable]
        public class GTagBlock
        {
            public string name;

            [JsonProperty("params")]
            public List<string> @params = new List<string>();
        }

        public void ShowComponentLayout(Rect rect)
        {
            Rect labelRect = new Rect(rect.x, rect.y, rect.width, 20);
            Rect eventNameRect = new Rect(rect.x, rect.y + 20, rect.width, 18);

            EditorGUI.LabelField(labelRect, TranslationDatabase.GetTranslation("HEOActionLabel_GTag"));
            gTagBlock.name = EditorGUI.TextField(eventNameRect, TranslationDatabase.GetTranslation("HEOAction_Name"), gTagBlock.name);

            for (int i = 0; i < gTagBlock.@params.Count; ++i)
            {
                Rect placeholderNameRect = new Rect(rect.x, rect.y + 20 * (i + 2), rect.width, 18);
                gTagBlock.@params[i] = EditorGUI.TextField(placeholderNameRect, TranslationDatabase.GetTranslation("HEOAction_Params") + "[" + i + "]", gTagBlock.@params[i]);
            }
            // This is counted before the buttons run, so a click that adds or removes a parameter
            // changes the height only on the next draw.
            _fieldLength = gTagBlock.@params.Count + 2;

            Rect addRect = new Rect(rect.x, rect.y + 20 * (gTagBlock.@params.Count + 2), rect.width / 2, 18);
            Rect removeRect = new Rect(rect.x + rect.width / 2, rect.y + 20 * (gTagBlock.@params.Count + 2), rect.width / 2, 18);
            using (var horizontalScope = new EditorGUILayout.HorizontalScope())
            {

                if (GUI.Button(addRect, TranslationDatabase.GetTranslation("HEOAction_Add")))
                {
                    gTagBlock.@params.Add("");
                }

                // Delete is disabled on an empty list, so RemoveAt never gets index -1.
                using (var disabledGroupScope = new EditorGUI.DisabledGroupScope(gTagBlock.@params.Count < 1))
                {
                    if (GUI.Button(removeRect, TranslationDatabase.GetTranslation("HEOAction_Delete")))
                    {
                        gTagBlock.@params.RemoveAt(gTagBlock.@params.Count - 1);
                    }
                }
            }
        }

        public void onUpdate(VersionInfo info)
        {
        }

        public IAction clone()
        {
            GTag clone = new GTag();
            // The clone gets its own block and parameter list, so editing it leaves this one as is.
            clone.gTagBlock = new GTagBlock { name = gTagBlock.name, @params = new List<string>(gTagBlock.@params) };
            return clone;
        }
    }
}
