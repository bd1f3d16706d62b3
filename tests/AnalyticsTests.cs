/*
 * Tests that analytics and feedback reach the service only after consent. Each test runs the
 * editor through GateHost.dll against a local Servers instance, drives the consent dialog and a
 * build or the feedback form, and then reads back what reached the database over HTTP. Database
 * signs up a separate reader account, or signs in when sign-up is refused, and fetches a path's
 * JSON with that idToken. A tree that reads back as null means nothing was written at that path.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SolvaZo.Tests
{
    public class AnalyticsTests
    {
        /// <summary>The stand-in database's tree at a path, read with an account of the test's own.</summary>
        static JToken Database(Servers servers, string path)
        {
            using var http = new HttpClient();
            var signUp = http.PostAsync(servers.Url + "/identitytoolkit.googleapis.com/v1/accounts:signUp",
                new StringContent("{\"email\":\"reader@test\",\"password\":\"p\"}", Encoding.UTF8, "application/json")).Result;
            // A second call in the same test signs up the same email again. On any non-success
            // status it signs in with the same credentials instead; either answer carries the
            // idToken read below.
            if (!signUp.IsSuccessStatusCode)
                signUp = http.PostAsync(servers.Url + "/identitytoolkit.googleapis.com/v1/accounts:signInWithPassword",
                    new StringContent("{\"email\":\"reader@test\",\"password\":\"p\"}", Encoding.UTF8, "application/json")).Result;
            var token = (string)JObject.Parse(signUp.Content.ReadAsStringAsync().Result)["idToken"];
            // The path gets ".json" appended and the token is passed as the auth query, so
            // "Auths/User--1" returns that node's whole subtree.
            return JToken.Parse(http.GetStringAsync($"{servers.Url}/sdk-database.example/{path}.json?auth={token}").Result);
        }

        [Fact]
        public void ConsentIsKeptEncryptedAcrossARestartAndWithItBuildsAndClicksAreCounted()
        {
            using var servers = new Servers();
            var project = Start.NewProject();
            // Agree comes before the build so that the build and the toolbar click are counted.
            var first = Start.RunWith(project, servers.Url, new[] { "window AnalyticsAgreementDialog", "click Agree",
                "menu GameObject/Add Essential Objects", "menu SolvaZo/Build Only", "quit" }, "GateHost.dll");
            Assert.Contains("dialog \"SolvaZo\": The build has finished.", first);
            var user = Database(servers, "Auths/User--1");
            Assert.Equal(1, (int)user["CounterData"]["BuildCount"]);
            Assert.Equal(1, (int)user["ToolbarData"]["BuildOnly_Title"]);
            // BuildResults is keyed by an entry key the test does not know, so the first property
            // is taken and its Result is read.
            Assert.Equal("Success", (string)((JProperty)((JObject)user["BuildResults"]).First).Value["Result"]);

            // The consent is kept in Library/SolvaZoApplyData.dat. Its key name must not appear
            // when the bytes are read as UTF-8, which shows the store is not plain text.
            var store = File.ReadAllBytes(Path.Combine(project, "Library", "SolvaZoApplyData.dat"));
            Assert.DoesNotContain("AnalyticsAgreement", Encoding.UTF8.GetString(store));
            // The second run only quits. The agreement dialog does not open again, so the consent
            // was read back after the restart.
            var second = Start.RunWith(project, servers.Url, new[] { "quit" }, "GateHost.dll");
            Assert.DoesNotContain("(AnalyticsAgreementDialog)", second);
        }

        [Fact]
        public void DeclinedNothingReachesTheService()
        {
            using var servers = new Servers();
            Start.RunWith(Start.NewProject(), servers.Url, new[] { "window AnalyticsAgreementDialog", "click Decline",
                "menu GameObject/Add Essential Objects", "menu SolvaZo/Build Only", "quit" }, "GateHost.dll");
            // After Decline the build still runs, but the Auths tree stays null.
            Assert.Equal(JTokenType.Null, Database(servers, "Auths").Type);
        }

        [Fact]
        public void AFailedBuildStageShowsTheFailDialogIsNotCountedAsSucceededAndFeedbackCarriesItsError()
        {
            using var servers = new Servers();
            var project = Start.NewProject();
            // The first run only saves a scene with the essential objects as W.unity, so it can be
            // edited on disk before the real run.
            Start.RunLoggedIn(project, "menu GameObject/Add Essential Objects", "answer Assets/W.unity", "menu File/Save", "quit");
            // Without the world field, the despawn height's build hook fails.
            var scene = JObject.Parse(File.ReadAllText(Path.Combine(project, "Assets", "W.unity")));
            // The root named World is removed from the saved scene; its absence is what makes the
            // build hook fail.
            scene["roots"].First(r => (string)r["name"] == "World").Remove();
            File.WriteAllText(Path.Combine(project, "Assets", "W.unity"), scene.ToString());
            // Checking Other and clicking Next leads to the text page, where the bare set fills in
            // the message.
            var output = Start.RunWith(project, servers.Url, new[] { "window AnalyticsAgreementDialog", "click Agree", "answer Assets/W.unity",
                "menu File/Open Scene", "menu SolvaZo/Build Only", "menu SolvaZo/Feedback", "set I agree to send the information above. = true",
                "set Other = true", "click Next", "set = It broke", "click Submit", "quit" }, "GateHost.dll");

            Assert.Contains("dialog \"SolvaZo\": The export failed. Check the Console for details.", output);
            var counter = Database(servers, "Auths/User--1/CounterData");
            // The failed build still counts as a build (1) but not as a success (0).
            Assert.Equal((1, 0), ((int)counter["BuildCount"], (int)counter["BuildSucceedCount"]));
            var feedback = (JObject)((JProperty)((JObject)Database(servers, "Feedbacks")).First).Value;
            // The feedback's DebugConsole holds the console lines, including the Error logged from
            // the failing build hook.
            Assert.Contains(feedback["DebugConsole"], l => (string)l["LogType"] == "Error" && ((string)l["Message"]).Contains("DespawnHeightSetting.OnBuildProcessBegin"));
        }

        [Fact]
        public void FeedbackWithoutTextIsRefusedAndWithTextAndAnImageItLandsWithTheImageLink()
        {
            using var servers = new Servers();
            var project = Start.NewProject();
            var image = Path.Combine(project, "shot.png");
            File.WriteAllBytes(image, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEUlEQVR4nGP4z8DwHwyBNAMAL9AF+/6nlmUAAAAASUVORK5CYII="));
            // The first Submit has no text and is refused. The answer then supplies the image path
            // for Toolbar Plus before the text is entered and the form is submitted again.
            var output = Start.RunWith(project, servers.Url, new[] { "window AnalyticsAgreementDialog", "click Agree", "menu SolvaZo/Feedback",
                "set I agree to send the information above. = true", "set Other = true", "click Next", "click Submit",
                "answer " + image, "click Toolbar Plus", "set = Great tool", "click Submit", "quit" }, "GateHost.dll");

            // Splitting on the message gives one piece more than it has occurrences, so
            // subtracting 1 counts them: exactly one thank-you, for the second submit only.
            Assert.Equal(1, output.Split("dialog \"SolvaZo\": Thank you! Your feedback has been sent.").Length - 1);
            var feedback = (JObject)((JProperty)((JObject)Database(servers, "Feedbacks")).First).Value;
            Assert.Equal("Great tool", (string)feedback["Contents"][0]);
            var link = (string)feedback["ImageLink"];
            // The image is uploaded to the storage route of the same servers, and its link is
            // stored in the feedback.
            Assert.StartsWith(servers.Url + "/firebasestorage.googleapis.com/", link);
            using var http = new HttpClient();
            // Fetching the link proves the uploaded bytes can be read back.
            Assert.NotEmpty(http.GetByteArrayAsync(link).Result);
        }
    }
}
