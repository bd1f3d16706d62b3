/*
 * Runs the feedback flow as an editor window that shows one page drawer at a time, chosen by the
 * current state. The confirmation page picks a category and calls Next, which switches to that
 * category's page and enlarges the window. Each category page calls Back, which disposes it and
 * returns to the confirmation page at the smaller size.
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class FeedbackConsts
    {
        public const float ButtonWidth = 200;
    }

    public class FeedbackWindow : EditorWindow
    {
        private readonly Vector2 _confirmationSize = new Vector2(600, 550);
        private readonly Vector2 _beforeSentSize = new Vector2(600, 700);

        private Dictionary<FeedbackState, IFeedbackDrawer> _map;

        private IFeedbackSelecter _selecter;

        private FeedbackState _current;
        
        private void Initialize()
        {
            // Built lazily from OnGUI. Unity does not serialize a Dictionary, so after a reload
            // _map is null again and the drawers are rebuilt.
            _map = new Dictionary<FeedbackState, IFeedbackDrawer>();
            var confirmationDrawer = new FeedbackConfirmationDrawer(Next);
            _map[FeedbackState.Confirmation] = confirmationDrawer;
            _map[FeedbackState.Trouble] = new FeedbackTroubleDrawer(Back);
            _map[FeedbackState.Improvement] = new FeedbackImprovementDrawer(Back);
            _map[FeedbackState.BugReport] = new FeedbackBugReportDrawer(Back);
            _map[FeedbackState.Other] = new FeedbackOtherDrawer(Back);
            // The confirmation drawer also reports the chosen category, which Next reads.
            _selecter = confirmationDrawer;
            
            UpdateSize(_confirmationSize);
        }

        private void OnGUI()
        {
            if (_map == null)
            {
                Initialize();
            }
            
            _map[_current].Draw();
        }

        private void Back()
        {
            _map[_current].Dispose();
            _current = FeedbackState.Confirmation;
            UpdateSize(_confirmationSize);
        }

        private void Next()
        {
            // The window moves to whichever category the confirmation drawer holds as selected.
            _current = _selecter.Selected;
            
            UpdateSize(_beforeSentSize);
        }

        private void UpdateSize(Vector2 size)
        {
            // The top-left corner is saved so the window resizes in place.
            var pos = base.position.position;
            // Set before the size so the window cannot be dragged smaller than the page needs, for
            // example 600×700 on category pages.
            minSize = size;
            var rect = base.position;
            rect.size = size;
            rect.position = pos;
            base.position = rect;
        }
    }
}
