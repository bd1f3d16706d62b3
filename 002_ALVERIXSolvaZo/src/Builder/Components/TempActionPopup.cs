/*
 * Shows one action's editor inside a popup window, with a knob icon on the left and the action's
 * own layout beside it. The window takes its size from the action's fieldLength and closes on the
 * next mouse release inside it.
 */
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    public class TempActionPopup : PopupWindowContent
    {
        private readonly IAction target;
        private readonly float targetWidth;

        public TempActionPopup(IAction action, float inspectorWidth)
        {
            target = action;
            targetWidth = inspectorWidth;
        }

        public override Vector2 GetWindowSize()
        {
            // 22 pixels per row, title included: Warp with fieldLength 4 gets 110, and StopVideo
            // with 0 gets 22.
            return new Vector2(targetWidth, 22 * (target.fieldLength + 1));
        }

        public override void OnGUI(Rect rect)
        {
            using (new EditorGUILayout.HorizontalScope())
            {
                var style_btn = new GUIStyle
                {
                    alignment = TextAnchor.MiddleCenter,
                };
                var icon = new GUIContent(ActionFieldLayout.TabKnobIcon);
                EditorGUILayout.LabelField(icon, style_btn, 
                    GUILayout.Height(20), GUILayout.Width(20),
                    GUILayout.MaxHeight((target.fieldLength + 1) * 20));
            
                using (new EditorGUILayout.VerticalScope())
                {
                    // Passes the popup's whole rect, so the action draws its rows from the popup's
                    // top-left corner.
                    target.ShowComponentLayout(rect);
                }
            }

            // Any mouse release closes the popup, including one that ends an edit in the action's
            // fields.
            if (Event.current.type == EventType.MouseUp)
                editorWindow.Close();
        }

        public override void OnOpen()
        {
        }

        public override void OnClose()
        {
        }
    }
}
