/*
 * Tests scene setup, upgrades of legacy components and item creation. Each test writes scene JSON
 * into a new project, scripts the editor, and matches the printed hierarchy and inspector or the
 * files it saves. ProjectWithScene writes the scene as Assets/Old.unity, which most tests open
 * through an answered Open Scene dialog. ProjectWithSprites builds on that: it adds one
 * sprite-rendered root per name, all pointing at a generated tree.png that its meta file makes a
 * sprite. Start.Run appears where logged-out behaviour is under test.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SolvaZo.Tests
{
    public class SceneTests
    {
        static string ProjectWithScene(string sceneJson)
        {
            var project = Start.NewProject();
            // Assets is created here because the scene is written before any run.
            Directory.CreateDirectory(Path.Combine(project, "Assets"));
            File.WriteAllText(Path.Combine(project, "Assets", "Old.unity"), sceneJson);
            return project;
        }

        /// <summary>A scene of objects with a sprite renderer each, all on the sprite of Assets/tree.png (256x128 px at 100 pixels per unit).</summary>
        static string ProjectWithSprites(params string[] names)
        {
            // Each name becomes a root object whose SpriteRenderer points at tree.png by the guid
            // that its meta file below declares.
            var project = ProjectWithScene("{\"roots\":[" + string.Join(",", names.Select(n => "{\"name\":\"" + n
                + "\",\"components\":[{\"type\":\"UnityEngine.SpriteRenderer\",\"fields\":{\"m_Sprite\":{\"guid\":\"11111111111111111111111111111111\",\"fileID\":21300000}}}]}")) + "]}");
            // A blank 256 by 128 texture encoded as PNG gives the pixel size that the quad is
            // derived from.
            File.WriteAllBytes(Path.Combine(project, "Assets", "tree.png"), UnityEngine.ImageConversion.EncodeToPNG(new UnityEngine.Texture2D(256, 128)));
            // The meta file repeats the guid and sets 100 pixels per unit, the divisor in the quad
            // test.
            File.WriteAllText(Path.Combine(project, "Assets", "tree.png.meta"), "{\"fileFormatVersion\": 2, \"guid\": \"11111111111111111111111111111111\", \"importer\": \"TextureImporter\", "
                + "\"settings\": {\"m_TextureType\": 8, \"m_SpriteMode\": 1, \"m_SpritePixelsToUnits\": 100}}");
            return project;
        }

        [Fact]
        public void EssentialObjectsGiveTheSettingsRootWithItsSettingsAndTheWorldField()
        {
            var output = Start.RunLoggedIn(Start.NewProject(), "menu GameObject/Add Essential Objects", "hierarchy", "quit");
            // The settings objects must appear as children in exactly this order, followed by the
            // World root.
            Assert.Contains(string.Join("\n",
                "  DalnevikCloudSettings [DalnevikCloudSetting] (0.00, 0.00, 0.00)",
                "    BasicSettings [BaseSetting] (0.00, 0.00, 0.00)",
                "    PlayerSettings [PlayerSetting] (0.00, 0.00, 0.00)",
                "    DespawnHeightSettings [DespawnHeightSetting] (0.00, -10.00, 0.00)",
                "    RenderingSettings [RenderingSetting] (0.00, 0.00, 0.00)",
                "    CameraSettings [WorldCameraSetting] (0.00, 0.00, 0.00)",
                "    AvatarSettings [AvatarSetting] (0.00, 0.00, 0.00)",
                "    MyAvatarsSettings [MyAvatarsSetting] (0.00, 0.00, 0.00)",
                "    DalnevikCloudScriptSettings [ScriptManager] (0.00, 0.00, 0.00)",
                "  World [HEOField] (0.00, 0.00, 0.00)"), output);
        }

        [Fact]
        public void ACreateItemAddsItsComponentWithThePlaceholderModelAndItsPreview()
        {
            var output = Start.RunLoggedIn(Start.NewProject(), "menu GameObject/Add Essential Objects", "select World", "menu GameObject/Cube", "inspect", "hierarchy", "quit");
            Assert.Contains("    object field \"heo\" = Cube\n", output);
            // The new item is placed under World with a PreviewObjectRoot child of its own.
            Assert.Contains("    VKC Cube [HEOObject] (0.00, 0.00, 0.00)\n      PreviewObjectRoot [] (0.00, 0.00, 0.00)\n", output);
        }

        [Fact]
        public void AWorldNameOverFifteenCharactersIsCutWhenTheFieldIsLeft()
        {
            var output = Start.RunLoggedIn(Start.NewProject(), "menu GameObject/Add Essential Objects",
                "select DalnevikCloudSettings/BasicSettings", "inspect", "set World Name = abcdefghijklmnopqr", "inspect", "quit");
            // The last inspector print shows the value after the field was left: the 18 letters
            // are cut to the first 15, abcdefghijklmno.
            Assert.StartsWith("text field \"World Name\" = abcdefghijklmno\n", output.Substring(output.LastIndexOf("text field \"World Name\"")));
        }

        [Fact]
        public void GeneratingLightingForASavedWorldSceneMakesItsLightingTexturesReadable()
        {
            var project = Start.NewProject();
            // The scene is saved as Assets/Main.unity before lighting is generated, and the
            // setting asset is then read from a Main folder beside it.
            Start.RunLoggedIn(project, "menu GameObject/Add Essential Objects", "answer Assets/Main.unity", "menu File/Save",
                "menu Window/Rendering/Lighting/Generate Lighting", "quit");
            var setting = JObject.Parse(File.ReadAllText(Path.Combine(project, "Assets", "Main", "TexImportSetting.asset")));
            // Both the override flag and its value must be true.
            Assert.True((bool)setting["fields"]["readWriteEnabled"]["doOverride"]);
            Assert.True((bool)setting["fields"]["readWriteEnabled"]["value"]);
        }

        [Fact]
        public void AnAddedPackageReachesTheUpgradeManagerWhichTurnsATriggersLegacyClickGuideIntoAClickGuide()
        {
            // The trigger points at its two children by id, the area collider and the guide frame.
            var project = ProjectWithScene("{\"roots\":[{\"name\":\"Door\",\"components\":[{\"type\":\"ALVERIX.SolvaZo.Builder.Components.HEOActionTrigger\","
                + "\"fields\":{\"areacollider\":{\"id\":2},\"guideframe\":{\"id\":3}}}],\"children\":[{\"id\":2,\"name\":\"Area\"},{\"id\":3,\"name\":\"Frame\"}]}]}");
            // menu #s and the two clicks import the package; the hierarchy printed afterwards
            // shows whether the upgrade ran on the open scene.
            var output = Start.RunLoggedIn(project, "answer Assets/Old.unity", "menu File/Open Scene", "menu #s", "click Extensions", "click Import UniTask", "hierarchy", "quit");
            Assert.Contains("UniTask.git", File.ReadAllText(Path.Combine(project, "Packages", "manifest.json")));
            // The trigger gains a click guide component beside it.
            Assert.Contains("  Door [HEOActionTrigger, HEOClickguide] ", output);
        }

        [Fact]
        public void TheSceneOpenAtQuitIsOpenAgainWhenTheUpgradeSplitsATriggersLegacyCallScriptText()
        {
            var project = ProjectWithScene("{\"roots\":[{\"name\":\"Door\",\"components\":[{\"type\":\"ALVERIX.SolvaZo.Builder.Components.HEOActionTrigger\","
                + "\"fields\":{\"_actionTrigger\":{\"actions\":[{\"$type\":\"ALVERIX.SolvaZo.Builder.Components.CallScript\",\"text\":\"Lamp,Toggle,on,off\"}]}}}]}]}");
            // The first run only opens the scene and quits. The second run opens nothing, so Door
            // is found only if the scene was open again.
            Start.RunLoggedIn(project, "answer Assets/Old.unity", "menu File/Open Scene", "quit");
            var output = Start.RunLoggedIn(project, "select Door", "inspect", "quit");
            // The legacy text Lamp,Toggle,on,off is split at its first two commas: component Lamp,
            // function Toggle, and the rest, on,off, as the argument.
            Assert.Contains("text field \"Component Name\" = Lamp\n    text field \"Function Name\" = Toggle\n    text field \"String Argument\" = on,off\n", output);
        }

        [Fact]
        public void LoggedOutAnInspectorShowsOnlyTheLoginAlert()
        {
            var project = ProjectWithScene("{\"roots\":[{\"name\":\"BasicSettings\",\"components\":[{\"type\":\"ALVERIX.SolvaZo.Builder.BaseSetting\"}]}]}");
            // Start.Run is used instead of RunLoggedIn, so the editor is logged out.
            var output = Start.Run(project, "answer Assets/Old.unity", "menu File/Open Scene", "select BasicSettings", "inspect", "quit");
            var lines = output.Split('\n');
            // The component header is found as an exact line. The line after it must be the alert,
            // and the one after that must not be indented as part of the component.
            var at = System.Array.IndexOf(lines, "  BaseSetting");
            Assert.Equal("    help box \"Please log in to use this component.\"", lines[at + 1]);
            Assert.False(lines[at + 2].StartsWith("    "));
        }

        [Fact]
        public void OpeningASceneWithALoneLegacyPlayerMakesItAPlayerSetting()
        {
            var project = ProjectWithScene("{\"roots\":[{\"name\":\"Player\",\"transform\":{\"position\":[1,2,3]},\"components\":[{\"type\":\"ALVERIX.SolvaZo.Builder.Components.HEOPlayer\"}]}]}");
            var output = Start.RunLoggedIn(project, "answer Assets/Old.unity", "menu File/Open Scene", "hierarchy", "quit");
            // The HEOPlayer root becomes a PlayerSetting and keeps its position (1, 2, 3).
            Assert.Contains("scene \"Old\"\n  Player [PlayerSetting] (1.00, 2.00, 3.00)\n", output);
        }

        [Fact]
        public void OpeningASceneCollectsItsHeliScriptsIntoTheWorldSetting()
        {
            // The script component refers to door.hs by the guid in the meta file written next.
            var project = ProjectWithScene("{\"roots\":[{\"name\":\"DalnevikCloudSettings\",\"components\":[{\"type\":\"ALVERIX.SolvaZo.Builder.DalnevikCloudSetting\"}],"
                + "\"children\":[{\"name\":\"BasicSettings\",\"components\":[{\"type\":\"ALVERIX.SolvaZo.Builder.BaseSetting\"}]}]},"
                + "{\"name\":\"Door\",\"components\":[{\"type\":\"ALVERIX.SolvaZo.Builder.Components.HEOScript\",\"fields\":{\"_heliScript\":{\"guid\":\"0123456789abcdef0123456789abcdef\"}}}]}]}");
            File.WriteAllText(Path.Combine(project, "Assets", "door.hs"), "component Door {}");
            File.WriteAllText(Path.Combine(project, "Assets", "door.hs.meta"), "{\"fileFormatVersion\": 2, \"guid\": \"0123456789abcdef0123456789abcdef\", \"importer\": \"AssetImporter\", \"settings\": {}}");
            var output = Start.RunLoggedIn(project, "answer Assets/Old.unity", "menu File/Open Scene", "select DalnevikCloudSettings/BasicSettings", "inspect", "quit");
            // The script is the list's first element, and no element is selected (-1).
            Assert.Contains("label \"HeliScript\"\n    selected element \"ReorderableList\" = -1\n    object field \"Element 0\" = door\n", output);
        }

        [Fact]
        public void ASpriteBecomesAQuadSizedPixelsOverPixelsPerUnitWithAMaterialBesideItsTexture()
        {
            var project = ProjectWithSprites("Tree");
            var output = Start.RunLoggedIn(project, "answer Assets/Old.unity", "menu File/Open Scene", "select Tree", "menu GameObject/Create Quad from Sprite", "select Tree_Quad", "inspect", "quit");
            // 256 by 128 pixels at 100 pixels per unit give a quad of 2.56 by 1.28, with the z
            // scale left at 1.
            Assert.Contains("scale = (2.56, 1.28, 1.00)", output);
            // The material is written under Assets/Materials and named after the texture.
            Assert.True(File.Exists(Path.Combine(project, "Assets", "Materials", "tree.mat")));
        }

        [Fact]
        public void ASecondSpriteInTheSameSessionGetsItsQuadAndWithNoSpriteTheItemIsDisabled()
        {
            // Tree and then Bush are turned into quads in one session; then Tree_Quad, which has
            // no sprite, is selected to check the menu item.
            var output = Start.RunLoggedIn(ProjectWithSprites("Tree", "Bush"), "answer Assets/Old.unity", "menu File/Open Scene", "select Tree", "menu GameObject/Create Quad from Sprite",
                "select Bush", "menu GameObject/Create Quad from Sprite", "select Tree_Quad", "menu GameObject/Create Quad from Sprite", "quit");
            Assert.Contains("[Log] Create Completed. : Bush_Quad\n", output);
            Assert.Contains("menu item disabled GameObject/Create Quad from Sprite\n", output);
        }

        [Fact]
        public void TheColliderGroundingChoiceShowsAndIsSavedWithTheScene()
        {
            var project = ProjectWithScene("{\"roots\":[{\"name\":\"Wall\",\"components\":[{\"type\":\"heliodor.HEOCollider\"}]}]}");
            var output = Start.RunLoggedIn(project, "answer Assets/Old.unity", "menu File/Open Scene", "select Wall", "inspect", "set Grounding Detection = Disabled", "menu File/Save", "quit");
            Assert.Contains("popup \"Grounding Detection\" = Auto [Auto | Enabled | Disabled]\n", output);
            // Disabled is the third popup choice, and it is saved as 2.
            Assert.Contains("\"GroundingDetection\": 2", File.ReadAllText(Path.Combine(project, "Assets", "Old.unity")));
        }

        [Fact]
        public void TurningTheClickGuideOnMakesTheFrameAndTheAreaColliderAndOffRemovesThem()
        {
            var project = ProjectWithScene("{\"roots\":[{\"name\":\"Door\",\"components\":[{\"type\":\"ALVERIX.SolvaZo.Builder.Components.HEOClickguide\"}]}]}");
            var output = Start.RunLoggedIn(project, "answer Assets/Old.unity", "menu File/Open Scene", "select Door", "inspect", "click On", "hierarchy",
                "select Door_clickguide", "inspect", "select Door", "inspect", "click Off", "select Door_clickguide", "quit");
            // Turning the guide on adds a clickArea child under Door and a separate
            // Door_clickguide root plane.
            Assert.Contains("  Door [HEOClickguide] (0.00, 0.00, 0.00)\n    Door_clickArea [HEOAreacollider] (0.00, 0.00, 0.00)\n  Door_clickguide [HEOPlane] ", output);
            Assert.Contains("object field \"Texture (Japanese)\" = guideframe\n", output);
            // After Off, selecting the guide plane finds no object.
            Assert.Contains("no object Door_clickguide\n", output);
        }

        [Fact]
        public void ANewVideoPlayerShowsItsDefaultMaterialAndThumbnail()
        {
            var output = Start.RunLoggedIn(Start.NewProject(), "menu GameObject/Add Essential Objects", "select World", "menu GameObject/Video Player", "inspect", "click Additional Settings", "quit");
            // The thumbnail field is read after Additional Settings is clicked.
            Assert.Contains("object field \"Video Material\" = VideoPlayer\n", output);
            Assert.Contains("object field \"Thumbnail Texture\" = thumbnail\n", output);
        }
    }
}
