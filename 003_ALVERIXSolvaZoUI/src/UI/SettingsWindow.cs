/*
 * Shows the page list on the left and the chosen page on the right, under a search field across
 * the top. OnEnable builds the panes and pages, then picks a page through Select, which disables
 * the old page before enabling the new one so only the shown page stays enabled. While the search
 * text is non-empty, the right pane draws matching blocks from every page instead of the selected
 * page.
 */
using System.Collections.Generic;
using System.Linq;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// The settings window: the Setting pages listed on the left, the chosen page on the right.
    /// A search text shows, from every page, the blocks whose tag contains it.
    /// </summary>
    public class SettingsWindow : EditorWindow
    {
        private const float LeftWidth = 200f;
        private List<Setting> _settings;
        private Setting _selected;
        private Pane _leftPane;
        private Pane _rightPane;
        private string _search = "";
        /// <summary>
        /// The search text for which the matching pages were last enabled; when _search differs,
        /// those pages still need their OnEnable.
        /// </summary>
        private string _enabledSearch = "";

        public static void ShowWindow()
        {
            var window = GetWindow<SettingsWindow>(TranslationDatabase.GetTranslation("HEOPreferences_Title"));
            window.Show();
        }

        private void OnEnable()
        {
            titleContent = new GUIContent(TranslationDatabase.GetTranslation("HEOPreferences_Title"));
            _leftPane = new Pane(PaneType.Vertical, this, DrawLeftPane, LeftWidth, position.height);
            _rightPane = new Pane(PaneType.Vertical, this, DrawRightPane, position.width - LeftWidth, position.height);
            _settings = new List<Setting>
            {
                new AccountSetting(),
                new LanguageSetting(),
                new BuildSetting(),
                new RunSetting(),
                new ExtensionsSetting(),
                new LearningSetting(_rightPane),
                new LicenseSetting(),
                new PackageInfoSetting(),
                new OtherSetting(),
                new DeveloperModeSetting(),
            };
            // _selected survives OnEnable while the pages are new instances, so matching by type
            // keeps the same page across a rebuild; on the first enable _selected is null and the
            // first page is chosen.
            Select(_settings.Find(s => s.GetType() == _selected?.GetType()) ?? _settings[0]);
            // Pages take their titles when built, so, as the Control Panel reopens, a language change builds the window again.
            TranslationSettings.LanguageChanged += Rebuild;
        }

        private void OnDisable()
        {
            _selected?.OnDisable();
            TranslationSettings.LanguageChanged -= Rebuild;
        }

        /// <summary>
        /// Unsubscribes before OnEnable subscribes again, so the handler stays registered once
        /// instead of adding one more with each rebuild.
        /// </summary>
        private void Rebuild()
        {
            TranslationSettings.LanguageChanged -= Rebuild;
            OnEnable();
        }

        private void Select(Setting setting)
        {
            _selected?.OnDisable();
            _selected = setting;
            _selected.OnEnable();
        }

        private void OnGUI()
        {
            _search = EditorGUILayout.TextField(TranslationDatabase.GetTranslation("Action_Find"), _search);
            // Both panes start 20 pixels down, below the search field, with a 1-pixel divider at x
            // = LeftWidth; in an 800-wide window the right pane starts at x 201 with width 599.
            _leftPane.Draw(0, 20, LeftWidth, position.height - 20, new Rect(LeftWidth, 20, 1, position.height - 20));
            _rightPane.Draw(LeftWidth + 1, 20, position.width - LeftWidth - 1, position.height - 20, new Rect(position.width, 20, 0, 0));
        }

        private void DrawLeftPane()
        {
            foreach (var setting in _settings)
            {
                if (GUILayout.Button(new GUIContent(setting.Title, setting.Icon)))
                {
                    // Choosing a page ends any search, so the right pane returns to that page's
                    // own view.
                    _search = "";
                    Select(setting);
                }
            }
        }

        private void DrawRightPane()
        {
            if (string.IsNullOrEmpty(_search))
            {
                _selected.OnGUI();
                return;
            }
            foreach (var setting in _settings)
            {
                var found = setting.GUIActions.Where(a => a.Tag.IndexOf(_search, System.StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                // A page loads what its blocks show in its OnEnable, so a new search enables the pages it shows.
                if (found.Count > 0 && _enabledSearch != _search && setting != _selected) setting.OnEnable();
                foreach (var action in found)
                {
                    // A block's own OnEnable, if set, runs on every draw, just before its
                    // GUIFunction.
                    action.OnEnable?.Invoke();
                    action.GUIFunction();
                }
            }
            // Set after all pages are drawn, so pages are enabled only on the first draw after the
            // text changes.
            _enabledSearch = _search;
        }
    }
}
