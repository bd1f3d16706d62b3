/*
 * Shows an editor window where the user switches Draco on or off and picks one of four quality
 * levels. When Export is pressed, it hands the matching HEODracoSettings to a callback. Open
 * creates or focuses the window, and SetCallback must then be called on the returned instance
 * before Export delivers anything. Each OnGUI pass stores the toggle and popup into fields, and
 * SelectDracoSettings turns those fields into a settings value.
 */
using System;
using System.Collections.Generic;
using HEOExporter.HEO;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class DracoSettingWindow : EditorWindow
    {
        private enum Quality
        {
            None, Low, Medium, High
        }

        /// <summary>
        /// Maps each popup level to a settings value; None maps to one built from false and zeros
        /// rather than to a preset.
        /// </summary>
        private readonly Dictionary<Quality, HEODracoSettings> _map;
        private bool _enableDraco;
        private Quality _quality;
        private Action<HEODracoSettings> _callback;

        public DracoSettingWindow()
        {
            _map = new Dictionary<Quality, HEODracoSettings>
            {
                { Quality.None, new HEODracoSettings(false, 0, 0, 0, 0) },
                { Quality.Low, HEODracoSettings.Low },
                { Quality.Medium, HEODracoSettings.Default },
                { Quality.High, HEODracoSettings.High },
            };
            // The toggle starts on, while _quality keeps its default of None, the first enum
            // member, until the user picks another level.
            _enableDraco = true;
        }

        public static DracoSettingWindow Open()
        {
            // GetWindow returns the open instance if there is one, so repeated calls reuse a
            // single window and keep its toggle and level.
            var window = GetWindow<DracoSettingWindow>();
            var title = new GUIContent(TranslationDatabase.GetTranslation("DracoSetting_Title"));
            window.titleContent = title;
            window.minSize = new Vector2(400, 70);
            window.Show();
            return window;
        }

        public void SetCallback(Action<HEODracoSettings> callback)
        {
            _callback = callback;
        }

        private void OnGUI()
        {
            var toggleLabel = TranslationDatabase.GetTranslation("DracoSetting_Toggle");
            _enableDraco = EditorGUILayout.ToggleLeft(toggleLabel, _enableDraco);

            if (_enableDraco)
            {
                // The popup is hidden while the toggle is off, but _quality keeps its value, so
                // turning the toggle back on restores the earlier choice.
                _quality = (Quality)EditorGUILayout.EnumPopup(_quality);
            }

            using (new EditorGUILayout.HorizontalScope())
            {
                if (GUILayout.Button(TranslationDatabase.GetTranslation("DracoSetting_Cancel")))
                {
                    Close();
                }

                if (GUILayout.Button(TranslationDatabase.GetTranslation("DracoSetting_Export")))
                {
                    // Export leaves the window open, and with no callback set the press does
                    // nothing.
                    _callback?.Invoke(SelectDracoSettings());
                }
            }
        }

        private HEODracoSettings SelectDracoSettings()
        {
            if (!_enableDraco)
            {
                // With the toggle off this returns a fresh value with Enabled false, whatever
                // level is selected.
                return new HEODracoSettings(false, 0, 0, 0, 0) { Enabled = false };
            }

            // EnumPopup can only yield one of the four members, and each has a map entry, so this
            // lookup always finds its key.
            return _map[_quality];
        }
    }
}
