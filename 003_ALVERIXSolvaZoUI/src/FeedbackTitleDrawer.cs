/*
 * Draws the window heading: the fixed product name, then the translated feedback menu title,
 * centered in a 30-pixel label.
 */
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public static class FeedbackTitleDrawer
    {
        public static void Draw()
        {
            var title = $"SolvaZo {TranslationDatabase.GetTranslation("FEEDBACK_MENUTITLE")}";
            var style = Label.TitleMiddleCenterStyle;
            EditorGUILayout.LabelField(title, style, GUILayout.Height(30));
        }
    }
}
