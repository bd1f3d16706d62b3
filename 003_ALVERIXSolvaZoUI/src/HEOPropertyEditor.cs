/*
 * Edits a list of key and value string pairs in the inspector, and draws it only after
 * LoginManager reports a login. OnEnable caches the serialized array, the first draw builds a
 * ReorderableList over it, and the list's callbacks draw each pair on two rows and add blank
 * entries. After each layout pass the keys are scanned, and a warning appears when any key
 * repeats.
 */
using System.Linq;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CanEditMultipleObjects]
    [CustomEditor(typeof(HEOProperty))]
    public class HEOPropertyEditor : CustomBaseEditor
    {
        protected override string ComponentTitle => TranslationDatabase.GetTranslation("HEOProperty_Title");
        protected override string HelpButtonURL_Path => "VKCComponents/VKCAttributeProperty";

        protected override bool IsFooterButtonVisible => false;
        //------------- ReorderableList --------------
        private ReorderableList _reorderableList;
        /// <summary>
        /// Holds the serialized "properties" array cached in OnEnable. Each element is read through
        /// its Key and Value sub-fields, so the element type must have fields with those exact
        /// names.
        /// </summary>
        private SerializedProperty _propertiesProp;
        private const string Key = "Key";
        private const string Value = "Value";
        //--------------------------------------------

        private void OnEnable()
        {
            _propertiesProp = serializedObject.FindProperty("properties");
        }

        protected override void DrawCustomInspector()
        {
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }
            serializedObject.Update();
            // The list is built on the first draw and binds to _propertiesProp, so OnEnable must
            // already have cached that property.
            if (_reorderableList == null)
            {
                InitializeReordableList();
            }
            _reorderableList.DoLayoutList();
            serializedObject.ApplyModifiedProperties();

            if (CheckDuplication())
            {
                EditorGUILayout.HelpBox(TranslationDatabase.GetTranslation("HEOProperty_DuplicationWarning"), MessageType.Warning, true);
            }

            Undo.RecordObject(target as HEOProperty, "Set value");
        }

        private void InitializeReordableList()
        {
            _reorderableList = new ReorderableList(serializedObject, _propertiesProp)
            {
                drawHeaderCallback = DrawHeader,
                drawElementCallback = DrawElement,
                elementHeightCallback = ElementHeight,
                onChangedCallback = (ReorderableList _) => CheckDuplication(),
                onAddCallback = OnAdd,
            };
        }

        private void DrawHeader(Rect rect)
        {
            EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOProperty_Title"));
        }

        private void DrawElement(Rect rect, int index, bool isActive, bool isFocused)
        {
            var item = _propertiesProp.GetArrayElementAtIndex(index);
            var keyProp = item.FindPropertyRelative(Key);
            var valueProp = item.FindPropertyRelative(Value);
            var singleLineHeight = EditorGUIUtility.singleLineHeight;

            Rect keyRect = new Rect(rect.x, rect.y, rect.width, singleLineHeight);
            // Value sits one line below Key with no gap between them, and ElementHeight reserves a
            // little extra space past these two lines.
            Rect valueRect = new Rect(rect.x, rect.y + singleLineHeight, rect.width, singleLineHeight);

            EditorGUI.PropertyField(keyRect, keyProp);
            EditorGUI.PropertyField(valueRect, valueProp);
        }

        private void DrawNoneList(Rect rect)
        {
            EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty"));
        }

        private float ElementHeight(int index)
        {
            // Reserves two rows, each one line plus 4 pixels of padding: with an 18-pixel line
            // this gives (18 + 4) * 2 = 44.
            return (EditorGUIUtility.singleLineHeight + 4) * 2;
        }

        private void OnAdd(ReorderableList list)
        {
            // The old size is the index of the new slot, so growing the array by one appends at
            // exactly that slot.
            var index = list.serializedProperty.arraySize;
            list.serializedProperty.arraySize++;
            var item = list.serializedProperty.GetArrayElementAtIndex(index);
            // Both strings are cleared so a new entry starts blank, instead of keeping values
            // Unity copies into a grown slot.
            item.FindPropertyRelative(Key).stringValue = string.Empty;
            item.FindPropertyRelative(Value).stringValue = string.Empty;
        }

        private bool CheckDuplication()
        {
            var keys = Enumerable.Range(0, _propertiesProp.arraySize).Select(x => _propertiesProp.GetArrayElementAtIndex(x)).Select(x => x.FindPropertyRelative(Key).stringValue);
            // Compares the key count with the distinct key count using ordinal string equality.
            // Keys a, b, a give 3 against 2, which returns true, and two freshly added blank keys
            // also count as a repeat.
            return keys.Count() != keys.Distinct().Count();
        }
    }
}
