/*
 * Draws the "Trouble" feedback page. It has a required text field, an optional attached image, a
 * live validation message and Back and Submit buttons. Every GUI pass validates the text and image
 * with FeedbackValidator, and Submit uploads only when that result passed. SendAsync sends the
 * input through FeedbackSender tagged as Trouble and shows progress and result dialogs. The window
 * supplies the back callback and disposes the page, which frees the image drawer.
 */
using System;
using System.Threading.Tasks;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.Utilities;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class FeedbackTroubleDrawer : IFeedbackDrawer, IDisposable
    {
        /// <summary>
        /// Null until the user types. Validation treats null as a missing required field, so the
        /// error shows from the first pass.
        /// </summary>
        private string _input;
        
        private FeedbackAttatchImageDrawer _attatchImageDrawer;

        /// <summary>
        /// The window's Back, which disposes this page and switches back to the confirmation page.
        /// </summary>
        private Action _backCallback;

        /// <summary>
        /// Private, so every instance gets a back callback and its own image drawer.
        /// </summary>
        private FeedbackTroubleDrawer()
        {
            
        }

        public FeedbackTroubleDrawer(Action backCallback)
        {
            _attatchImageDrawer = new FeedbackAttatchImageDrawer();
            _backCallback = backCallback;
        }

        void IDisposable.Dispose()
        {
            // Frees the image drawer's resources. The window calls this on Back.
            _attatchImageDrawer.Dispose();
        }
        
        void IFeedbackDrawer.Draw()
        {
            using (new EditorGUILayout.VerticalScope())
            {
                FeedbackTitleDrawer.Draw();
                EditorGUILayout.Space(EditorGUIUtility.singleLineHeight);
                
            }
            using (new EditorGUILayout.VerticalScope(EditorStyles.helpBox))
            {
                using (new EditorGUILayout.HorizontalScope())
                {
                    var labelStyle = Label.Header1Style;
                    GUILayout.Label(TranslationDatabase.GetTranslation("FEEDBACK_CONFIRMATION_TROUBLE"), labelStyle, GUILayout.Height(26));
                    GUILayout.FlexibleSpace();
                }
                EditorGUILayout.Space(EditorGUIUtility.singleLineHeight);
                FeedbackRequiredFieldDrawer.Draw("FEEDBACK_INPUT_OPINION");
                // The returned string is stored back so edits persist across passes.
                _input = EditorGUILayout.TextArea(_input, GUILayout.ExpandHeight(true));
                EditorGUILayout.Space(EditorGUIUtility.singleLineHeight);
                
                _attatchImageDrawer.Draw();
                EditorGUILayout.Space(EditorGUIUtility.singleLineHeight);
                
                // Recomputed every pass. The lone text argument is wrapped into the params array.
                var result = FeedbackValidator.Validate(_attatchImageDrawer.Image, _input);
                if (result.Success)
                {
                    // A blank line takes the place of the error message when the input is valid.
                    EditorGUILayout.Space(EditorGUIUtility.singleLineHeight);
                }
                else
                {
                    // The red text colour is set by replacing the style's normal state.
                    var style = Label.NormalStyle;
                    style.normal = new GUIStyleState()
                    {
                        textColor = Color.red
                    };
                    EditorGUILayout.LabelField(result.Message, style);
                }
                
                using (new EditorGUILayout.HorizontalScope())
                {
                    GUILayout.FlexibleSpace();
                    if (GUILayout.Button(TranslationDatabase.GetTranslation("FEEDBACK_BACK"), GUILayout.Width(FeedbackConsts.ButtonWidth)))
                    {
                        _backCallback?.Invoke();
                    }
                    if (GUILayout.Button(TranslationDatabase.GetTranslation("FEEDBACK_SUBMIT"), GUILayout.Width(FeedbackConsts.ButtonWidth)))
                    {
                        // Invalid input makes Submit a no-op; the red message explains why.
                        if (result.Success)
                        {
                            // Started without awaiting, so the GUI keeps drawing while the send
                            // runs.
                            SendAsync().Forget();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows progress, sends, then shows a result dialog; exceptions are also logged to the console.
        /// </summary>
        private async Task SendAsync()
        {
            FeedbackDialogDrawer.DrawProgressBar();
            try
            {
                // Tagged with the enum name "Trouble".
                var result = await FeedbackSender.SendAsync(FeedbackState.Trouble.ToString(), _attatchImageDrawer.Image, _input);
                FeedbackDialogDrawer.ClearProgressBar();
                if (result)
                {
                    FeedbackDialogDrawer.DrawSuccessDialog();
                    return;
                }
                
                // Covers a false result from the sign-in check, the image upload or the save.
                FeedbackDialogDrawer.DrawErrorDialog();
                
            }
            catch (Exception e)
            {
                // The progress bar is cleared, the error dialog shown, and the exception is then
                // logged under a translated error title.
                FeedbackDialogDrawer.ClearProgressBar();
                FeedbackDialogDrawer.DrawErrorDialog();
                var title = TranslationDatabase.GetTranslation("Dialog_HEMAnimationConverter_Error");
                Debug.Log($"{title}\n{e}");
            }
        }
    }
}
