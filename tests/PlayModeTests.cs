/*
 * Runs play mode on a project that holds the essential objects and one avatar file. Each test
 * advances a set number of frames, then checks positions, rotations, and the objects play mode
 * adds and removes. ProjectWithAvatar copies a package model into Assets and writes a meta file
 * and an avatar asset that point at it by the same guid. Play adds the essential objects, sets
 * that avatar as the first avatar file, and appends the test's commands and a final quit.
 * PositionOf reads a position back from the last hierarchy printout.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SolvaZo.Tests
{
    public class PlayModeTests
    {
        /// <summary>A project with an avatar file (Assets/avatar.asset) on the package's placeholder VRM.</summary>
        static string ProjectWithAvatar()
        {
            var project = Start.NewProject();
            var assets = Path.Combine(project, "Assets");
            Directory.CreateDirectory(assets);
            File.Copy(Path.Combine(Start.Root, "PackageResources", "DalnevikChan", "Vketchan_MToon_blendshape.vrm"), Path.Combine(assets, "avatar.vrm"));
            // The guid in this meta file must match the one in avatar.asset, or the avatar file
            // would not reach this model.
            File.WriteAllText(Path.Combine(assets, "avatar.vrm.meta"), "{\"fileFormatVersion\": 2, \"guid\": \"22222222222222222222222222222222\", \"importer\": \"AssetImporter\", \"settings\": {}}");
            File.WriteAllText(Path.Combine(assets, "avatar.asset"), "{\"type\": \"ALVERIX.SolvaZo.Builder.Components.AvatarFile, ALVERIXSolvaZo\", \"name\": \"avatar\", "
                + "\"fields\": {\"vrm\": {\"guid\": \"22222222222222222222222222222222\"}}}");
            return project;
        }

        /// <summary>Essential objects with the avatar as the first avatar file, then the commands.</summary>
        static string Play(params string[] commands) => Start.RunLoggedIn(ProjectWithAvatar(), new[]
            { "menu GameObject/Add Essential Objects", "select DalnevikCloudSettings/AvatarSettings", "inspect", "set Avatar Files 0 = Assets/avatar.asset" }
            .Concat(commands).Append("quit").ToArray());

        /// <summary>The local position the last hierarchy printed for a root object.</summary>
        static float[] PositionOf(string output, string name)
        {
            // Last picks the final hierarchy print, so the position comes from the latest frame.
            // The two-space indent and the following " [" match a root object only.
            var line = output.Split('\n').Last(l => l.StartsWith("  " + name + " ["));
            // The three numbers in the line's closing parentheses, such as (0.00, -10.00, 0.00),
            // are x, y and z. Invariant culture keeps the dot as the decimal separator.
            var m = Regex.Match(line, @"\((-?[\d.]+), (-?[\d.]+), (-?[\d.]+)\)$");
            return new[] { 1, 2, 3 }.Select(i => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
        }

        [Fact]
        public void PlayBuildsThePlayerWithItsComponentsAndStopRestoresTheScene()
        {
            var output = Play("play", "frames 1", "hierarchy", "stop", "hierarchy");
            // Only the output after playing starts is searched for the added objects.
            var playing = output.Substring(output.IndexOf("playing\n"));
            Assert.Contains("  PlayObjectContainer [PlayObjectContainer, CharacterController, CameraController, VRMInstance] ", playing);
            Assert.Contains("  Root [Animator, AnimatorInstance] ", playing);
            Assert.Contains("  InputManager [InputComponent] ", playing);
            Assert.Contains("  DespawnPlane [DespawnPlane, BoxCollider] (0.00, -10.00, 0.00)", playing);
            Assert.Contains("  PreviewObjectManager [PreviewObjectManager] ", playing);
            Assert.Contains("  Physic [PlayModePhysic] ", playing);
            Assert.Contains("  PlayModeCanvas(Clone) [] ", playing);
            Assert.Contains("  EventSystem(Clone) [] ", playing);
            Assert.DoesNotContain("[Exception]", playing);
            // After stop, the world field is back and the play container is gone.
            var stopped = output.Substring(output.IndexOf("stopped\n"));
            Assert.Contains("  World [HEOField] ", stopped);
            Assert.DoesNotContain("PlayObjectContainer", stopped);
        }

        [Fact]
        public void HoldingForwardMovesThePlayerForwardAtThePlayerSettingsSpeed()
        {
            var output = Play("select DalnevikCloudSettings/PlayerSettings", "inspect", "set Move Speed = 3",
                "play", "set W = down", "frames 60", "hierarchy");
            var p = PositionOf(output, "PlayObjectContainer");
            // 3 units a second for a second, less the quarter second it takes to speed up (3 × 2 × 2 units/s²).
            Assert.InRange(p[2], 2.6f, 2.7f);
            // Forward is along z only, so x must stay exactly 0.
            Assert.Equal(0f, p[0]);
        }

        [Fact]
        public void HoldingRightTurnsThePlayerAtItsRotateSpeed()
        {
            var output = Play("play", "set D = down", "frames 9", "select PlayObjectContainer", "inspect");
            // 360 degrees a second: 9 frames of 1/60 s turn it 54 degrees toward the right.
            Assert.Matches(@"rotation = \(-?0\.00, 54\.00, 0\.00\)", output.Substring(output.LastIndexOf("inspector \"PlayObjectContainer\"")));
        }

        [Fact]
        public void FallingBelowTheDespawnHeightWarpsThePlayerBackToTheSpawn()
        {
            // Nothing stands under the spawn: the player falls, passes -10 after about 1.4 s and is put back.
            var output = Play("play", "frames 90", "hierarchy");
            var p = PositionOf(output, "PlayObjectContainer");
            // After the warp the player has fallen again, so y is expected between -3 and 0 when
            // 90 frames have run.
            Assert.InRange(p[1], -3f, 0f);
        }

        [Fact]
        public void ADetectedPadsStickMovesThePlayerWhenTheWorldAllowsGamepads()
        {
            var output = Play("select DalnevikCloudSettings/BasicSettings", "inspect", "set Use Gamepad = true",
                "play", "set Joysticks = Xbox Controller", "frames 1", "set Vertical = 1", "frames 60", "hierarchy");
            Assert.Contains("input Joysticks = Xbox Controller", output);
            // Full stick for a second covers 0.8 to 1 unit, less than the keyboard test, which
            // raises Move Speed to 3.
            Assert.InRange(PositionOf(output, "PlayObjectContainer")[2], 0.8f, 1f);
        }

        [Fact]
        public void ATextPlanesPreviewMeshIsRebuiltWhenItsTextChanges()
        {
            var project = Start.NewProject();
            // Preview is turned on before the text is set, and the scene is saved, so the rebuilt
            // mesh can be read from the file.
            Start.RunLoggedIn(project, "menu GameObject/Add Essential Objects", "select World", "menu GameObject/Text Plane", "inspect",
                "set Preview = true", "set = Hello", "set = Hi", "answer Assets/A.unity", "menu File/Save", "quit");
            var scene = JObject.Parse(File.ReadAllText(Path.Combine(project, "Assets", "A.unity")));
            var mesh = scene["objects"].Single(o => (string)o["name"] == "TextMesh");
            // A quad a character: "Hi" gives 8 corners, the earlier "Hello" 20.
            var x = mesh["fields"]["m_Vertices"].Select(v => (float)v["x"]).ToArray();
            Assert.Equal(8, x.Length);
            // Corners 0 to 3 belong to the first character, so corner 4, which starts the second
            // quad, lies further right.
            Assert.True(x[4] > x[0]);
        }
    }
}
