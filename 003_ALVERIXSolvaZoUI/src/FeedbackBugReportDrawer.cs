/*
 * Draws the bug-report page of the feedback form: a required text area, the shared image
 * attachment block, a validation message, and Back and Submit buttons. Each Draw pass re-runs
 * FeedbackValidator on the current image and text, and Submit starts SendAsync only when that
 * result succeeded. SendAsync shows a progress bar and awaits FeedbackSender. It then removes the
 * bar and shows a success or error dialog. Disposing through IDisposable destroys the attached
 * image textures.
 */
using System;
using System.Threading.Tasks;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.Utilities;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class FeedbackBugReportDrawer : IFeedbackDrawer, IDisposable
    {
        private string _input;
        private FeedbackAttatchImageDrawer _attatchImageDrawer;
        private Action _backCallback;

        /// <summary>
        /// The parameterless constructor is private, so instances can only be built with a Back
        /// callback.
        /// </summary>
        private FeedbackBugReportDrawer()
        {
        }

        public FeedbackBugReportDrawer(Action backCallback)
        {
            _attatchImageDrawer = new FeedbackAttatchImageDrawer();
            _backCallback = backCallback;
        }

        /// <summary>
        /// This is an explicit implementation, callable only through an IDisposable reference; it
        /// forwards to the image drawer, which destroys its textures.
        /// </summary>
        void IDisposable.Dispose()
        {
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
                    var style = Label.Header1Style;
                    var options = new[] { GUILayout.Height(26) };
                    GUILayout.Label(TranslationDatabase.GetTranslation("FEEDBACK_CONFIRMATION_BUG_REPORTS"), style, options);
                    GUILayout.FlexibleSpace();
                }

                EditorGUILayout.Space(EditorGUIUtility.singleLineHeight);

                FeedbackRequiredFieldDrawer.Draw("FEEDBACK_INPUT_OPINION");
                // TextArea returns the edited text on each pass, and storing it back keeps the
                // typing across repaints.
                _input = EditorGUILayout.TextArea(_input, GUILayout.ExpandHeight(true));
                EditorGUILayout.Space(EditorGUIUtility.singleLineHeight);

                _attatchImageDrawer.Draw();
                EditorGUILayout.Space(EditorGUIUtility.singleLineHeight);

                // Validation runs on every pass, so the message appears or disappears as soon as
                // the text or image changes.
                var result = FeedbackValidator.Validate(_attatchImageDrawer.Image, _input);
                if (result.Success)
                {
                    // A blank line takes the place of the message, keeping the buttons at the same
                    // height whether or not validation failed.
                    EditorGUILayout.Space(EditorGUIUtility.singleLineHeight);
                }
                else
                {
                    var style = Label.NormalStyle;
                    style.normal = new GUIStyleState() { textColor = Color.red };
                    EditorGUILayout.LabelField(result.Message, style);
                }

                using (new EditorGUILayout.HorizontalScope())
                {
                    GUILayout.FlexibleSpace();

                    if (GUILayout.Button(TranslationDatabase.GetTranslation("FEEDBACK_BACK"), GUILayout.Width(200)))
                    {
                        // Back only invokes the callback; the typed text and the image stay in
                        // this instance.
                        _backCallback?.Invoke();
                    }

                    if (GUILayout.Button(TranslationDatabase.GetTranslation("FEEDBACK_SUBMIT"), GUILayout.Width(200)))
                    {
                        if (result.Success)
                        {
                            // SendAsync is not awaited, so Draw returns at once and the outcome is
                            // handled inside SendAsync.
                            SendAsync().Forget();
                        }
                    }
                }
            }
        }

        private async Task SendAsync()
        {
            FeedbackDialogDrawer.DrawProgressBar();
            try
            {
                // The category sent is the enum member's name, BugReport, followed by the attached
                // image, if any, and the text.
                var isSuccessful = await FeedbackSender.SendAsync(
                    FeedbackState.BugReport.ToString(),
                    _attatchImageDrawer.Image,
                    _input
                );

                // The bar is removed before either modal dialog opens, so it does not stay on
                // screen behind it.
                FeedbackDialogDrawer.ClearProgressBar();

                if (isSuccessful)
                {
                    FeedbackDialogDrawer.DrawSuccessDialog();
                }
                else
                {
                    FeedbackDialogDrawer.DrawErrorDialog();
                }
            }
            catch (Exception e)
            {
                // A thrown exception ends like a failed send, after first logging a translated
                // error text followed by the exception.
                FeedbackDialogDrawer.ClearProgressBar();
                string error = TranslationDatabase.GetTranslation("Dialog_HEMAnimationConverter_Error");
                Debug.Log($"{error}\n{e}");
                FeedbackDialogDrawer.DrawErrorDialog();
            }
        }
    }
}
