/*
 * Draws the inspector for HEOClickguide with an Off/On toolbar. Switching it on builds two objects
 * and stores both on the component through serializedObject. The first is a guide frame: a
 * scene-root GameObject with an HEOPlane showing guideframe.png. The second is an area collider,
 * instantiated from a prefab under the guide, whose enter action shows the frame and whose leave
 * action hides it. Switching it off destroys both objects and clears the references. The component
 * is cached in Awake; the toolbar reads that cached component's field directly, while every write
 * goes through serializedObject.
 */
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Components;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.FileManagement;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(HEOClickguide))]
    public class HEOClickguidEditor : CustomBaseEditor
    {
        protected override string ComponentTitle
        {
            get { return TranslationDatabase.GetTranslation("HEOClickguide_Title"); }
        }

        protected override string HelpButtonURL_Path
        {
            get { return "VKCComponents/VKCAttributeClickGuide"; }
        }

        protected override bool IsFooterButtonVisible
        {
            get { return false; }
        }

        private enum OnOff
        {
            Off,
            On
        }

        /// <summary>
        /// Built on first use and shared by every instance of this editor. The labels are the enum
        /// names, not translations.
        /// </summary>
        private static string[] _toolList = null;

        private static string[] ToolbarList
        {
            get
            {
                if (_toolList == null)
                {
                    _toolList = new string[] {OnOff.Off.ToString(), OnOff.On.ToString()};
                }

                return _toolList;
            }
        }

        /// <summary>
        /// Appended to the prefab folder path when the area collider is loaded.
        /// </summary>
        public static readonly string AREACOLLIDER_NAME = "clickarea.prefab";

        private HEOClickguide _guide;

        public void Awake()
        {
            // Cached once; the toolbar and the generate/delete helpers all use this single target.
            _guide = target as HEOClickguide;
        }

        protected override void DrawCustomInspector()
        {
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }

            serializedObject.Update();

            using (var scope = new EditorGUI.ChangeCheckScope())
            {
                // Reads the live component field rather than the serialized copy.
                int enableIndex = _guide.IsClickGuid ? 1 : 0;
                //トグルボタンを表示
                int selectedIndex = GUILayout.Toolbar(enableIndex, ToolbarList);

                // Objects are created or destroyed only when the selection actually changes, so
                // ordinary redraws never add duplicates.
                if (enableIndex != selectedIndex)
                {
                    bool isClickGuide = selectedIndex == 1;
                    serializedObject.FindProperty("IsClickGuid").boolValue = isClickGuide;
                    if (isClickGuide)
                    {
                        GenarateClickguide();
                    }
                    else
                    {
                        DeleteClickguide();
                    }
                }

                // A toolbar switch marks the scope changed, so this apply writes IsClickGuid
                // together with the new or cleared references.
                if (scope.changed)
                {
                    serializedObject.ApplyModifiedProperties();
                }
            }
        }

        public void SetClickGuide(GameObject guideFrame, GameObject areaCollider)
        {
            // All three values go through serializedObject and are written by the apply that
            // follows.
            serializedObject.FindProperty("IsClickGuid").boolValue = true;
            serializedObject.FindProperty("Guideframe").objectReferenceValue = guideFrame;
            serializedObject.FindProperty("Areacollider").objectReferenceValue = areaCollider;
            serializedObject.ApplyModifiedProperties();
        }

        private void GenarateClickguide()
        {
            //Guideframe
            var clickGuideObject = new GameObject(_guide.name + "_clickguide");
            // For a guide named "Door", the frame becomes "Door_clickguide". One texture serves
            // both language slots.
            HEOPlane heoPlane = clickGuideObject.AddComponent<HEOPlane>();
            var loadTexture = AssetDatabase.LoadAssetAtPath<Texture2D>(PathManager.GetImageFolderPath + "guideframe.png");
            heoPlane.textureInJP = loadTexture;
            heoPlane.textureInEN = loadTexture;
            heoPlane.plane.alphablending = true;
            heoPlane.plane.lookatcamera = true;

            IScenePreviewHandler editorHandler = heoPlane;
            editorHandler?.CreateScenePreviewIfNeeded();
            serializedObject.FindProperty("Guideframe").objectReferenceValue = clickGuideObject;

            //AreaCollider
            var areacollider =
                (GameObject) Object.Instantiate(
                    AssetDatabase.LoadAssetAtPath(PathManager.GetPrefabFolderPath + AREACOLLIDER_NAME,
                        typeof(GameObject)));
            // Keeps local values when parenting, then zeroes the position so the collider sits at
            // the guide's origin; it is named, for example, "Door_clickArea".
            areacollider.transform.transform.SetParent(_guide.transform, false);
            areacollider.transform.localPosition = Vector3.zero;

            areacollider.name = _guide.name + "_clickArea";

            // Both actions target the same frame object, so entering the area shows the frame and
            // leaving hides it.
            var _areacollider = areacollider.AddComponent<HEOAreacollider>();
            var _showItem = new ShowItem();
            _showItem.target = clickGuideObject;
            _areacollider.areacollider.actions.Add(_showItem);
            var _hideItem = new HideItem();
            _hideItem.target = clickGuideObject;
            _areacollider.areacollider.leaveactions.Add(_hideItem);

            // Only set on serializedObject; the apply in DrawCustomInspector saves it.
            serializedObject.FindProperty("Areacollider").objectReferenceValue = areacollider;
        }

        private void DeleteClickguide()
        {
            // Destroys through the component's current fields, then clears the matching serialized
            // references.
            Object.DestroyImmediate(_guide.Guideframe);
            serializedObject.FindProperty("Guideframe").objectReferenceValue = null;
            Object.DestroyImmediate(_guide.Areacollider);
            serializedObject.FindProperty("Areacollider").objectReferenceValue = null;
        }
    }
}
