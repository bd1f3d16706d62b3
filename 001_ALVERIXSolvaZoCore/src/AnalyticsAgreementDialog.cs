/*
 * Editor utility window that asks the user to agree to analytics collection and lets them switch
 * the display language between English and Japanese first. OnGUI reads the current language from
 * TranslationSettings and draws a language popup. It shows the translated agreement as a
 * read-only, wrapped, scrollable text field. When a button is pressed, it raises
 * OnAgreeResultClicked with true or false and closes the window. ShowAnalyticsAgreementDialog
 * opens or reuses the window at a fixed size, and callers subscribe to the event on the returned
 * instance to learn the answer.
 */
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
    public class AnalyticsAgreementDialog : EditorWindow
    {
        /// <summary>
        /// Raised with true for agree and false for cancel, just before Close; closing the window
        /// any other way raises nothing.
        /// </summary>
        public event System.Action<bool> OnAgreeResultClicked;
        
        private readonly string _agreementText;
        private readonly string _agreeButton;
        private readonly string _cancel;
        
        private Vector2 _scrollPosition;
        /// <summary>
        /// Parallel arrays: index i in allowedLanguages matches the label at index i in
        /// displayLanguages, so both must be changed together.
        /// </summary>
        private SystemLanguage[] allowedLanguages;
        private string[] displayLanguages;

        private void OnEnable()
        {
            allowedLanguages = new SystemLanguage[]
            {
                SystemLanguage.English,
                SystemLanguage.Japanese
            };

            displayLanguages = new string[] { "English", "日本語" };
        }

        public void OnGUI()
        {
            TranslationSettings settings = TranslationSettings.instance;
            // The SerializedObject is rebuilt and updated on each OnGUI call, but the language
            // change itself goes through SetLanguage below.
            SerializedObject serializedTranslationSettings = new SerializedObject(settings);
            serializedTranslationSettings.Update();
            SerializedProperty languageProperty = serializedTranslationSettings.FindProperty("Language");

            // If the current language is not in allowedLanguages, IndexOf gives -1 and the popup
            // shows no selection until one is picked.
            int index = System.Array.IndexOf(allowedLanguages, settings.Language);
            int originalIndex = index;
            index = EditorGUILayout.Popup(TranslationDatabase.GetTranslation("General_LanguageSetting_Title"), index, displayLanguages);

            // On a change, ShowAnalyticsAgreementDialog runs again so the window title is fetched
            // again in the newly chosen language.
            if (originalIndex != index)
            {
                settings.SetLanguage(allowedLanguages[index]);
                AnalyticsAgreementDialog.ShowAnalyticsAgreementDialog();
            }

            using (EditorGUILayout.ScrollViewScope viewScope = new EditorGUILayout.ScrollViewScope(_scrollPosition))
            {
                _scrollPosition = viewScope.scrollPosition;
                // This sets wordWrap on the shared EditorStyles.textField style, so other text
                // fields drawn with that style are wrapped too.
                EditorStyles.textField.wordWrap = true;
                // The disabled group keeps the agreement text read-only while still showing it in
                // a scrollable, wrapped field.
                using (new EditorGUI.DisabledGroupScope(true))
                {
                    // Quote characters are removed from the translated agreement before it is
                    // displayed.
                    EditorGUILayout.TextField(TranslationDatabase.GetTranslation("Analytics_Data_Collection_Agreement").Replace("\"", ""), GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true));
                }

                using (new EditorGUILayout.HorizontalScope())
                {
                    try
                    {
                        GUILayout.FlexibleSpace();
                        using (new EditorGUILayout.HorizontalScope())
                        {
                            float btnWidth = (this.position.width - EditorGUIUtility.standardVerticalSpacing) / 2;

                            // Both buttons are fixed at 260 pixels wide, so inside the 530-pixel
                            // window they fill almost the whole row.
                            if (GUILayout.Button(TranslationDatabase.GetTranslation("Analytics_Agree"), GUILayout.ExpandWidth(true), GUILayout.Width(260)))
                            {
                                OnAgreeResultClicked?.Invoke(true);
                                Close();
                            }

                            GUILayout.FlexibleSpace();

                            if (GUILayout.Button(TranslationDatabase.GetTranslation("Analytics_Cancel"), GUILayout.ExpandWidth(true), GUILayout.Width(260)))
                            {
                                OnAgreeResultClicked?.Invoke(false);
                                Close();
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Exceptions from button drawing or from event subscribers are logged here
                        // instead of escaping OnGUI.
                        Debug.LogError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// GetWindow returns the open instance if there is one, so repeated calls reuse one window.
        /// Setting min and max size to the same 530x130 makes it non-resizable.
        /// </summary>
        public static AnalyticsAgreementDialog ShowAnalyticsAgreementDialog()
        {
            AnalyticsAgreementDialog window = GetWindow<AnalyticsAgreementDialog>();
            window.titleContent = new GUIContent(TranslationDatabase.GetTranslation("Analytics_WindowLabel"));
            window.maxSize = new Vector2(530, 130);
            window.minSize = window.maxSize;
            window.ShowUtility();
            return window;
        }
    }
}
