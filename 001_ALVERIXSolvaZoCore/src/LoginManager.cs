/*
 * Tracks whether the editor user is logged in and drives the login flow. A token arrives either
 * from the saved editor preference when the editor loads, or through a deep-link handler. Login
 * passes it to User.GetUserInfo, then checks the profile status and license count to set isLogin,
 * which raises OnLoginStatusChanged only when the value actually changes. Each outcome rebuilds
 * the localized menu on the next editor update, and the logout paths clear the three stored
 * preference keys. Login is async void, so callers cannot await it, and it returns to them at its
 * first await.
 */
using Needle.Deeplink;
using UnityEditor;
using UnityEngine;
using System.Security;
using System.Text;
using System.Security.Cryptography;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEditor.Callbacks;
using UnityEditorInternal;

namespace ALVERIX.SolvaZo.Core
{
    //認証
    [InitializeOnLoad]
    public class LoginManager
    {
        /// <summary>
        /// Listeners receive the new state. It is raised from the isLogin setter, and once more
        /// directly after a login confirmed by a dialog.
        /// </summary>
        public delegate void OnLoginStatusChangedDelegate(bool isLoggedIn);

        public static event OnLoginStatusChangedDelegate OnLoginStatusChanged;
        private static void OnLoginStatusChangedMethod(bool loginStatus)
        {
            // Raise the event
            OnLoginStatusChanged?.Invoke(loginStatus);
        }

        /// <summary>
        /// Starts false, so the first successful login counts as a change and raises the event.
        /// </summary>
        private static bool _isLogin = false;
        public static bool isLogin
        {
            get { return _isLogin; }
            // The comparison means repeated assignments fire once: false to true raises the event,
            // true to true does not.
            set
            {
                if (_isLogin != value)
                {
                    _isLogin = value;
                    OnLoginStatusChangedMethod(_isLogin);
                }
            }
        }
        private static readonly bool isOperatable;

        private static readonly bool isConnectWeb;

        private static readonly List<string> uploadableWorldIDs;

        [InitializeOnLoadMethod] // ← In order to make automatic logouts work at the start of the application
        private static void ReLogin()
        {
            var loginDatas = EditorPrefs.GetString("SolvaZo_LoginDatas", "");

            // Login time in Unix seconds, written by Login; it is 0 when the key is missing.
            var prelogin = EditorPrefs.GetInt("SolvaZo_LoginTime", 0);
            var String = EditorPrefs.GetString("SolvaZoUserToken", "");
            var start = new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero);
            var now = (Int32)(DateTimeOffset.UtcNow.ToUnixTimeSeconds());

            // A saved token starts a silent login with no dialog. Without one, only the logged-out
            // menu is built, deferred to the next editor update.
            if (!string.IsNullOrEmpty(String))
            {
                LoginManager.Login(String, false);
            }
            else
            {
                EditorApplication.delayCall += () =>
                {
                    LoginManager.OnisLoginFalseCreateMenu();
                };
            }

            // This runs as soon as Login reaches its first await. With no stored time, prelogin is
            // 0, so the difference equals the current Unix time, exceeds 2559600 seconds, and the
            // stored keys are cleared.
            if (now - prelogin > 2559600)
            {
                LoginManager.Logout(false);
            }
        }
        
        public static void ShowLoginBrowser()
        {
            Application.OpenURL("https://deeplink.worldcloud.example/?mode=token");
        }

        public static async void Login(string Token, bool displayDialogue)
        {
            // Fills User's static fields and GetProfStatus. If the token refresh fails, GetIdToken
            // throws and this method ends here.
            await User.GetUserInfo(Token);
            if (User.GetProfStatus)
            {
                // A profile that loads but has an empty license array is still treated as a failed
                // login, and the notice window opens.
                if (User.licenese.Length == 0)
                {
                    isLogin = false;
                    EditorApplication.delayCall += () =>
                    {
                        OnisLoginFalseCreateMenu();
                    };
                    LoginFalseWindow.Open();
                    return;
                }

                var start = new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero);
                var now = (Int32)(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                // Stored so that ReLogin can measure the elapsed time on the next editor load.
                EditorPrefs.SetInt("SolvaZo_LoginTime", now);
                isLogin = true;
                EditorApplication.delayCall += () =>
                {
                    OnisLoginTrueCreateMenu();
                };
                if (displayDialogue)
                {
                        EditorUtility.DisplayDialog(TranslationDatabase.GetTranslation("LoginDialogue_Title"), TranslationDatabase.GetTranslation("LoginDialogue_Description"), TranslationDatabase.GetTranslation("LoginDialogue_OK"));
                    // Raised unconditionally, so with a dialog the event fires even when isLogin
                    // was already true before this login.
                    OnLoginStatusChangedMethod(true);
                }
            }
            else
            {
                // On this path GetUserInfo has already called Logout, so this assignment usually
                // changes nothing and fires no event. What matters here is the menu rebuild.
                isLogin = false;
                EditorApplication.delayCall += () =>
                {
                    OnisLoginFalseCreateMenu();
                };
                return;
            }

        }





        /// <summary>
        /// Menu variant of logout: it always shows the dialog, and unlike Logout it also rebuilds
        /// the menu and closes windows outside the built-in namespaces.
        /// </summary>
        [LocalizedMenuItem("SolvaZo/", "LoginSystem_Logout", "", false, 200)]
        public static void LogoutMenu()
        {
            EditorUtility.DisplayDialog(TranslationDatabase.GetTranslation("LogoutDialogue_Title"), TranslationDatabase.GetTranslation("LogoutDialogue_Description"), TranslationDatabase.GetTranslation("LogoutDialogue_OK"));
            isLogin = false;
            EditorPrefs.DeleteKey("SolvaZo_LoginDatas");
            EditorPrefs.DeleteKey("SolvaZo_LoginTime");
            EditorPrefs.DeleteKey("SolvaZoUserToken");
            OnisLoginFalseCreateMenu();
            CloseAllWindows();
        }
                
        /// <summary>
        /// Clears the state and the three stored keys but leaves menus and windows alone; callers
        /// rebuild the menu themselves.
        /// </summary>
        public static void Logout(bool showDialogue)
        {
            if (showDialogue)
            {
                EditorUtility.DisplayDialog(TranslationDatabase.GetTranslation("LogoutDialogue_Title"), TranslationDatabase.GetTranslation("LogoutDialogue_Description"), TranslationDatabase.GetTranslation("LogoutDialogue_OK"));
            }
            LoginManager.isLogin = false;
            EditorPrefs.DeleteKey("SolvaZo_LoginDatas");
            EditorPrefs.DeleteKey("SolvaZo_LoginTime");
            EditorPrefs.DeleteKey("SolvaZoUserToken");
        }


        /// <summary>
        /// PlayerPrefs key that CloseAllWindows resets to 0.
        /// </summary>
        static string SHOW_OPTION = "SHOW_OPTION_FOR_DEBUG_CONSOLE";

        public static void CloseAllWindows()
        {
            EditorWindow[] editorWindows = Resources.FindObjectsOfTypeAll<EditorWindow>();
            for(int i = 0; i < editorWindows.Length; i++)
            {
                // A type with no namespace yields null, which is treated as empty, so such windows
                // are closed too. Only namespaces starting with "UnityEditor" stay open.
                if (!(editorWindows[i].GetType().Namespace ?? "").StartsWith("UnityEditor")) // 必要なWindowは閉じない
                {
                    editorWindows[i].Close();
                }
            }

            PlayerPrefs.SetInt(SHOW_OPTION, 0);
            PlayerPrefs.Save();
        }



        public void GetIsOperatable()
        {
        }

        public void SetIsConnectWeb()
        {
        }

        public static bool getLogin()
        {
            return isLogin;
        }

        /// <summary>
        /// Scans every loaded active Component and keeps those that implement T, so the cost grows
        /// with scene size.
        /// </summary>
        public static List<Component> FindObjectsWithInterface<T>() where T : class
        {
            List<Component> result = new List<Component>();

            Component[] allComponents = UnityEngine.Object.FindObjectsOfType<Component>();

            foreach (Component component in allComponents)
            {
                if (component is T)
                {
                    result.Add(component);
                }
            }

            return result;
        }
        private class LoginFalseWindow : EditorWindow
        {
            public static void Open()
            {
                // The true argument makes this a utility window; GetWindow reuses an instance that
                // is already open.
                var window = (LoginFalseWindow)GetWindow(typeof(LoginFalseWindow), true, "SolvaZo");
                // The corner is placed at half the current Screen size, with a fixed 250x150 size.
                window.position = new Rect(Screen.width / 2, Screen.height / 2, 250, 150);
                window.titleContent = new GUIContent("SolvaZo");
                window.Show();
            }
            void OnGUI() // 認証失敗時のウィンドウでの動作
            {
                GUILayout.Label(TranslationDatabase.GetTranslation("LoginFalseWindow_Title"), EditorStyles.boldLabel);
                GUILayout.Label(TranslationDatabase.GetTranslation("LoginFalseWindow_Description"));
                if (GUILayout.Button(TranslationDatabase.GetTranslation("LoginFalseWindow_LoginButton")))
                {
                    var lang = TranslationDatabase.GetLanguage();
                    // Only Japanese and English have a page; for any other language the button
                    // does nothing.
                    if (lang == SystemLanguage.Japanese)
                    {
                        Application.OpenURL("https://magazine.worldportal.example/n/n8dbabbb95bc8#94e60df0-8b42-47cf-a473-4812378c54a6");
                    }
                    else if (lang == SystemLanguage.English)
                    {
                        Application.OpenURL("https://magazine.worldportal.example/n/n507ed10f37ac");
                    }
                }
            }
        }
        //メニューを作成
        public static void OnisLoginTrueCreateMenu()
        {
            // Removing first keeps entries from the previous state from lingering or doubling.
            LocalizedMenuItemsLoader.RemoveAll();
            LocalizedMenuItemsLoader.InitializeCustomMenuItemsAtLoggedInState();
        }
        public static void OnisLoginFalseCreateMenu()
        {
            LocalizedMenuItemsLoader.RemoveAll();
            LocalizedMenuItemsLoader.InitializeCustomMenuItemsAtLoggedOutState();
        }

        //認証に利用
        [DeepLink(RegexFilter = "com.alverix.solvazo:login/id=(.*)")]
        static bool LoginUser(string url)
        {
            return true;
        }

        [DeepLink(RegexFilter = "com.unity3d.kharma:login/token=(.*)")]
        static bool GetToken(string Token)
        {
            // Login continues in the background, but the token is saved immediately, before its
            // outcome is known, so ReLogin retries it on the next editor load.
            Login(Token, true);
            EditorPrefs.SetString("SolvaZoUserToken", Token);
            return true;
        }
        [DeepLink(RegexFilter = "com.unity3d.kharma:login/mode=setupkey&key=(.*)")]
        static bool GetKey(string url)
        {
            Debug.Log("Setup key received.");
            return true;
        }
    }
}
