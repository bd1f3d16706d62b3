/*
 * Draws the item's show, autoloading and clickable flags from the serialized "_object" property, a
 * file-mode popup with the file field for that mode, and a preview toggle. Any change applies the
 * serialized properties and then rebuilds or removes the preview. ShowPreviewObject deletes the
 * old preview first, so each HEOObject has at most one PreviewObjectRoot, and CurrentShowFile
 * records which file it shows.
 */
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.FileManagement;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// Inspector for HEOObject: the model file of its file mode, the item flags, and the scene
    /// preview of the file under PreviewObjectRoot, which a build removes and shows again through
    /// DeletePreviewObject and ShowPreviewObject.
    /// </summary>
    [CustomEditor(typeof(HEOObject))]
    public class HEOObjectEditor : CustomBaseEditor
    {
        /// <summary>
        /// fileMode is both the popup index into this array and compared with FileModeType values,
        /// so this order must match those values.
        /// </summary>
        private static readonly string[] s_fileModes = { "heo", "vrm", "hrm", "glb" };

        private void OnEnable()
        {
            var heoObject = (HEOObject)target;
            // The root is created with DontSave and is not stored in the scene, so after the scene
            // is reopened it is null and gets rebuilt here when the preview is wanted.
            if (heoObject.AutoShowHEO && heoObject.PreviewObjectRoot == null) ShowPreviewObject();
        }

        protected override void DrawCustomInspector()
        {
            // When the user is not logged in, only the alert is drawn and nothing can be changed.
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }
            var heoObject = (HEOObject)target;
            serializedObject.Update();
            using (var changed = new EditorGUI.ChangeCheckScope())
            {
                var objectProperty = serializedObject.FindProperty("_object");
                VKCEditorUIHelper.DrawPropertyRelative(objectProperty, "show", "HEOItem_Show");
                heoObject.fileMode = EditorGUILayout.Popup(TranslationDatabase.GetTranslation("HEOObject_FileMode"), heoObject.fileMode, s_fileModes);
                // hrm mode edits the "hrmPng" field, and any other mode outside vrm, glb and hrm
                // edits "heoOrVrm".
                var fileField = heoObject.fileMode == (int)FileModeType.vrm ? "vrm" : heoObject.fileMode == (int)FileModeType.glb ? "glb" : heoObject.fileMode == (int)FileModeType.hrm ? "hrmPng" : "heoOrVrm";
                // The label is the mode's name; for example, mode index 2 shows "hrm".
                EditorGUILayout.PropertyField(serializedObject.FindProperty(fileField), new GUIContent(s_fileModes[heoObject.fileMode]));
                VKCEditorUIHelper.DrawPropertyRelative(objectProperty, "autoloading", "HEOObject_AutoLoading");
                VKCEditorUIHelper.DrawPropertyRelative(objectProperty, "clickable", "HEOObject_Clickable");
                // Set directly on the component rather than through serializedObject.
                heoObject.AutoShowHEO = EditorGUILayout.Toggle(TranslationDatabase.GetTranslation("HEOObject_ShowPreview"), heoObject.AutoShowHEO);
                if (changed.changed)
                {
                    // Every change, even a flag, rebuilds the preview from scratch.
                    serializedObject.ApplyModifiedProperties();
                    if (heoObject.AutoShowHEO) ShowPreviewObject();
                    else DeletePreviewObject();
                }
            }
        }

        /// <summary>Reads the current file into a new preview under PreviewObjectRoot.</summary>
        public void ShowPreviewObject()
        {
            DeletePreviewObject();
            var heoObject = (HEOObject)target;
            // hrm mode yields null, so its old preview is removed and no new one appears. glb is
            // used only when it is a TextAsset.
            var file = heoObject.fileMode == (int)FileModeType.vrm ? heoObject.vrm : heoObject.fileMode == (int)FileModeType.heo ? heoObject.heoOrVrm : heoObject.fileMode == (int)FileModeType.glb ? heoObject.glb as TextAsset : null;
            if (file == null) return;
            var preview = new HEOPreview(true);
            // DontSave keeps the root out of the saved scene while it stays visible in the
            // hierarchy.
            var root = preview.CreateParentObject(heoObject.transform, "PreviewObjectRoot", HideFlags.DontSave);
            preview.ReadHEOFile(root, AssetDatabase.GetAssetPath(file));
            heoObject.PreviewObjectRoot = root;
            heoObject.CurrentShowFile = file;
        }

        public void DeletePreviewObject()
        {
            var heoObject = (HEOObject)target;
            // DestroyImmediate is used because in the editor there is no frame loop to carry out a
            // deferred Destroy.
            if (heoObject.PreviewObjectRoot != null) DestroyImmediate(heoObject.PreviewObjectRoot);
            heoObject.PreviewObjectRoot = null;
            heoObject.CurrentShowFile = null;
        }
    }
}
