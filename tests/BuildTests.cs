/*
 * Runs whole builds through the editor host and checks the release folder, the printed dialogs and
 * menus, and, for Build and Run, the local HTTP server it starts. The class joins the Local
 * servers xUnit collection, so its tests do not run in parallel with other tests in that
 * collection. Two of them bind local ports, one of them the fixed port 8000. The server tests
 * start the editor with Start.Begin and talk to it over standard input and output while it runs,
 * instead of passing a finished script.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SolvaZo.Tests
{
    [Collection("Local servers")]
    public class BuildTests
    {
        [Fact]
        public void BuildOnlyWritesTheTemplateTheWorldJsonWithItsItemsAndTheFilesTheyName()
        {
            var project = Start.NewProject();
            // Two clicks on the list + add two unnamed motions to MyAvatarsSettings, and a Cube is
            // created under World before the build.
            var output = Start.RunLoggedIn(project, "menu GameObject/Add Essential Objects",
                "select DalnevikCloudSettings/MyAvatarsSettings", "inspect", "click ReorderableList +", "click ReorderableList +",
                "select World", "menu GameObject/Cube", "menu SolvaZo/Build Only", "quit");
            var release = Path.Combine(project, "release");

            Assert.Contains("dialog \"SolvaZo\": The build has finished.", output);
            Assert.True(File.Exists(Path.Combine(release, "main.html")));
            var world = JObject.Parse(File.ReadAllText(Path.Combine(release, "data", "scene", "world.json")));
            Assert.Equal("world", (string)world["worldname"]);
            // Two unnamed motions of the own avatars share one name: the later one is exported.
            Assert.Equal(new[] { "" }, ((JObject)world["myavatar"]["motions"]).Properties().Select(p => p.Name));
            // The cube is found by its exported name among the world items. Its heo file must be
            // named in world.json and also copied to that path.
            var cube = (JObject)((JArray)world["items"]).First(i => (string)i["name"] == "VKC Cube");
            Assert.Equal("object", (string)cube["type"]);
            Assert.Equal("data/field/Cube/Cube.heo", (string)cube["filename"]);
            Assert.True(File.Exists(Path.Combine(release, "data", "field", "Cube", "Cube.heo")));
            // The field is written as HEO, its items under it.
            Assert.Contains("\"VKC Cube\"", File.ReadAllText(Path.Combine(release, "data", "field", "World", "World.heo")));
        }

        [Fact]
        public void TheToolbarsAutoClearCacheButtonTurnsTheModeOn()
        {
            // The toolbar button label carries its state in brackets. Clicking the unchecked one
            // must relabel it with a check and tick the matching menu item, which the menus
            // command prints.
            var output = Start.RunLoggedIn(Start.NewProject(), "window Toolbar", "click [　]Auto Clear Cache", "menus", "quit");
            Assert.Contains("toolbar\n  button \"Build and Run\"\n  button \"Build Only\"\n  button \"Upload\"\n", output);
            Assert.Contains("  button \"[✓]Auto Clear Cache\"\n", output);
            Assert.Contains("[x] SolvaZo/Clear Cache on Build\n", output);
        }

        [Fact]
        public void AKnownErrorStopsTheBuildOpensTheConsoleAndOffersItsFix()
        {
            var output = Start.RunLoggedIn(Start.NewProject(), "menu SolvaZo/Build Only", "hierarchy", "quit");
            // No world setting: the build stops before it starts and offers the essential objects; OK adds them and builds.
            var offer = output.IndexOf("dialog \"SolvaZo\": Add Essential Objects? [OK]");
            Assert.True(offer >= 0);
            Assert.True(output.IndexOf("progress \"SolvaZo\": Building...") > offer);
            // The console window must have been opened for the known error, and the hierarchy
            // printout shows the settings object that the offer added.
            Assert.Contains("(DebugLogConsoleWindow)", output);
            Assert.Contains("  DalnevikCloudSettings [DalnevikCloudSetting]", output);
        }

        [Fact]
        public void AFileOfAnUnsupportedTypeIsLoggedAndNotCopied()
        {
            var project = Start.NewProject();
            Directory.CreateDirectory(Path.Combine(project, "Assets"));
            File.WriteAllText(Path.Combine(project, "Assets", "note.txt"), "hello");
            // Assigning the text file to the cube's heo field makes the build meet an unsupported
            // extension. The build still finishes, but no note.txt may appear anywhere under
            // release.
            var output = Start.RunLoggedIn(project, "menu GameObject/Add Essential Objects", "select World", "menu GameObject/Cube",
                "inspect", "set heo = Assets/note.txt", "menu SolvaZo/Build Only", "quit");
            Assert.Contains("is not supported extension for DalnevikCloud.", output);
            Assert.Contains("dialog \"SolvaZo\": The build has finished.", output);
            Assert.Empty(Directory.GetFiles(Path.Combine(project, "release"), "note.txt", SearchOption.AllDirectories));
        }

        [Fact]
        public async Task BuildAndRunServesTheWorldPageAndClearCacheStopsTheServerAndEmptiesTheRelease()
        {
            var project = Start.NewProject();
            using var editor = Start.Begin(project, host: "GateHost.dll");
            editor.StandardInput.WriteLine("menu GameObject/Add Essential Objects");
            editor.StandardInput.WriteLine("menu SolvaZo/Build and Run");
            editor.StandardInput.Flush();
            string line, port = null;
            // Reads output until the serving line appears. A non-matching line yields an empty
            // group, which maps back to null so the loop keeps reading. If output ends first, port
            // stays null and the assert fails.
            while (port == null && (line = editor.StandardOutput.ReadLine()) != null)
                port = Regex.Match(line, @"^Serving HTTP on 127\.0\.0\.1 port (\d+)").Groups[1].Value is var p && p != "" ? p : null;
            Assert.NotNull(port);

            using var http = new HttpClient();
            var page = await http.GetStringAsync($"http://127.0.0.1:{port}/main.html?worldid=world");
            Assert.Contains("data/scene/", page);

            // The answer is queued before Clear Cache so the confirmation it raises gets ok.
            // Closing input then lets ReadToEnd return once the editor exits.
            editor.StandardInput.WriteLine("answer ok");
            editor.StandardInput.WriteLine("menu SolvaZo/Clear Cache");
            editor.StandardInput.WriteLine("quit");
            editor.StandardInput.Close();
            var rest = editor.StandardOutput.ReadToEnd();
            editor.WaitForExit(60000);
            Assert.Contains("dialog \"Clear Cache\": The cache was cleared.", rest);
            // After clearing, the same URL must fail, showing the server was stopped, and the
            // release folder must be gone.
            await Assert.ThrowsAnyAsync<Exception>(() => http.GetStringAsync($"http://127.0.0.1:{port}/main.html"));
            Assert.False(Directory.Exists(Path.Combine(project, "release")));
        }

        [Fact]
        public void KeepDefaultPortServesARelaunchedBuildOnPort8000Again()
        {
            using var editor = Start.Begin(Start.NewProject(), host: "GateHost.dll");
            // Reads lines until one reports the server port and returns it, or returns null if
            // output ends first. Each call resumes where the previous one stopped.
            string Serving()
            {
                string line;
                while ((line = editor.StandardOutput.ReadLine()) != null)
                    if (Regex.Match(line, @"^Serving HTTP on 127\.0\.0\.1 port (\d+)") is var m && m.Success) return m.Groups[1].Value;
                return null;
            }
            foreach (var c in new[] { "menu GameObject/Add Essential Objects", "menu SolvaZo/Keep Default Port", "menu SolvaZo/Build and Run" })
                editor.StandardInput.WriteLine(c);
            editor.StandardInput.Flush();
            Assert.Equal("8000", Serving());
            // The running server on the kept port is stopped, and the port is free again before the check.
            editor.StandardInput.WriteLine("menu SolvaZo/Build and Run");
            editor.StandardInput.Flush();
            // Getting 8000 a second time shows the relaunch reused the kept port instead of moving
            // to another one.
            Assert.Equal("8000", Serving());
            editor.StandardInput.WriteLine("quit");
            editor.StandardInput.Close();
            editor.WaitForExit(60000);
        }
    }
}
