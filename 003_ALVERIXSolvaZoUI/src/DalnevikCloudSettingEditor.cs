/*
 * Custom Unity inspector for DalnevikCloudSetting that lets a logged-in user switch between a base
 * and an advanced mode, and shows or hides the related setting objects in the Hierarchy to match.
 * Awake finds the setting components under the target once, caches them in fields, and applies the
 * saved AdvancedMode through Init. DrawCustomInspector then draws a two-button toolbar bound to
 * the serialized AdvancedMode field and calls Init again whenever the choice flips. Init routes to
 * SetBaseSelected or SetAdvancedSelected, which only change hideFlags on the cached objects. A
 * static handler, registered once, reacts to prefab instance updates that carry the setting.
 */
using ALVERIX.SolvaZo.Builder;
using ALVERIX.SolvaZo.Builder.Components;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;
using BaseSetting = ALVERIX.SolvaZo.Builder.BaseSetting;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(DalnevikCloudSetting))]
    public class DalnevikCloudSettingEditor : AWorldSettingEditor
    {
        /// <summary>
        /// Relative help page path handed to the base editor for its help button.
        /// </summary>
        protected override string HelpButtonURL_Path => "DalnevikCloudSettings/Overview";
        public static readonly GUI.ToolbarButtonSize TabButtonSize = GUI.ToolbarButtonSize.FitToContents;

        /// <summary>
        /// Static, so the prefab update handler is added once per editor domain rather than once
        /// for every inspector opened on this component.
        /// </summary>
        private static bool _isSet = false;
        /// <summary>
        /// Shared toolbar style, set in Awake from the "LargeButton" skin style name through
        /// GUIStyle's implicit conversion from string.
        /// </summary>
        public static GUIStyle Styles;

        private AWorldSettingEditor _childEditor;

        private DalnevikCloudSetting _setting;
        private BaseSetting _baseSetting;
        private WorldCameraSetting _worldCameraSetting;
        private AvatarSetting _avatarFieldSetting;
        private RenderingSetting _renderingSetting;
        private MyAvatarsSetting _myAvatarsSetting;
        private ScriptManager _scripting;

        /// <summary>
        /// Cached toolbar labels: index 0 is the base mode and index 1 the advanced mode, matching
        /// how DrawCustomInspector maps the bool to a toolbar index. They are built once, so a
        /// later language change does not update them.
        /// </summary>
        private static string[] _popupWord;
        public static string[] PopupWord
        {
            get
            {
                if (_popupWord == null)
                {
                    _popupWord = new string[2]
                    {
                        TranslationDatabase.GetTranslation("DalnevikCloudSetting_Base"),
                        TranslationDatabase.GetTranslation("DalnevikCloudSetting_Advanced"),
                    };
                }
                return _popupWord;
            }
        }
        /// <summary>
        /// Last mode seen by this editor; it is compared with the serialized value after the
        /// toolbar is drawn to detect a switch.
        /// </summary>
        private bool _result;

        public override void Awake()
        {
            base.Awake();
            if (!_isSet)
            {
                // Subscribes to Unity's global prefab instance update event; the guard above keeps
                // this from stacking up handlers.
                PrefabUtility.prefabInstanceUpdated += OnPrefabInstanceUpdated;
                _isSet = true;
            }

            DrawTabButtons = false;
            Styles = "LargeButton";
            // GetComponentInChildren also searches the object itself, so each lookup takes the
            // first matching component on this object or any descendant.
            DalnevikCloudSetting setting = target as DalnevikCloudSetting;
            _setting = setting;
            GameObject go = setting.gameObject;
            _baseSetting = go.GetComponentInChildren<BaseSetting>();
            _worldCameraSetting = go.GetComponentInChildren<WorldCameraSetting>();
            _avatarFieldSetting = go.GetComponentInChildren<AvatarSetting>();
            _renderingSetting = go.GetComponentInChildren<RenderingSetting>();
            _myAvatarsSetting = go.GetComponentInChildren<MyAvatarsSetting>();
            _scripting = go.GetComponentInChildren<ScriptManager>();

            // Seed the change tracker and the Hierarchy visibility from the stored mode so the
            // view is right before the first draw.
            _result = setting.AdvancedMode;
            Init(setting.AdvancedMode);
        }

        /// <summary>
        /// Runs for every prefab instance update in the editor; it returns early for a null
        /// instance or one without a DalnevikCloudSetting, and otherwise creates a fresh editor for
        /// that component and reads its AdvancedMode property.
        /// </summary>
        private static void OnPrefabInstanceUpdated(GameObject instance)
        {
            if (instance == null)
            {
                return;
            }

            if (instance.TryGetComponent(out DalnevikCloudSetting setting) == false)
            {
                return;
            }

            DalnevikCloudSettingEditor editor = UnityEditor.Editor.CreateEditor(setting) as DalnevikCloudSettingEditor;
            if (editor == null)
            {
                return;
            }
            SerializedProperty mode = editor.serializedObject.FindProperty("AdvancedMode");
            bool result = mode.boolValue;
            if (result != mode.boolValue)
            {
                result = mode.boolValue;
                editor.Init(result);
            }
        }


        protected override void DrawCustomInspector()
        {
            // Nothing is drawn until the user is logged in; an alert is shown instead.
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }

            using (EditorGUI.ChangeCheckScope check = new EditorGUI.ChangeCheckScope())
            {
                // Pull the latest serialized state before reading AdvancedMode so the toolbar
                // reflects edits made elsewhere.
                serializedObject.Update();

                GUIContent content = new GUIContent(TranslationDatabase.GetTranslation("DalnevikCloudSetting_Mode"));
                SerializedProperty mode = serializedObject.FindProperty("AdvancedMode");
                using (new EditorGUILayout.HorizontalScope())
                {
                    GUILayout.FlexibleSpace();
                    EditorGUILayout.LabelField(content, GUILayout.Width(EditorGUIUtility.labelWidth));
                    _result = mode.boolValue;
                    // The bool maps to toolbar index 0 (base) or 1 (advanced); for example,
                    // clicking the second button while in base mode returns 1, so AdvancedMode
                    // becomes true.
                    mode.boolValue = GUILayout.Toolbar(mode.boolValue ? 1 : 0, PopupWord, Styles, TabButtonSize) == 1 ? true : false;
                    // A flip applies the new Hierarchy visibility at once, before the property is
                    // written back below.
                    if (_result != mode.boolValue)
                    {
                        _result = mode.boolValue;
                        Init(_result);
                    }
                    GUILayout.FlexibleSpace();
                }
                GUILayout.Space(20);
                // Writing back only on a GUI change avoids touching the object on every repaint;
                // ApplyModifiedProperties also records the change for undo.
                if (check.changed)
                {
                    serializedObject.ApplyModifiedProperties();
                }
            }
        }

        /// <summary>
        /// Routes false to base mode and true to advanced mode.
        /// </summary>
        private void Init(bool result)
        {
            if (result == false)
            {
                SetBaseSelected();
                return;
            }
            SetAdvancedSelected();
        }

        /// <summary>
        /// Base mode hides the camera, avatar, rendering, my-avatars and script manager objects
        /// from the Hierarchy; every cached component must have been found in Awake.
        /// </summary>
        private void SetBaseSelected()
        {
            _worldCameraSetting.gameObject.hideFlags = HideFlags.HideInHierarchy;
            _avatarFieldSetting.gameObject.hideFlags = HideFlags.HideInHierarchy;
            _renderingSetting.gameObject.hideFlags = HideFlags.HideInHierarchy;
            _myAvatarsSetting.gameObject.hideFlags = HideFlags.HideInHierarchy;
            _scripting.gameObject.hideFlags = HideFlags.HideInHierarchy;

            // Asks the Hierarchy window to re-sort so the newly hidden objects drop out of view.
            EditorApplication.DirtyHierarchyWindowSorting();
        }
        /// <summary>
        /// Advanced mode shows the four setting objects again, while the script manager object
        /// stays hidden in both modes.
        /// </summary>
        private void SetAdvancedSelected()
        {
            _worldCameraSetting.gameObject.hideFlags = HideFlags.None;
            _avatarFieldSetting.gameObject.hideFlags = HideFlags.None;
            _renderingSetting.gameObject.hideFlags = HideFlags.None;
            _myAvatarsSetting.gameObject.hideFlags = HideFlags.None;
            _scripting.gameObject.hideFlags = HideFlags.HideInHierarchy;
        }

        /// <summary>
        /// Creates an inspector for the component behind the given tab and sets it to show tab
        /// buttons only in advanced mode; a tab with no case leaves the previous child editor in
        /// place.
        /// </summary>
        private void RenewEditor(AWorldSettingEditor.Tab tab)
        {
            switch (tab)
            {
                case AWorldSettingEditor.Tab.BaseSetting:
                    _childEditor = UnityEditor.Editor.CreateEditor(_baseSetting) as AWorldSettingEditor;
                    break;
                case AWorldSettingEditor.Tab.CameraSetting:
                    _childEditor = UnityEditor.Editor.CreateEditor(_worldCameraSetting) as AWorldSettingEditor;
                    break;
                case AWorldSettingEditor.Tab.RenderingSetting:
                    _childEditor = UnityEditor.Editor.CreateEditor(_renderingSetting) as AWorldSettingEditor;
                    break;
                case AWorldSettingEditor.Tab.AvatarFieldSetting:
                    _childEditor = UnityEditor.Editor.CreateEditor(_avatarFieldSetting) as AWorldSettingEditor;
                    break;
                case AWorldSettingEditor.Tab.MyAvatarsSetting:
                    _childEditor = UnityEditor.Editor.CreateEditor(_myAvatarsSetting) as AWorldSettingEditor;
                    break;
            }
            if(_childEditor != null)
            {
                _childEditor.SelectedTab = tab;
                _childEditor.DrawIcon = false;
                _childEditor.DrawTabButtons = _result;
            }

        }
        public override void OnDisable()
        {
            base.OnDisable();
        }
    }
}
