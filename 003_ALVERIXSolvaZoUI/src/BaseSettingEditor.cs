/*
 * Draws the inspector for BaseSetting. It shows the world name with a 15-character limit, a set of
 * feature toggles, a physics switch, a favicon file picker, a voice attenuation range, a
 * deployment mode choice and two script lists. Awake and OnEnable both build the two reorderable
 * lists from serialized properties, and DrawCustomInspector draws those lists last. Nothing is
 * drawn when LoginManager reports no login. Most edits go through serializedObject inside one
 * change check and are applied once at the end. Name truncation and deployment mode changes are
 * applied as soon as they happen.
 */
using ALVERIX.SolvaZo.Builder;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(BaseSetting))]
    public class BaseSettingEditor : AWorldSettingEditor
    {
        /// <summary>
        /// DrawCustomInspector calls DoLayoutList on both lists with no null check, so Awake or
        /// OnEnable must have built them before the first draw.
        /// </summary>
        private ReorderableList _hsList;
        private ReorderableList _hcslList;

        /// <summary>
        /// The title is looked up through the translation table on every access, so it follows the
        /// current editor language.
        /// </summary>
        protected override string ComponentTitle => TranslationDatabase.GetTranslation("BasicSetting_Title");
        protected override string HelpButtonURL_Path => "DalnevikCloudSettings/BasicSettings";
        protected override bool IsHeliScriptTemplateButtonVisible => true;

        public override void Awake()
        {
            DrawIcon = true;

            // Each list gets the serialized object and three property names: the list itself, a
            // stored file count and a cache field.
            _hsList = WorldSettingHSHelper.InitList(serializedObject, "_heoScripts", "lastHSFileCount", "hsFileCaches");
            _hcslList = WorldSettingHSHelper.InitList(serializedObject, "_hcslFiles", "lastHCSLFileCount",
                "hcslCaches");
        }

        public override void OnEnable()
        {
            DrawIcon = true;

            _hsList = WorldSettingHSHelper.InitList(serializedObject, "_heoScripts", "lastHSFileCount", "hsFileCaches");
            _hcslList = WorldSettingHSHelper.InitList(serializedObject, "_hcslFiles", "lastHCSLFileCount",
                "hcslCaches");
        }

        protected override void DrawCustomInspector()
        {
            // Returning here comes before serializedObject.Update, so without a login nothing is
            // read, drawn or written.
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }

            // Pulls the target's current values into the serialized copy, so the fields below show
            // the latest state before any edit.
            serializedObject.Update();
            using (var changeCheckScope = new EditorGUI.ChangeCheckScope())
            {
                var _worldName = serializedObject.FindProperty("_worldName");
                EditorGUILayout.PropertyField(_worldName,
                    new GUIContent(TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo_WorldName")));
                // With an 18-character name, the warning shows while the field is focused. Once
                // editing ends, the name is cut to its first 15 characters. Length counts UTF-16
                // code units, so a character outside the Basic Multilingual Plane counts as two.
                if (_worldName.stringValue.Length > 15)
                {
                    //入力中だったら文字を切らない
                    if (EditorGUIUtility.editingTextField)
                    {
                        EditorGUILayout.HelpBox(
                            TranslationDatabase.GetTranslation("BaseSetting_WorldName_LengthWarning"),
                            MessageType.Warning);
                    }
                    else
                    {
                        // Assigning stringValue from code does not raise the GUI change flag, so
                        // the shortened name is applied here instead of waiting for the check at
                        // the end.
                        _worldName.stringValue = _worldName.stringValue.Substring(0, 15);
                        serializedObject.ApplyModifiedProperties();
                    }
                }

                // Each call pairs a translation key for the label with the name of a serialized
                // field on BaseSetting.
                DrawProperty("HEOWorldSetting_BasicInfo_DebugMode", "_debugMode");
                DrawProperty("HEOWorldSetting_BasicInfo_UseAvatarClick", "_useAvatarClick");
                DrawProperty("HEOWorldSetting_BasicInfo_VRMDrop", "_VRMDrop");
                DrawProperty("HEOWorldSetting_BasicInfo_OcclusionCulling", "_occlusionCulling");
                DrawProperty("HEOWorldSetting_BasicInfo_WorldNameDirectory", "_isDirWorldName");
                DrawProperty("HEOWorldSetting_BasicInfo_UseGamepad", "_useGamePad");
                {
                    // The braces keep these locals local; the toggle writes straight into the
                    // nested use flag of _physicEngine.
                    var physics = TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo_UsePhysics");
                    var _physicEngine = serializedObject.FindProperty("_physicEngine");
                    var use = _physicEngine.FindPropertyRelative("use");
                    use.boolValue = EditorGUILayout.Toggle(physics, use.boolValue);
                }

                using (new EditorGUILayout.HorizontalScope())
                {
                    // The favicon path field and a 60-pixel Select button share one horizontal
                    // row.
                    DrawProperty("HEOWorldSetting_BasicInfo_Favicon", "_iconFieldPath");
                    if (GUILayout.Button(TranslationDatabase.GetTranslation("General_Select"), GUILayout.Width(60)))
                    {
                        // OpenFilePanel returns an empty string when the dialog is cancelled, so
                        // cancelling also leads to the "no ICO" dialog below. The filter offers
                        // only .ico files, and the stored path is a full filesystem path.
                        var path = EditorUtility.OpenFilePanel(
                            TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo_Favicon_SelectICO"), "", "ico");

                        if (!string.IsNullOrEmpty(path))
                        {
                            var _iconFieldPath = serializedObject.FindProperty("_iconFieldPath");
                            _iconFieldPath.stringValue = path;
                        }
                        else
                        {
                            var title = TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo_Favicon_NoICO");
                            var message =
                                TranslationDatabase.GetTranslation("HEOWorldSetting_BasicInfo_Favicon_PleaseSelect");
                            EditorUtility.DisplayDialog(title, message, "OK");
                        }
                    }
                }

                var voiceAttenuation = serializedObject.FindProperty("_voiceAttenuation");
                var useVoiceAttenuation = voiceAttenuation.FindPropertyRelative("_use");
                // The min and max fields are shown, indented, only while this flag is on. Their
                // stored values stay as they are while it is off.
                DrawProperty("HEOWorldSetting_BasicInfo_VoiceAttenuation", useVoiceAttenuation);
                if (useVoiceAttenuation.boolValue)
                {
                    using (new EditorGUI.IndentLevelScope())
                    {
                        var min = voiceAttenuation.FindPropertyRelative("_minDistance");
                        var max = voiceAttenuation.FindPropertyRelative("_maxDistance");

                        DrawProperty("HEOWorldSetting_BasicInfo_VoiceAttenuation_MinDistance", min);
                        // Min is clamped against the old max before max is drawn, keeping 0 ≤ min
                        // ≤ max. For example, min 12 with max 10 becomes 10. If max is then typed
                        // as 8, it is raised back to 10.
                        min.floatValue = Mathf.Clamp(min.floatValue, 0, max.floatValue);
                        DrawProperty("HEOWorldSetting_BasicInfo_VoiceAttenuation_MaxDistance", max);
                        max.floatValue = Mathf.Clamp(max.floatValue, min.floatValue, float.MaxValue);
                    }
                }

                // The stored int is used directly as the popup index: 0 is Default and 1 is
                // Custom.
                var currentDeploymentModeProp = serializedObject.FindProperty("_deploymentMode");
                var currentDeploymentModeIndex = currentDeploymentModeProp.intValue;
                var newDeploymentModeIndex = EditorGUILayout.Popup(
                    TranslationDatabase.GetTranslation("DalnevikCloudSetting_DeploymentMode"),
                    currentDeploymentModeIndex,
                    new[] {
                        TranslationDatabase.GetTranslation("DalnevikCloudSetting_DeploymentMode_Default"),
                        TranslationDatabase.GetTranslation("DalnevikCloudSetting_DeploymentMode_Custom")
                    }
                );
                // A changed mode is written and applied at once rather than left to the change
                // check at the end.
                if (newDeploymentModeIndex != currentDeploymentModeIndex)
                {
                    currentDeploymentModeProp.intValue = newDeploymentModeIndex;
                    serializedObject.ApplyModifiedProperties();
                }

                // Testing the new index rather than the stored one makes the config field appear
                // in the same frame that Custom is picked.
                if (newDeploymentModeIndex == 1)
                {
                    using (new EditorGUI.IndentLevelScope())
                    {
                        var fileDeploymentConfigProp = serializedObject.FindProperty("_fileDeploymentConfig");
                        EditorGUILayout.PropertyField(
                            fileDeploymentConfigProp,
                            new GUIContent(TranslationDatabase.GetTranslation("DalnevikCloudSetting_DeploymentModeConfig"))
                        );

                        if (GUILayout.Button(TranslationDatabase.GetTranslation("DalnevikCloudSetting_CreateDeploymentModeConfig")))
                        {
                            // Creates a new config asset and selects it in the Project window.
                            CreateFileDeploymentConfig();
                        }
                    }        
                }

                GUILayout.Space(20);
                
                // The two lists are drawn inside the change check, so edits made through them also
                // lead to the apply below.
                _hsList.DoLayoutList();
                _hcslList.DoLayoutList();
                // One apply covers every field above whose control raised the GUI change flag this
                // frame.
                if (changeCheckScope.changed) serializedObject.ApplyModifiedProperties();
            }
        }
        
        /// <summary>
        /// SaveFilePanelInProject returns a project-relative path ending in .asset, or an empty
        /// string on cancel. Cancelling creates nothing. Otherwise a fresh FileDeploymentConfig is
        /// written to that path, assets are saved, and the new asset is selected in a focused
        /// Project window.
        /// </summary>
        private void CreateFileDeploymentConfig()
        {
            string path = EditorUtility.SaveFilePanelInProject(
                TranslationDatabase.GetTranslation("DalnevikCloudSetting_CreateDeploymentModeConfig"),
                "NewFileDeploymentConfig",
                "asset",
                "Please enter a file name to save the file deployment config to"
            );

            if (!string.IsNullOrEmpty(path))
            {
                FileDeploymentConfig newConfig = CreateInstance<FileDeploymentConfig>();

                AssetDatabase.CreateAsset(newConfig, path);
                AssetDatabase.SaveAssets();

                EditorUtility.FocusProjectWindow();
                Selection.activeObject = newConfig;
            }
        }
    }
}
