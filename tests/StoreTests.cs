/*
 * Exercises the store, import and upload flows of the start behind GateHost, against a Servers
 * process started with Token. LoggedInProject builds a project whose Library/EditorPrefs.json
 * already holds a token, a login time and a one-team profile. RunWith points the start at the
 * Servers URL. ZipOfPng and Catalogue seed the Servers storage path by POSTing files, and
 * Catalogue also writes the JSON list that GateHost reads through --catalogue. The tests assert on
 * the transcript, on files under the project, and for the upload on what the Servers process
 * returns over HTTP afterwards.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SolvaZo.Tests
{
    public class StoreTests
    {
        /// <summary>
        /// The same value is written into the project prefs and given to Servers as its accounts
        /// argument.
        /// </summary>
        const string Token = "held-refresh-token";
        /// <summary>
        /// Base64 image bytes, written as thumb.png, POSTed as catalogue thumbnails and zipped as
        /// entries.
        /// </summary>
        const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==";

        /// <summary>A project holding a login as a found licence leaves it: the token, the login time and the profile with one team.</summary>
        static string LoggedInProject()
        {
            var project = Start.NewProject();
            // Library must exist before EditorPrefs.json is written into it.
            Directory.CreateDirectory(Path.Combine(project, "Library"));
            // The licence label team-a and the user's creator-1 reappear as license_label and
            // creator_id on the world created in the upload test.
            var profile = new JObject
            {
                ["user"] = new JObject { ["id"] = 1, ["dalnevik_id"] = "creator-1" },
                ["licenses"] = new JArray(new JObject { ["id"] = 1, ["label"] = "team-a", ["name"] = "Team A" }),
            };
            // The login time is the current Unix time in seconds. The profile is stored as compact
            // JSON text inside this JSON, not as a nested object.
            var prefs = new JObject
            {
                ["SolvaZoUserToken"] = Token,
                ["SolvaZo_LoginTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                ["SolvaZo_LoginDatas"] = profile.ToString(Formatting.None),
            };
            File.WriteAllText(Path.Combine(project, "Library", "EditorPrefs.json"), prefs.ToString());
            // The upload and world-name tests answer the file dialog with this path.
            File.WriteAllBytes(Path.Combine(project, "thumb.png"), Convert.FromBase64String(Png));
            return project;
        }

        static byte[] ZipOfPng(string entryName)
        {
            var zip = new MemoryStream();
            // leaveOpen is true so the MemoryStream outlives the archive. The archive is only
            // complete once disposed, which is why ToArray comes after the using block.
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (var entry = archive.CreateEntry(entryName).Open())
                entry.Write(Convert.FromBase64String(Png));
            return zip.ToArray();
        }

        /// <summary>
        /// Four store items in the form FetchAssetsFromLicenseAPI returns, their thumbnails in the storage stand-in: Oak Table
        /// paid, Pine Chair owned with its details loaded (its zip kept there too); the file tests/GateHost's --catalogue takes.
        /// </summary>
        static async Task<string> Catalogue(Servers servers, string project)
        {
            // Base of the storage path on the Servers URL; each POST to it stores a file under
            // that name.
            var storage = servers.Url + "/firebasestorage.googleapis.com/v0/b/store/o/";
            using var http = new HttpClient();
            (await http.PostAsync(storage + "pine.zip", new ByteArrayContent(ZipOfPng("pine.png")))).EnsureSuccessStatusCode();
            var items = new JArray();
            // Ids 1 to 4 give item_id 101 to 104 and thumbnails thumb1.png to thumb4.png. The four
            // thumbnails are what the listing test later finds cached.
            foreach (var (id, name, category, likes) in new[] { (1, "Oak Chair", "housing_furniture", 12), (2, "Oak Table", "housing_furniture", 30), (3, "Sky Avatar", "avatar", 5), (4, "Pine Chair", "housing_furniture", 20) })
            {
                (await http.PostAsync(storage + $"thumb{id}.png", new ByteArrayContent(Convert.FromBase64String(Png)))).EnsureSuccessStatusCode();
                items.Add(new JObject { ["item_id"] = 100 + id, ["asset_id"] = id, ["name"] = name, ["category"] = category, ["number_of_likes"] = likes, ["thumbnail_url"] = storage + $"thumb{id}.png" });
            }
            // Index 1 is Oak Table, the second tuple, so it gets price 500; index 3 is Pine Chair.
            items[1]["price"] = 500;
            items[3]["purchased"] = items[3]["downloadInfoLoaded"] = true;
            // The zip URL sits at latest_version.download_url.url.
            items[3]["assetUploaderData"] = JObject.FromObject(new { id = 4, name = "Pine Chair", asset_type = "furniture", latest_version = new { download_url = new { url = storage + "pine.zip" } } });
            var file = Path.Combine(project, "catalogue.json");
            // Written inside the project folder; callers pass the path quoted.
            File.WriteAllText(file, items.ToString());
            return file;
        }

        [Fact]
        public void TheStoreWindowReportsTheLicenceRefusalOnceNoKnownErrorIsLeft()
        {
            using var servers = new Servers(Token);
            // The menu is run twice: the first try hits the missing essential objects, and the
            // second reaches the store window.
            var output = Start.RunWith(LoggedInProject(), servers.Url, new[] { "menu SolvaZo/Import Assets", "menu SolvaZo/Import Assets", "window ImportAssetsWindow", "quit" }, "GateHost.dll");

            // A scene without the essential objects is a known error: the first try offers to add them and opens the console.
            var console = output.IndexOf("window \"SolvaZo Console\" (DebugLogConsoleWindow)");
            // Passing output as the message prints the whole transcript when this fails.
            Assert.True(console > output.IndexOf("dialog \"SolvaZo\": Add Essential Objects? [OK]"), output);
            Assert.True(console < output.IndexOf("(ImportAssetsWindow)"));
            // The profile request is refused with 403, so the licence API yields no assets and the
            // list stays empty.
            Assert.Contains("[ImportAssets] Failed to get profile: HTTP/1.1 403 Forbidden", output);
            Assert.Contains("[ImportAssets] License API failed to return assets. Please check your authentication.", output);
            Assert.Contains("label \"0 assets\"", output);
        }

        [Fact]
        public async Task BehindTheLicenceAnItemsZipIsExtractedUnderImportedAssetsAndImported()
        {
            using var servers = new Servers(Token);
            // The zip is stored at this URL before the start runs and is then passed to --import.
            var url = servers.Url + "/firebasestorage.googleapis.com/v0/b/store/o/chair.zip";
            using var http = new HttpClient();
            (await http.PostAsync(url, new ByteArrayContent(ZipOfPng("chair.png")))).EnsureSuccessStatusCode();

            var project = LoggedInProject();
            // The --import arguments are the name Oak/Chair, the id 7 and the zip URL; the folder
            // checked below is Oak_Chair_7, with the slash turned into an underscore and the id
            // appended.
            var output = Start.RunWith(project, servers.Url, new[] { "quit" }, "GateHost.dll", $"--import \"Oak/Chair\" 7 {url}");

            // The name becomes a file name part; the furniture lands in its category folder, extracted and imported.
            Assert.Contains("imported: True", output);
            var folder = Path.Combine(project, "Assets", "ImportedAssets", "HousingFurniture", "Oak_Chair_7");
            // The .meta file beside chair.png shows the extracted file was imported, not only
            // unpacked.
            Assert.True(File.Exists(Path.Combine(folder, "chair.png.meta")), output);
        }

        [Fact]
        public async Task BehindTheLicenceTheCatalogueIsListedByLikesWithItsThumbnailsAndACategoryAndASearchNarrowIt()
        {
            using var servers = new Servers(Token);
            var project = LoggedInProject();
            var output = Start.RunWith(project, servers.Url, new[] { "window ImportAssetsWindow", "window ImportAssetsWindow",
                "click Housing Furniture", "set = chair", "quit" }, "GateHost.dll", $"--catalogue \"{await Catalogue(servers, project)}\"");

            // The first drawing starts the thumbnails' downloads; the next shows them (cached) instead of their placeholders.
            Assert.Contains("box \"Loading...\"\n  label \"Oak Table\"", output);
            // Sorting by likes gives Oak Table 30, Pine Chair 20, Oak Chair 12 and Sky Avatar 5.
            // The priced item offers Purchase, the purchased item Import and the others Get.
            Assert.Contains("popup = Popular [Popular | Recent | Name | Rating]\n  label \"Oak Table\"\n  label \"¥500\"\n  button \"Purchase\"\n" +
                "  label \"Pine Chair\"\n  button \"Import\"\n  label \"Oak Chair\"\n  button \"Get\"\n  label \"Sky Avatar\"\n  button \"Get\"\n  label \"4 assets\"", output);
            // One cached file per catalogue thumbnail: thumb1 to thumb4.
            Assert.Equal(4, Directory.GetFiles(Path.Combine(project, "Library", "SolvaZo", "AssetsCache", "Thumbnails"), "*.png").Length);
            // The Housing Furniture category drops Sky Avatar (avatar), leaving 3 items with Oak
            // Chair last.
            Assert.Contains("label \"Oak Chair\"\n  button \"Get\"\n  label \"3 assets\"", output);
            // The search for lowercase chair, with the category still active, keeps Pine Chair
            // (20) and Oak Chair (12) and drops Oak Table: 2 items.
            Assert.Contains("text field = chair\n  popup = Popular [Popular | Recent | Name | Rating]\n  label \"Pine Chair\"\n  button \"Import\"\n" +
                "  label \"Oak Chair\"\n  button \"Get\"\n  label \"2 assets\"", output);
        }

        [Fact]
        public async Task BehindTheLicenceAPaidItemsPurchaseIsRefusedAndAnOwnedItemIsImportedUnderImportedAssets()
        {
            using var servers = new Servers(Token);
            var project = LoggedInProject();
            // The second window command redraws after both clicks, so the last drawing shows the
            // list's final state.
            var output = Start.RunWith(project, servers.Url, new[] { "window ImportAssetsWindow", "answer ok", "click Purchase", "click Import",
                "window ImportAssetsWindow", "quit" }, "GateHost.dll", $"--catalogue \"{await Catalogue(servers, project)}\"");

            Assert.Contains("dialog \"Purchase Asset\": Purchase the asset \"Oak Table\" for 500? [Purchase] [Cancel]", output);
            // The paid purchase ends in this error dialog instead of a sale.
            Assert.Contains("dialog \"Error\": 有料アセットの購入機能は現在準備中です。 [OK]", output);
            Assert.Contains("dialog \"Import Complete\": The asset \"Pine Chair\" was imported. [OK]", output);
            // The paid item is still for sale, and only the owned one has files under Assets/ImportedAssets.
            Assert.Contains("label \"¥500\"\n  button \"Purchase\"", output.Substring(output.LastIndexOf("(ImportAssetsWindow)")));
            var imported = Path.Combine(project, "Assets", "ImportedAssets", "HousingFurniture");
            // A single folder, named from Pine Chair with its asset id 4 and the space kept, so
            // the refused Oak Table left nothing.
            Assert.Equal(new[] { "Pine Chair_4" }, Directory.GetDirectories(imported).Select(Path.GetFileName));
            Assert.True(File.Exists(Path.Combine(imported, "Pine Chair_4", "pine.png.meta")), output);
        }

        [Fact]
        public async Task TheWorldBuiltForUploadIsUploadedToAWorldCreatedFromTheUploadWindowAfterTheProfile()
        {
            using var servers = new Servers(Token);
            var project = LoggedInProject();
            // Essential objects are added first so the upload isn't stopped by that known error.
            // Fields #2 and #3 are the world name and description. The answer lines set the file
            // dialog's path and the closing choice before the clicks that raise those dialogs. The
            // last click is the profiler's upload confirmation.
            var output = Start.RunWith(project, servers.Url, new[] { "menu GameObject/Add Essential Objects", "menu SolvaZo/Upload",
                "click Add World", "set #2 = Harbour", "set #3 = A quiet harbour", "answer " + Path.Combine(project, "thumb.png"), "click Select",
                "answer Close", "click Create World", "window AssetUploaderWindow", "click Harbour",
                "window WorldProfilerWindow", "click アップロードを確認", "quit" }, "GateHost.dll");

            // The created world joins the upload window's list (WorldCreated), and its profile was shown before the upload.
            var list = output.Substring(output.IndexOf("dialog \"SolvaZo\": The world was created."));
            Assert.Contains("button \"Harbour\"", list.Substring(list.IndexOf("(AssetUploaderWindow)")));
            // It measured the upload folder, the one sent, although nothing was built for release.
            Assert.NotEqual("  label \"0.00 MB\"", output.Substring(output.IndexOf("label \"総ファイル容量\"")).Split('\n')[1]);

            using var http = new HttpClient();
            // The world list is queried with an arbitrary bearer value.
            http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", "any");
            // Single also asserts that exactly one world exists.
            var world = (JObject)JArray.Parse(await http.GetStringAsync(servers.Url + "/license-api.worlds.example/v1/worlds")).Single();
            Assert.Equal(("Harbour", "A quiet harbour", "team-a", "creator-1"),
                ((string)world["name"], (string)world["description"], (string)world["license_label"], (string)world["creator_id"]));
            var build = await http.GetByteArrayAsync($"{servers.Url}/license-api.worlds.example/v1/worlds/{world["id"]}/builds/latest");
            using var zip = new ZipArchive(new MemoryStream(build));
            // Backslashes are normalised so entries written with either separator match.
            Assert.Contains(zip.Entries, e => e.FullName.Replace('\\', '/') == "data/scene/world.json");
            // The upload built the scene into upload/ itself; nothing was built for release.
            Assert.True(Directory.Exists(Path.Combine(project, "upload", "data")));
            Assert.False(Directory.Exists(Path.Combine(project, "release")));
        }

        [Fact]
        public void TheUploadBuildsWithoutTheEditorPreviewsAndShowsThemAgainAfterwards()
        {
            using var servers = new Servers(Token);
            var project = LoggedInProject();
            // The cube is added under the selected World and then inspected, which is where
            // PreviewObjectRoot appears under it in the final hierarchy; the upload comes after.
            var output = Start.RunWith(project, servers.Url, new[] { "menu GameObject/Add Essential Objects", "select World", "menu GameObject/Cube", "inspect",
                "menu SolvaZo/Upload", "hierarchy", "quit" }, "GateHost.dll");
            // The built World.heo must not contain the preview.
            Assert.DoesNotContain("PreviewObjectRoot", File.ReadAllText(Path.Combine(project, "upload", "data", "field", "World", "World.heo")));
            // The last scene dump, taken after the upload, shows the preview under the cube again.
            Assert.Contains("    VKC Cube [HEOObject] (0.00, 0.00, 0.00)\n      PreviewObjectRoot", output.Substring(output.LastIndexOf("scene \"Untitled\"")));
        }

        [Fact]
        public void AThirtyOneCharacterWorldNameKeepsCreateDisabled()
        {
            var project = LoggedInProject();
            // Fields #2 and #3 are name and description. The first Create click comes with 31
            // characters, then the name is cut to 30 and Create is clicked again.
            var output = Start.RunLoggedIn(project, "window AddWorldWindow", "set #2 = " + new string('a', 31), "set #3 = A world",
                "answer " + Path.Combine(project, "thumb.png"), "click Select", "click Create World", "set #2 = " + new string('a', 30), "click Create World", "quit");

            // At 31 characters the button takes no click; at 30 it does, and Create asks for a token (no service here, so
            // the creation fails with its dialog).
            var enabled = output.IndexOf("dialog \"Error\": Create World Error:");
            Assert.True(enabled > 0);
            // The echo of the 30-character value splits the transcript into the 31-character part
            // and the rest.
            var thirty = output.IndexOf("text field = " + new string('a', 30) + "\n");
            Assert.True(thirty > 0 && thirty < enabled);
            Assert.Contains("The world name must be 30 characters or fewer.", output.Substring(0, thirty));
            // With 31 characters the click finds no enabled Create World control, and the length
            // message shows only before the cut.
            Assert.Contains("no control Create World", output.Substring(0, thirty));
            Assert.DoesNotContain("The world name must be 30 characters or fewer.", output.Substring(thirty));
        }
    }
}
