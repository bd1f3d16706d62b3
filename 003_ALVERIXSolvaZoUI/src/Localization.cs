/*
 * Supplies the window's display strings from TranslationDatabase by fixed keys. Each property
 * looks up its key again on every read, and nothing is cached. ComplexCompressorEditorWindow reads
 * these labels on every OnGUI pass. The three constants at the end are plain literals and are not
 * translated.
 */
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.UI
{
    public static class Localization
    {
        public static string WindowTitle => GetByKey("COMPLEX_COMPRESSOR_WINDOW_TITLE");
        public static string LabelTargetFiles => GetByKey("COMPLEX_COMPRESSOR_LABEL_TARGET_FILES");
        public static string LabelFilesInGroup => GetByKey("COMPLEX_COMPRESSOR_LABEL_FILES_IN_GROUP");
        public static string LabelAutoAdd => GetByKey("COMPLEX_COMPRESSOR_LABEL_AUTO_ADD");
        public static string CheckboxRemovingExistingFields => GetByKey("COMPLEX_COMPRESSOR_CHECKBOX_REMOVING_EXISTING_FIELDS");
        public static string ButtonAutoAdd => GetByKey("COMPLEX_COMPRESSOR_BUTTON_AUTO_ADD");
        public static string InputFieldGroupName => GetByKey("COMPLEX_COMPRESSOR_INPUT_FIELD_GROUP_NAME");
        public static string InputFieldExportPath => GetByKey("COMPLEX_COMPRESSOR_INPUT_FIELD_EXPORT_PATH");
        public static string InputFieldSingleFile => GetByKey("COMPLEX_COMPRESSOR_INPUT_FIELD_SINGLE_FILE");
        public static string ButtonStart => GetByKey("COMPLEX_COMPRESSOR_BUTTON_START");
        
        /// <summary>
        /// Any fallback for an unknown key depends on TranslationDatabase.GetTranslation.
        /// </summary>
        private static string GetByKey(string key) => TranslationDatabase.GetTranslation(key);

        public const string DefaultButtonText = "Button";
        public const string DefaultFileSelectionWindowTitle = "Select";
        public const string DefaultFolderSelectionWindowTitle = "Select";
    }
}
