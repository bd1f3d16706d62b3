/*
 * Custom inspector for WorldCameraSetting that, for a logged-in user, draws the camera fields held
 * in the serialized _cameraSetting property plus a three-by-three grid for choosing the default
 * third-person camera position. Each label is fetched from TranslationDatabase by key. All edits
 * go through the serialized object and are written back once, at the end of the change-check
 * scope. The grid stores the chosen column and row as two separate integer fields and takes its
 * button labels from CameraTPSType.
 */
using ALVERIX.SolvaZo.Builder;
using ALVERIX.SolvaZo.Core;
using System;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(WorldCameraSetting))]
    public class WorldCameraSettingEditor : AWorldSettingEditor
    {
        protected override string ComponentTitle => TranslationDatabase.GetTranslation("CameraSetting_Title");
        protected override string HelpButtonURL_Path => "DalnevikCloudSettings/CameraSettings";
        private enum TPSType
        {
            TPSLeft, TPSCenter, TPSRight
        }

        /// <summary>
        /// Nine button labels for the grid in row-major order, from top-left to bottom-right.
        /// </summary>
        private static GUIContent[] _cameraTPSType;
        public static GUIContent[] CameraTPSType
        {
            get
            {
                if (_cameraTPSType == null)
                {
                    _cameraTPSType = new GUIContent[9];
                    for (int index = 0; index < 9; index++)
                    {
                        _cameraTPSType[index] = new GUIContent(Enum.GetName(typeof(TPSType), index));
                    }
                }
                // The texts are reassigned from the translation table on every access, so the grid
                // follows the current language while the same GUIContent objects are reused.
                _cameraTPSType[0].text = TranslationDatabase.GetTranslation("HEOWorldSetting_Camera_TPSTopLeft");
                _cameraTPSType[1].text = TranslationDatabase.GetTranslation("HEOWorldSetting_Camera_TPSTopCenter");
                _cameraTPSType[2].text = TranslationDatabase.GetTranslation("HEOWorldSetting_Camera_TPSTopRight");
                _cameraTPSType[3].text = TranslationDatabase.GetTranslation("HEOWorldSetting_Camera_TPSMiddleLeft");
                _cameraTPSType[4].text = TranslationDatabase.GetTranslation("HEOWorldSetting_Camera_TPSCenter");
                _cameraTPSType[5].text = TranslationDatabase.GetTranslation("HEOWorldSetting_Camera_TPSMiddleRight");
                _cameraTPSType[6].text = TranslationDatabase.GetTranslation("HEOWorldSetting_Camera_TPSBottomLeft");
                _cameraTPSType[7].text = TranslationDatabase.GetTranslation("HEOWorldSetting_Camera_TPSBottomCenter");
                _cameraTPSType[8].text = TranslationDatabase.GetTranslation("HEOWorldSetting_Camera_TPSBottomRight");
                return _cameraTPSType;
            }
        }

        /// <summary>
        /// Overrides Awake without calling the base version and only turns the component icon on.
        /// </summary>
        public override void Awake()
        {
            DrawIcon = true;
        }

        protected override void DrawCustomInspector()
        {
            if (!LoginManager.getLogin())
            {
                HEOEditorCommon.NotLoginAlert();
                return;
            }
            using (EditorGUI.ChangeCheckScope check = new EditorGUI.ChangeCheckScope())
            {
                serializedObject.Update();

                // Most camera fields sit inside the nested _cameraSetting property and are reached
                // with FindPropertyRelative.
                SerializedProperty cameraSetting = serializedObject.FindProperty("_cameraSetting");
                DrawProperty("HEOWorldSetting_Camera_smoothing", cameraSetting.FindPropertyRelative("smoothing"));
                DrawProperty("HEOWorldSetting_Camera_tps_far_offset_y", cameraSetting.FindPropertyRelative("tpsfaroffsety"));
                DrawProperty("HEOWorldSetting_Camera_tps_near_offset_y", cameraSetting.FindPropertyRelative("tpsnearoffsety"));
                DrawProperty("HEOWorldSetting_Camera_PhotoRadius", cameraSetting.FindPropertyRelative("photoradius"));
                // This field is passed to DrawProperty by name rather than as a relative property
                // of _cameraSetting.
                DrawProperty("HEOWorldSetting_Camera_RaycastMaxDistance", "_raycastmaxdistance");
                DrawProperty("HEOWorldSetting_Camera_TPSPitchMaxAngle", cameraSetting.FindPropertyRelative("tpspitchmaxangle"));
                DrawProperty("HEOWorldSetting_Camera_TPSMaxDistance", cameraSetting.FindPropertyRelative("tpsmaxdistance"));
                DrawProperty("HEOWorldSetting_Camera_EnableXRotation", cameraSetting.FindPropertyRelative("tpsxrotateenable"));
                DrawProperty("HEOWorldSetting_Camera_XRotateReverse", cameraSetting.FindPropertyRelative("xrotatereverse"));
                DrawProperty("HEOWorldSetting_Camera_YRotateReverse", cameraSetting.FindPropertyRelative("yrotatereverse"));
                // The slider keeps camera speed between 0 and 2.
                EditorGUILayout.Slider(cameraSetting.FindPropertyRelative("cameraspeed"), 0, 2, TranslationDatabase.GetTranslation("HEOWorldSetting_Camera_CameraSpped"));

                int tpsTypeCount = CameraTPSType.Length;
                // A fixed 96-pixel width gives all nine buttons the same size so the grid lines
                // up.
                GUILayoutOption[] option = new GUILayoutOption[]
                {
                    GUILayout.Width(96),
                };
                // The selection is kept as a column index (0 to 2) in _defaultCameraType and a row
                // index (0 to 2) in the second property.
                SerializedProperty defaultCameraType = cameraSetting.FindPropertyRelative("_defaultCameraType");
                SerializedProperty defaultCameraRow = cameraSetting.FindPropertyRelative("_defaultTpsCamerApiTchangleType");
                using (new EditorGUILayout.VerticalScope())
                {
                    EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOWorldSetting_Camera_Default_TPS"));
                    // The outer loop builds rows from top to bottom and the inner loop builds
                    // columns from left to right.
                    for (int rowIndex = 0; rowIndex < 3; rowIndex++)
                    {
                        using (new EditorGUILayout.HorizontalScope())
                        {
                            GUILayout.FlexibleSpace();
                            for (int index = 0; index < 3; index++)
                            {
                                // A button shows as on only when both its column and its row match
                                // the stored values. Its label index is column + row * 3; for
                                // example, row 2, column 0 gives entry 6, the bottom-left label.
                                // Clicking a button stores both of its indices, and the selected
                                // button rewrites the same values on each draw.
                                if (GUILayout.Toggle(index == defaultCameraType.intValue && rowIndex == defaultCameraRow.intValue, string.Format("{0}", CameraTPSType[index + rowIndex * 3]), TabStyles.TabButtonStyle, option))
                                {
                                    defaultCameraType.intValue = index;
                                    defaultCameraRow.intValue = rowIndex;
                                }
                            }
                            GUILayout.FlexibleSpace();
                        }
                    }
                }
                // Only a GUI change triggers writing the values back to the component.
                if (check.changed)
                {
                    serializedObject.ApplyModifiedProperties();
                }
            }
        }
    }
}
