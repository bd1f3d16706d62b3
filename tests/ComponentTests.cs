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

            setting.SetLatestJsonableValue(false);
            var player = Jsonable(setting)["player"];

            Assert.Equal(new[] { 1.5f, 2f, -3f }, player["pos"].Select(v => (float)v));
            Assert.Equal(90f, (float)player["rotate"][1], 3);
        }
    }
}
