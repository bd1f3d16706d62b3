/*
 * Editor-side fade-out action that keeps one number, time, and serializes with the type key
 * "fadeout". ShowComponentLayout draws a translated heading row and a float field that edits time
 * in place. clone copies that value into a fresh instance.
 */
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [System.Serializable]
    [Action("FadeOut", ActionCategory = "Fade")]
    public class FadeOut : IAction
    {
        public string type { get => "fadeout"; }

        [JsonIgnore]
        public int fieldLength { get => 1; }
        /// <summary>
        /// Two 20-pixel rows: the heading and the time field.
        /// </summary>
        int IAction.PropertyHeight { get => 20 * 2; }
        public float time;

        public void ShowComponentLayout(Rect rect)
        {
            Rect labelRect = new Rect(rect.x, rect.y, rect.width, 20);
            Rect intervalRect = new Rect(rect.x, rect.y + 20, rect.width, 18);

            EditorGUI.LabelField(labelRect, TranslationDatabase.GetTranslation("HEOActionLabel_FadeOut"));

            time = EditorGUI.FloatField(intervalRect, TranslationDatabase.GetTranslation("HEOAction_Time"), time);
        }

        public void onUpdate(VersionInfo info)
        {
        }

        public IAction clone()
        {
            FadeOut clone = new FadeOut();
            clone.time = time;
            return clone;
        }

    }
}
