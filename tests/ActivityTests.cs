/*
 * End-to-end tests for activity authoring. Each test lays out a project on disk, drives a
 * logged-in editor through a scripted command list with Start.RunLoggedIn, and then checks the
 * printed transcript or the files that were written. ProjectWithActivity builds the shared
 * fixture: an activity folder with act.json, a meta that gives it a fixed guid, a copied cube
 * model the items can point at, and a scene whose "Act" root carries an HEOActivity. Tests pass
 * activity fields or extra scene roots as raw JSON fragments, which are spliced into the
 * surrounding text as they are.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SolvaZo.Tests
{
    public class ActivityTests
    {
        /// <summary>A project with an activity at Assets/act/act.json (a cube model beside it) and a scene Assets/A.unity
        /// holding an "Act" object with an HEOActivity carrying the given fields, plus any further roots.</summary>
        static string ProjectWithActivity(string items, string activityFields = "{}", string moreRoots = "")
        {
            var project = Start.NewProject();
            var act = Path.Combine(project, "Assets", "act");
            // The model goes under data/field/Cube/ inside the activity folder because items name
            // it as "./data/field/Cube/Cube.heo", and that path is resolved against the folder of
            // act.json (the missing-file test shows "./data/field/Gone/Gone.heo" reported as
            // Assets/act/data/field/Gone/Gone.heo).
            Directory.CreateDirectory(Path.Combine(act, "data", "field", "Cube"));
            File.Copy(Path.Combine(Start.Root, "PackageResources", "Tools", "HierarchyHelper", "Cube.heo"), Path.Combine(act, "data", "field", "Cube", "Cube.heo"));
            // items is pasted into the array unchanged, so it must be zero or more comma-separated
            // item objects with no trailing comma. Scripts start empty, which lets the Apply test
            // expect exactly the one script it adds.
            File.WriteAllText(Path.Combine(act, "act.json"), "{\"scripts\": [], \"motions\": {}, \"items\": [" + items + "]}");
            // The scene refers to the activity by this guid: the transform test passes
            // {"json":{"guid":...}} with the same value so that its HEOActivity points at this
            // act.json.
            File.WriteAllText(Path.Combine(act, "act.json.meta"), "{\"fileFormatVersion\": 2, \"guid\": \"22222222222222222222222222222222\", \"importer\": \"AssetImporter\", \"settings\": {}}");
            // activityFields becomes the component's fields object. moreRoots is appended after
            // the Act root inside the roots array, so a non-empty value must begin with a comma.
            // Other components reach this HEOActivity through its id 2, for example
            // {"SourceActivity":{"id":2}}.
            File.WriteAllText(Path.Combine(project, "Assets", "A.unity"), "{\"roots\":[{\"name\":\"Act\",\"components\":[{\"id\":2,\"type\":\"ALVERIX.SolvaZo.Builder.Components.HEOActivity\",\"fields\":"
                + activityFields + "}]}" + moreRoots + "]}");
            return project;
        }

        [Fact]
        public void ExportAsActivityMovesTheSelectionUnderANewExporter()
        {
            // The first Export as Activity runs with nothing selected and must report the item as
            // disabled. After the cube is created and selected, the second call wraps it.
            var output = Start.RunLoggedIn(Start.NewProject(), "menu GameObject/Export as Activity", "menu GameObject/Cube", "select VKC Cube",
                "menu GameObject/Export as Activity", "hierarchy", "quit");
            Assert.Contains("menu item disabled GameObject/Export as Activity", output);
            // In the hierarchy dump each level of nesting adds two spaces, so the cube sits as a
            // child of the new exporter, both at the origin.
            Assert.Contains("  VKC Activity Exporter [VKCActivityExporter] (0.00, 0.00, 0.00)\n    VKC Cube [HEOObject] (0.00, 0.00, 0.00)\n", output);
        }

        [Fact]
        public void TheExporterWritesTheJsonNamingEachItemAndCopiesTheirFilesUnderData()
        {
            var project = Start.NewProject();
            Directory.CreateDirectory(Path.Combine(project, "Assets"));
            // The bytes are a PNG but the name ends in .jpg. The test expects the PNG-only help
            // box and still expects the file to be copied to data/image, so the warning does not
            // stop the export.
            File.WriteAllBytes(Path.Combine(project, "Assets", "thumb.jpg"), UnityEngine.ImageConversion.EncodeToPNG(new UnityEngine.Texture2D(4, 4)));
            // The first click Export has no answer queued, so its folder prompt is cancelled. The
            // answer that follows supplies the output folder for the second click.
            var output = Start.RunLoggedIn(project, "menu GameObject/Cube", "select VKC Cube", "menu GameObject/Text Plane", "select VKC Cube",
                "menu GameObject/Export as Activity", "select VKC Activity Exporter", "inspect", "set Thumbnail = Assets/thumb.jpg",
                "click Export", "answer " + Path.Combine(project, "out", "act"), "click Export", "quit");
            var folder = Path.Combine(project, "out", "act");
            var json = JObject.Parse(File.ReadAllText(Path.Combine(folder, "act.json")));

            Assert.Contains("help box \"Only PNG images can be used as the thumbnail.\"", output);
            // The first Export was cancelled: only one export finished.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(output, "dialog \"Activity\""));
            // Items are named after their scene objects, cube first and then the text plane.
            Assert.Equal(new[] { "VKC Cube", "VKC TextPlane" }, json["items"].Select(i => (string)i["name"]));
            // The model's filename is written relative to act.json with a "./" prefix, and the
            // file itself is copied under data/field/<model name>/.
            Assert.Equal("./data/field/Cube/Cube.heo", (string)json["items"][0]["filename"]);
            Assert.True(File.Exists(Path.Combine(folder, "data", "field", "Cube", "Cube.heo")));
            // The text plane's alignment goes under the name the activity preview reads.
            Assert.Equal(4, (int)json["items"][1]["textalignment"]);
            // The thumbnail is copied to data/image under its own file name and referenced
            // relatively, like the models.
            Assert.Equal("./data/image/thumb.jpg", (string)json["thumbnail"]);
            Assert.True(File.Exists(Path.Combine(folder, "data", "image", "thumb.jpg")));
        }

        [Fact]
        public void AnActivityJsonFillsTheOverrideListAndItsPreviewBuildsTheItems()
        {
            // The four items cover each item type: an object with a model and position, a plane
            // with an image, a text plane and an area collider. Properties are an array of
            // single-key objects.
            var project = ProjectWithActivity(
                "{\"name\": \"Box\", \"type\": \"object\", \"filename\": \"./data/field/Cube/Cube.heo\", \"pos\": [1, 2, 3], \"properties\": [{\"color\": \"red\"}, {\"size\": \"2\"}]},"
                + "{\"name\": \"Sign\", \"type\": \"plane\", \"filename\": \"./data/image/sign.png\", \"properties\": [{\"label\": \"hello\"}]},"
                + "{\"name\": \"Title\", \"type\": \"textplane\", \"text\": \"Hi\", \"textalignment\": 0},"
                + "{\"name\": \"Zone\", \"type\": \"areacollider\"}");
            // sign.png is placed at the plane's relative filename so that this item's file
            // resolves when the preview builds.
            Directory.CreateDirectory(Path.Combine(project, "Assets", "act", "data", "image"));
            File.WriteAllBytes(Path.Combine(project, "Assets", "act", "data", "image", "sign.png"), UnityEngine.ImageConversion.EncodeToPNG(new UnityEngine.Texture2D(4, 4)));
            // The answer is queued before File/Open Scene so that the open prompt picks the
            // fixture scene. Setting .json then fills the override list, and Show Preview builds
            // the items.
            var output = Start.RunLoggedIn(project, "answer Assets/A.unity", "menu File/Open Scene", "select Act", "inspect",
                "set .json = Assets/act/act.json", "set Show Preview = true", "hierarchy", "quit");

            // Each property key and value becomes a text field under its item's label, in the
            // order the array lists them.
            Assert.Contains("label \"Box\"\n      text field \"color\" = red\n      text field \"size\" = 2\n    label \"Sign\"\n      text field \"label\" = hello\n", output);
            // Preview objects are built under a PreviewObjectRoot child of Act. The object item is
            // named after its model (Cube), not after its item name Box, and takes its pos [1, 2,
            // 3]. Each built object carries an HEOProperty next to its type's component.
            Assert.Contains("  Act [HEOActivity] (0.00, 0.00, 0.00)\n    PreviewObjectRoot [] (0.00, 0.00, 0.00)\n      Cube [HEOObject, HEOProperty] (1.00, 2.00, 3.00)\n"
                + "      Sign [HEOPlane, HEOProperty] (0.00, 0.00, 0.00)\n", output);
            // The text plane and the area collider build too; with no pos given they stay at the
            // origin.
            Assert.Contains("      Title [HEOTextPlane, HEOProperty] (0.00, 0.00, 0.00)\n", output);
            Assert.Contains("      Zone [HEOAreacollider, HEOProperty] (0.00, 0.00, 0.00)\n", output);
        }

        [Fact]
        public void ApplyWritesAnAddedHeliScriptBackRelativeToTheJson()
        {
            var project = ProjectWithActivity("{\"name\": \"Box\", \"type\": \"object\", \"filename\": \"./data/field/Cube/Cube.heo\"}");
            Directory.CreateDirectory(Path.Combine(project, "Assets", "act", "data", "heliScript"));
            File.WriteAllText(Path.Combine(project, "Assets", "act", "data", "heliScript", "door.hs"), "component Door {}");
            // Start Editing is followed by a second inspect so that the editing list is shown.
            // Clicking + adds an empty script slot, and the bare set fills it with the script's
            // project path.
            Start.RunLoggedIn(project, "answer Assets/A.unity", "menu File/Open Scene", "select Act", "inspect", "set .json = Assets/act/act.json",
                "set Show Preview = true", "click Start Editing", "inspect", "click ReorderableList +", "set = Assets/act/data/heliScript/door.hs",
                "click Apply", "quit");
            var json = JObject.Parse(File.ReadAllText(Path.Combine(project, "Assets", "act", "act.json")));
            // The script path is written relative to the activity folder:
            // Assets/act/data/heliScript/door.hs becomes ./data/heliScript/door.hs.
            Assert.Equal(new[] { "./data/heliScript/door.hs" }, json["scripts"].Select(s => (string)s));
            // Apply rewrites the file but keeps the items that were already there.
            Assert.Equal("Box", (string)json["items"][0]["name"]);
        }

        [Fact]
        public void AnItemWhoseFileIsMissingIsReported()
        {
            var project = ProjectWithActivity("{\"name\": \"Box\", \"type\": \"object\", \"filename\": \"./data/field/Cube/Cube.heo\"},"
                + "{\"name\": \"Gone\", \"type\": \"object\", \"filename\": \"./data/field/Gone/Gone.heo\"}");
            var output = Start.RunLoggedIn(project, "answer Assets/A.unity", "menu File/Open Scene", "select Act", "inspect",
                "set .json = Assets/act/act.json", "set Show Preview = true", "hierarchy", "quit");
            // The reported path is the activity folder joined with the item's filename, with the
            // "./" removed.
            Assert.Contains("[Error] File not found: Assets/act/data/field/Gone/Gone.heo", output);
            // The missing item builds nothing, and the item before it keeps only its own components.
            Assert.Contains("    PreviewObjectRoot [] (0.00, 0.00, 0.00)\n      Cube [HEOObject, HEOProperty] (0.00, 0.00, 0.00)\n", output);
        }

        [Fact]
        public void AMovedItemsTransformIsWrittenIntoTheActivityJsonWhenItsEditorCloses()
        {
            // The second argument points the HEOActivity at act.json by its guid. The third adds a
            // scene object Box whose RootSelector links to component id 2 under JsonDataPath
            // "Box", moved to (4, 5, 6) and scaled by 2.
            var project = ProjectWithActivity("{\"name\": \"Box\", \"type\": \"object\", \"filename\": \"./data/field/Cube/Cube.heo\", \"pos\": [0, 0, 0]}",
                "{\"json\":{\"guid\":\"22222222222222222222222222222222\"}}",
                ",{\"name\":\"Box\",\"transform\":{\"position\":[4,5,6],\"scale\":[2,2,2]},\"components\":[{\"type\":\"ALVERIX.SolvaZo.UI.RootSelector\",\"fields\":{\"SourceActivity\":{\"id\":2},\"JsonDataPath\":\"Box\"}}]}");
            // Inspecting Box opens its editor. Selecting and inspecting Act closes that editor,
            // and closing it is what writes the transform back.
            Start.RunLoggedIn(project, "answer Assets/A.unity", "menu File/Open Scene", "select Box", "inspect", "select Act", "inspect", "quit");
            var box = JObject.Parse(File.ReadAllText(Path.Combine(project, "Assets", "act", "act.json")))["items"][0];
            Assert.Equal(new[] { 4f, 5f, 6f }, box["pos"].Select(v => (float)v));
            // scale is written even though the item had no scale entry before; pos is overwritten
            // with the transform's position.
            Assert.Equal(new[] { 2f, 2f, 2f }, box["scale"].Select(v => (float)v));
        }
    }
}
