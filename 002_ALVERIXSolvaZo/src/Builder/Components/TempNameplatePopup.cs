/*
 * A popup that shows one nameplate's editing fields next to a knob icon. Its width is the value
 * passed in, and its height comes from the nameplate's fieldLength. The nameplate draws itself
 * through ShowComponentLayout and writes edits straight into the object the caller holds. A mouse
 * press that no field handles closes the popup.
 */
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// ネームプレートの編集画面
    /// </summary>
    public class TempNameplatePopup : PopupWindowContent
    {
        readonly INameplate target;
        readonly float targetWidth;

        public TempNameplatePopup(INameplate nameplate, float inspectorWidth)
        {
            target = nameplate;
            targetWidth = inspectorWidth;
        }

        // ポップアップを閉じるとき
        public override void OnClose()
        {
            
        }
        // ポップアップのサイズ指定
        public override Vector2 GetWindowSize()
        {
            // 22 units per field plus one extra row; for example, fieldLength 8 gives 198.
            return new Vector2(targetWidth, 22 * (target.fieldLength + 1));
        }
        // ポップアップの描画
        public override void OnGUI(Rect rect)
        {
            using (new EditorGUILayout.HorizontalScope())
            {
                var gs = new GUIStyle();
                gs.alignment = TextAnchor.MiddleCenter;

                var knobContent = new GUIContent(ActionFieldLayout.TabKnobIcon);
                EditorGUILayout.LabelField(knobContent, gs,
                    GUILayout.Height( 20 ),
                    GUILayout.Width( 20 ),
                    GUILayout.MaxHeight( (target.fieldLength + 1) * 20 )
                );

                using (new EditorGUILayout.VerticalScope())
                {
                    // The whole popup rect is passed in, so the nameplate's absolute rects are
                    // placed from the popup's origin, not from this vertical scope.
                    target.ShowComponentLayout(rect);
                }
            }
            // 画面から外れたら削除
            if (Event.current.type == EventType.MouseDown)
            {
                editorWindow.Close();
            }
        }
        public override void OnOpen()
        {

        }

    }
}
