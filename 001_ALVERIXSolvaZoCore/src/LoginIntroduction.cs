/*
 * Shows a login prompt after the editor loads if there is no stored token, the profile check
 * fails, or the user has no licenses. Clicking Login starts the login and waits for the next
 * login-status change. That change closes the prompt and opens a language selector. Choosing a
 * language sets and saves it, rebuilds the menus and starts the intro tutorial scenario. The
 * static window fields keep at most one prompt and one selector open at a time.
 */
using System;

using ALVERIX.EditorTutorialSystem;

using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;

// ログイン成功した時にLoginIntroductionWindowを閉じる

namespace ALVERIX.SolvaZo.Core
{
    [InitializeOnLoad]
    public class LoginIntroduction
    {
        /// <summary>
        /// Init adds one handler; static fields are reset on each script reload, so handlers do not
        /// pile up.
        /// </summary>
        public static Action<int> OnDecideLanguage;

        /// <summary>
        /// Non-null while the login prompt is open; ShowIntroductionWindow uses it to avoid opening
        /// a second prompt.
        /// </summary>
        static LoginIntroductionWindow _loginIntroWindow = null;
        static EditorWindowManager editorWindowManager;

        /// <summary>
        /// Stored in a field so the handler can unsubscribe itself.
        /// </summary>
        private static TranslationSettings.LanguageChangedDelegate _onLanguageChanged;

        /// <summary>
        /// Non-null while the selector is open; ShowIntroductionDialog returns early in that case.
        /// </summary>
        private static SelectWindow _selectorWindow = null;

        [InitializeOnLoadMethod]
        public static void Init()
        {
            // 遅延呼び出しを使用して、ロード完了後にLoginIntroductionWindowを表示
            EditorApplication.delayCall += ShowLoginIntroductionWindow;
            // The selector's choice (Japanese then English) becomes the SDK's language, and the
            // menus are rebuilt in it, as the Language page does.
            OnDecideLanguage += select =>
            {
                TranslationSettings.instance.SetLanguage(select == (int)ALVERIX.EditorTutorialSystem.SystemLanguage.Japanese ? UnityEngine.SystemLanguage.Japanese : UnityEngine.SystemLanguage.English);
                if (LoginManager.isLogin) LoginManager.OnisLoginTrueCreateMenu(); else LoginManager.OnisLoginFalseCreateMenu();
            };
        }

        /// <summary>
        /// async void: delayCall invokes it and does not wait, and the rest of the method runs
        /// after the user info request completes.
        /// </summary>
        private static async void ShowLoginIntroductionWindow()
        {
            // ログインに必要なアクセストークンを保持
            var token = EditorPrefs.GetString("SolvaZoUserToken");
            
            if (!string.IsNullOrEmpty(token))
            {
                // Fills the static User state that the checks below read.
                await User.GetUserInfo(token);

                if (User.GetProfStatus)
                {
                    //ログインが成功していてライセンスがない場合はウィンドウを表示（Statusが1以外はエラーなので無視する）
                    if (User.licenese.Length == 0)
                    {
                        ShowIntroductionWindow();
                    }
                }
                else
                {
                    //ログインが失敗している場合はウィンドウを表示
                    ShowIntroductionWindow();
                }
            }
            else
            {
                //ログインしていない場合はウィンドウを表示
                ShowIntroductionWindow();
            }

            // 一度表示したら遅延呼び出しを解除
            EditorApplication.delayCall -= ShowLoginIntroductionWindow;
        }

        static void ShowIntroductionWindow()
        {
            // Prevents a second prompt while one is already open.
            if (_loginIntroWindow != null) return;

            _loginIntroWindow = ScriptableObject.CreateInstance<LoginIntroductionWindow>();
            _loginIntroWindow.titleContent = new GUIContent("Login");
            // Equal minimum and maximum sizes fix the window at 650×300.
            _loginIntroWindow.minSize = new Vector2(650, 300);
            _loginIntroWindow.maxSize = new Vector2(650, 300);
            _loginIntroWindow.ShowUtility();

            // The status subscription is removed again inside ShowIntroductionDialog, so only the
            // next status change opens the selector.
            _loginIntroWindow.OnClickLoginButton += () =>
            {
                LoginMenu.Login();
                LoginManager.OnLoginStatusChanged += ShowIntroductionDialog;
            };
        }

        static void ShowIntroductionDialog(bool islogined)
        {
            if (_selectorWindow != null) return;

            _selectorWindow = ScriptableObject.CreateInstance<SelectWindow>();
            _selectorWindow.titleContent = new GUIContent("LanguageSelect");
            // Japanese is preselected unless the current language is English.
            var lang = ALVERIX.EditorTutorialSystem.SystemLanguage.Japanese;
            switch (TranslationSettings.instance.Language)
            {
                case UnityEngine.SystemLanguage.English:
                    lang = ALVERIX.EditorTutorialSystem.SystemLanguage.English;
                    break;
                case UnityEngine.SystemLanguage.Japanese:
                    lang = ALVERIX.EditorTutorialSystem.SystemLanguage.Japanese;
                    break;
            }
            // The preselected index is the enum value cast to int, so the order of the option
            // labels has to match those enum values.
            _selectorWindow.SetChoiceInfo(TranslationDatabase.GetTranslation("LoginIntroduction_LanguageSelect_Title"), TranslationDatabase.GetTranslation("LoginIntroduction_LanguageSelect_Label"), new string[] { "日本語", "English" }, (int)lang);
            _selectorWindow.ShowUtility();

            // If the language changes elsewhere while the selector is open, the selector is closed
            // and rebuilt so its text appears in the new language.
            _onLanguageChanged = () =>
            {
                // Unsubscribes before reopening; otherwise each rebuild would add another handler.
                TranslationSettings.LanguageChanged -= _onLanguageChanged;
                _selectorWindow.Close();
                _selectorWindow = null;

                ShowIntroductionDialog(true);
            };

            TranslationSettings.LanguageChanged += _onLanguageChanged;

            _selectorWindow.OnDecideButton += (int select) =>
            {
                // Unsubscribes first because OnDecideLanguage sets the language, which raises
                // LanguageChanged; otherwise the handler would reopen the selector.
                TranslationSettings.LanguageChanged -= _onLanguageChanged;
                OnDecideLanguage?.Invoke(select);
                _selectorWindow.Close();
                _selectorWindow = null;
                // The tutorial starts only after the language is set, so it runs in the chosen
                // language.
                EditorTutorialSystem.StaticScenarioManager.StartScenario(PathManager.GetLoginIntroductionScenarioDataFile);
            };

            // The login prompt is no longer needed once the login status has changed.
            _loginIntroWindow?.Close();
            _loginIntroWindow = null;
            LoginManager.OnLoginStatusChanged -= ShowIntroductionDialog;
        }
    }
}
