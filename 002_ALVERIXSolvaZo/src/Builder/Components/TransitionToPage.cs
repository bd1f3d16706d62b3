/*
 * Edits an action that holds a page address typed into one full-width text field, with no picker
 * button. The url is stored exactly as typed, empty included, and is written to JSON together with
 * type.
 */
using System;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    [Action("TransitionToPage", ActionCategory = "Web")]
    public class TransitionToPage : IAction
    {
        public string url;

        public string type => "transitiontopage";

        [JsonIgnore] public int fieldLength => 1;

        int IAction.PropertyHeight => 40;

        public void ShowComponentLayout(Rect rect)
        {
            var titleRect = new Rect(rect.x, rect.y, rect.width, 20);
            var itemRect = new Rect(rect.x, rect.y + 20, rect.width, 18);

            EditorGUI.LabelField(titleRect, TranslationDatabase.GetTranslation("HEOActionLabel_TransitionToPage"));
            url = EditorGUI.TextField(itemRect, TranslationDatabase.GetTranslation("HEOAction_TransitionToPageURL"), url);
        }

        public void onUpdate(VersionInfo info)
        {
        }

        public IAction clone()
        {
            // url is the only state, so copying it is enough.
            var action = new TransitionToPage
            {
                url = this.url
            };
            return action;
        }
    }
}
