/*
 * Draws the first feedback page, where the user must tick a consent checkbox and choose exactly
 * one of four categories before Next continues. The four category toggles behave like radio
 * buttons: when a change leaves two ticked, the previously ticked one is cleared, and _cachedIndex
 * tracks the one that remains. Pressing Next in a valid state copies the matching FeedbackState
 * into Selected, which is read through IFeedbackSelecter. Only then is the next callback called,
 * so the callback sees the new choice.
 */
using System;
using System.Linq;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class FeedbackConfirmationDrawer : IFeedbackDrawer, IDisposable, IFeedbackSelecter
    {
        /// <summary>
        /// The order must match categoryItems and _categories, because the same index is used for
        /// all three.
        /// </summary>
        private readonly FeedbackState[] _feedbackStates =
        {
            FeedbackState.Trouble,
            FeedbackState.Improvement,
            FeedbackState.BugReport,
            FeedbackState.Other,
        };

        private readonly Action _nextCallback;
        private bool _confirmed;
        /// <summary>
        /// One flag per category toggle; after each change at most one of them stays true.
        /// </summary>
        private bool[] _categories = new bool[4];
        /// <summary>
        /// The index of the single ticked category, or -1 after the user unticks it; it starts at 0
        /// while nothing is ticked.
        /// </summary>
        private int _cachedIndex;

        FeedbackState IFeedbackSelecter.Selected => _selected;
        private FeedbackState _selected;

        private FeedbackConfirmationDrawer()
        {
        }

        public FeedbackConfirmationDrawer(Action nextCallback)
        {
            _nextCallback = nextCallback;
        }

        /// <summary>
        /// This drawer holds no textures or other resources, so there is nothing to release.
        /// </summary>
        void IDisposable.Dispose()
        {
        }

        private bool Validate()
        {
            // Requires the consent box and exactly one ticked category, which also keeps a -1
            // _cachedIndex from ever being used as an index.
            return _confirmed && _categories.Count(x => x) == 1;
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
                new[]
                {
                    "FEEDBACK_CONFIRMATION_DESCRIPTION_0",
                    "FEEDBACK_CONFIRMATION_DESCRIPTION_1",
                    "FEEDBACK_CONFIRMATION_WARNING_0",
                }.ToList().ForEach(x =>
                {
                    Label.Normal(TranslationDatabase.GetTranslation(x));
                });

                if (GUILayout.Button(TranslationDatabase.GetTranslation("FEEDBACK_LINK_BUTTON"), GUILayout.Width(300)))
                {
                    Application.OpenURL("https://community.example/channels/feedback");
                }

                Label.Normal(TranslationDatabase.GetTranslation("FEEDBACK_CONFIRMATION_WARNING_1"));

                EditorGUILayout.Space(EditorGUIUtility.singleLineHeight);

                FeedbackRequiredFieldDrawer.Draw("FEEDBACK_CONFIRMATION_CONFIRM_0");

                Label.Normal(TranslationDatabase.GetTranslation("FEEDBACK_CONFIRMATION_CONFIRM_1"));
                // The indent increase and the decrease after the checkbox wrap the list of
                // collected items, so they must stay paired.
                EditorGUI.indentLevel++;
                new[]
                {
                    "FEEDBACK_CONFIRMATION_OS_VERSION",
                    "FEEDBACK_CONFIRMATION_UNITY_VERSION",
                    "FEEDBACK_CONFIRMATION_SDK_VERSION",
                    "FEEDBACK_CONFIRMATION_PROJECT_PATH",
                    "FEEDBACK_CONFIRMATION_CONTENTS"
                }.ToList().ForEach(x => { Label.Normal("・" + TranslationDatabase.GetTranslation(x)); });
                _confirmed = EditorGUILayout.ToggleLeft(
                    TranslationDatabase.GetTranslation("FEEDBACK_CONFIRMATION_CHECK_BOX"), _confirmed);
                EditorGUI.indentLevel--;

                EditorGUILayout.Space(EditorGUIUtility.singleLineHeight);


                FeedbackRequiredFieldDrawer.Draw("FEEDBACK_CONFIRMATION_FEEDBACK_CONTENT");

                EditorGUI.indentLevel++;
                string[] categoryItems =
                {
                    "FEEDBACK_CONFIRMATION_TROUBLE",
                    "FEEDBACK_CONFIRMATION_IMPROVEMENTS",
                    "FEEDBACK_CONFIRMATION_BUG_REPORTS",
                    "FEEDBACK_CONFIRMATION_OTHER"
                };

                // ChangeCheckScope reports whether any of the four toggles changed during this
                // pass.
                using (var changeScope = new EditorGUI.ChangeCheckScope())
                {
                    Enumerable.Range(0, 4).ToList().ForEach(index =>
                    {
                        string item = TranslationDatabase.GetTranslation(categoryItems[index]);
                        _categories[index] = EditorGUILayout.ToggleLeft(item, _categories[index]);
                    });

                    if (changeScope.changed)
                    {
                        // For example, if Trouble (index 0) is ticked and cached and then
                        // BugReport (index 2) is ticked, two flags are true; clearing index 0
                        // leaves only index 2.
                        if (_categories.Count(x => x) > 1)
                        {
                            _categories[_cachedIndex] = false;
                        }

                        // After the clearing, IndexOf finds the one remaining true flag (2 in the
                        // example), or -1 when the last tick was removed. A first tick, starting
                        // from none, skips the clearing because the count is 1.
                        _cachedIndex = _categories.ToList().IndexOf(true);
                    }
                }

                EditorGUILayout.Space(EditorGUIUtility.singleLineHeight);

                // While the state is invalid an error line is shown; otherwise a blank line of
                // equal height keeps the Next button from jumping.
                if (!Validate())
                {
                    var style = Label.NormalStyle;
                    style.normal = new GUIStyleState() { textColor = Color.red };
                    GUILayout.Label(TranslationDatabase.GetTranslation("FEEDBACK_CONFIRMATION_ERROR"), style);
                }
                else
                {
                    EditorGUILayout.Space(EditorGUIUtility.singleLineHeight);
                }

                using (new EditorGUILayout.HorizontalScope())
                {
                    GUILayout.FlexibleSpace();

                    if (GUILayout.Button(TranslationDatabase.GetTranslation("FEEDBACK_NEXT"), GUILayout.Width(200)))
                    {
                        if (_nextCallback != null && Validate())
                        {
                            // Selected is set before the callback so the next page can read the
                            // chosen category, and _cachedIndex is valid here because Validate
                            // required exactly one tick.
                            _selected = _feedbackStates[_cachedIndex];
                            _nextCallback();
                        }
                    }
                }
            }
        }
    }
}
