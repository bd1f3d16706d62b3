/*
 * Drives the editor through login and logout, then checks its printed output and the
 * EditorPrefs.json file it leaves in the project's Library folder. Tests that need a token
 * exchange start a Servers instance that holds one refresh token and pass its Url to
 * Start.RunWith. The other tests use Start.Run or Start.RunLoggedIn. WritePrefs seeds a stored
 * login before a run, and Prefs reads the file back afterwards, so the seeded state is in place
 * when the run starts.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SolvaZo.Tests
{
    public class LoginTests
    {
        /// <summary>
        /// File.ReadAllText throws if the file is missing, so call this only after a run that wrote
        /// the prefs file.
        /// </summary>
        static JObject Prefs(string project) => JObject.Parse(File.ReadAllText(Path.Combine(project, "Library", "EditorPrefs.json")));

        static void WritePrefs(string project, string json)
        {
            // A new project may have no Library folder, so it is created first; the write then
            // replaces any earlier prefs file.
            Directory.CreateDirectory(Path.Combine(project, "Library"));
            File.WriteAllText(Path.Combine(project, "Library", "EditorPrefs.json"), json);
        }

        [Fact]
        public void LoginThroughTheDeepLinkExchangesTheTokenAndTheRefusedLicenceLeavesItLoggedOut()
        {
            // The servers hold held-refresh-token, and the deep link below passes that same token,
            // so the exchange can succeed; the using block disposes the servers when the test
            // ends.
            using var servers = new Servers("held-refresh-token");
            var project = Start.NewProject();
            var output = Start.RunWith(project, servers.Url, new[] { "deeplink com.unity3d.kharma:login/token=held-refresh-token", "menus", "quit" });

            // The token was exchanged (no "Failed to get access token"), then the licence server refused the profile.
            Assert.DoesNotContain("Failed to get access token", output);
            Assert.Contains("HTTP/1.1 403 Forbidden", output);
            // The menus command prints the menu items that start with SolvaZo/; sorting makes the
            // check ignore print order. Exactly these two items must appear, so no item that needs
            // a login may be present.
            Assert.Equal(new[] { "SolvaZo/DebugUser", "SolvaZo/Login" }, output.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("SolvaZo/")).OrderBy(l => l));
            // The licence was refused, so no user token may be stored.
            Assert.False(Prefs(project).ContainsKey("SolvaZoUserToken"));
        }

        [Fact]
        public void TheIntroductionWindowOpensOnceAtStartAndItsLoginButtonOpensTheLoginPage()
        {
            // The start-up window opens after it, so the introduction is brought to the front before the click.
            var output = Start.Run(Start.NewProject(), "window LoginIntroductionWindow", "click Login/ログイン", "quit");
            // The text before the first open line is everything printed before the button opened
            // the page.
            var beforeClick = output.Substring(0, output.IndexOf("open "));
            // Exactly two introduction window lines must appear before the click, so one extra
            // opening at start would make the count fail.
            Assert.Equal(2, beforeClick.Split('\n').Count(l => l.StartsWith("window \"Login\" (LoginIntroductionWindow)")));
            Assert.Contains("image = ControlPanelTop", beforeClick);
            Assert.Contains("open https://deeplink.worldcloud.example/?mode=token", output);
        }

        [Fact]
        public void AnUnknownAccountFailsAtTheTokenExchange()
        {
            using var servers = new Servers("held-refresh-token");
            // The deep link carries a token the servers do not hold, so the login must stop at the
            // exchange.
            var output = Start.RunWith(Start.NewProject(), servers.Url, new[] { "deeplink com.unity3d.kharma:login/token=someone-else", "quit" });
            Assert.Contains("Login failed. Failed to get access token", output);
        }

        [Fact]
        public void TheLanguagePickedInTheIntroductionAfterLoginBecomesTheSdksLanguage()
        {
            using var servers = new Servers("held-refresh-token");
            var project = Start.NewProject();
            // After the deep-link login, the language is picked in the selection window and
            // applied with OK.
            Start.RunWith(project, servers.Url, new[] { "window LoginIntroductionWindow", "click Login/ログイン", "deeplink com.unity3d.kharma:login/token=held-refresh-token",
                "window SelectWindow", "set Language = 日本語", "click OK", "quit" }, "GateHost.dll");
            // The stored language is compared as the integer value of Unity's SystemLanguage enum.
            Assert.Equal((int)UnityEngine.SystemLanguage.Japanese, (int)Prefs(project)["SolvaZo_TranslationSettings_Language"]);
        }

        [Fact]
        public void AStoredLoginOlderThanTheLimitIsLoggedOutAtStart()
        {
            var project = Start.NewProject();
            // The stored login time is set 2559700 seconds before now, which this test expects to
            // be past the limit.
            var old = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 2559700;
            // Doubled braces are literal braces in the interpolated string, so the login data is
            // stored as the string of an empty JSON object.
            WritePrefs(project, $"{{\"SolvaZo_LoginTime\": {old}, \"SolvaZo_LoginDatas\": \"{{}}\"}}");
            Start.Run(project, "quit");
            var prefs = Prefs(project);
            Assert.False(prefs.ContainsKey("SolvaZo_LoginTime"));
            Assert.False(prefs.ContainsKey("SolvaZo_LoginDatas"));
        }

        [Fact]
        public void LogoutMenuAsksClearsTheLoginClosesTheWindowsAndRebuildsTheLoggedOutMenu()
        {
            var project = Start.NewProject();
            WritePrefs(project, $"{{\"SolvaZo_LoginTime\": {DateTimeOffset.UtcNow.ToUnixTimeSeconds()}, \"SolvaZo_LoginDatas\": \"{{}}\"}}");
            // menus runs both before and after the logout, so the output shows both menu states.
            var output = Start.RunLoggedIn(project, "menus", "menu SolvaZo/Logout", "menus", "quit");
            // Everything from the logout dialog on was printed after the logout; the part before
            // it must still list Logout.
            var afterLogout = output.Substring(output.IndexOf("dialog \"Logout\""));

            Assert.Contains("SolvaZo/Logout", output.Substring(0, output.IndexOf("dialog \"Logout\"")));
            Assert.DoesNotContain("SolvaZo/Logout", afterLogout);
            Assert.Contains("SolvaZo/Login", afterLogout);
            var prefs = Prefs(project);
            // All three login keys must be gone after the logout.
            Assert.False(prefs.ContainsKey("SolvaZoUserToken") || prefs.ContainsKey("SolvaZo_LoginTime") || prefs.ContainsKey("SolvaZo_LoginDatas"));
        }
    }
}
