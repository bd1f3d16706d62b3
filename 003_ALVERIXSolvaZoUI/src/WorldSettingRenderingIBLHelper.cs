/*
 * Editor helper that builds two ReorderableLists for editing the string file paths of IBL cubemap
 * images stored under "_rendering.ibl" in a serialized setting. InitIBLlist first fills missing
 * paths with defaults through InitCubemap, then creates a diffuse list and a specular list. Each
 * row in them shows a face label, an editable path field and a button that opens a PNG file
 * picker. Every edit is applied to the serialized object at once. GetExportIndex converts a row's
 * position into the export face order given by iblExportNamesIndex.
 */
using System.IO;
using UnityEngine;
using UnityEditor;
using UnityEditorInternal;
using ALVERIX.SolvaZo.Builder;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.UI
{
    public static class WorldSettingRenderingIBLHelper
    {
        /// <summary>
        /// Face names in row order; a row's label uses index modulo 6 to pick from this array.
        /// </summary>
        private static readonly string[] iblImageNames = new[] { "NegX", "NegY", "NegZ", "PosX", "PosY", "PosZ" };
        // ランタイム用 0NegX 1PosX 2NegY 3PosY 4NegZ 5PosZ
        // エクスポート用 NegX:1 NegY:3 NegZ:5 PosX:0 PosY:2 PosZ:4
        public static string CUBEMAP_DIFFUSE_PATH = "ibl/diffuse/ibl_diffuse_cube_0.png";
        /// <summary>
        /// Default path written into every specular element when that list is first filled.
        /// </summary>
        public static string CUBEMAP_SPECULAR_PATH = "ibl/specular/ibl_specular_cube_0_0.png";
        /// <summary>
        /// Indexed by row position modulo the length passed to GetExportIndex.
        /// </summary>
        public static int[] iblExportNamesIndex = new int[] { 1, 3, 5, 0, 2, 4 };
        private static readonly float BUTTON_WIDTH = 60;
        private const string IBL_PROPERTY = "_rendering.ibl";

        public static void InitIBLlist(SerializedObject serObj, out ReorderableList diffuseList, out ReorderableList specularList)
        {
            // Defaults must be in place before the lists are built, so every row has an element to
            // draw.
            InitCubemap(serObj);

            InitReorderableList(serObj, IBL_PROPERTY, "_cubemap_diffuse", "Diffuse Map", "Diffuse", TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_IBL_Diffuse_Select"), out diffuseList);
            InitReorderableList(serObj, IBL_PROPERTY, "_cubemap_specular", "Specular Map", "Specular", TranslationDatabase.GetTranslation("HEOWorldSetting_Rendering_IBL_Specular_Select"), out specularList);
        }

        public static void InitCubemap(SerializedObject setting)
        {
            var iblSetting = setting.FindProperty(IBL_PROPERTY);
            var diffuseList = iblSetting.FindPropertyRelative("_cubemap_diffuse");
            var specularList = iblSetting.FindPropertyRelative("_cubemap_specular");
            var iblspecularmipmapcount = iblSetting.FindPropertyRelative("_iblspecularmipmapcount");

            // The diffuse list is forced to exactly six entries, one per cube face. Any other
            // size, even seven, resets all six to the default path.
            if (diffuseList.arraySize != 6)
                SetList(diffuseList, 6, CUBEMAP_DIFFUSE_PATH);
            // The specular list is filled only when empty, with one entry per
            // "_iblspecularmipmapcount". A count of 0 leaves it empty.
            if (specularList.arraySize == 0)
                SetList(specularList, iblspecularmipmapcount.intValue, CUBEMAP_SPECULAR_PATH);
        }

        private static void SetList(SerializedProperty list, int count, string defaultPath)
        {
            // Setting arraySize first makes sure every index in the loop exists; all entries, old
            // or new, are then overwritten with the default.
            list.arraySize = count;

            for (int i = 0; i < count; i++)
            {
                list.GetArrayElementAtIndex(i).stringValue = defaultPath;
            }

            list.serializedObject.ApplyModifiedProperties();
        }

        private static void InitReorderableList(SerializedObject serObj, string iblProp, string cubemapProp, string header, string label, string title, out ReorderableList reorderable)
        {
            var iblSetting = serObj.FindProperty(iblProp);

            var cubemapSP = iblSetting.FindPropertyRelative(cubemapProp);

            reorderable = new ReorderableList(serObj, cubemapSP)
            {
                displayAdd = false,
                displayRemove = false,

                drawHeaderCallback = (rect) =>
                {
                    EditorGUI.LabelField(rect, header);
                },

                drawElementCallback = (rect, index, isActive, isFocus) =>
                {
                    var iblPath = cubemapSP.GetArrayElementAtIndex(index);
                    var itemPropHeight = EditorGUI.GetPropertyHeight(iblPath);

                    DrawSelectPathView(rect, index, serObj, itemPropHeight, iblPath, label, title);
                },

                elementHeightCallback = (index) =>
                {
                    var h = 0f;
                    var iblPath = cubemapSP.GetArrayElementAtIndex(index);
                    // The row height is the path property's height plus a spacing above and below.
                    return h + EditorGUI.GetPropertyHeight(iblPath) + EditorGUIUtility.standardVerticalSpacing * 2;
                },

                onAddCallback = (list) =>
                {
                    // The new entry is appended with an empty path and becomes the selection.
                    list.serializedProperty.arraySize++;
                    list.index = list.serializedProperty.arraySize - 1;
                    list.serializedProperty.GetArrayElementAtIndex(list.index).stringValue = "";
                    serObj.ApplyModifiedProperties();
                },

                onRemoveCallback = (list) =>
                {
                    list.serializedProperty.DeleteArrayElementAtIndex(list.index);
                    serObj.ApplyModifiedProperties();
                },
                onChangedCallback = (list) =>
                {
                    list.serializedProperty.serializedObject.ApplyModifiedProperties();
                }
            };
        }

        private static void DrawSelectPathView(Rect rect, int index, SerializedObject serObj, float itemPropHeight, SerializedProperty pathSP, string label, string title)
        {
            var basePosY = rect.y + EditorGUIUtility.standardVerticalSpacing;

            // The label narrows by 35 for each indent level; the text field takes the remaining
            // width minus the 60-wide button.
            var labelRect = new Rect(rect.x, rect.y, ((EditorGUIUtility.labelWidth) - EditorGUI.indentLevel * 35), itemPropHeight);
            var textFieldRect = new Rect(labelRect.xMax + EditorGUIUtility.standardVerticalSpacing, basePosY, rect.width - labelRect.width - BUTTON_WIDTH, itemPropHeight);
            var buttonRect = new Rect(textFieldRect.xMax + EditorGUIUtility.standardVerticalSpacing, basePosY, BUTTON_WIDTH, itemPropHeight);

            // The label shows the group number, face and kind. For example, index 7 gives 7 / 6 =
            // 1 and 7 % 6 = 1, so "1 NegY Specular".
            EditorGUI.LabelField(labelRect, new GUIContent($"{index / iblImageNames.Length} {iblImageNames[index % iblImageNames.Length]} {label}"));
            var editingPath = EditorGUI.TextField(textFieldRect, pathSP.stringValue);

            if (editingPath != pathSP.stringValue)
            {
                pathSP.stringValue = editingPath;
                serObj.ApplyModifiedProperties();
            }

            if (VKCEditorUIHelper.ChangelessButton(buttonRect))
            {
                // The picker opens at the current path when that file exists, otherwise at the
                // project's Assets folder.
                string dicStr = File.Exists(pathSP.stringValue) ? pathSP.stringValue : Application.dataPath;
                dicStr = EditorUtility.OpenFilePanel(title, dicStr, "PNG");

                // A cancelled panel returns an empty string, which leaves the stored path
                // unchanged.
                if (!string.IsNullOrEmpty(dicStr))
                {
                    pathSP.stringValue = dicStr;
                    serObj.ApplyModifiedProperties();
                }
            }
        }

        public static int GetExportIndex(int index, int length)
        {
            // For example, GetExportIndex(7, 6) reads slot 7 % 6 = 1 and returns 3. A length above
            // 6 can reach past the six-entry table.
            return iblExportNamesIndex[index % length];
        }
    }
}
