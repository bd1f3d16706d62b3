/*
 * Holds the URL for an action that opens a web page. ShowComponentLayout draws a translated label
 * and, 20 pixels below it, a text field whose edits go straight back into url, which clone copies
 * and which is serialized with the type string.
 */
using Newtonsoft.Json;
using System;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    [Action("OpenWeb", ActionCategory = "Web")]
    public class OpenWeb : IAction
    {
        public string url;

        public string type => "openweb";

        [JsonIgnore]
        public int fieldLength => 1;

        /// <summary>
        /// Covers the 20-pixel label row plus the 18-pixel field.
        /// </summary>
        int IAction.PropertyHeight => 40;

        public void ShowComponentLayout(Rect rect)
        {
            Rect r = new Rect(rect.x, rect.y, rect.width, 20);
            Rect r2 = new Rect(rect.x, rect.y + 20, rect.width, 18);
            
            EditorGUI.LabelField(r, ALVERIX.SolvaZo.Core.TranslationDatabase.GetTranslation("HEOActionLabel_OpenWeb"));
            url = EditorGUI.TextField(r2, ALVERIX.SolvaZo.Core.TranslationDatabase.GetTranslation("HEOAction_OpenWebURL"), url);
        }
        public void onUpdate(ALVERIX.SolvaZo.Core.VersionInfo info)
        {
        }

        public IAction clone()
        {
            OpenWeb r = new OpenWeb()
            {
                url = url,
            };

            return r;
        }
    }
}
