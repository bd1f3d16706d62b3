/*
 * Opens a single Learning editor window titled from the translation table; the window creates a
 * LearningLayout in OnEnable and leaves all its drawing to that layout on every OnGUI.
 */
using UnityEditor;
using UnityEngine;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.UI
{
    public static class LearningMenu
{
        public static void ShowLearningWindow()
        {
            LearningWindow.ShowWindow();
        }
    }

    public class LearningWindow : EditorWindow
    {
        private LearningLayout _layout;

        public static void ShowWindow()
        {
            // GetWindow reuses an open Learning window instead of creating a second one.
            var window = (LearningWindow)GetWindow(typeof(LearningWindow));
            window.titleContent = new GUIContent(TranslationDatabase.GetTranslation("Setting_Learning"));
            window.Show();
        }

        private void OnEnable()
        {
            // A new layout is made on each enable, so reopening the window or a domain reload
            // starts from fresh layout state.
            _layout = new LearningLayout();
            _layout.OnEnable();
        }

        private void OnGUI()
        {
            _layout.OnGUI();
        }
    }
}
