using System;
using System.Collections.Generic;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// Draws an editable action list: each action's own fields, a button that opens the action
    /// picker (ActionTypePopup), and reordering and removal. ActionSelected tells a reorder or a
    /// removal; the picker tells an added action through its own event.
    /// </summary>
    public class ActionFieldLayout
    {
        public static event Action ActionSelected;

        private static Texture2D s_tabKnobIcon;

        /// <summary>
        /// The drag-knob icon drawn beside an action.
        /// </summary>
        public static Texture2D TabKnobIcon => s_tabKnobIcon != null
            ? s_tabKnobIcon
            : s_tabKnobIcon = AssetDatabase.LoadAssetAtPath<Texture2D>(PathManager.GetImageFolderPath + "TabKnob.png");

        private readonly List<IAction> _actions;
        private readonly ReorderableList _list;

        public ActionFieldLayout(List<IAction> actions)
        {
            _actions = actions;
            _list = new ReorderableList(_actions, typeof(IAction), true, true, true, true)
            {
                drawHeaderCallback = rect => EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOActionTrigger_Actions")),
                drawNoneElementCallback = rect => EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty")),
                drawElementCallback = (rect, index, isActive, isFocused) => _actions[index].ShowComponentLayout(rect),
                elementHeightCallback = index => _actions[index].PropertyHeight,
                onAddDropdownCallback = (rect, list) => OpenPicker(rect, _actions),
                onChangedCallback = list => ActionSelected?.Invoke(),
            };
        }

        public void ShowVariableActionField()
        {
            _list.DoLayoutList();
        }

        /// <summary>
        /// Draws a list without a reorderable frame: each action, a remove button under it, and
        /// an add button opening the picker.
        /// </summary>
        public static void ShowVariableActionField(List<IAction> actions)
        {
            for (int i = 0; i < actions.Count; i++)
            {
                var rect = EditorGUILayout.GetControlRect(false, actions[i].PropertyHeight);
                actions[i].ShowComponentLayout(rect);
                if (GUILayout.Button(TranslationDatabase.GetTranslation("HEOAction_Delete")))
                {
                    actions.RemoveAt(i);
                    ActionSelected?.Invoke();
                    return;
                }
            }
            var addRect = EditorGUILayout.GetControlRect();
            if (GUI.Button(addRect, TranslationDatabase.GetTranslation("HEOAction_Add")))
            {
                OpenPicker(addRect, actions);
            }
        }

        private static void OpenPicker(Rect rect, List<IAction> actions)
        {
            PopupWindow.Show(rect, new ActionTypePopup(actions));
        }
    }
}
