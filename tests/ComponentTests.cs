/*
 * In-process tests that create scene objects and components directly instead of running the editor
 * as a child process. The static Project field boots once, when the class is first used, and each
 * test reads it with `_ = Project` so that boot happens before any GameObject is made. Jsonable
 * reproduces the export's view of a component: every property marked JsonableProperty, keyed by
 * the attribute's Name or else by the property's own name.
 */
using System.Linq;
using System.Reflection;
using ALVERIX.SolvaZo.Builder.Components;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace SolvaZo.Tests
{
    public class ComponentTests
    {
        static readonly string Project = BootInProcess();

        /// <summary>Boots the start in this process, for tests that use the scene's components directly.</summary>
        static string BootInProcess()
        {
            Debug.Output = new System.IO.StringWriter();
            // The servers variable is set before boot, so any service call goes to this local
            // address.
            System.Environment.SetEnvironmentVariable("SOLVAZO_SERVERS", "http://127.0.0.1:9");
            var project = Start.NewProject();
            Program.Boot(project);
            return project;
        }

        /// <summary>The world JSON of a component's [JsonableProperty] members, as the export writes them.</summary>
        static JObject Jsonable(object component)
        {
            var json = new JObject();
            foreach (var p in component.GetType().GetProperties().Where(p => p.GetCustomAttribute<JsonableProperty>() != null))
                json[p.GetCustomAttribute<JsonableProperty>().Name ?? p.Name] = JToken.FromObject(p.GetValue(component));
            return json;
        }

        [Fact]
        public void PlayerSettingOnAMovedObjectExportsThatPositionAndTurn()
        {
            _ = Project;
            var go = new GameObject("PlayerSettings");
            var setting = go.AddComponent<PlayerSetting>();
            go.transform.position = new Vector3(1.5f, 2f, -3f);
            go.transform.eulerAngles = new Vector3(0, 90, 0);

            // The call refreshes the jsonable values from the moved transform before they are
            // read.
            setting.SetLatestJsonableValue(false);
            var player = Jsonable(setting)["player"];

            Assert.Equal(new[] { 1.5f, 2f, -3f }, player["pos"].Select(v => (float)v));
            // The Y angle is compared to 3 decimal places, since it comes from a float rotation.
            Assert.Equal(90f, (float)player["rotate"][1], 3);
        }

        [Fact]
        public void TheUVScrollerPreviewMovesTheTextureOffsetByItsStepAndOffPutsItBack()
        {
            _ = Project;
            // Behind the login gate, as tests/GateHost begins.
            ALVERIX.SolvaZo.Core.LoginManager.isLogin = true;
            var go = GameObject.CreatePrimitive(PrimitiveType.Quad);
            // The original offset (0.5, 0.5) is what turning the preview off must restore.
            var material = go.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture")) { mainTextureOffset = new Vector2(0.5f, 0.5f) };
            var scroller = go.AddComponent<heliodor.HEOUVScroller>();
            scroller.ScrollTime = 1000;
            scroller.StepUVList.Add(new Vector2(1000, 0));
            UnityEditor.Selection.activeObject = go;

            UnityEditor.EditorHost.Execute("inspect");
            UnityEditor.EditorHost.Execute("set Show Preview = True");
            var moved = material.mainTextureOffset;
            UnityEditor.EditorHost.Execute("set Show Preview = False");

            // One unit a second along X while it scrolls.
            Assert.InRange(moved.x, 0.6f, 60f);
            Assert.Equal(0.5f, moved.y);
            // Turning the preview off puts the offset back on the same material.
            Assert.Equal(new Vector2(0.5f, 0.5f), material.mainTextureOffset);
        }
    }
}
