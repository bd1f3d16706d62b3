/*
 * Describes an action with no settings of its own: the editor shows one translated label in a
 * 20-pixel row, the JSON carries only the type string, and clone returns a fresh instance because
 * there is no state to copy.
 */
using Newtonsoft.Json;
using System;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    [Action("OpenMovieViewer", ActionCategory = "Window State")]
    public class OpenMovieViewer : IAction
    {
        public string type => "openmovieviewer";

        [JsonIgnore]
        public int fieldLength => 0;
        int IAction.PropertyHeight => 20;

        public IAction clone()
        {
            OpenMovieViewer m = new OpenMovieViewer();
            return m;
        }

        public void onUpdate(ALVERIX.SolvaZo.Core.VersionInfo info)
        {
        }

        public void ShowComponentLayout(Rect rect)
        {
            Rect r = new Rect(rect.x, rect.y, rect.width, 20);
            EditorGUI.LabelField(r, ALVERIX.SolvaZo.Core.TranslationDatabase.GetTranslation("HEOActionLabel_OpenMovieViewer"));
        }
    }
}
