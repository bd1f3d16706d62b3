/*
 * Static controls in toolbar style for editor GUI: an int field, a button and a toggle that can be
 * tinted, and a search field. Each control copies a built-in toolbar style into a static field the
 * first time it is used, so the built-in style is never changed. The button and the toggle set the
 * normal background of their cached style on every call according to AlertType, using green and
 * red 1 px textures that MakeTexture builds once and both controls share. Because each style is
 * shared, a background stays until the next call resets it.
 */
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEditor.PackageManager;
using UnityEditor.PackageManager.Requests;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// ツールバー
    /// </summary>
    public class Toolbar
    {
        private static GUIStyle _toolbarTextField;
        private static GUIStyle _toolbarSearchField;
        private static GUIStyle _toolbarButton;
        private static GUIStyle _toolbarToggle;
        private static Texture2D _successTexture;
        private static Texture2D _errorTexture;

        /// <summary>
        /// 整数を入力できるToolbar用のTextField
        /// </summary>
        /// <param name="integer">入力したい整数</param>
        /// <param name="options">GUILayoutのオプション</param>
        /// <returns>入力した整数</returns>
        public static int ToolbarIntField(int integer, params GUILayoutOption[] options)
        {
            if (_toolbarTextField == null)
            {
                // Copied once so the built-in toolbar style is left as it is.
                _toolbarTextField = new GUIStyle(EditorStyles.toolbarTextField);
            }

            return EditorGUILayout.IntField(integer, _toolbarTextField, options);
        }

        /// <summary>
        /// Toolbar用のButton
        /// </summary>
        /// <param name="text">Buttonの文字列</param>
        /// <param name="options">GUILayoutのオプション</param>
        public static bool ToolbarButton(string text, AlertType type, params GUILayoutOption[] options)
        {
            if (_toolbarButton == null)
            {
                _toolbarButton = new GUIStyle(EditorStyles.toolbarButton);
            }

            // Success selects the green texture and Error the red one; any other type removes the
            // normal background, including the one copied from the built-in style.
            switch (type)
            {
                case AlertType.Success:
                    // Built only the first time it is needed, then reused by this button and by
                    // ToolbarToggle.
                    if (_successTexture == null) _successTexture = MakeTexture(1, 1, new Color(0.09f, 0.48f, 0.29f, 1f));
                    _toolbarButton.normal.background = _successTexture;
                    break;
                case AlertType.Error:
                    if (_errorTexture == null) _errorTexture = MakeTexture(1, 1, new Color(0.71f, 0.25f, 0.25f, 1f));
                    _toolbarButton.normal.background = _errorTexture;
                    break;
                default:
                    _toolbarButton.normal.background = null;
                    break;
            }

            // Returns true only in the frame the button is clicked.
            return GUILayout.Button(text, _toolbarButton, options);
        }

        /// <summary>
        /// Toolbar用のToggle
        /// </summary>
        /// <param name="value">Toggleの値</param>
        /// <param name="text">Toggleの文字列</param>
        /// <param name="type">Toggleのタイプ</param>
        /// <param name="options">GUILayoutのオプション</param>
        /// <returns>Toggleの値</returns>
        public static bool ToolbarToggle(bool value, string text, AlertType type, params GUILayoutOption[] options)
        {
            if (_toolbarToggle == null)
            {
                // A separate copy of the toolbar button style, so tinting toggles doesn't change
                // buttons.
                _toolbarToggle = new GUIStyle(EditorStyles.toolbarButton);
            }

            switch (type)
            {
                case AlertType.Success:
                    if (_successTexture == null) _successTexture = MakeTexture(1, 1, new Color(0.09f, 0.48f, 0.29f, 1f));
                    _toolbarToggle.normal.background = _successTexture;
                    break;
                case AlertType.Error:
                    if (_errorTexture == null) _errorTexture = MakeTexture(1, 1, new Color(0.71f, 0.25f, 0.25f, 1f));
                    _toolbarToggle.normal.background = _errorTexture;
                    break;
                default:
                    _toolbarToggle.normal.background = null;
                    break;
            }

            // Returns the new state, which the caller has to store for it to persist.
            return GUILayout.Toggle(value, text, _toolbarToggle, options);
        }

        /// <summary>
        /// Toolbar用のSearchField
        /// </summary>
        /// <param name="text">SearchFieldの文字列</param>
        /// <param name="options">GUILayoutのオプション</param>
        /// <returns>SearchFieldの文字列</returns>
        public static string ToolbarSearchField(string text, params GUILayoutOption[] options)
        {
            if (_toolbarSearchField == null)
            {
                _toolbarSearchField = new GUIStyle(EditorStyles.toolbarSearchField);
            }

            // Any mouse down clears keyboard focus first, so clicking elsewhere takes focus away
            // from an active field.
            if (Event.current.type == EventType.MouseDown)
            {
                GUI.FocusControl(null);
            }

            // Names the field "MyTextField" so other code can focus it by name.
            GUI.SetNextControlName("MyTextField");

            // Returns the edited text; the template browser stores it back into its search field
            // each frame.
            return EditorGUILayout.TextField(text, _toolbarSearchField, options);
        }

        private static Texture2D MakeTexture(int width, int height, Color color)
        {
            // One color entry per pixel, so a 1 by 1 texture fills a single pixel.
            Color[] pix = new Color[width * height];
            for (int i = 0; i < pix.Length; ++i)
            {
                pix[i] = color;
            }

            Texture2D result = new Texture2D(width, height);
            result.SetPixels(pix);
            // Apply uploads the pixels to the GPU texture; without it the texture wouldn't show
            // the new color.
            result.Apply();
            return result;
        }
    }
}
