/*
 * Draws the "Other" feedback page: a title, a required free-text field, an image attachment
 * section, a live validation message and Back and Submit buttons. Each IMGUI pass re-validates the
 * current text and image with FeedbackValidator. Submit starts an upload only when that result
 * succeeded. SendAsync hands the text and image to FeedbackSender and reports the outcome through
 * a progress bar and a result dialog. The owner supplies the back callback and must call Dispose
 * to release the image drawer.
 */
using System;
using System.Threading.Tasks;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.Utilities;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class FeedbackOtherDrawer : IFeedbackDrawer, IDisposable
    {
        /// <summary>
        /// Keeps the typed text between GUI passes. It is null until the user types, and validation
        /// reports null as a missing required field.
        /// </summary>
        private string _input;
        
        private FeedbackAttatchImageDrawer _attatchImageDrawer;

        /// <summary>
        /// Run when Back is clicked. FeedbackWindow passes its own Back, which disposes this drawer
        /// and returns to the confirmation page.
        /// </summary>
        private Action _backCallback;
        
        /// <summary>
        /// Private, so the drawer can only be built through the constructor that takes a back
        /// callback and creates the image drawer.
        /// </summary>
        private FeedbackOtherDrawer()
        {
            
        }

        public FeedbackOtherDrawer(Action backCallback)
        {
            _attatchImageDrawer = new FeedbackAttatchImageDrawer();
            _backCallback = backCallback;
        }

        void IDisposable.Dispose()
        {
            // Releases whatever the attached-image drawer holds. The window calls this through the
            // interface when it leaves this page.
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
                    GUILayout.Label(TranslationDatabase.GetTranslation("FEEDBACK_CONFIRMATION_OTHER"), labelStyle, GUILayout.Height(26));
                    GUILayout.FlexibleSpace();
                }
                EditorGUILayout.Space(EditorGUIUtility.singleLineHeight);
                
                FeedbackRequiredFieldDrawer.Draw("FEEDBACK_INPUT_OPINION");
                // TextArea returns the edited string on each pass, so assigning it back is what
                // keeps the typed text in the field.
                _input = EditorGUILayout.TextArea(_input, GUILayout.ExpandHeight(true));
                EditorGUILayout.Space(EditorGUIUtility.singleLineHeight);
                
                _attatchImageDrawer.Draw();
                EditorGUILayout.Space(EditorGUIUtility.singleLineHeight);
                
                // Runs on every pass, so the red message appears and disappears as the user types.
                // The single text argument becomes a one-element params array.
                var result = FeedbackValidator.Validate(_attatchImageDrawer.Image, _input);
                if (result.Success)
                {
                    // Leaves a blank line where the error message would otherwise go.
                    EditorGUILayout.Space(EditorGUIUtility.singleLineHeight);
                }
                else
                {
                    // The style's normal state is replaced so the message is drawn in red.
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
                        // A click while the input is invalid does nothing. The message above
                        // already shows the reason.
                        if (result.Success)
                        {
                            // The task is not awaited, so Draw returns at once and the upload
                            // continues across later GUI passes.
                            SendAsync().Forget();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows a progress bar, uploads, then shows a success or error dialog; exceptions are also
        /// logged.
        /// </summary>
        private async Task SendAsync()
        {
            FeedbackDialogDrawer.DrawProgressBar();
            try
            {
                // The enum name is the type string, so the stored record is tagged "Other".
                var result = await FeedbackSender.SendAsync(FeedbackState.Other.ToString(), _attatchImageDrawer.Image, _input);
                FeedbackDialogDrawer.ClearProgressBar();
                if (result)
                {
                    FeedbackDialogDrawer.DrawSuccessDialog();
                    return;
                }
                
                // Reached when the sign-in check, the image upload or the save reports failure.
                FeedbackDialogDrawer.DrawErrorDialog();
                
            }
            catch (Exception e)
            {
                // Clears the progress bar first, so it does not stay on screen after an exception.
                FeedbackDialogDrawer.ClearProgressBar();
                var title = TranslationDatabase.GetTranslation("Dialog_HEMAnimationConverter_Error");
                Debug.Log($"{title}\n{e}");
                FeedbackDialogDrawer.DrawErrorDialog();
            }
        }
    }
}
