/*
 * Adds a localized editor menu entry, placed first by its -1000 priority, that opens the token
 * login page stored in loginLinkURL in the system browser.
 */
using Needle.Deeplink;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;
using UnityEditor.Callbacks;

namespace ALVERIX.SolvaZo.Core
{
    //認証
    public class LoginMenu
    {
        public static string loginLinkURL = "https://deeplink.worldcloud.example/?mode=token";
        const string MENU_NAME = "SolvaZo/Login";

        [LocalizedMenuItem("SolvaZo/", "LoginSystem_Login", "", false, -1000)]
        public static void Login()
        {
            Application.OpenURL(loginLinkURL);
        }
    }
}
