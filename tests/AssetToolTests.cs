/*
 * Tests of the texture and asset tools: checking names on compressed export, folder import
 * overrides, TGA conversion, the Texture Import Viewer, the auto texture compressor, clearing
 * static flags on unlit objects and building deployment configs. ProjectWith seeds Assets/ with
 * files, and Settings reads the importer settings from an asset's .meta after a run. Most tests
 * pass a command list to RunLoggedIn, where each "answer" is queued before the command whose
 * prompt uses it. The TGA test drives the process line by line instead, so that it can add a file
 * while the editor is running.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SolvaZo.Tests
{
    public class AssetToolTests
    {
        /// <summary>A 4x4 RGBA PNG.</summary>
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAYAAACp8Z5+AAAAEklEQVR4nGP4z8DwHxkzkC4AADxAH+HggXe0AAAAAElFTkSuQmCC");

        /// <summary>A new project with the given files under Assets/ (text, or the PNG for ".png" names given no text).</summary>
        static string ProjectWith(params (string path, string text)[] files)
        {
            var project = Start.NewProject();
            foreach (var (path, text) in files)
            {
                var full = Path.Combine(project, "Assets", path);
                Directory.CreateDirectory(Path.GetDirectoryName(full));
                // Any entry with null text gets the PNG bytes, whatever its extension.
                if (text == null) File.WriteAllBytes(full, Png); else File.WriteAllText(full, text);
            }
            return project;
        }

        /// <summary>
        /// The asset path is relative to Assets/, and ".meta" is appended to it: "plain.png" reads
        /// Assets/plain.png.meta.
        /// </summary>
        static JObject Settings(string project, string asset) => (JObject)JObject.Parse(File.ReadAllText(Path.Combine(project, "Assets", asset + ".meta")))["settings"];

        [Fact]
        public void AProhibitedNameIsKeptOnCancelAndRenamedWhenTheAnswerSaysSo()
        {
            var project = ProjectWith(("Bad Name!.png", null));
            // At start nothing is answered (cancel): the name stays. The export's _comp.png is imported with answers given.
            var output = Start.RunLoggedIn(project, "select Assets/Bad Name!.png", "answer No", "answer ok", "answer Assets/Fine",
                "menu Assets/Export Compressed Texture", "quit");
            // The name check runs on the export's output name, the source name with _comp added,
            // not on the selected file itself.
            Assert.Contains("dialog \"Invalid File Name\": The file name \"Bad Name!_comp\" contains characters that cannot be used.", output);
            // Only the source and the renamed output remain. Ordinal sorting keeps the expected
            // order the same under any culture.
            Assert.Equal(new[] { "Bad Name!.png", "Fine.png" }, Directory.GetFiles(Path.Combine(project, "Assets"), "*.png").Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public void AFolderOverrideSetsTheImportSettingsOfTheTexturesInItsFolderAndEveryTextureIsReadable()
        {
            // readWriteEnabled and filterMode carry doOverride true. anisoLevel has a value but no
            // doOverride.
            var project = ProjectWith(
                ("Lit/TexImportSetting.asset", "{\"type\": \"ALVERIX.SolvaZo.Core.FolderTextureImportSettingOverride, ALVERIXSolvaZoCore\", \"fields\": " +
                    "{\"readWriteEnabled\": {\"value\": true, \"doOverride\": true}, \"filterMode\": {\"value\": 0, \"doOverride\": true}, \"anisoLevel\": {\"value\": 4}}}"),
                ("Lit/lightmap.png", null), ("plain.png", null));
            // The run only quits, so these settings come from the import done at start-up.
            Start.RunLoggedIn(project, "quit");
            var lit = Settings(project, "Lit/lightmap.png");
            var plain = Settings(project, "plain.png");
            // The lit texture gets filter mode 0 and is readable, while its aniso level stays at 1
            // rather than the 4 given without doOverride.
            Assert.Equal((0, 1, true), ((int)lit["m_FilterMode"], (int)lit["m_Aniso"], (bool)lit["m_IsReadable"]));
            // The texture outside Lit keeps filter mode 1 but is readable as well, so readability
            // is applied to every texture, not only to those under the override.
            Assert.Equal((1, true), ((int)plain["m_FilterMode"], (bool)plain["m_IsReadable"]));
        }

        [Fact]
        public void ATgaPutIntoAssetsBecomesAPngWithItsImportSettingsAfterOk()
        {
            var project = ProjectWith(("plain.png", null));
            using var editor = Start.Begin(project, host: "GateHost.dll");
            editor.StandardInput.WriteLine("select Assets/plain.png");
            editor.StandardInput.Flush();
            string line;
            // Reading until the selection echo makes sure the editor has started and handled a
            // command before the TGA is written.
            while ((line = editor.StandardOutput.ReadLine()) != null && line != "selected Assets/plain.png") { }

            // A 2x2 uncompressed 24-bit TGA, put in while the editor runs; the export's refresh imports it.
            var tga = new byte[18 + 12];
            tga[2] = 2; tga[12] = 2; tga[14] = 2; tga[16] = 24;
            File.WriteAllBytes(Path.Combine(project, "Assets", "rock.tga"), tga);
            // The meta gives the TGA its own filter mode, which the viewer later shows on the
            // converted PNG.
            File.WriteAllText(Path.Combine(project, "Assets", "rock.tga.meta"), "{\"fileFormatVersion\": 2, \"guid\": \"0000000000000000000000000000ab01\", \"settings\": {\"m_FilterMode\": 0}}");
            // The first answer accepts the convert-to-PNG prompt. Export Compressed Texture
            // refreshes the assets, which imports the TGA; the viewer steps then list every
            // project texture.
            foreach (var c in new[] { "answer ok", "answer No", "menu Assets/Export Compressed Texture", "menu SolvaZo/Texture Import Viewer",
                "window TextureImportViewer", "set Scene textures only = false", "click Update Texture List", "quit" }) editor.StandardInput.WriteLine(c);
            // Closing stdin ends the command stream, so ReadToEnd returns once the editor has
            // finished with "quit".
            editor.StandardInput.Close();
            var rest = editor.StandardOutput.ReadToEnd();
            editor.WaitForExit(60000);

            Assert.Contains("Convert them to PNG? [OK] [Cancel]", rest);
            // rock.tga is replaced by rock.png, and plain_comp.png comes from the export.
            Assert.Equal(new[] { "plain.png", "plain_comp.png", "rock.png" }, Directory.GetFiles(Path.Combine(project, "Assets"), "*.*").Where(f => !f.EndsWith(".meta")).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            // The viewer shows the importer the settings were copied to.
            var row = rest.Substring(rest.LastIndexOf("toggle \"rock.png\""));
            // Cutting at the next "Path" label limits the check to rock.png's row. Point reflects
            // the filter mode carried over from the TGA's meta.
            Assert.Contains("popup \"Filter Mode\" = Point", row.Substring(0, row.IndexOf("label \"Path\"")));
        }

        [Fact]
        public void TheImportViewerAppliesAChangedMaxSizeAndCompressesTheSelectedTexture()
        {
            var project = ProjectWith(("plain.png", null));
            // Turning Scene textures only off lists the project textures outside the open scene.
            // Apply comes before the texture is checked; the answer is queued for the compress
            // prompt.
            var output = Start.RunLoggedIn(project, "menu SolvaZo/Texture Import Viewer", "window TextureImportViewer", "set Scene textures only = false",
                "click Update Texture List", "set Max Size = 32", "click Apply", "set plain.png = true", "answer No", "click Compress Selected", "quit");
            Assert.Contains("label \"1 textures found\"", output);
            // The new max size lands in the first entry of the platform settings.
            Assert.Equal(32, (int)Settings(project, "plain.png")["m_PlatformSettings"][0]["m_MaxTextureSize"]);
            Assert.Contains("[Log] Export: Assets/plain_comp.png", output);
            Assert.True(File.Exists(Path.Combine(project, "Assets", "plain_comp.png")));
        }

        [Fact]
        public void TheCompressorGetsTheSceneFieldsInItsQueueAndItsOutputsAreLogged()
        {
            var project = Start.NewProject();
            // Build Only comes first so that release/ holds the world model the compressor queues.
            var output = Start.RunLoggedIn(project, "menu GameObject/Add Essential Objects", "menu SolvaZo/Build Only", "menu SolvaZo/Auto Texture Compressor",
                "window ComplexCompressorEditorWindow", "click Start Compression", "quit");
            var folder = Path.Combine(Start.Root, "PackageResources", "HeoComplexCompressor");
            // The compressor's queue and settings are written to the package's
            // HeoComplexCompressor folder, not to the project.
            var queue = (JObject)JArray.Parse(File.ReadAllText(Path.Combine(folder, "queue.json")))[0];
            Assert.Equal("world", (string)queue["group_name"]);
            // The double slash appears in the path exactly as the queue writes it.
            Assert.Equal("release/data/field//World/World.heo", (string)queue["files"][0]);
            Assert.Contains("\"batch_types\"", File.ReadAllText(Path.Combine(folder, "settings.json")));
            var dxt = Path.Combine(project, "release", "data", "field", "world_dxt", "World.heo");
            // Polls up to 50 × 100 ms, that is 5 seconds, for the DXT output before asserting.
            for (var i = 0; i < 50 && !File.Exists(dxt); i++) Thread.Sleep(100);
            Assert.True(File.Exists(dxt));
            Assert.Contains($"[Log] compressed {Path.Combine(project, "release", "data", "field", "world_astc")}", output);
        }

        [Fact]
        public void UnlitUnstaticClearsTheLightmapFlagsOfTheUnlitRendererOnly()
        {
            // Glow uses an unlit shader and Wall a standard one; each is referenced by guid from a
            // static MeshRenderer in Lit.unity.
            var project = ProjectWith(
                ("Glow.mat", "{\"type\": \"UnityEngine.Material, UnityStandIn\", \"fields\": {\"m_Shader\": \"Unlit/Color\"}}"),
                ("Glow.mat.meta", "{\"fileFormatVersion\": 2, \"guid\": \"0000000000000000000000000000aa01\"}"),
                ("Wall.mat", "{\"type\": \"UnityEngine.Material, UnityStandIn\", \"fields\": {\"m_Shader\": \"Standard\"}}"),
                ("Wall.mat.meta", "{\"fileFormatVersion\": 2, \"guid\": \"0000000000000000000000000000aa02\"}"),
                ("Lit.unity", "{\"roots\": [" + string.Join(",", new[] { ("Glow", "aa01"), ("Wall", "aa02") }.Select(r =>
                    $"{{\"name\": \"{r.Item1}\", \"static\": true, \"components\": [{{\"type\": \"UnityEngine.MeshRenderer, UnityStandIn\", \"fields\": {{\"m_Materials\": [{{\"guid\": \"0000000000000000000000000000{r.Item2}\"}}]}}}}]}}")) + "]}"));
            var output = Start.RunLoggedIn(project, "answer Assets/Lit.unity", "menu File/Open Scene", "menu SolvaZo/Unset Static on Unlit Objects", "quit");
            // One renderer changed: it keeps only the occlusion, batching and reflection probe flags.
            Assert.Single(output.Split('\n'), l => l == "[Log] OccluderStatic, BatchingStatic, OccludeeStatic, ReflectionProbeStatic");
        }

        [Fact]
        public void AConfigMadeFromAFolderListsItsFilesByKind()
        {
            // One file of each listed kind, plus a .txt file.
            var project = ProjectWith(("Content/door.hs", "component Door {}"), ("Content/room.heo", "[]"), ("Content/sign.png", null), ("Content/note.txt", "x"));
            // Selecting the folder takes in its files; the answer is the save path for the new
            // config asset.
            var output = Start.RunLoggedIn(project, "select Assets/Content", "answer Assets/Deploy.asset",
                "menu SolvaZo/Create Deployment Config from Selected Files", "select Assets/Deploy.asset", "inspect", "quit");
            Assert.Contains("dialog \"File creation success\"", output);
            // The check starts at the config's inspector, so earlier output cannot match.
            var inspector = output.Substring(output.IndexOf("inspector \"Deploy\""));
            // Each kind found is toggled on and lists its one file by name without extension.
            foreach (var (kind, file) in new[] { ("HeliScripts", "door"), ("Fields", "room"), ("Images", "sign") })
                Assert.Contains($"    toggle \"{kind}\" = True\n    label \"{kind}\"\n    selected element \"ReorderableList\" = -1\n    object field = {file}\n", inspector);
            // The .txt file is not added, so its kind stays off.
            Assert.Contains("    toggle \"TXT Files\" = False\n", inspector);
        }
    }
}
