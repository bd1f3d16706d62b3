/*
 * Opens a utility window that edits a given action list through an ActionFieldLayout inside a
 * scroll view. OpenDialog must run first, since OnGUI draws nothing until a layout exists.
 */
using System.Collections.Generic;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// A window editing the action list of one motion or emotion.
    /// </summary>
    public class MotionActionDialog : EditorWindow
    {
        private ActionFieldLayout _layout;
        private Vector2 _scroll;

        public static void OpenDialog(List<IAction> actions)
        {
            // GetWindow reuses an open window, so a second call swaps its layout for the new list.
            var window = GetWindow<MotionActionDialog>(true, TranslationDatabase.GetTranslation("HEOActionTrigger_Actions"));
            window._layout = new ActionFieldLayout(actions);
            window.Show();
        }

        private void OnGUI()
        {
            // The layout is not serialized, so after a script reload it is null and the window
            // stays empty.
            if (_layout == null) return;
            using (var scroll = new EditorGUILayout.ScrollViewScope(_scroll))
            {
                // The position is saved back so scrolling persists between repaints.
                _scroll = scroll.scrollPosition;
                _layout.ShowVariableActionField();
            }
        }
    }
}
