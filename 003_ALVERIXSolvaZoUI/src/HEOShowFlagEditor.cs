/*
 * Draws the inspector for HEOShowFlag components, with multi-object editing, behind a login check:
 * when not logged in it shows an alert and draws nothing else. The three toggles of the nested
 * _showFlag property are drawn directly, and its showFlags string array is edited through one enum
 * popup per element inside a collapsible section. All edits go through the serialized object and
 * are applied once at the end, only if the change check saw an edit.
 */
using System;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CanEditMultipleObjects]
    [CustomEditor(typeof(HEOShowFlag))]
    public class HEOShowFlagEditor : CustomBaseEditor
    {
        /// <summary>
        /// Records, per showFlags entry, whether that entry's popup changed on the most recent
        /// draw; it has room for nine entries.
        /// </summary>
        private readonly bool[] _changed = new bool[9];
        /// <summary>
        /// Open state of the additional-settings section, kept in this editor instance rather than
        /// on the component.
        /// </summary>
        private bool _showFoldout;

        protected override string ComponentTitle => TranslationDatabase.GetTranslation("HEOShowFlag_Title");
        protected override string HelpButtonURL_Path => $"VKCComponents/VKCAttributeShowFlag";
        protected override bool IsFooterButtonVisible => false;

        protected override void DrawCustomInspector()
        {
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }

            // The scope is disposed at method end, after change.changed has been read below, so it
            // covers every field drawn here.
            using var change = new EditorGUI.ChangeCheckScope();
            serializedObject.Update();
            
            var showFlag = serializedObject.FindProperty("_showFlag");
            var show = showFlag.FindPropertyRelative("show");
            var zwriteenable = showFlag.FindPropertyRelative("zwriteenable");
            var alphablendtoopaque = showFlag.FindPropertyRelative("alphablendtoopaque");
            
            EditorGUILayout.PropertyField(show, new GUIContent(TranslationDatabase.GetTranslation("HEOShowFlag_Show")));
            EditorGUILayout.PropertyField(zwriteenable, new GUIContent(TranslationDatabase.GetTranslation("HEOShowFlag_ZWriteEnable")));
            EditorGUILayout.PropertyField(alphablendtoopaque, new GUIContent(TranslationDatabase.GetTranslation("HEOShowFlag_AlphaBlendToOpaque")));

            _showFoldout = EditorGUILayout.Foldout(_showFoldout, TranslationDatabase.GetTranslation("General_AdditionalSettings"));

            if (_showFoldout)
            {
                using (new EditorGUILayout.VerticalScope(EditorStyles.helpBox))
                {
                    EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOShowFlag_ShowFlags_Title"), EditorStyles.boldLabel);
                    using (new EditorGUI.IndentLevelScope())
                    {
                        var showFlags = showFlag.FindPropertyRelative("showFlags");
                        for (var i = 0; i < showFlags.arraySize; ++i)
                        {
                            var flag = showFlags.GetArrayElementAtIndex(i);
                            // Labels are 1-based, so element 0 reads "show1".
                            var label = $"show{i + 1}";
                            // Each entry is stored as the name of a Condition value; Enum.Parse
                            // throws if the stored text is not such a name.
                            var value = (HEOShowFlag.Condition)Enum.Parse(typeof(HEOShowFlag.Condition), flag.stringValue);
                            var newVal = (HEOShowFlag.Condition)EditorGUILayout.EnumPopup(label, value);

                            // The string is rewritten only when the popup picks a different value,
                            // so unchanged entries keep their exact stored text.
                            if (_changed[i] = (value != newVal))
                            {
                                flag.stringValue = newVal.ToString();
                            }
                        }
                    }
                }
            }

            if (change.changed)
            {
                serializedObject.ApplyModifiedProperties();
            }
        }
    }
}
