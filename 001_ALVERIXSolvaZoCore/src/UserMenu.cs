/*
 * Draws an account window that shows the logged-in user's icon, name and license plans from User's
 * static fields, or a login button when logged out. The labels follow the TranslationSettings
 * language, with Japanese and English branches. Its logout button goes through
 * LoginManager.LogoutMenu, which also closes this window along with the other windows outside the
 * built-in namespaces.
 */
using Needle.Deeplink;
using UnityEditor;
using UnityEngine;
using System.Threading;

namespace ALVERIX.SolvaZo.Core
{
    public class UserMenu : EditorWindow
    {
        /// <summary>
        /// Equal minimum and maximum sizes fix the window at 300x100.
        /// </summary>
        static void init()
        {
            UserMenu Account = GetWindow<UserMenu>();
            Account.titleContent = new GUIContent(TranslationDatabase.GetTranslation("AccountWindow_Title"));
            Account.maxSize = new Vector2(300, 100);
            Account.minSize = Account.maxSize;
            Account.Show();
        }

        void LinkLabel(string text, string url)
        {
            if (GUILayout.Button(text, EditorStyles.linkLabel))
                Application.OpenURL(url);
        }

        void LoadIconImage()
        {
            // Blocks the calling worker thread until the async fetch finishes, then stores its
            // result in User.iconImage.
            User.iconImage = User.GetIconAsync().Result;
            return;
        }


        void OnGUI()
        {
            // Login state is read on every repaint, so the view switches once isLogin changes.
            if (LoginManager.getLogin())
            {
                GUIContent content = new GUIContent();
                // While iconImage is null, each repaint queues another background load; the icon
                // appears once a load sets it.
                if (User.iconImage == null)
                {
                    ThreadPool.QueueUserWorkItem(state =>
                    {
                        LoadIconImage();
                    });
                }
                else
                {
                    content.image = User.iconImage;
                }
                // Set on every path; a null image leaves the 64x64 label blank.
                content.image = User.iconImage;
                EditorGUILayout.BeginHorizontal();
                EditorGUILayout.LabelField(content, GUILayout.Height(64), GUILayout.Width(64));
                EditorGUILayout.BeginVertical();
                var settings = TranslationSettings.instance;
                // Any language other than Japanese or English shows no name or license lines, only
                // the icon and the logout button.
                if (settings.Language == SystemLanguage.Japanese)
                {
                    if (User.name_ja != null)
                    {
                        // The name becomes a link only when at least one license exists.
                        if (User.licenese != null && User.licenese.Length > 0)
                        {
                            LinkLabel("ユーザー名: " + User.name_ja, "https://cloud.worldportal.example/account/admin/info");
                        }
                        else
                        {
                            EditorGUILayout.LabelField("ユーザー名: " + User.name_ja);
                        }
                    }

                    if (User.licenese != null)
                    {
                        // One label per license, using the plan's Japanese name field.
                        for (var j = 0; j < User.licenese.Length; j++)
                        {
                            EditorGUILayout.LabelField("ライセンスプラン: " + User.licenese[j]._LicensePlan._Name);
                        }
                    }
                }
                else if (settings.Language == SystemLanguage.English)
                {
                    if (User.name_en != null)
                    {
                        if (User.licenese != null && User.licenese.Length > 0)
                        {
                            LinkLabel("User: " + User.name_en, "https://cloud.worldportal.example/account/admin/info");
                        }
                        else
                        {
                            EditorGUILayout.LabelField("User: " + User.name_en);
                        }
                    }

                    if (User.licenese != null)
                    {
                        // One label per license, using the plan's English name field.
                        for (var j = 0; j < User.licenese.Length; j++)
                        {
                            EditorGUILayout.LabelField("Lisence Plan: " + User.licenese[j]._LicensePlan._Name_en);
                        }
                    }
                }
                EditorGUILayout.EndVertical();
                EditorGUILayout.EndHorizontal();
                if (GUILayout.Button(TranslationDatabase.GetTranslation("AccountWindow_Logout")))
                {
                    LoginManager.LogoutMenu();
                }
            }
            else
            {
                if (GUILayout.Button(TranslationDatabase.GetTranslation("AccountWindow_Login")))
                {
                    LoginManager.ShowLoginBrowser();
                }
            }
        }
    }
}
