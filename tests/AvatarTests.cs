/*
 * Drives the editor host end to end for avatar features. Each test makes a fresh project, feeds
 * Start a script of menu, select, inspect, set and click commands, and checks either the printed
 * inspector output or the files written under Assets and release. Tests that need avatar types
 * start a Servers instance with AvatarTypes and pass its Url. RunLoggedIn runs without that
 * instance, and the fetch-failure test depends on this. Written JSON is read back with JObject,
 * while binary outputs are checked byte by byte against the PNG and binary glTF layouts.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SolvaZo.Tests
{
    public class AvatarTests
    {
        /// <summary>
        /// Each comma-separated entry has three colon-separated parts. The tests expect the last
        /// part as the popup label (Human, Robot) and the first part as the saved value, so picking
        /// Robot stores robot.
        /// </summary>
        const string AvatarTypes = "--AvatarTypes \"human:人間:Human,robot:ロボット:Robot\"";

        // A 3x2 red PNG: not a power of two wide.
        const string Thumbnail = "iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAIAAAASFvFNAAAAEElEQVR4nGP4z8AAQQxwFgBB0gX7h/C5SAAAAABJRU5ErkJggg==";

        /// <summary>
        /// Writes content as a single file under Assets of a new project and returns the project
        /// path. The scene tests use it to place a scene given as JSON text before opening it.
        /// </summary>
        static string ProjectWith(string file, string content)
        {
            var project = Start.NewProject();
            Directory.CreateDirectory(Path.Combine(project, "Assets"));
            File.WriteAllText(Path.Combine(project, "Assets", file), content);
            return project;
        }

        [Fact]
        public void TheAvatarTypesFromTheServiceFillTheTypePopupAndThePickedTypeIsKept()
        {
            using var servers = new Servers(arguments: AvatarTypes);
            var output = Start.RunWith(Start.NewProject(), servers.Url, new[] { "menu Assets/Create/SolvaZo/AvatarFile",
                "select Assets/AvatarFile.asset", "inspect", "set Avatar Type = Robot", "inspect", "quit" }, "GateHost.dll");
            // The first inspect shows the first type selected by default, with every label listed
            // in the popup.
            Assert.Contains("    popup \"Avatar Type\" = Human [Human | Robot]\n", output);
            // Cutting the output at the last Thumbnail field leaves the second inspect's popup
            // line at the end. This checks the value after the set, not the one from the first
            // inspect.
            Assert.EndsWith("    popup \"Avatar Type\" = Robot [Human | Robot]", output.Substring(0, output.LastIndexOf("\n    object field \"Thumbnail\"")));
        }

        [Fact]
        public void ATypePickedInTheAvatarFileInspectorIsSavedWhenTheEditorQuits()
        {
            var project = Start.NewProject();
            using var servers = new Servers(arguments: AvatarTypes);
            Start.RunWith(project, servers.Url, new[] { "menu Assets/Create/SolvaZo/AvatarFile", "select Assets/AvatarFile.asset", "inspect",
                "set Avatar Type = Robot", "quit" }, "GateHost.dll");
            // No save command is sent, so the file on disk shows what quitting stored.
            var asset = JObject.Parse(File.ReadAllText(Path.Combine(project, "Assets", "AvatarFile.asset")));
            Assert.Equal("robot", (string)asset["fields"]["avatar_type"]["_label"]);
        }

        [Fact]
        public void WhenTheTypesCannotBeFetchedTheErrorIsLoggedAndTheAvatarFileInspectorDrawsNothing()
        {
            var output = Start.RunLoggedIn(Start.NewProject(), "menu Assets/Create/SolvaZo/AvatarFile", "select Assets/AvatarFile.asset", "inspect", "quit");
            Assert.Contains("[Error] Failed to load the avatar types.", output);
            var lines = output.Split('\n');
            // Inspector fields are printed with four spaces of indent. If the line after the
            // AvatarFile header is not indented that way, no field was drawn.
            var at = Array.IndexOf(lines, "  AvatarFile");
            Assert.False(lines[at + 1].StartsWith("    "));
        }

        [Fact]
        public void TheCreateMenuWritesAnAvatarFileThatLoadsBackWithTheDefaultVrmAndTheStockMotions()
        {
            var project = Start.NewProject();
            Start.RunLoggedIn(project, "menu Assets/Create/SolvaZo/AvatarFile", "quit");
            var asset = JObject.Parse(File.ReadAllText(Path.Combine(project, "Assets", "AvatarFile.asset")));
            // Counts the motions whose hem entry carries a guid, so the create menu must link nine
            // stock motion files and not just empty slots.
            Assert.Equal(9, ((JArray)asset["fields"]["motions"]).Count(m => m["hem"]["guid"] != null));

            using var servers = new Servers(arguments: AvatarTypes);
            // The same project is reopened with the type service so the inspector can draw, and
            // the motion entries then appear in the output checked below.
            var output = Start.RunWith(project, servers.Url, new[] { "select Assets/AvatarFile.asset", "inspect", "click Motions", "quit" }, "GateHost.dll");
            Assert.Contains("    object field \".vrm\" = Vketchan_MToon_blendshape\n", output);
            Assert.Contains("    text field \"Motion Name\" = Sit\n    object field \"Motion File (.hem)\" = DalnevikCloud_sit\n", output);
        }

        /// <summary>
        /// Writes the thumbnail PNG and creates an avatar file through the AvatarSettings
        /// inspector. The answer command comes before the click so the dialog it opens receives the
        /// save path. The file is then assigned as the first avatar file, given the thumbnail, and
        /// built. Returns where the built thumbnail should be, while output holds the log.
        /// </summary>
        static string BuildWithThumbnail(string project, out string output)
        {
            Directory.CreateDirectory(Path.Combine(project, "Assets"));
            File.WriteAllBytes(Path.Combine(project, "Assets", "thumb.png"), Convert.FromBase64String(Thumbnail));
            using var servers = new Servers(arguments: AvatarTypes);
            output = Start.RunWith(project, servers.Url, new[] { "menu GameObject/Add Essential Objects",
                "select DalnevikCloudSettings/AvatarSettings", "inspect",
                "answer " + Path.Combine(project, "Assets", "mine.asset"), "click Create Avatar File", "set Avatar Files 0 = Assets/mine.asset",
                "select Assets/mine.asset", "inspect", "set Thumbnail = Assets/thumb.png",
                "menu SolvaZo/Build Only", "quit" }, "GateHost.dll");
            return Path.Combine(project, "release", "data", "gui", "config", "avatar", "thumb.png");
        }

        [Fact]
        public void AnAvatarFileCreatedInTheAvatarSettingsIsBuiltWithItsFileNamesAndAPowerOfTwoThumbnail()
        {
            var project = Start.NewProject();
            var thumbnail = BuildWithThumbnail(project, out var output);
            Assert.Contains("dialog \"SolvaZo\": The build has finished.", output);
            var avatar = JObject.Parse(File.ReadAllText(Path.Combine(project, "release", "data", "scene", "world.json")))["avatars"][0];
            Assert.Equal("data/avatar/Vketchan_MToon_blendshape.vrm", (string)avatar["filename"]);
            Assert.Equal("gui/config/avatar/thumb.png", (string)avatar["thumbnail_url"]);
            var png = File.ReadAllBytes(thumbnail);
            // In a PNG, the IHDR width and height are big-endian integers at bytes 16 to 23. Width
            // 4 and height 2 mean the 3-wide source was raised to the next power of two, while the
            // height of 2 was kept.
            Assert.Equal(new byte[] { 0, 0, 0, 4, 0, 0, 0, 2 }, png.Skip(16).Take(8));

            // With the world name as folder and the converted VRM files, each format names its own file.
            var inFolder = Start.NewProject();
            // A second project sets the converted-VRM player pref to 1 before the editor starts,
            // and turns on the world-name folder option in BasicSettings.
            Directory.CreateDirectory(Path.Combine(inFolder, "Library"));
            File.WriteAllText(Path.Combine(inFolder, "Library", "PlayerPrefs.json"), "{\"VKETCLOUD_CUSTOM_VRM_FILES\": 1}");
            using (var servers = new Servers(arguments: AvatarTypes))
                Start.RunWith(inFolder, servers.Url, new[] { "menu GameObject/Add Essential Objects", "select DalnevikCloudSettings/BasicSettings", "inspect",
                    "set Use World Name as Folder Name = true", "select DalnevikCloudSettings/AvatarSettings", "inspect",
                    "answer " + Path.Combine(inFolder, "Assets", "mine.asset"), "click Create Avatar File", "set Avatar Files 0 = Assets/mine.asset",
                    "menu SolvaZo/Build Only", "quit" }, "GateHost.dll");
            avatar = JObject.Parse(File.ReadAllText(Path.Combine(inFolder, "release", "data", "scene", "world.json")))["avatars"][0];
            // Each of png, astc and etc2 gets its own key and its own .hrm file under the world
            // folder.
            Assert.Equal(new[] { "png", "astc", "etc2" }.Select(f => $"data/avatar/world/Vketchan_MToon_blendshape_{f}.hrm"),
                new[] { "filename_png", "filename_astc", "filename_etc2" }.Select(k => (string)avatar[k]));
        }

        [Fact]
        public void WithThePowerOfTwoSwitchOffTheThumbnailIsCopiedAsItIs()
        {
            var project = Start.NewProject();
            Directory.CreateDirectory(Path.Combine(project, "Library"));
            File.WriteAllText(Path.Combine(project, "Library", "PlayerPrefs.json"), "{\"VKETCLOUD_USE_POWER_OF_TWO_SIZE_FOR_TEXTURE_OVERRIDE\": 0}");
            var thumbnail = BuildWithThumbnail(project, out _);
            // With the override set to 0, the built file must equal the decoded source byte for
            // byte, so it was neither resized nor re-encoded.
            Assert.Equal(Convert.FromBase64String(Thumbnail), File.ReadAllBytes(thumbnail));
        }

        [Fact]
        public void ABonePickedInTheBoneWindowLandsInTheObjectsTarget()
        {
            // The scene holds a single MyAvatarsSetting whose avatar has a single object named
            // hat.
            var project = ProjectWith("W.unity", "{\"roots\":[{\"name\":\"MyAvatars\",\"components\":[{\"type\":\"ALVERIX.SolvaZo.Builder.MyAvatarsSetting\"," +
                "\"fields\":{\"_myavatar\":{\"objects\":[{\"name\":\"hat\",\"objecttype\":2}]}}}]}]}");
            // The answer is queued before File/Open Scene so the open dialog receives the scene
            // path. After rightEye is picked, the object is selected and inspected again so the
            // stored value is printed.
            var output = Start.RunLoggedIn(project, "answer Assets/W.unity", "menu File/Open Scene", "select MyAvatars", "inspect",
                "click Select", "set Head = true", "click rightEye", "select MyAvatars", "inspect", "quit");
            Assert.Contains("window \"Select Bone\" (SelectBoneWindow)", output);
            // Cutting the output at the last Select button isolates the second inspect, whose
            // Target Bone field must now read rightEye.
            Assert.EndsWith("text field \"Target Bone\" = rightEye", output.Substring(0, output.LastIndexOf("\n    button \"Select\"")));
        }

        [Fact]
        public void TheVrmCreatorWritesABinaryGltfWhoseJsonChunkHoldsTheNodesAndBonesOfTheSourceObject()
        {
            // V builds vector JSON with only y set, which places the three vertices at heights 1,
            // 1.5 and 2.
            static string V(float y) => $"{{\"x\":0,\"y\":{y},\"z\":0}}";
            // Builds a 4x4 identity matrix as m00 to m33. For i = 5, i / 4 and i % 4 are both 1,
            // giving m11 = 1; for i = 6 they differ, giving m12 = 0.
            var identity = "{" + string.Join(",", Enumerable.Range(0, 16).Select(i => $"\"m{i / 4}{i % 4}\":{(i / 4 == i % 4 ? 1 : 0)}")) + "}";
            // Avatar has a humanoid Animator and two children. One is the bone chain Hips, Spine,
            // Head with transform ids 2 to 4. The other is Body, whose SkinnedMeshRenderer uses
            // those ids as bones and Hips as root, with one material and a mesh of two submeshes.
            var scene = "{\"roots\":[{\"name\":\"Avatar\",\"components\":[{\"type\":\"UnityEngine.Animator\",\"fields\":{\"m_Avatar\":{\"embedded\":1}}}],\"children\":[" +
                "{\"name\":\"Hips\",\"transform\":{\"id\":2,\"position\":[0,1,0]},\"children\":[{\"name\":\"Spine\",\"transform\":{\"id\":3,\"position\":[0,0.3,0]},\"children\":[" +
                "{\"name\":\"Head\",\"transform\":{\"id\":4,\"position\":[0,0.5,0]}}]}]}," +
                "{\"name\":\"Body\",\"components\":[{\"type\":\"UnityEngine.SkinnedMeshRenderer\",\"fields\":{\"m_Mesh\":{\"embedded\":2},\"m_Materials\":[{\"embedded\":3}]," +
                "\"m_Bones\":[{\"id\":2},{\"id\":3},{\"id\":4}],\"m_RootBone\":{\"id\":2}}}]}]}],\"objects\":[" +
                "{\"embedded\":1,\"type\":\"UnityEngine.Avatar\",\"fields\":{\"m_IsHuman\":true,\"m_IsValid\":true,\"m_HumanDescription\":{\"human\":[" +
                string.Join(",", new[] { "Hips", "Spine", "Head" }.Select(b => $"{{\"m_BoneName\":\"{b}\",\"m_HumanName\":\"{b}\"}}")) + "]}}}," +
                $"{{\"embedded\":2,\"type\":\"UnityEngine.Mesh\",\"name\":\"BodyMesh\",\"fields\":{{\"m_Vertices\":[{V(1)},{V(1.5f)},{V(2)}],\"m_SubMeshes\":[{{\"indices\":[0,1,2]}},{{\"indices\":[2,1,0]}}]," +
                "\"m_BoneWeights\":[{\"m_Weight0\":1,\"m_BoneIndex0\":0},{\"m_Weight0\":1,\"m_BoneIndex0\":1},{\"m_Weight0\":1,\"m_BoneIndex0\":2}]," +
                $"\"m_BindPoses\":[{identity},{identity},{identity}]}}}}," +
                "{\"embedded\":3,\"type\":\"UnityEngine.Material\",\"name\":\"Skin\",\"fields\":{\"m_Shader\":\"Standard\"}}]}";
            var project = ProjectWith("H.unity", scene);
            var vrm = Path.Combine(project, "Assets", "Avatar.vrm");
            Start.RunLoggedIn(project, "answer Assets/H.unity", "menu File/Open Scene", "menu SolvaZo/VRM Creator", "window VRMCreatorUI",
                "set Humanoid Model = Avatar", "answer " + vrm, "click Create", "quit");

            var bytes = File.ReadAllBytes(vrm);
            // A binary glTF file starts with a 12-byte header: the glTF magic, a version, then the
            // total length at byte 8, which must match the file size.
            Assert.Equal("glTF", Encoding.ASCII.GetString(bytes, 0, 4));
            Assert.Equal(bytes.Length, BitConverter.ToInt32(bytes, 8));
            // The first chunk header follows at byte 12 with the chunk length, then the JSON type
            // at byte 16, and the JSON text begins at byte 20.
            Assert.Equal("JSON", Encoding.ASCII.GetString(bytes, 16, 4));
            var json = JObject.Parse(Encoding.UTF8.GetString(bytes, 20, BitConverter.ToInt32(bytes, 12)));
            // Nodes are listed as the bones in chain order followed by Body, so Hips, Spine and
            // Head get indexes 0, 1 and 2.
            Assert.Equal(new[] { "Hips", "Spine", "Head", "Body" }, json["nodes"].Select(n => (string)n["name"]));
            // Each human bone pairs its lowercased humanoid name with its node index, matching the
            // order above.
            Assert.Equal(new[] { "hips:0", "spine:1", "head:2" }, json["extensions"]["VRM"]["humanoid"]["humanBones"].Select(b => $"{b["bone"]}:{b["node"]}"));
            // The binary chunk header begins right after the JSON data, at 20 plus its length. Its
            // type sits 4 bytes further on, at 24 plus that length.
            Assert.Equal("BIN\0", Encoding.ASCII.GetString(bytes, 24 + BitConverter.ToInt32(bytes, 12), 4));
            // The mesh has one more submesh than the renderer has materials: that one gets no material.
            Assert.Equal(new[] { 0, -1 }, json["meshes"][0]["primitives"].Select(p => (int)p["material"]));
        }
    }
}
