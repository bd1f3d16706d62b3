/*
 * Draws one row holding a translated field label and a red translated "required" marker, both
 * looked up by key. Flexible space pushes the two to the left.
 */
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class FeedbackRequiredFieldDrawer : MonoBehaviour
    {
        public static void Draw(string itemName)
        {
            using (new EditorGUILayout.HorizontalScope())
            {
                GUILayout.Label(TranslationDatabase.GetTranslation(itemName));
                // The style's normal state is replaced with red text so the marker stands out from
                // the label.
                var labelStyle = Label.NormalStyle;
                labelStyle.normal = new GUIStyleState()
                {
                    textColor = Color.red,
                };
                EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("FEEDBACK_CONFIRMATION_REQUIRED_QUESTIONS"), labelStyle);
                GUILayout.FlexibleSpace();
            }
        }
    }
}
