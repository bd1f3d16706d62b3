/*
 * Edits the fields of a new template built from an existing .hs file and saves it. Read fills the
 * name, summary and body from the path, and the host calls it right after construction and before
 * the first Draw. Draw shows editable fields for the name, three tag slots, summary and script
 * body. The save button hands these to HeliScriptTemplateProvider.Save and then raises
 * OnRequestTemplateToHeliScript so the host can switch back to the browser.
 */
using System;
using System.IO;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.FileManagement;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class HeliScriptTemplateCreateTemplateDrawer : IHeliScriptTemplateDrawable
    {
        public event Action OnRequestTemplateToHeliScript;

        private readonly string _path;
        /// <summary>
        /// Three fixed tag slots, each null until edited; all three are passed to Save, filled or
        /// not.
        /// </summary>
        private readonly string[] _tags = new string[3];

        private string _fileName;
        private string _summary;
        private string _body;

        public HeliScriptTemplateCreateTemplateDrawer(string path)
        {
            _path = path;
        }

        public void Read()
        {
            _fileName = Path.GetFileNameWithoutExtension(_path);
            // The summary starts out as the file name with its extension.
            _summary = Path.GetFileName(_path);
            // Reads the whole file as the editable body; File.ReadAllText throws if the path can
            // no longer be read.
            _body = File.ReadAllText(_path);
        }

        void IHeliScriptTemplateDrawable.Draw()
        {
            using (new EditorGUILayout.VerticalScope())
            {
                EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HeliScriptTemplateWindow_FileName"));
                _fileName = EditorGUILayout.TextField(_fileName);

                // Tag
                EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HeliScriptTemplateWindow_Tag"));
                using (new EditorGUILayout.HorizontalScope())
                {
                    // One text field per tag slot, laid out in a single row.
                    for (int i = 0; i < _tags.Length; i++)
                    {
                        _tags[i] = EditorGUILayout.TextField(_tags[i]);
                    }
                }

                EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HeliScriptTemplateWindow_Summary"));
                _summary = EditorGUILayout.TextArea(_summary, GUILayout.Height(200));

                EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HeliScriptTemplateWindow_Script"));
                _body = EditorGUILayout.TextArea(_body);

                if (GUILayout.Button(TranslationDatabase.GetTranslation("HeliScriptTemplateWindow_SaveAsTemplate")))
                {
                    // Saves first and only then raises the event, so a browser built by the host's
                    // handler loads a list that already holds this template.
                    HeliScriptTemplateProvider.Save(_fileName, _tags, _summary, _body);
                    OnRequestTemplateToHeliScript?.Invoke();
                }
            }
        }
    }
}
