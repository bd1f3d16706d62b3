using System.Collections.Generic;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEditorInternal;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// Draws the nameplate list of an HEONameplate: each entry's own fields, reordering and
    /// removal, and an add button opening the type picker (NameplateTypePopup), which adds to the
    /// same list.
    /// </summary>
    public class NameplateFieldLayout
    {
        private readonly List<INameplate> _nameplates;
        private readonly ReorderableList _list;

        public NameplateFieldLayout(List<INameplate> nameplates)
        {
            _nameplates = nameplates;
            _list = new ReorderableList(_nameplates, typeof(INameplate), true, true, true, true)
            {
                drawHeaderCallback = rect => EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEONameplate_Title")),
                drawElementCallback = (rect, index, isActive, isFocused) => _nameplates[index].ShowComponentLayout(rect),
                elementHeightCallback = index => _nameplates[index].PropertyHeight,
                onAddDropdownCallback = (rect, list) => PopupWindow.Show(rect, new NameplateTypePopup(_nameplates)),
            };
        }

        public void ShowVariableNameplateField()
        {
            _list.DoLayoutList();
        }
    }
}
