/*
 * Tests of the settings window, its pages and the package-related menus. Each test drives a
 * separate editor process through Start with text commands, then checks the printed window dumps
 * or the files that run left in a temporary project folder. Some tests first build a local package
 * folder with ProjectWithPackage, so that version-dependent output follows the version given.
 * Tests in the "Local servers" collection are not run in parallel with each other by xUnit.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SolvaZo.Tests
{
    [Collection("Local servers")]
    public class SettingsTests
    {
        /// <summary>
        /// Reads the prefs the run saved under the project's Library folder; File.ReadAllText
        /// throws if the run never wrote them.
        /// </summary>
        static JObject PlayerPrefs(string project) => JObject.Parse(File.ReadAllText(Path.Combine(project, "Library", "PlayerPrefs.json")));

        /// <summary>A project whose SDK package is a folder of its own (the package's data linked in) at the given version, with a tutorial sample.</summary>
        static string ProjectWithPackage(string version)
        {
            var project = Start.NewProject();
            var package = Path.Combine(project, "Packages", "com.alverix.solvazo");
            Directory.CreateDirectory(Path.Combine(package, "Samples~", "Tutorial"));
            // The link lets the package see the repository's PackageResources without copying
            // them.
            Directory.CreateSymbolicLink(Path.Combine(package, "PackageResources"), Path.Combine(Start.Root, "PackageResources"));
            // Starts from the repository's package.json and overrides only version and samples, so
            // the docs address, sample import path and recorded version all follow the argument.
            var json = JObject.Parse(File.ReadAllText(Path.Combine(Start.Root, "package.json")));
            json["version"] = version;
            json["samples"] = new JArray(new JObject { ["displayName"] = "Tutorial", ["path"] = "Samples~/Tutorial" });
            File.WriteAllText(Path.Combine(package, "package.json"), json.ToString());
            // One root named "Tutorial Stage", which the tutorial test expects to see in the
            // printed hierarchy.
            File.WriteAllText(Path.Combine(package, "Samples~", "Tutorial", "01_Tutorial.unity"), "{\"roots\": [{\"name\": \"Tutorial Stage\"}]}");
            return project;
        }

        [Fact]
        public void ShiftSOpensTheSettingsWithItsPagesAndASearchTagShowsOnlyTheBlocksItNames()
        {
            var output = Start.RunLoggedIn(Start.NewProject(), "menu #s", "set Search = zxing", "quit");
            // Cuts the output at the first settings-window dump; if the header is missing, IndexOf
            // gives -1 and Substring throws.
            var window = output.Substring(output.IndexOf("window \"SolvaZo Settings\" (SettingsWindow)"));
            // The two-space indent and trailing newline make each page name match a whole button
            // line.
            foreach (var page in new[] { "Language", "Build", "Run Server", "Extensions", "Learning", "License", "Package Info", "Other", "Developer Mode" })
                Assert.Contains($"  button \"{page}\"\n", window);
            Assert.Contains("label \"Account\"", window);

            // LastIndexOf keeps only the dump printed after the search was set, so earlier
            // unfiltered dumps cannot satisfy the checks.
            var found = output.Substring(output.LastIndexOf("text field \"Search\" = zxing"));
            // The licence texts come from the packages' own licence entries.
            Assert.Contains("DotNetZip 1.16.0", found);
            Assert.Contains("ZXing.Net 0.16.11", found);
            Assert.Contains("License: Apache-2.0", found);
            Assert.DoesNotContain("Default Port Number", found);
            Assert.DoesNotContain("label \"Account\"", found);
        }

        [Fact]
        public void ABuildSwitchLandsInPlayerPrefsAndAPortOutOfRangeIsResetTo8000()
        {
            var project = Start.NewProject();
            // 50000 must be accepted and 80 rejected, which brackets the allowed port range
            // between them.
            var output = Start.RunLoggedIn(project, "menu #s", "click Build", "set Optimize HEO Textures = true",
                "click Run Server", "set Default Port Number = 50000", "set Default Port Number = 80", "quit");
            var prefs = PlayerPrefs(project);
            // The switch is stored as the integer 1 for true.
            Assert.Equal(1, (int)prefs["VKETCLOUD_CUSTOM_MODEL_TEXTURE"]);
            Assert.Equal(8000, (int)prefs["VKETCLOUD_SERVER_PORT"]);
            // Every shown value of the port field, in print order: 50000 must appear once, and the
            // final value must be the reset 8000.
            var shown = Regex.Matches(output, "int field \"Default Port Number\" = (\\d+)").Select(m => m.Groups[1].Value).ToList();
            Assert.Contains("50000", shown);
            Assert.Equal("8000", shown.Last());
        }

        [Fact]
        public void TheRunServerPageListsARunningServerWhoseLinkHasAQRCodeThatDecodesBackToIt()
        {
            using var editor = Start.Begin(Start.NewProject(), host: "GateHost.dll");
            foreach (var c in new[] { "menu GameObject/Add Essential Objects", "menu SolvaZo/Build Only", "answer ok", "menu SolvaZo/Launch Local Server" })
                editor.StandardInput.WriteLine(c);
            editor.StandardInput.Flush();
            string line, port = null;
            // The page is opened once the server listens; before that, the page drops it as stopped.
            while ((line = editor.StandardOutput.ReadLine()) != null && !line.StartsWith("Serving HTTP on ")) { }
            editor.StandardInput.WriteLine("menu #s");
            editor.StandardInput.WriteLine("click Run Server");
            editor.StandardInput.Flush();
            // Looks for a collapsed foldout at four-space indent; for a line such as "    foldout
            // "Port: 8443" = False" port becomes "8443". A non-matching line captures "", which
            // maps to null and keeps the loop reading.
            while (port == null && (line = editor.StandardOutput.ReadLine()) != null)
                port = Regex.Match(line, @"^    foldout ""Port: (\d+)"" = False").Groups[1].Value is var p && p != "" ? p : null;
            Assert.NotNull(port);
            foreach (var c in new[] { $"set Port: {port} = true", "click QR Code", "click Shut Down All Servers", "quit" })
                editor.StandardInput.WriteLine(c);
            // Closing input ends the command stream; ReadToEnd then holds only what follows the
            // lines already read above.
            editor.StandardInput.Close();
            var output = editor.StandardOutput.ReadToEnd();
            editor.WaitForExit(60000);

            // The link must be followed by the QR button, an empty label and the X button, in that
            // order, and must carry the port found above.
            var link = Regex.Match(output, @"text field = (https://\S+:" + port + @"/main\.html\?worldid=world\S*)\n    button ""QR Code""\n    label = \n    button ""X""").Groups[1].Value;
            Assert.NotEqual("", link);
            var last = output.Substring(output.LastIndexOf("window \"SolvaZo Settings\""));
            Assert.Contains("label \"No local server is running.\"", last);
            Assert.DoesNotContain("Status: Running", last);
            // The page's QR code maker, read back by ZXing.
            var texture = new ALVERIX.SolvaZo.UI.QRCodeUtil().Create(link, 256, 256);
            Assert.Equal(link, new ZXing.BarcodeReader().Decode(texture.GetPixels32(), 256, 256).Text);
        }

        [Fact]
        public void ThePackageInfoPageShowsTheReleaseNotesOfThePackageVersionFromTheDocsSite()
        {
            var docs = Start.NewProject();
            var notes = Path.Combine(docs, "sdk-documents", "master", "docs", "releasenote");
            Directory.CreateDirectory(notes);
            // The nav entry maps v1.0 to a release-note page whose English file is written next to
            // it.
            File.WriteAllText(Path.Combine(docs, "sdk-documents", "master", "mkdocs.yml"), "nav:\n  - v1.0: docs/releasenote/releasenote-1.0.md\n");
            File.WriteAllText(Path.Combine(notes, "releasenote-1.0.en.md"), "Placed by the test for 1.0\n");
            // The docs folder is handed to Servers; disposing it kills that process when the test
            // ends.
            using var servers = new Servers(arguments: $"--Docs \"{docs}\"");
            var output = Start.RunWith(Start.NewProject(), servers.Url, new[] { "menu #s", "click Package Info", "quit" }, "GateHost.dll");
            Assert.Contains("Placed by the test for 1.0", output);
            Assert.Contains("[1.x/1.0]", output);
        }

        [Fact]
        public void HelpAndItsShortcutOpenTheDocsOfThePackageVersion()
        {
            var output = Start.RunLoggedIn(ProjectWithPackage("4.2.1"), "menu SolvaZo/Help", "menu #h", "quit");
            // Version 4.2.1 yields a 4.2 path, and exactly two opens are expected, one from the
            // menu and one from the shortcut.
            Assert.Equal(2, Regex.Matches(output, "open https://sdk-docs.example/documents/4.2/en\n").Count);
        }

        [Fact]
        public void AShippedTemplateFoundByItsTagBecomesAHeliScriptFile()
        {
            var project = Start.NewProject();
            var output = Start.RunLoggedIn(project, "menu SolvaZo/HeliScript Templates", "click Decline", "window HeliScriptTemplateWindow",
                "set MyTextField = log", "click HelloWorld", "answer Assets/Hello.hs", "click Create HeliScript", "quit");
            var found = output.Substring(output.IndexOf("text field \"MyTextField\" = log"));
            // Filtering by "log" must hide templates without that tag.
            Assert.DoesNotContain("button \"Empty\"", found);
            var template = File.ReadAllLines(Path.Combine(Start.Root, "PackageResources", "Template", "HeliScript", "HelloWorld.hs"));
            // The created file must equal the template minus its first line.
            Assert.Equal(template.Skip(1), File.ReadAllLines(Path.Combine(project, "Assets", "Hello.hs")));
        }

        [Fact]
        public void AVersionChangeRunsTheUpdateHandlersAndRecordsTheNewVersion()
        {
            var project = ProjectWithPackage("4.2.0");
            // Library must exist before the seeded prefs can be written there.
            Directory.CreateDirectory(Path.Combine(project, "Library"));
            File.WriteAllText(Path.Combine(project, "Library", "PlayerPrefs.json"), "{\"LastUsedVersion\": \"4.1.0\"}");
            var output = Start.RunLoggedIn(project, "quit");
            Assert.Equal("4.2.0", (string)PlayerPrefs(project)["LastUsedVersion"]);
            // The update run must print no line naming VersionUpdateManager.
            Assert.DoesNotContain("VersionUpdateManager", output);
        }

        [Fact]
        public void ATutorialSampleIsImportedIntoAssetsAndItsFirstSceneOpened()
        {
            var project = ProjectWithPackage("1.0.0");
            // The first menu call asks to import and is answered Yes; the second must open the
            // imported scene, which hierarchy then prints.
            var output = Start.RunLoggedIn(project, "menu SolvaZo/Tutorials/ Tutorial", "answer Yes", "menu SolvaZo/Tutorials/ Tutorial", "hierarchy", "quit");
            Assert.Contains("dialog \"Import Tutorial Scenes\": Import Tutorial -Tutorial- under Assets/... [Yes] [No]", output);
            // The import path carries the package version set by ProjectWithPackage.
            Assert.True(File.Exists(Path.Combine(project, "Assets", "Samples", "SolvaZo SDK", "1.0.0", "Tutorial", "01_Tutorial.unity")));
            Assert.Contains("scene \"01_Tutorial\"\n  Tutorial Stage [] (0.00, 0.00, 0.00)\n", output);
        }
    }
}
