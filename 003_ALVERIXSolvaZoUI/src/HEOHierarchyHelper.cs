/*
 * Adds GameObject menu entries that act on the object selected in the Hierarchy: exporting it as
 * HEM or HEO, opening an animation converter for humanoid rigs, and building a scene object that
 * points at a freshly exported HEO. Each action is paired with a bool check under the same menu
 * key and priority, and the check returns true only when the selection fits. The two HEO actions
 * first open the Draco settings window and do their work in its callback. That callback reads
 * Selection again, so what is selected when the user confirms is what gets exported. Exported
 * files become asset references only when they land under the project's Assets folder.
 */
using System.Threading.Tasks;
using HEOExporter.HEO;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.FileManagement;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public static class HEOHierarchyHelper
    {
        /// <summary>
        /// Used only to size the converter window: 128 * 6.5 = 832 wide and 128 * 2 = 256 tall.
        /// </summary>
        static readonly int ICON_SIZE = 128;

        [LocalizedMenuItem("GameObject/", "HierarchyHEMExport_title", "", false, 20)]
        public static bool ValidateHEMExpoerHelper()
        {
            var activeObject = Selection.activeObject;
            if (activeObject == null) return false;
            // The as-cast yields null for selected assets that are not GameObjects, such as a
            // material, so only a GameObject makes this return true.
            return (activeObject as GameObject) != null;
        }
        [LocalizedMenuItem("GameObject/", "HierarchyHEMExport_title", "", false, 20)]
        public static void HEMExpoerHelper()
        {
            HEMExporter.Export(true);
        }
        [LocalizedMenuItem("GameObject/", "HierarchyHEOExport_title", "", false, 21)]
        public static bool ValidateHEOExporterHelper()
        {
            var activeObject = Selection.activeObject;
            if (activeObject == null) return false;
            return (activeObject as GameObject) != null;
        }

        [LocalizedMenuItem("GameObject/", "HierarchyHEOExport_title", "", false, 21)]
        public static void HEOExporterHelper()
        {
            var gameObject = Selection.activeObject as GameObject;
            if (gameObject == null) return;

            // Nothing is exported here; the settings window passes the chosen Draco settings to
            // the callback, and the export starts only then.
            DracoSettingWindow.Open().SetCallback(async (HEODracoSettings settings) => await ExportGameObjectToHEO(settings));
        }

        private static async Task ExportGameObjectToHEO(HEODracoSettings settings)
        {
            // Selection is read again because it may have changed while the settings window was
            // open; a cleared selection ends quietly with no dialog.
            var gameObject = Selection.activeObject as GameObject;
            if (gameObject == null) return;
            var savePath = EditorUtility.SaveFilePanel("Save HEO", string.Empty, gameObject.name + ".heo", "heo");
            // SaveFilePanel returns an empty string when the user cancels, so nothing is written
            // and no result dialog appears.
            if (string.IsNullOrEmpty(savePath)) return;

            // Only the success flag is used here; the written path is discarded, unlike in
            // CreateVKCItemObjectInScene.
            var (status, _) = await HEOExporterInternal.Export(gameObject, savePath, settings);
            var message = status
                ? TranslationDatabase.GetTranslation("Dialog_HEOExporter_Success")
                : TranslationDatabase.GetTranslation("Dialog_HEOExporter_Error");
            var closeBtn = TranslationDatabase.GetTranslation("Dialog_HEOExporter_Close");
            EditorUtility.DisplayDialog("HEOExporter", message, closeBtn);
        }

        [LocalizedMenuItem("GameObject/", "HierarchyHEMAnimationConverter_title", "", false, 22)]
        public static bool ValidateHEMAnimationConverter()
        {
            var SelectObject = Selection.activeObject as GameObject;
            if (SelectObject == null) return false;
            if (!SelectObject.TryGetComponent( out Animator animatorObject)) return false;
            if (animatorObject.avatar == null) return false;
            // True only for a GameObject with an Animator whose avatar exists and is humanoid; a
            // missing Animator, a missing avatar or a generic rig returns false.
            return animatorObject.avatar.isHuman;
        }

        [LocalizedMenuItem("GameObject/", "HierarchyHEMAnimationConverter_title", "", false, 22)]
        public static void HEMAnimationConverter()
        {
            // The window is created and sized before the selection is checked, so it still opens
            // when a later check returns early; HumanoidObj is then left unset.
            var window = EditorWindow.CreateWindow<HEMAnimationConverterEditor>();
            window.minSize = new Vector2(ICON_SIZE * 6.5f, ICON_SIZE * 2);
            window.titleContent = new GUIContent("HEM Animation Converter");
            window.autoRepaintOnSceneChange = true;

            var SelectObject = Selection.activeObject as GameObject;
            if (SelectObject == null) return;
            if (!SelectObject.TryGetComponent( out Animator animatorObject)) return;
            var avater = animatorObject.avatar;
            if (!avater.isHuman) return;

            // The avatar's asset path is that of the asset file it is stored in, and loading that
            // path as a GameObject gives the main object only when that file holds a model or
            // prefab; otherwise the load is null and the window gets no humanoid.
            var humanoid = AssetDatabase.LoadAssetAtPath<GameObject>(AssetDatabase.GetAssetPath(avater));
            if (humanoid == null) return;
            window.HumanoidObj = humanoid;
        }

        [LocalizedMenuItem("GameObject/", "HierarchyHEOCreator_title", "", false, 22)]
        public static bool ValidateHEOCreator()
        {
            var activeObject = Selection.activeObject;
            if (activeObject == null) return false;
            return (activeObject as GameObject) != null;
        }

        [LocalizedMenuItem("GameObject/", "HierarchyHEOCreator_title", "", false, 22)]
        public static async void HEOCreator()
        {
            if (Selection.activeObject as GameObject == null) return;
            DracoSettingWindow.Open().SetCallback(async (HEODracoSettings settings) => await CreateVKCItemObjectInScene(settings));
        }

        /// <summary>
        /// Exports the selection to HEO and, when the file sits under Assets, adds a sibling object
        /// whose HEOObject points at the imported file, plus a HEM file in Pose mode if the source
        /// has an Animator; the source is then deactivated.
        /// </summary>
        private static async Task CreateVKCItemObjectInScene(HEODracoSettings settings)
        {
            var target = Selection.activeObject as GameObject;
            if (target == null) return;

            string savePath = EditorUtility.SaveFilePanel("Save HEO", string.Empty, target.name + ".heo", "heo");
            if (string.IsNullOrEmpty(savePath)) return;

            var (status, toPath) = await HEOExporterInternal.Export(target, savePath, settings);
            // A failed export stops here, before any HEM export or scene change.
            if (!status) return;
            // Selection is read again after the await; the Animator check and the new object's
            // name use this value, while the exports and parenting use target.
            var selectedGameObject = Selection.activeObject as GameObject;
            if (selectedGameObject == null) return;
            if (string.IsNullOrEmpty(toPath)) return;

            Animator animatorObject = selectedGameObject.GetComponent<Animator>();

            var hemPath = string.Empty;
            // HEM is exported only for objects with an Animator; otherwise hemPath stays empty,
            // which later skips Pose mode.
            if (animatorObject != null)
            {
                hemPath = HEMExporter.ExportPublic(target);
            }

            if (string.IsNullOrEmpty(toPath)) return;
            // Refresh imports the newly written files so LoadAssetAtPath below can find them.
            AssetDatabase.Refresh();
            // dataPath uses forward slashes; converting them to the platform's separator matches
            // the GetFullPath form (backslashes on Windows), so files under Assets pass.
            if (System.IO.Path.GetFullPath(toPath).StartsWith(Application.dataPath.Replace('/', System.IO.Path.DirectorySeparatorChar)))
            {
                // For example, with dataPath "C:/P/Assets", the path "C:/P/Assets/Out/a.heo"
                // becomes "Assets/Out/a.heo".
                string heoAssetPath = GetRelativePath(toPath);
                GameObject HEODataObj = new GameObject(selectedGameObject.name + "_VKCItemObject", typeof(HEOObject));
                HEOObject HEOComponent = HEODataObj.GetComponent<HEOObject>();
                // Parenting to the source's parent places the new object beside the source; a
                // root-level source gives a root-level object.
                HEODataObj.transform.SetParent(target.transform.parent);
                HEOComponent.heoOrVrm = AssetDatabase.LoadAssetAtPath<TextAsset>(heoAssetPath);

                if (!string.IsNullOrEmpty(hemPath) && System.IO.Path.GetFullPath(hemPath).StartsWith(Application.dataPath.Replace('/', System.IO.Path.DirectorySeparatorChar)))
                {
                    string hemAssetPath = GetRelativePath(hemPath);
                    // Pose mode and the HEM reference are set only when the HEM file also lies
                    // under Assets; otherwise the object keeps its default mode with only the HEO.
                    HEOComponent.objectMode = ObjectMode.Pose;
                    HEOComponent.hem = AssetDatabase.LoadAssetAtPath<TextAsset>(hemAssetPath);
                }
                // Hiding the source leaves only the new HEO-backed object visible; a file saved
                // outside Assets skips this whole block and leaves the scene untouched.
                target.SetActive(false);
            }
        }
        
        // 絶対パスからプロジェクト相対パスを取得
        private static string GetRelativePath(string fullPath)
        {
            // The Replace only matches when fullPath uses the same forward slashes as dataPath;
            // for example, "C:/P/Assets/Out/a.heo" becomes "/Out/a.heo", then "Out/a.heo", then
            // "Assets/Out/a.heo".
            string assetPath = fullPath.Replace(Application.dataPath, "");
            if (assetPath.StartsWith("/"))
            {
                assetPath = assetPath.Substring(1, assetPath.Length - 1);
            }
            return "Assets/" + assetPath;
        }
    }
}
