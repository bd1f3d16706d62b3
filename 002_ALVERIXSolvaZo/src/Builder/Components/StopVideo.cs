/*
 * Edits an action with no settings. The layout draws only the translated title, so there are zero
 * field rows and the height is 20 pixels.
 */
using System;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    [Action("StopVideo", ActionCategory = "Others")]
    public class StopVideo : IAction
    {
        public string type => "stopvideo";
        [JsonIgnore] public int fieldLength => 0;
        int IAction.PropertyHeight => 20;

        public IAction clone()
        {
            // There is no state to copy, so a new instance is a full clone.
            var action = new StopVideo();
            return action;
        }

        public void onUpdate(VersionInfo info)
        {
        }

        public void ShowComponentLayout(Rect rect)
        {
            var titleRect = new Rect(rect.x, rect.y, rect.width, 20);
            EditorGUI.LabelField(titleRect, TranslationDatabase.GetTranslation("HEOActionLabel_StopVideo"));
        }
    }
}
