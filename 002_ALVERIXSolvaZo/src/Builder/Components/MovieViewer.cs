/*
 * Three parameterless window-state actions whose type strings are "movieviewer_fullscreen_off",
 * "movieviewer_fullscreen_on" and "movieviewer_fullscreen_toggle". Each has no data, so
 * fieldLength is 0, the layout is a single translated heading 20 pixels high, onUpdate does
 * nothing and clone simply returns a new instance.
 */
using System;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Action("MovieViewerFullScreenOff", ActionCategory = "Window State")]
    [Serializable]
    class MovieViewerFullScreenOff : IAction
    {
        public string type => "movieviewer_fullscreen_off";

        [JsonIgnore]
        public int fieldLength => 0;

        int IAction.PropertyHeight => 20;

        public IAction clone()
        {
            // With no fields there is nothing to copy, and a new instance is equivalent.
            return new MovieViewerFullScreenOff();
        }

        public void onUpdate(VersionInfo info)
        {
        }

        public void ShowComponentLayout(Rect rect)
        {
            Rect left = new Rect(rect.x, rect.y, rect.width, 20);

            EditorGUI.LabelField(left, TranslationDatabase.GetTranslation("HEOActionLabel_MovieViewerFullScreenOff"));
        }
    }

    /// <summary>
    /// Same shape as MovieViewerFullScreenOff; only the Action name, type string and heading key
    /// differ.
    /// </summary>
    [Action("MovieViewerFullScreenOn", ActionCategory = "Window State")]
    [Serializable]
    class MovieViewerFullScreenOn : IAction
    {
        public string type => "movieviewer_fullscreen_on";

        [JsonIgnore]
        public int fieldLength => 0;

        int IAction.PropertyHeight => 20;

        public IAction clone()
        {
            return new MovieViewerFullScreenOn();
        }

        public void onUpdate(VersionInfo info)
        {
        }

        public void ShowComponentLayout(Rect rect)
        {
            Rect left = new Rect(rect.x, rect.y, rect.width, 20);

            EditorGUI.LabelField(left, TranslationDatabase.GetTranslation("HEOActionLabel_MovieViewerFullScreenOn"));
        }
    }

    /// <summary>
    /// Same shape again, with the "toggle" type string and heading.
    /// </summary>
    [Action("MovieViewerFullScreenToggle", ActionCategory = "Window State")]
    [Serializable]
    class MovieViewerFullScreenToggle : IAction
    {
        public string type => "movieviewer_fullscreen_toggle";

        [JsonIgnore]
        public int fieldLength => 0;

        int IAction.PropertyHeight => 20;

        public IAction clone()
        {
            return new MovieViewerFullScreenToggle();
        }

        public void onUpdate(VersionInfo info)
        {
        }

        public void ShowComponentLayout(Rect rect)
        {
            Rect left = new Rect(rect.x, rect.y, rect.width, 20);

            EditorGUI.LabelField(left, TranslationDatabase.GetTranslation("HEOActionLabel_MovieViewerFullScreenToggle"));
        }
    }
}
