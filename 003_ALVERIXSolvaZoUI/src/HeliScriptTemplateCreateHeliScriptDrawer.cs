/*
 * Shows a two-pane browser of script templates and writes the chosen one out as a new .hs asset.
 * The constructor builds a left and a right Pane and loads every template, and Draw places the
 * panes side by side above the window footer. Clicking a template in the left list stores it in
 * _selectedTemplate, which the right pane reads to show its tags, summary and body and to create
 * the file. The left pane's create-template button picks an existing .hs file and raises
 * OnRequestHeliScriptToTemplate with its path, leaving the change of view to whoever subscribed.
 */
using System;
using System.IO;
using System.Linq;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.FileManagement;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class HeliScriptTemplateCreateHeliScriptDrawer : IHeliScriptTemplateDrawable
    {
        public event Action<string> OnRequestHeliScriptToTemplate;

        /// <summary>
        /// Both the left pane's starting width and its drag minimum; Draw also subtracts it from
        /// the window width to size the right pane.
        /// </summary>
        private const float s_minLeftWidth = 250f;
        /// <summary>
        /// Height kept free at the bottom of the window so the panes stop above the footer that the
        /// hosting window draws.
        /// </summary>
        private const float s_footerHeight = 20f;

        private readonly EditorWindow _window;
        private readonly Pane _leftPane;
        private readonly Pane _rightPane;

        private string _searchText;

        private HeliScriptTemplate[] _templates;
        private Vector2 _scrollPosition;

        private HeliScriptTemplate _selectedTemplate;

        public HeliScriptTemplateCreateHeliScriptDrawer(EditorWindow window)
        {
            _window = window;

            Rect positionRect = window.position;
            // The five-argument Pane constructor makes the minimum equal to the initial size, so
            // the left pane can be dragged between 250 and the window width minus 250.
            _leftPane = new Pane(PaneType.Vertical, window, DrawLeftPaneContents, s_minLeftWidth, positionRect.height);
            _rightPane = new Pane(PaneType.Vertical, window, DrawRightPaneContents, positionRect.width - s_minLeftWidth, positionRect.height);
            _templates = HeliScriptTemplateProvider.CollectAllHeliScriptTemplates();
        }

        void IHeliScriptTemplateDrawable.Draw()
        {
            Rect positionRect = _window.position;
            float splitterWidth = 1f;
            // The splitter is 1 px wide and sits at the left pane's current width, so dragging the
            // left pane also moves the splitter and the right pane's start.
            var splitterRect = new Rect(_leftPane.Width, 0, splitterWidth, positionRect.height - s_footerHeight);

            _leftPane.Draw(0, 0, _leftPane.Width, positionRect.height - s_footerHeight, splitterRect);
            // The right pane starts just past the splitter. Its width is the window width minus
            // the fixed 250, not minus the current left width.
            _rightPane.Draw(_leftPane.Width + splitterRect.width, 0, positionRect.width - s_minLeftWidth,
                positionRect.height - s_footerHeight, splitterRect);
        }

        void IHeliScriptTemplateDrawable.FetchIfNeeded()
        {
            // Reloads the list when the window regains focus, so templates saved while the window
            // was unfocused show up.
            _templates = HeliScriptTemplateProvider.CollectAllHeliScriptTemplates();
        }

        private void DrawLeftPaneContents()
        {
            _searchText = Toolbar.ToolbarSearchField(_searchText);

            // The scroll position is kept in a field because the scope only returns the new value
            // for the current frame.
            using (var scrollScope = new EditorGUILayout.ScrollViewScope(_scrollPosition))
            {
                foreach (HeliScriptTemplate template in _templates)
                {
                    // Entries with an empty path, or that don't match the search text, get no
                    // button.
                    if (!Filter(template.Path, template.Tags, _searchText))
                    {
                        continue;
                    }
                    string filename = Path.GetFileNameWithoutExtension(template.Path);
                    string tags = string.Join(",", template.Tags);
                    // The button shows the file name without extension; its tooltip is the tags
                    // joined with commas.
                    if (GUILayout.Button(new GUIContent(filename, tags)))
                    {
                        _selectedTemplate = template;
                    }
                }

                _scrollPosition = scrollScope.scrollPosition;
            }

            if (GUILayout.Button(TranslationDatabase.GetTranslation("HeliScriptTemplateWindow_CreateTemplate")))
            {
                string path = OpenHeliScript();
                // The file panel returns an empty string on cancel, so nothing is raised.
                if (string.IsNullOrEmpty(path))
                {
                    return;
                }

                OnRequestHeliScriptToTemplate?.Invoke(path);
            }
        }

        private void DrawRightPaneContents()
        {
            if (_selectedTemplate == null)
            {
                return;
            }

            // Nothing in the right pane is drawn until a template has been clicked.
            Label.Header1(Path.GetFileNameWithoutExtension(_selectedTemplate.Path));

            using (new GUILayout.HorizontalScope())
            {
                foreach (string tag in _selectedTemplate.Tags)
                {
                    // Each tag becomes its own boxed label in a single row.
                    GUILayout.Label(tag, "ProgressBarBack");
                }
            }

            // Summary and body go through Label.LabelTextbox, which keeps one static scroll
            // position, so both boxes share it.
            Label.LabelTextbox(_selectedTemplate.Summary, GUILayout.Height(100));
            Label.LabelTextbox(_selectedTemplate.Body);

            if (GUILayout.Button(TranslationDatabase.GetTranslation("HeliScriptTemplateWindow_CreateHeliScript")))
            {
                CreateHeliScript();
            }
        }

        /// <summary>
        /// Starts in the project's Assets folder and filters to the hs extension.
        /// </summary>
        private string OpenHeliScript()
            => EditorUtility.OpenFilePanel(TranslationDatabase.GetTranslation("HeliScriptTemplateWindow_Open"), Application.dataPath, "hs");

        private void CreateHeliScript()
        {
            string title = TranslationDatabase.GetTranslation("HeliScriptTemplateWindow_SaveAsHeliScript");
            string fileName = Path.GetFileNameWithoutExtension(_selectedTemplate.Path);
            // The default name is the template's file name; an empty result means the user
            // cancelled.
            string outputPath = EditorUtility.SaveFilePanelInProject(title, fileName, "hs", string.Empty);
            if (string.IsNullOrEmpty(outputPath))
            {
                return;
            }

            // Splits on CRLF or LF, drops the first line, and rejoins with the platform newline.
            // For example, "a\nb\nc" becomes "b" + newline + "c".
            string[] body = _selectedTemplate.Body.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            string output = string.Join(Environment.NewLine, body.Skip(1));
            File.WriteAllText(outputPath, output);

            // Refresh makes the editor import the newly written file.
            AssetDatabase.SaveAssets();
            AssetDatabase.Refresh();
        }

        /// <summary>
        /// Matching ignores case only on the file name: the lowered filter is compared to tags as
        /// they are. For example, filter "Move" becomes "move", which matches the tag "move" or the
        /// file "PlayerMove", but not a tag "Move".
        /// </summary>
        private bool Filter(string path, string[] tags, string filter)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            if (string.IsNullOrEmpty(filter))
            {
                return true;
            }

            string lowerFilter = filter.ToLower();

            if (tags.Any(x => x.Contains(lowerFilter)))
            {
                return true;
            }

            return Path.GetFileNameWithoutExtension(path).ToLower().Contains(lowerFilter);
        }
    }
}
