/*
 * Edits a HEOShader's core HCSL text asset and its list of HCSL library assets, and draws them
 * only after LoginManager reports a login. Changing the core field or a library slot calls
 * WorldSettingHSHelper.SelectHCSL with the new asset before the change is applied. Library slots
 * accept only assets whose path ends in .hcsl and are managed through a ReorderableList built on
 * the first draw. A warning appears when the same asset is listed twice.
 */
using System.Linq;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(HEOShader))]
    [CanEditMultipleObjects]
    public class HEOShaderEditor : CustomBaseEditor
    {
        private const string ComponentName = "componentName";
        private const string SelectedIndex = "selectedIndex";
        private const string ScriptName = "ScriptName";
        private const string HeliScript = "_heliScript";

        private SerializedProperty _hcslFile;
        private ReorderableList _reorderableHcslLibs;
        private SerializedProperty _hcslLibs;

        protected override string ComponentTitle => TranslationDatabase.GetTranslation("HEOScript_Title");
        protected override string HelpButtonURL_Path => "VKCComponents/VKCAttributeScript";
        protected override bool IsFooterButtonVisible => false;
        protected override bool IsHeliScriptTemplateButtonVisible => true;

        protected override void DrawCustomInspector()
        {
            var hsShader = (HEOShader)target;
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }

            serializedObject.Update();
            EditorGUI.BeginChangeCheck();
            // This field has no extension check, and SelectHCSL receives null when the new value
            // is not a TextAsset.
            EditorGUILayout.PropertyField(_hcslFile, new GUIContent("HCSLCore"));
            if (EditorGUI.EndChangeCheck())
            {
                WorldSettingHSHelper.SelectHCSL(_hcslFile.objectReferenceValue as TextAsset);
                serializedObject.ApplyModifiedProperties();
            }

            if (_reorderableHcslLibs == null)
            {
                InitializeReorderableList();
            }
            _reorderableHcslLibs.DoLayoutList();

            if (CheckDuplication())
            {
                EditorGUILayout.HelpBox(TranslationDatabase.GetTranslation("HEOScript_DuplicationWarning"), MessageType.Warning, true);
            }
        }

        private void OnEnable()
        {
            _hcslFile = serializedObject.FindProperty("hcslFile");
            _hcslLibs = serializedObject.FindProperty("hcslLibs");
        }

        private void InitializeReorderableList()
        {
            _reorderableHcslLibs = new ReorderableList(serializedObject, _hcslLibs)
            {
                drawHeaderCallback = DrawHeader,
                drawElementCallback = DrawElement,
                onAddCallback = OnAdd,
                onRemoveCallback = OnRemove,
                drawNoneElementCallback = DrawNoneElement
            };
        }

        private void DrawHeader(Rect rect)
        {
            EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOShader_HCSLLibs_Header"));
        }

        private void DrawElement(Rect rect, int index, bool isActive, bool isFocused)
        {
            // Refreshes the serialized state before reading this slot, since slots drawn earlier
            // in the pass may already have applied their own edits.
            serializedObject.Update();
            EditorGUI.BeginChangeCheck();
            var prop = _hcslLibs.GetArrayElementAtIndex(index);
            var textAsset = prop.objectReferenceValue;
            var label = TranslationDatabase.GetTranslation("HEOShader_HCSLLIB");
            // The field fills the whole row, and with no elementHeightCallback set, each row uses
            // the list's default height.
            var currentAsset = (TextAsset)EditorGUI.ObjectField(rect, label, textAsset, typeof(TextAsset), false);
            if (EditorGUI.EndChangeCheck())
            {
                if (currentAsset != null)
                {
                    // Only .hcsl assets are kept and passed to SelectHCSL; any other asset clears
                    // the slot.
                    if (AssetDatabase.GetAssetPath(currentAsset).EndsWith(".hcsl"))
                    {
                        WorldSettingHSHelper.SelectHCSL(currentAsset);
                    }
                    else
                    {
                        currentAsset = null;
                    }
                }
                // The value is written even when it is null, so a rejected drop leaves the slot
                // empty.
                prop.objectReferenceValue = currentAsset;
                serializedObject.ApplyModifiedProperties();
            }
        }

        private void OnAdd(ReorderableList list)
        {
            serializedObject.Update();
            var index = list.serializedProperty.arraySize;
            // The appended slot is set to null so it does not repeat the reference Unity copies
            // from the previous last element.
            list.serializedProperty.arraySize++;
            list.serializedProperty.GetArrayElementAtIndex(index).objectReferenceValue = null;
            serializedObject.ApplyModifiedProperties();
        }

        private void OnRemove(ReorderableList list)
        {
            serializedObject.Update();
            // Removes the slot at the list's current selection and applies the change at once.
            list.serializedProperty.DeleteArrayElementAtIndex(list.index);
            serializedObject.ApplyModifiedProperties();
        }

        private void DrawNoneElement(Rect rect)
        {
            EditorGUI.LabelField(rect, TranslationDatabase.GetTranslation("HEOActionTrigger_ListIsEmpty"));
        }

        private bool CheckDuplication()
        {
            var assets = Enumerable.Range(0, _hcslLibs.arraySize)
                                   .Select(x => _hcslLibs.GetArrayElementAtIndex(x).objectReferenceValue)
                                   .ToList();
            // Compares slots by object reference: A, B, A gives 3 against 2 and shows the warning.
            // Two empty slots also count as repeats, because null equals null.
            return assets.Count() != assets.Distinct().Count();
        }
    }
}
