/*
 * Draws the improvement page of the feedback form: two required text areas, one for difficulties
 * and one for requests, then the shared image attachment block, a validation message, and Back and
 * Submit buttons. Both texts and the image go through FeedbackValidator on every Draw pass, and
 * Submit starts SendAsync only when that result succeeded. SendAsync shows a progress bar and
 * awaits FeedbackSender with the Improvement category, the image and both texts. It then clears
 * the bar and shows a success or error dialog.
 */
using System;
using System.Threading.Tasks;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.Utilities;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class FeedbackImprovementDrawer : IFeedbackDrawer, IDisposable
    {
        /// <summary>
        /// Owned by this drawer; its textures are destroyed when this drawer is disposed through
        /// IDisposable.
        /// </summary>
        private FeedbackAttatchImageDrawer _attatchImageDrawer;
        /// <summary>
        /// Holds the text of the difficulties area, while _inputB holds the requests area.
        /// </summary>
        private string _inputA;
        private string _inputB;
        private Action _backCallback;

        /// <summary>
        /// The parameterless constructor is private, so every instance is built with a Back
        /// callback.
        /// </summary>
        private FeedbackImprovementDrawer()
        {
        }

        public FeedbackImprovementDrawer(Action backCallback)
        {
            _attatchImageDrawer = new FeedbackAttatchImageDrawer();
            _backCallback = backCallback;
        }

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
                    GUILayout.Label(TranslationDatabase.GetTranslation("FEEDBACK_CONFIRMATION_IMPROVEMENTS"), style, options);
                    GUILayout.FlexibleSpace();
                }
                EditorGUILayout.Space(EditorGUIUtility.singleLineHeight);

                FeedbackRequiredFieldDrawer.Draw("FEEDBACK_DIFFICULTIES");
                // Both text areas expand in height and share the free vertical space of the
                // layout.
                _inputA = EditorGUILayout.TextArea(_inputA, GUILayout.ExpandHeight(true));
                EditorGUILayout.Space(EditorGUIUtility.singleLineHeight);

                FeedbackRequiredFieldDrawer.Draw("FEEDBACK_REQUESTS");
                _inputB = EditorGUILayout.TextArea(_inputB, GUILayout.ExpandHeight(true));
                EditorGUILayout.Space(EditorGUIUtility.singleLineHeight);

                _attatchImageDrawer.Draw();
                EditorGUILayout.Space(EditorGUIUtility.singleLineHeight);

                // Both texts and the image are checked in one call, so a single result covers all
                // three, and the message shown is the one the validator returns.
                var result = FeedbackValidator.Validate(_attatchImageDrawer.Image, _inputA, _inputB);
                if (result.Success)
                {
                    // A blank line stands in for the message, keeping the buttons at the same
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
                        // Back only invokes the callback; this instance keeps the typed texts and
                        // the image.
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
                // The arguments go in the order category name, image, difficulties text, requests
                // text.
                var isSuccessful = await FeedbackSender.SendAsync(
                    FeedbackState.Improvement.ToString(),
                    _attatchImageDrawer.Image,
                    _inputA,
                    _inputB
                );

                // The bar is removed before the modal result dialog opens.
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
                // An exception ends like a failed send: the bar is cleared, and a translated error
                // text and the exception are logged before the error dialog.
                FeedbackDialogDrawer.ClearProgressBar();
                string error = TranslationDatabase.GetTranslation("Dialog_HEMAnimationConverter_Error");
                Debug.Log($"{error}\n{e}");
                FeedbackDialogDrawer.DrawErrorDialog();
            }
        }
    }
}
