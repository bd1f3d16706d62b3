/*
 * Holds a screen fade-in action whose one setting is the duration. The inspector edits it through
 * a label and a float field, and clone copies that value.
 */
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// Fades the screen back in over time seconds; the counterpart of FadeOut.
    /// </summary>
    [System.Serializable]
    public class FadeIn : IAction
    {
        public string type { get => "fadein"; }

        [JsonIgnore]
        public int fieldLength { get => 1; }
        /// <summary>
        /// 40 pixels covers the label row and the single time row.
        /// </summary>
        int IAction.PropertyHeight { get => 20 * 2; }
        public float time;

        public void ShowComponentLayout(Rect rect)
        {
            Rect labelRect = new Rect(rect.x, rect.y, rect.width, 20);
            Rect intervalRect = new Rect(rect.x, rect.y + 20, rect.width, 18);

            EditorGUI.LabelField(labelRect, TranslationDatabase.GetTranslation("HEOActionLabel_FadeIn"));

            // The typed value is stored as it is, with no clamping.
            time = EditorGUI.FloatField(intervalRect, TranslationDatabase.GetTranslation("HEOAction_Time"), time);
        }

        public void onUpdate(VersionInfo info)
        {
        }

        public IAction clone()
        {
            // Time is the only state, so copying it gives an equal action.
            FadeIn clone = new FadeIn();
            clone.time = time;
            return clone;
        }
    }
}
