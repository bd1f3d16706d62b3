/*
 * Static helpers that draw editor text in cached GUIStyles, plus a small converter from markdown
 * to rich text used by LabelTextbox. Each style is built once, either in its static initializer or
 * on first use behind a null check. The public style properties hand out copies, so callers can
 * change them without touching the cache. LabelTextbox turns # headers and -, * or + list markers
 * into size and color tags, then shows the result in one scroll view whose position is a single
 * static field shared by every LabelTextbox call.
 */
using System;
using System.Linq;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEditor.PackageManager;
using UnityEditor.PackageManager.Requests;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// Label
    /// </summary>
    public class Label
    {
        /// <summary>
        /// Each access returns a new copy of the cached style.
        /// </summary>
        public static GUIStyle NormalStyle => new GUIStyle(normalStyle);
        public static GUIStyle Header1Style => new GUIStyle(header1Style);
        public static GUIStyle TitleMiddleCenterStyle => new GUIStyle(titleMiddleCenterStyle);

        private static GUIStyle titleStyle = null;
        /// <summary>
        /// Index 0 is the size for plain lines, and indices 1 to 6 are the sizes for # to ######,
        /// so a "###" header gets 20.
        /// </summary>
        private static readonly int[] _markdownSizes = { 12, 24, 22, 20, 18, 16, 14 };
        private static GUIStyle titleMiddleCenterStyle = new GUIStyle(EditorStyles.largeLabel) { fontSize = 20, alignment = TextAnchor.MiddleCenter, fontStyle = FontStyle.Bold };
        private static GUIStyle header1Style = new GUIStyle(EditorStyles.largeLabel) { fontSize = 16, fontStyle = FontStyle.Bold };
        private static GUIStyle header2Style = null;
        private static GUIStyle normalStyle = new GUIStyle(EditorStyles.label) { fontSize = 12, fontStyle = FontStyle.Normal, wordWrap = true };
        private static GUIStyle _textAreaLabelStyle = null;
        private static GUIStyle _labelTextboxStyle = null;
        /// <summary>
        /// One scroll position for every LabelTextbox, so all of them scroll together.
        /// </summary>
        private static Vector2 _scrollChangeLogPosition = Vector2.zero;
        private static string _lastText = "";

        public static void Title(string text)
        {
            if (titleStyle == null)
            {
                titleStyle = new GUIStyle(EditorStyles.largeLabel) { fontSize = 20, fontStyle = FontStyle.Bold };
            }
            // Title
            EditorGUILayout.LabelField(text, titleStyle, GUILayout.Height(30));
        }

        public static void TitleMiddleCenter(string text, params GUILayoutOption[] options)
        {
            if (titleMiddleCenterStyle == null)
            {
                titleMiddleCenterStyle = new GUIStyle(EditorStyles.largeLabel) { fontSize = 20, alignment = TextAnchor.MiddleCenter, fontStyle = FontStyle.Bold };
            }
            // Title
            EditorGUILayout.LabelField(text, titleMiddleCenterStyle, options);
        }

        /// <summary>
        /// Header1
        /// </summary>
        public static void Header1(string text)
        {
            if (header1Style == null)
            {
                header1Style = new GUIStyle(EditorStyles.largeLabel) { fontSize = 16, fontStyle = FontStyle.Bold };
            }

            // Header1
            EditorGUILayout.LabelField(text, header1Style, GUILayout.Height(26));
        }

        /// <summary>
        /// Header2
        /// </summary>
        public static void Header2(string text)
        {
            if (header2Style == null)
            {
                header2Style = new GUIStyle(EditorStyles.largeLabel) { fontSize = 12, fontStyle = FontStyle.Bold };
            }

            // Header2
            EditorGUILayout.LabelField(text, header2Style);
        }

        /// <summary>
        /// Normal
        /// </summary>
        public static void Normal(string text)
        {
            if (normalStyle == null)
            {
                normalStyle = new GUIStyle(EditorStyles.label) { fontSize = 12, fontStyle = FontStyle.Normal };
            }

            // Normal
            EditorGUILayout.LabelField(text, normalStyle);
        }

        /// <summary>
        /// Normal
        /// </summary>
        public static void Normal(string text, params GUILayoutOption[] options)
        {
            if (normalStyle == null)
            {
                normalStyle = new GUIStyle(EditorStyles.label) { fontSize = 12, fontStyle = FontStyle.Normal };
            }

            // Normal
            EditorGUILayout.LabelField(text, normalStyle, options);
        }

        public static void TextArea(string text, params GUILayoutOption[] options)
        {
            if (_textAreaLabelStyle == null)
            {
                // A label style in every state with the text area's background and the label's
                // text color, built once on the first call.
                _textAreaLabelStyle = new GUIStyle(EditorStyles.label)
                {
                    wordWrap = true,
                    normal = new GUIStyleState() { background = EditorStyles.textArea.normal.background, textColor = EditorStyles.label.normal.textColor },
                    hover = new GUIStyleState() { background = EditorStyles.textArea.normal.background, textColor = EditorStyles.label.normal.textColor },
                    focused = new GUIStyleState() { background = EditorStyles.textArea.normal.background, textColor = EditorStyles.label.normal.textColor },
                    active = new GUIStyleState() { background = EditorStyles.textArea.normal.background, textColor = EditorStyles.label.normal.textColor }
                };
            }

            // Names the next control "MyTextArea" so it can be focused by name.
            GUI.SetNextControlName("MyTextArea");
            // The edited string is only compared with _lastText and is never returned to the
            // caller.
            string textAreaString = EditorGUILayout.TextArea(text, _textAreaLabelStyle, options);
            if (textAreaString != _lastText)
            { 
                _lastText = text;
            }
            _lastText = text;
        }

        /// <summary>
        /// LabelTextbox - used in Change-log
        /// </summary>
        public static void LabelTextbox(string text, params GUILayoutOption[] options)
        {
            if (_labelTextboxStyle == null)
            {
                // The text color is chosen from the skin only when this style is first built.
                _labelTextboxStyle = new GUIStyle()
                {
                    richText = true,
                    wordWrap = true,
                    normal = new GUIStyleState()
                    {
                        textColor = EditorGUIUtility.isProSkin ? Color.white : Color.black
                    }
                };
            }

            string markdownText = TextStyleMarkdown(text);

            // Draws on the "ProgressBarBack" background. The caller's options, such as a fixed
            // height, size the scroll view.
            using (var scrollScope = new EditorGUILayout.ScrollViewScope(_scrollChangeLogPosition, "ProgressBarBack", options))
            {
                _scrollChangeLogPosition = scrollScope.scrollPosition;
                GUILayout.Label(markdownText, _labelTextboxStyle, GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true));
            }
        }

        private static string TextStyleMarkdown(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                // A null or empty text shows the fixed placeholder "Loading..." instead.
                return "Loading...";
            }

            // Splits on LF only, so a CR before it stays in the line. Each line gets LF added
            // back, so the result always ends with a newline.
            var lines = text.Split('\n');

            for (int i = 0; i < lines.Length; i++)
            {
                // List markers are replaced before the header check, so a "- " line is never taken
                // as a header.
                if (hasListMarker(lines[i]))
                {
                    lines[i] = ReplaceListMarker(lines[i]);
                }

                int headerLevel = HeaderLevel(lines[i]);
                // For example, "## Notes" has level 2 and becomes "<size=22><color=white>
                // Notes</color></size>" on the dark skin, keeping the space after the hashes.
                lines[i] = InsertTagsWithLevel(lines[i], headerLevel);
                lines[i] += "\n";
            }

            // Split always gives at least one element, so Aggregate has something to start from.
            return lines.Aggregate((x, y) => x + y);
        }

        private static int HeaderLevel(string text)
        {
            int level = 0;
            // Counts the leading '#' characters. For example, "#Title" gives 1, then the next
            // check resets it to 0 because no space follows.
            while (level < text.Length && text[level] == '#')
            {
                level++;
            }

            // A line of only hashes, such as "###", keeps level 3 because the index reaches the
            // end of the string.
            if (level < text.Length && text[level] != ' ')
            {
                level = 0;
            }

            // Seven or more hashes fall back to plain text; the whole line, hashes included, then
            // keeps size 12.
            if (level >= _markdownSizes.Length)
            {
                level = 0;
            }

            return level;
        }


        private static string InsertTagsWithLevel(string text, int level)
        {
            string color = EditorGUIUtility.isProSkin ? "white" : "black";
            // Only the counted '#' characters are cut off; a plain line (level 0) is wrapped
            // unchanged.
            return $"<size={_markdownSizes[level]}><color={color}>{text[level..]}</color></size>";
        }


        private static bool hasListMarker(string text)
        {
            // The marker must be at the very start of the line; indented items are left as they
            // are.
            return text.StartsWith("- ") || text.StartsWith("* ") || text.StartsWith("+ ");
        }

        private static string ReplaceListMarker(string text)
        {
            // Replaces only the marker character, so "- item" becomes "• item".
            return "•" + text[1..];
        }

    }
}
