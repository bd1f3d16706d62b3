/*
 * Tests the model, motion, preview, converter and shader tools. Each test writes JSON scenes and
 * assets into a new project, scripts the editor through Start.RunLoggedIn, and then matches the
 * printed dialogs, hierarchy and inspector text or reads the files the tools wrote. ProjectWith
 * builds the project from (path, text) pairs under Assets, and HouseScene and DancerScene are the
 * scenes opened first. Exported motion files are also decoded directly with
 * DecodeHEM.GetAnimationClips, which checks clip names and lengths apart from the inspector.
 */
using System.IO;
using System.Linq;
using ALVERIX.SolvaZo.FileManagement;
using Xunit;

namespace SolvaZo.Tests
{
    public class ModelTests
    {
        /// <summary>A project whose Assets hold the given files (path under Assets, text).</summary>
        static string ProjectWith(params (string path, string text)[] files)
        {
            var project = Start.NewProject();
            foreach (var (path, text) in files)
            {
                var full = Path.Combine(project, "Assets", path);
                // The folder of each file is created first, so a path with subfolders under Assets
                // works too.
                Directory.CreateDirectory(Path.GetDirectoryName(full));
                File.WriteAllText(full, text);
            }
            return project;
        }

        // A house with a roof holding a triangle mesh.
        const string HouseScene = "{\"objects\":[{\"embedded\":1,\"type\":\"UnityEngine.Mesh\",\"name\":\"Tri\",\"fields\":{\"m_Vertices\":[{\"x\":0,\"y\":0,\"z\":0},{\"x\":1,\"y\":0,\"z\":0},{\"x\":0,\"y\":1,\"z\":0}],\"m_SubMeshes\":[{\"indices\":[0,1,2]}]}}],"
            + "\"roots\":[{\"name\":\"House\",\"transform\":{\"position\":[1,2,3],\"scale\":[2,2,2]},\"children\":[{\"name\":\"Roof\",\"transform\":{\"position\":[0,1,0],\"rotation\":[0,0.7071068,0,0.7071068]},"
            + "\"components\":[{\"type\":\"UnityEngine.MeshFilter\",\"fields\":{\"m_Mesh\":{\"embedded\":1}}},{\"type\":\"UnityEngine.MeshRenderer\"}]}]}]}";

        // A dancer with an Animator and a two-second clip on its arm.
        const string DancerScene = "{\"objects\":[{\"embedded\":1,\"type\":\"UnityEngine.AnimationClip\",\"name\":\"Wave\",\"fields\":{\"m_Curves\":[{\"path\":\"Arm\",\"type\":\"UnityEngine.Transform\",\"propertyName\":\"m_LocalPosition.y\","
            + "\"curve\":{\"m_Curve\":[{\"m_Time\":0,\"m_Value\":0},{\"m_Time\":2,\"m_Value\":1}]}}]}}],"
            + "\"roots\":[{\"name\":\"Dancer\",\"components\":[{\"type\":\"UnityEngine.Animator\"},{\"type\":\"UnityEngine.Animation\",\"fields\":{\"m_Animations\":[{\"embedded\":1}],\"m_Names\":[\"Wave\"]}}],\"children\":[{\"name\":\"Arm\"}]}]}";

        [Fact]
        public void AnExportedHierarchyReadsBackInTheHeoInspectorsPreviewWithItsNamesTransformsAndMeshSizes()
        {
            var project = ProjectWith(("Models.unity", HouseScene));
            // Each answer comes before the command whose file dialog it fills: the scene path for
            // Open Scene, then the .heo path for the export.
            var output = Start.RunLoggedIn(project, "answer Assets/Models.unity", "menu File/Open Scene", "select House",
                "menu GameObject/Export as HEO", "answer " + Path.Combine(project, "Assets", "house.heo"), "window DracoSettingWindow", "click Export",
                "select Assets/house.heo", "inspect", "quit");

            Assert.Contains("dialog \"HEOExporter\": The export has finished.", output);
            // The preview must match line for line. Each model line shows position, rotation
            // quaternion (x, y, z, w) and scale, indented one more level per child. House keeps
            // (1, 2, 3) and scale 2. Roof keeps its local (0, 1, 0) and the 0.7071068 y and w
            // rotation, printed to five places as 0.70711. Its mesh reports the three vertices of
            // Tri.
            Assert.Contains(string.Join("\n", "inspector \"house\"", "  HEOImporter", "  preview", "    button \"Reset Camera\"",
                "    model \"HEO Preview\" = (0.00, 0.00, 0.00) (0.00000, 0.00000, 0.00000, 1.00000) (1.00, 1.00, 1.00)",
                "      model \"House\" = (1.00, 2.00, 3.00) (0.00000, 0.00000, 0.00000, 1.00000) (2.00, 2.00, 2.00)",
                "        model \"Roof\" = (0.00, 1.00, 0.00) (0.00000, 0.70711, 0.00000, 0.70711) (1.00, 1.00, 1.00) mesh 3 vertices\n"), output);
        }

        [Fact]
        public void TheCreatorExportsHeoAndHemAddsAnItemObjectNamingTheFileAndHidesTheSource()
        {
            var project = ProjectWith(("Dance.unity", DancerScene));
            // This menu asks for two paths in turn, the .heo and then the .hem, so the answers
            // come in that order.
            var output = Start.RunLoggedIn(project, "answer Assets/Dance.unity", "menu File/Open Scene", "select Dancer",
                "menu GameObject/Create HEO Object", "answer " + Path.Combine(project, "Assets", "dancer.heo"), "answer " + Path.Combine(project, "Assets", "dancer.hem"),
                "window DracoSettingWindow", "click Export", "hierarchy", "select Dancer_VKCItemObject", "inspect", "quit");

            // The source object stays in the hierarchy, marked inactive, and keeps its Animator
            // and Animation.
            Assert.Contains("  Dancer (inactive) [Animator, Animation] (0.00, 0.00, 0.00)\n", output);
            Assert.Contains("  Dancer_VKCItemObject [HEOObject] (0.00, 0.00, 0.00)\n", output);
            // The new item's heo field names the exported file without its extension.
            Assert.Contains("    object field \"heo\" = dancer\n", output);
            Assert.True(File.Exists(Path.Combine(project, "Assets", "dancer.hem")));
        }

        [Fact]
        public void AnExportedMotionDecodesToAClipOfTheSameLengthAndItsInspectorPlaysIt()
        {
            var project = ProjectWith(("Dance.unity", DancerScene));
            var hem = Path.Combine(project, "Assets", "dancer.hem");
            // The .hem path is answered right before the Export Motion item that asks for it.
            var output = Start.RunLoggedIn(project, "answer Assets/Dance.unity", "menu File/Open Scene", "select Dancer",
                "answer " + hem, "menu SolvaZo/Export Motion", "select Assets/dancer.hem", "inspect", "quit");

            Assert.Contains("dialog \"HEMExporter\": The export has finished.", output);
            // Decoding the written file must give exactly one clip: Wave, whose length of 2 is the
            // time of its curve's last key.
            var clip = Assert.Single(DecodeHEM.GetAnimationClips(hem, null));
            Assert.Equal(("Wave", 2f), (clip.name, clip.length));
            // The preview plays the motion on the default avatar.
            Assert.Contains("  HEMImporter\n", output);
            Assert.Contains("    button \"Select Model\"\n", output);
            // The playback slider starts at 0.
            Assert.Contains("    slider = 0\n", output);
        }

        [Fact]
        public void ModelPreviewsLoadEachFormatAndAFailedLoadAddsNothing()
        {
            // bad.heo holds plain text, so loading its preview fails.
            var project = ProjectWith(("bad.heo", "not an HEO file"));
            // The same package model file is copied under both extensions, so the two importers
            // load identical bytes.
            foreach (var name in new[] { "a.glb", "a.hrm" })
                File.Copy(Path.Combine(Start.Root, "PackageResources", "DalnevikChan", "Vketchan_MToon_blendshape.vrm"), Path.Combine(project, "Assets", name));
            File.Copy(Path.Combine(Start.Root, "PackageResources", "data", "icon", "folder.png"), Path.Combine(project, "Assets", "p.png"));
            // The PNG importer is an override a PNG is switched to in its importer selector.
            File.WriteAllText(Path.Combine(project, "Assets", "p.png.meta"), "{\"fileFormatVersion\":2,\"guid\":\"0123456789abcdef0123456789abcdef\",\"importer\":\"PNGImporter\"}");
            var output = Start.RunLoggedIn(project, "select Assets/a.glb", "inspect", "select Assets/a.hrm", "inspect", "select Assets/p.png", "inspect",
                "select Assets/bad.heo", "inspect", "quit");

            Assert.Contains("  GLBImporter\n  preview\n    button \"Reset Camera\"\n    model \"GLB Preview\"", output);
            Assert.Contains("  HRMImporter\n  preview\n    button \"Reset Camera\"\n    model \"VRM Preview\"", output);
            // The copied icon is reported as 4 by 4 pixels.
            Assert.Contains("  PNGImporter\n    text area = HET Information:\n    Width: 4\n    Height: 4\n", output);
            // The broken file's preview holds its settings bar only.
            Assert.Contains("  HEOImporter\n", output);
            // No model line may appear for the broken file, so the failed load added nothing to
            // the preview.
            Assert.DoesNotContain("model \"HEO Preview\"", output);
        }

        [Fact]
        public void TheAnimationConverterWritesHemAndAnimForHumanoidClipsOnly()
        {
            // The clip moves Hips on a plain Transform path, and the converter answers it with the
            // help box for non-humanoid clips.
            var project = ProjectWith(("Walk.anim", "{\"type\":\"UnityEngine.AnimationClip\",\"name\":\"Walk\",\"fields\":{\"m_Curves\":[{\"path\":\"Hips\",\"type\":\"UnityEngine.Transform\","
                + "\"propertyName\":\"m_LocalPosition.z\",\"curve\":{\"m_Curve\":[{\"m_Time\":0,\"m_Value\":0},{\"m_Time\":1,\"m_Value\":1}]}}]}}"));
            // "+" adds the default humanoid clip, then the default humanoid FBX model; the clip's row is then set to a non-humanoid clip and back.
            var output = Start.RunLoggedIn(project, "menu SolvaZo/HEM Animation Converter", "window HEMAnimationConverterEditor", "click +", "click +",
                "set = Assets/Walk.anim", "click Convert Animation",
                "set = Packages/com.alverix.solvazo/PackageResources/HEMAnimationConverter/DefaultAnimation.anim", "click Convert Animation", "quit");

            Assert.Contains("help box \"Please use a Humanoid animation.\"", output);
            // While the non-humanoid clip is set, Convert Animation is not drawn, so the first
            // click finds no control.
            Assert.Contains("no control Convert Animation", output);
            Assert.Contains("dialog \"Conversion Complete\": The animation was converted.", output);
            var export = Path.Combine(project, "Assets", "HEMAnimationConverter", "export");
            // Only the default clip converts, which leaves an .anim and a .hem; meta files are
            // skipped and names sorted before the comparison.
            Assert.Equal(new[] { "DefaultAnimation.anim", "DefaultAnimation.hem" }, Directory.GetFiles(export).Select(Path.GetFileName).Where(f => !f.EndsWith(".meta")).OrderBy(f => f));
            // The converted clip decodes to a length of 1.
            Assert.Equal(1f, Assert.Single(DecodeHEM.GetAnimationClips(Path.Combine(export, "DefaultAnimation.hem"), null)).length);
        }

        [Fact]
        public void CompileWritesTheShaderAndMaterialAndAssignsItAndWithoutAnHcslFileGivesTheError()
        {
            var project = ProjectWith(("Water.hcsl", "float4 frag() { return 1; }\n"), ("Pool.unity", "{\"objects\":[{\"embedded\":1,\"type\":\"UnityEngine.Material\",\"name\":\"Old\"}],"
                + "\"roots\":[{\"name\":\"Water\",\"components\":[{\"type\":\"UnityEngine.MeshRenderer\",\"fields\":{\"m_Materials\":[{\"embedded\":1}]}},"
                + "{\"type\":\"ALVERIX.SolvaZo.Builder.Components.HEOShader\"}]}]}"));
            // Compile runs once before HCSLCore is set, which gives the error, and again after
            // HCSLCore points at Water.hcsl.
            var output = Start.RunLoggedIn(project, "answer Assets/Pool.unity", "menu File/Open Scene", "select Water", "menu CONTEXT/HEOShader/Compile",
                "inspect", "set HCSLCore = Assets/Water.hcsl", "menu CONTEXT/HEOShader/Compile", "quit");

            Assert.Contains("[Exception] Exception: [Error] HEOShader - Failed to compile HCSL. Target file is not specified.", output);
            // The shader is named HCSL/ plus the source file's name, and the material written
            // beside it refers to that shader.
            Assert.StartsWith("Shader \"HCSL/Water\"", File.ReadAllText(Path.Combine(project, "Assets", "Water.shader")));
            Assert.Contains("\"m_Shader\": \"HCSL/Water\"", File.ReadAllText(Path.Combine(project, "Assets", "Water.mat")));
            // The log confirms that the renderer's old material was replaced on Water.
            Assert.Contains("[Log] Materials replaced on Water", output);
        }
    }
}
