/*
 * Static helpers that show and clear an editor progress bar while feedback is sent, and show modal
 * OK dialogs for success or failure, all with translated texts and fixed titles.
 */
using ALVERIX.SolvaZo.Core;
using UnityEditor;

namespace ALVERIX.SolvaZo.UI
{
    public static class FeedbackDialogDrawer
    {
        public static void DrawProgressBar()
        {
            string progressBar = TranslationDatabase.GetTranslation("FEEDBACK_SENDING");
            // Progress stays at 0 and nothing here updates it, so the bar only signals that
            // sending is under way until ClearProgressBar removes it.
            EditorUtility.DisplayProgressBar("VketeCloudSDK", progressBar, 0f);
        }

        public static void ClearProgressBar()
        {
            EditorUtility.ClearProgressBar();
        }

        public static void DrawSuccessDialog()
        {
            string message = TranslationDatabase.GetTranslation("FEEDBACK_SEND");
            EditorUtility.DisplayDialog("SolvaZo", message, "OK");
        }

        public static void DrawErrorDialog()
        {
            string content = TranslationDatabase.GetTranslation("FEEDBACK_ERROR");
            EditorUtility.DisplayDialog("SolvaZo", content, "OK");
        }
    }
}
