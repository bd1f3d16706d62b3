/*
 * Opens the feedback window from a localized menu entry and gives it the same translated title as
 * the menu.
 */
using ALVERIX.SolvaZo.Core;
using UnityEditor;

namespace ALVERIX.SolvaZo.UI
{

    public class Feedback
    {
        [LocalizedMenuItem("SolvaZo/", name: "FEEDBACK_MENUTITLE", priority: 140)]
        private static void ShowWindow()
        {
            EditorWindow.GetWindow<FeedbackWindow>(TranslationDatabase.GetTranslation("FEEDBACK_MENUTITLE")).Show();
        }
    }
}
