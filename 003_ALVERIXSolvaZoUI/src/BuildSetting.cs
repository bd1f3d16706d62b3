/*
 * Shows and stores build preferences: a set of on/off switches, a default Draco level and four
 * custom paths, all kept in PlayerPrefs. OnEnable copies each stored value into a static field.
 * The draw methods build controls from those fields, and each control writes its key back only
 * when the user changed it in that GUI pass. Because the fields are static, all instances of this
 * page share one copy. OnEnable must run before drawing, or the fields keep their type defaults.
 * SetBool and GetBool store switches as the integers 1 and 0.
 */
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class BuildSetting : Setting
    {
        /// <summary>
        /// These are cached copies of the stored switches. They are static, so every instance of
        /// this page reads and writes the same values.
        /// </summary>
        private static bool _useOverrideSettingsForImageConversion;
        private static bool _usePowerOfTwoSizeForTextureOverride;
        private static bool _optimizeHEOTexture;
        private static bool _optimizeVRMFiles;
        private static bool _optimizeHEPFiles;
        /// <summary>
        /// The Draco level is stored 1-based: 1 maps to the first popup entry and 4 to the last.
        /// OnEnable falls back to 1 when the key is missing.
        /// </summary>
        private static int _defaultDracoSetting;

        /// <summary>
        /// PlayerPrefs sees the string value, not the constant's name, and some values differ from
        /// their names. Renaming a constant keeps existing preferences, but changing a value makes
        /// that setting start again from its default.
        /// </summary>
        private const string VKETCLOUD_USE_OVERRIDE_SETTINGS_FOR_IMAGE_CONVERSION = "VKETCLOUD_USE_OVERRIDE_SETTINGS_FOR_IMAGE_CONVERSION";
        private const string VKETCLOUD_USE_POWER_OF_TWO_SIZE_FOR_TEXTURE_OVERRIDE = "VKETCLOUD_USE_POWER_OF_TWO_SIZE_FOR_TEXTURE_OVERRIDE";
        private const string VKETCLOUD_OPTIMIZE_HEO_TEXTURE = "VKETCLOUD_CUSTOM_MODEL_TEXTURE";
        private const string VKETCLOUD_OPTIMIZE_VRM_FILES = "VKETCLOUD_CUSTOM_VRM_FILES";
        private const string VKETCLOUD_OPTIMIZE_HEP_FILES = "VKETCLOUD_CUSTOM_PARTICLE_FILES";
        private const string VKETCLOUD_CUSTOM_JAVASCRIPT = "VKETCLOUD_CUSTOM_JAVASCRIPT";
        private const string VKETCLOUD_CUSTOM_CANVASDATAS = "VKETCLOUD_CUSTOM_CANVASDATAS";
        private const string VKETCLOUD_CUSTOM_GUIDATAS = "VKETCLOUD_CUSTOM_GUIDATAS";
        private const string VKETCLOUD_CUSTOM_COMICVIEWERDATAS = "VKETCLOUD_CUSTOM_COMICVIEWERDATAS";
        /// <summary>
        /// This key is internal, so other code in the assembly can read the same preference with
        /// it.
        /// </summary>
        internal const string VKETCLOUD_CUSTOM_RemoveUploadFolderBeforeUpload = "VKETCLOUD_CUSTOM_RemoveUploadFolderBeforeUpload";
        private const string VKETCLOUD_DEFAULT_DRACO_SETTING = "VKETCLOUD_DEFAULT_DRACO_SETTING";

        /// <summary>
        /// This is a per-instance scroll offset. It is fed back into the scroll view each pass so
        /// the page keeps its position between repaints.
        /// </summary>
        private Vector2 _scrollPosition = Vector2.zero;

        /// <summary>
        /// These are the custom path strings. OnEnable loads them with GetString, which yields an
        /// empty string for a key that was never set.
        /// </summary>
        private static string _customJavaScript;
        private static string _customCanvasDatas;
        private static string _customGUIDatas;
        private static string _customComicViewerDatas;

        private static bool _removeUploadFolderBeforeUpload;

        public BuildSetting()
        {
            Title = TranslationDatabase.GetTranslation("HEOPreferences_Build");
            // LoadAssetAtPath returns null if the icon file is not at this path.
            Icon = AssetDatabase.LoadAssetAtPath<Texture2D>(PathManager.GetSettingIconsFolderPath + "icon_build@2x.png");
            // Pairs a comma-separated keyword list with DrawOverrideSettingToggle, so that method
            // can be called on its own, apart from OnGUI.
            GUIActions.Add(new GUIAction("build, ビルド, texture override, テクスチャオーバーライド", DrawOverrideSettingToggle));

        }

        public override void OnEnable()
        {
            // Every switch is read with GetBool's default of false, so a missing key reads as off.
            _useOverrideSettingsForImageConversion = GetBool(VKETCLOUD_USE_OVERRIDE_SETTINGS_FOR_IMAGE_CONVERSION);
            _usePowerOfTwoSizeForTextureOverride = GetBool(VKETCLOUD_USE_POWER_OF_TWO_SIZE_FOR_TEXTURE_OVERRIDE);
            _optimizeHEOTexture = GetBool(VKETCLOUD_OPTIMIZE_HEO_TEXTURE);
            _optimizeVRMFiles = GetBool(VKETCLOUD_OPTIMIZE_VRM_FILES);
            _optimizeHEPFiles = GetBool(VKETCLOUD_OPTIMIZE_HEP_FILES);
            _defaultDracoSetting = PlayerPrefs.GetInt(VKETCLOUD_DEFAULT_DRACO_SETTING, 1);

            _customJavaScript = PlayerPrefs.GetString(VKETCLOUD_CUSTOM_JAVASCRIPT);
            _customCanvasDatas = PlayerPrefs.GetString(VKETCLOUD_CUSTOM_CANVASDATAS);
            _customGUIDatas = PlayerPrefs.GetString(VKETCLOUD_CUSTOM_GUIDATAS);
            _customComicViewerDatas = PlayerPrefs.GetString(VKETCLOUD_CUSTOM_COMICVIEWERDATAS);

            _removeUploadFolderBeforeUpload = GetBool(VKETCLOUD_CUSTOM_RemoveUploadFolderBeforeUpload);
        }

        public override void OnDisable()
        {
        }

        public override void OnGUI()
        {
            using (var scrollScope = new EditorGUILayout.ScrollViewScope(_scrollPosition))
            {
                // Writing the returned position back is what makes scrolling stick; without it the
                // view returns to the top on every pass.
                _scrollPosition = scrollScope.scrollPosition;

                Label.Title(TranslationDatabase.GetTranslation("HEOPreferences_Build"));
                DrawOverrideSettingToggle();
                EditorGUILayout.Space();
            }
        }

        public void DrawOverrideSettingToggle()
        {
            Label.Header1("Developer Setting");
            // Each Begin/EndChangeCheck pair brackets a single control. Only the control the user
            // touched is saved, and PlayerPrefs is not written on every repaint.
            EditorGUI.BeginChangeCheck();
            // Toggle returns the new state. The field is updated on every pass but is stored only
            // inside the change check.
            _removeUploadFolderBeforeUpload = GUILayout.Toggle(_removeUploadFolderBeforeUpload, "Disable Removing Upload Folder Before Upload");
            if (EditorGUI.EndChangeCheck()) SetBool(VKETCLOUD_CUSTOM_RemoveUploadFolderBeforeUpload,
                _removeUploadFolderBeforeUpload);
            EditorGUI.BeginChangeCheck();
            _usePowerOfTwoSizeForTextureOverride = GUILayout.Toggle(_usePowerOfTwoSizeForTextureOverride, TranslationDatabase.GetTranslation("HEOPreferences_UsePowerOfTow"));
            if (EditorGUI.EndChangeCheck()) SetBool(VKETCLOUD_USE_POWER_OF_TWO_SIZE_FOR_TEXTURE_OVERRIDE, _usePowerOfTwoSizeForTextureOverride);
            Label.Header1(TranslationDatabase.GetTranslation("HEOPreferences_OptimizeHEOTexture_HEADER"));
            EditorGUI.BeginChangeCheck();
            _optimizeHEOTexture = GUILayout.Toggle(_optimizeHEOTexture, TranslationDatabase.GetTranslation("HEOPreferences_OptimizeHEOTexture"));
            if (EditorGUI.EndChangeCheck()) SetBool(VKETCLOUD_OPTIMIZE_HEO_TEXTURE, _optimizeHEOTexture);

            Label.Header1(TranslationDatabase.GetTranslation("HEOPreferences_DefaultDracoSetting_HEADER"));
            // The order must match the 1-based stored values: index 0 is stored as 1 and index 3
            // as 4.
            string[] dracoOptions = new string[]
            {
                TranslationDatabase.GetTranslation("HEOField_DracoSetting_Unspecified"),
                TranslationDatabase.GetTranslation("HEOField_DracoSetting_Low"),
                TranslationDatabase.GetTranslation("HEOField_DracoSetting_Default"),
                TranslationDatabase.GetTranslation("HEOField_DracoSetting_High")
            };
            // Converts the stored value to a popup index: a stored 1 selects the first entry, and
            // a stored 3 selects the third entry (index 2). A stored value outside 1..4 gives an
            // index outside the list.
            int defaultDracoSetting = _defaultDracoSetting - 1;
            EditorGUI.BeginChangeCheck();
            // Converts the popup index back to the stored value: choosing the last entry (index 3)
            // stores 4.
            _defaultDracoSetting = EditorGUILayout.Popup(TranslationDatabase.GetTranslation("HEOPreferences_DefaultDracoSetting"), defaultDracoSetting, dracoOptions) + 1;
            if (EditorGUI.EndChangeCheck())
            {
                // The value is saved at once with Save, the same way SetBool handles the switches.
                PlayerPrefs.SetInt(VKETCLOUD_DEFAULT_DRACO_SETTING, _defaultDracoSetting);
                PlayerPrefs.Save();
            }

            Label.Header1(TranslationDatabase.GetTranslation("HEOPreferences_OptimizeVRMFiles_HEADER"));
            EditorGUI.BeginChangeCheck();
            _optimizeVRMFiles = GUILayout.Toggle(_optimizeVRMFiles, TranslationDatabase.GetTranslation("HEOPreferences_OptimizeVRMFiles"));
            if (EditorGUI.EndChangeCheck()) SetBool(VKETCLOUD_OPTIMIZE_VRM_FILES, _optimizeVRMFiles);

            Label.Header1(TranslationDatabase.GetTranslation("HEOPreferences_OptimizeHEPFiles_HEADER"));
            EditorGUI.BeginChangeCheck();
            _optimizeHEPFiles = GUILayout.Toggle(_optimizeHEPFiles, TranslationDatabase.GetTranslation("HEOPreferences_OptimizeHEPFiles"));
            if (EditorGUI.EndChangeCheck()) SetBool(VKETCLOUD_OPTIMIZE_HEP_FILES, _optimizeHEPFiles);
        }

        /// <summary>
        /// Draws four rows, each with a text field and an Open button, bound to the custom
        /// JavaScript file path and three folder paths. Typing saves on every change, and the
        /// button saves the picked path.
        /// </summary>
        public void DrawCustomPathField()
        {
            Label.Header1(TranslationDatabase.GetTranslation("HEOPreferences_CustomPath"));

            using (new EditorGUILayout.HorizontalScope())
            {
                EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOPreferences_CustomHeliodor"));

                EditorGUI.BeginChangeCheck();
                // MaxWidth keeps the text field from crowding out the fixed 50-pixel button on the
                // same row.
                _customJavaScript = EditorGUILayout.TextField(_customJavaScript, GUILayout.MaxWidth(350));
                if (EditorGUI.EndChangeCheck())
                {
                    PlayerPrefs.SetString(VKETCLOUD_CUSTOM_JAVASCRIPT, _customJavaScript);
                    PlayerPrefs.Save();
                }
                if (GUILayout.Button(TranslationDatabase.GetTranslation("HEOPreferences_CustomOpen"), GUILayout.Width(50)))
                {
                    // The file picker starts at the project's Assets folder and filters to .js
                    // files. A cancelled dialog returns an empty string.
                    string selectedPath = EditorUtility.OpenFilePanel(TranslationDatabase.GetTranslation("HEOPreferences_CustomLoadHeliodor"), Application.dataPath, "js");
                    // This guard keeps the previous path on cancel, instead of storing an empty
                    // one.
                    if (!string.IsNullOrEmpty(selectedPath))
                    {
                        _customJavaScript = selectedPath;
                        PlayerPrefs.SetString(VKETCLOUD_CUSTOM_JAVASCRIPT, _customJavaScript);
                        PlayerPrefs.Save();
                    }
                }
            }

            using (new EditorGUILayout.HorizontalScope())
            {
                EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOPreferences_CustomCanvasDatas"));

                EditorGUI.BeginChangeCheck();
                _customCanvasDatas = EditorGUILayout.TextField(_customCanvasDatas, GUILayout.MaxWidth(350));
                if (EditorGUI.EndChangeCheck())
                {
                    PlayerPrefs.SetString(VKETCLOUD_CUSTOM_CANVASDATAS, _customCanvasDatas);
                    PlayerPrefs.Save();
                }
                if (GUILayout.Button(TranslationDatabase.GetTranslation("HEOPreferences_CustomOpen"), GUILayout.Width(50)))
                {
                    // This row uses a folder picker rather than a file picker, started at the
                    // Assets folder with no default name.
                    string selectedPath = EditorUtility.OpenFolderPanel(TranslationDatabase.GetTranslation("HEOPreferences_CustomLoadCanvasDatas"), Application.dataPath, "");
                    if (!string.IsNullOrEmpty(selectedPath))
                    {
                        _customCanvasDatas = selectedPath;
                        PlayerPrefs.SetString(VKETCLOUD_CUSTOM_CANVASDATAS, _customCanvasDatas);
                        PlayerPrefs.Save();
                    }
                }
            }

            using (new EditorGUILayout.HorizontalScope())
            {
                EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOPreferences_CustomGUIDatas"));
                EditorGUI.BeginChangeCheck();
                _customGUIDatas = EditorGUILayout.TextField(_customGUIDatas, GUILayout.MaxWidth(350));
                if (EditorGUI.EndChangeCheck())
                {
                    PlayerPrefs.SetString(VKETCLOUD_CUSTOM_GUIDATAS, _customGUIDatas);
                    PlayerPrefs.Save();
                }
                if (GUILayout.Button(TranslationDatabase.GetTranslation("HEOPreferences_CustomOpen"), GUILayout.Width(50)))
                {
                    string selectedPath = EditorUtility.OpenFolderPanel(TranslationDatabase.GetTranslation("HEOPreferences_CustomLoadGUIDatas"), Application.dataPath, "");
                    if (!string.IsNullOrEmpty(selectedPath))
                    {
                        _customGUIDatas = selectedPath;
                        PlayerPrefs.SetString(VKETCLOUD_CUSTOM_GUIDATAS, _customGUIDatas);
                        PlayerPrefs.Save();
                    }
                }
            }

            using (new EditorGUILayout.HorizontalScope())
            {
                EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("HEOPreferences_CustomComicViewer"));
                // ChangeCheckScope does the same job as the Begin/EndChangeCheck pairs in the rows
                // above; the check ends when the scope closes.
                using (var change = new EditorGUI.ChangeCheckScope())
                {
                    _customComicViewerDatas = EditorGUILayout.TextField(_customComicViewerDatas, GUILayout.MaxWidth(350));
                    if (change.changed)
                    {
                        PlayerPrefs.SetString(VKETCLOUD_CUSTOM_COMICVIEWERDATAS, _customComicViewerDatas);
                        PlayerPrefs.Save();
                    }
                }
                if (GUILayout.Button(TranslationDatabase.GetTranslation("HEOPreferences_CustomOpen"), GUILayout.Width(50)))
                {
                    string selectedPath = EditorUtility.OpenFolderPanel(TranslationDatabase.GetTranslation("HEOPreferences_CustomLoadComicViewerDatas"), Application.dataPath, "");
                    if (!string.IsNullOrEmpty(selectedPath))
                    {
                        _customComicViewerDatas = selectedPath;
                        PlayerPrefs.SetString(VKETCLOUD_CUSTOM_COMICVIEWERDATAS, _customComicViewerDatas);
                        PlayerPrefs.Save();
                    }
                }
            }
        }

        /// <summary>
        /// Stores true as 1 and false as 0, then flushes PlayerPrefs at once.
        /// </summary>
        public static void SetBool(string key, bool state)
        {
            PlayerPrefs.SetInt(key, state ? 1 : 0);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Only a stored 1 reads as true; defaultValue matters only when the key is absent. For
        /// example, a missing key with defaultValue true gives GetInt 1, so true; a stored 2 gives
        /// false whatever the default.
        /// </summary>
        public static bool GetBool(string key, bool defaultValue = false)
        {
            var value = defaultValue ? 1 : 0;
            return PlayerPrefs.GetInt(key, value) == 1;
        }
    }
}
