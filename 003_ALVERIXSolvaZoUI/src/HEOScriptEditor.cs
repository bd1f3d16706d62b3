/*
 * Edits a HEOScript's list of script entries, each pairing a chosen .hs text asset with a
 * component name, and draws it only after LoginManager reports a login. Each draw first moves a
 * legacy single-script setup into the list, then lays out a ReorderableList whose callbacks draw,
 * add and remove entries. An entry stores its asset as a position in a list of .hs assets with
 * duplicate names removed, rebuilt on every draw. The asset and its name are also written to the
 * target's top-level fields. A warning appears when two entries share both the index and the
 * component name.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(HEOScript))]
    [CanEditMultipleObjects]
    public class HEOScriptEditor : CustomBaseEditor
    {
        /// <summary>
        /// These are serialized field names: the first two are read on each list element, and the
        /// last two on the target object itself.
        /// </summary>
        private const string ComponentName = "componentName";
        private const string SelectedIndex = "selectedIndex";
        private const string ScriptName = "ScriptName";
        private const string HeliScript = "_heliScript";

        private UnityEditorInternal.ReorderableList _reorderableList;
        private SerializedProperty _hsComponents;

        protected override string ComponentTitle => TranslationDatabase.GetTranslation("HEOScript_Title");
        protected override string HelpButtonURL_Path => "VKCComponents/VKCAttributeScript";
        protected override bool IsFooterButtonVisible => false;
        protected override bool IsHeliScriptTemplateButtonVisible => true;

        protected override void DrawCustomInspector()
        {
            var hsScript = (HEOScript)target;
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }
            var hsScriptObject = (HEOScript)target;
            serializedObject.Update();

            using (var changeCheck = new EditorGUI.ChangeCheckScope())
            {
                // Backward compatibility
                if (hsScript.hsComponents.Count == 0)
                {
                    // This runs on every draw while the list is empty, and it changes the
                    // component directly rather than through serializedObject. When there is no
                    // legacy value, the empty list is just replaced by a new empty one.
                    hsScript.hsComponents = new List<HsComponentData>();
                    if (!string.IsNullOrEmpty(hsScript.hsComponent))
                    {
                        // Looks up the legacy ScriptName among .hs asset names, keeping the first
                        // asset of each name so the index matches the list that DrawElement uses.
                        // An unknown name gives -1.
                        var index = WorldSettingHSHelper.GetAssets(true)
                                        .Where(asset => AssetDatabase.GetAssetPath(asset).EndsWith(".hs"))
                                        .GroupBy(asset => asset.name)
                                        .Select(g => g.First())
                                        .Select(asset => asset.name)
                                        .ToList()
                                        .IndexOf(hsScript.ScriptName);
                        hsScript.hsComponents.Add(new HsComponentData(hsScript.hsComponent, index));
                    }
                }
                if (_reorderableList == null)
                {
                    InitializeReorderableList();
                }
                _reorderableList.DoLayoutList();
            }
            // Writes back any edits that the list callbacks did not already apply.
            serializedObject.ApplyModifiedProperties();

            if (CheckDuplication())
            {
                EditorGUILayout.HelpBox(TranslationDatabase.GetTranslation("HEOScript_DuplicationWarning"), MessageType.Warning, true);
            }
        }

        private void OnEnable()
        {
            _hsComponents = serializedObject.FindProperty("hsComponents");
        }

        private void InitializeReorderableList()
        {
            _reorderableList = new UnityEditorInternal.ReorderableList(serializedObject, _hsComponents)
            {
                drawHeaderCallback = DrawHeader,
                drawElementCallback = DrawElement,
                elementHeightCallback = ElementHeight,
                onAddCallback = OnAdd,
                onRemoveCallback = OnRemove,
                drawNoneElementCallback = DrawNoneElement
            };
        }

        private void DrawHeader(Rect rect)
        {
            EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOScript_HSComponents_Header"));
        }

        private void DrawElement(Rect rect, int index, bool isActive, bool isFocused)
        {
            // Refreshes the serialized state before reading this element, because each entry's
            // edits are applied as soon as they happen.
            serializedObject.Update();
            EditorGUI.BeginChangeCheck();

            var element = _hsComponents.GetArrayElementAtIndex(index);
            var componentNameProp = element.FindPropertyRelative(ComponentName);
            var selectedIndexProp = element.FindPropertyRelative(SelectedIndex);

            var label = TranslationDatabase.GetTranslation("HEOScript_HeliScript");
            var hsNameProp = serializedObject.FindProperty(ScriptName);
            var hsProp = serializedObject.FindProperty(HeliScript);
            // Rebuilt for every element on every draw, this list holds .hs assets only, the first
            // asset of each name, in the order GetAssets returns them. selectedIndex is resolved
            // as a position in this list.
            var assets = WorldSettingHSHelper.GetAssets(true)
                .Where(asset => AssetDatabase.GetAssetPath(asset).EndsWith(".hs"))
                .GroupBy(asset => asset.name)
                .Select(g => g.First())
                .ToList();
            var hsAssetNames = assets.Select(asset => asset.name).ToList();

            var lineHeight = EditorGUIUtility.singleLineHeight;
            var buttonWidth = 60f;
            var buttonPadding = 4f;

            {
                var fieldRect = rect;
                // On the first row, the object field leaves 64 pixels on the right (a 60-pixel
                // button plus 4 pixels of padding) for the Select button.
                fieldRect.width -= buttonWidth + buttonPadding;
                fieldRect.height = lineHeight;
                var assetIndex = selectedIndexProp.intValue;
                // A negative or out-of-range index means no asset is shown, rather than a lookup
                // outside the list.
                var asset = assetIndex >= 0 && assetIndex < assets.Count ? assets[assetIndex] as TextAsset : null;
                var currentAsset = (TextAsset)EditorGUI.ObjectField(fieldRect, label, asset, typeof(TextAsset), false);
                // Reacts only when the field returns an asset different from the one resolved from
                // selectedIndex.
                if (currentAsset != asset)
                {
                    // Dropping a text asset whose path does not end in .hs clears the slot.
                    if (currentAsset != null && !AssetDatabase.GetAssetPath(currentAsset).EndsWith(".hs"))
                    {
                        currentAsset = null;
                    }
                    // All four fields are updated together. The asset and its name go to the
                    // target's shared top-level fields, so the entry edited last decides them; the
                    // component name comes from SelectHeliScript, and the index is -1 when the
                    // slot is cleared.
                    hsProp.objectReferenceValue = currentAsset;
                    hsNameProp.stringValue = currentAsset != null ? currentAsset.name : string.Empty;
                    componentNameProp.stringValue = currentAsset != null ? WorldSettingHSHelper.SelectHeliScript(currentAsset) : string.Empty;
                    selectedIndexProp.intValue = currentAsset != null ? hsAssetNames.IndexOf(currentAsset.name) : -1;
                    serializedObject.ApplyModifiedProperties();
                }
            }

            {
                var buttonRect = rect;
                // Places the button right-aligned in the space the object field left free.
                buttonRect.x = rect.xMax - buttonWidth;
                buttonRect.width = buttonWidth;
                buttonRect.height = lineHeight;
                if (GUI.Button(buttonRect, new GUIContent(TranslationDatabase.GetTranslation("General_Select"))))
                {
                    // Opens a selector limited to names ending in .hs and hands the chosen asset
                    // to OnSelect. OnSelect applies the serialized object itself instead of
                    // relying on the rest of this draw.
                    EditorWindow.GetWindow<FilteredObjectSelector>(true,
                        TranslationDatabase.GetTranslation("General_Select")).Set(
                        new FileNameFilter(s => s.EndsWith(".hs")), OnSelect);
                    void OnSelect(UnityEngine.Object asset)
                    {
                        // A choice that is not a TextAsset becomes null and clears the entry the
                        // same way the object field does.
                        var textAsset = asset as TextAsset;
                        hsProp.objectReferenceValue = textAsset;
                        hsNameProp.stringValue = textAsset != null ? textAsset.name : string.Empty;
                        componentNameProp.stringValue = textAsset != null ? WorldSettingHSHelper.SelectHeliScript(textAsset) : string.Empty;
                        selectedIndexProp.intValue = textAsset != null ? hsAssetNames.IndexOf(textAsset.name) : -1;
                        serializedObject.ApplyModifiedProperties();
                    }
                }
            }

            {
                var textFieldRect = rect;
                // The second row starts one line plus 4 pixels down, which fits inside the height
                // ElementHeight reserves.
                textFieldRect.y = rect.y + lineHeight + buttonPadding;
                textFieldRect.height = lineHeight;
                var label2 = new GUIContent(TranslationDatabase.GetTranslation("HEOScript_HSComponents_Header"));
                EditorGUI.PropertyField(textFieldRect, componentNameProp, label2);
            }

            if (EditorGUI.EndChangeCheck())
            {
                serializedObject.ApplyModifiedProperties();
            }
        }

        private float ElementHeight(int index)
        {
            // Reserves two rows of one line plus 4 pixels each: with an 18-pixel line this gives
            // 44 pixels.
            return (EditorGUIUtility.singleLineHeight + 4) * 2;
        }

        private void OnAdd(UnityEditorInternal.ReorderableList list)
        {
            serializedObject.Update();
            var index = list.serializedProperty.arraySize;
            list.serializedProperty.arraySize++;
            var element = list.serializedProperty.GetArrayElementAtIndex(index);
            // A new entry starts with no asset (-1) and no component name, rather than keeping
            // values copied into the grown slot.
            element.FindPropertyRelative(SelectedIndex).intValue = -1;
            element.FindPropertyRelative(ComponentName).stringValue = null;
            serializedObject.ApplyModifiedProperties();
        }

        private void OnRemove(UnityEditorInternal.ReorderableList list)
        {
            serializedObject.Update();
            // Deletes the entry at the list's current selection and applies the change at once.
            list.serializedProperty.DeleteArrayElementAtIndex(list.index);
            serializedObject.ApplyModifiedProperties();
        }

        private void DrawNoneElement(Rect rect)
        {
            EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty"));
        }

        private bool CheckDuplication()
        {
            var assets = Enumerable.Range(0, _hsComponents.arraySize)
                                   .Select(x => _hsComponents.GetArrayElementAtIndex(x))
                                   .Select(x => (x.FindPropertyRelative(SelectedIndex).intValue, x.FindPropertyRelative(ComponentName).stringValue));
            // Entries count as repeats only when both the asset index and the component name
            // match. Two freshly added entries, both -1 with no name, already trigger the warning.
            return assets.Count() != assets.Distinct().Count();
        }
    }
}
