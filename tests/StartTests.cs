using System.IO;
using System.Linq;
using Xunit;

namespace SolvaZo.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsOnlyTheLoginMenuWhileLoggedOutAndItOpensTheLoginPage()
        {
            var project = Start.NewProject();
            var output = Start.Run(project, "menus", "menu SolvaZo/Login", "quit");

            // The plain [MenuItem] SolvaZo/DebugUser is outside the gate; no translated item behind it shows.
            var sdkMenus = output.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("SolvaZo/")).OrderBy(l => l);
            Assert.Equal(new[] { "SolvaZo/DebugUser", "SolvaZo/Login" }, sdkMenus);
            Assert.Contains("open https://deeplink.worldcloud.example/?mode=token", output);
            Assert.True(Directory.Exists(Path.Combine(project, "Assets")));
        }

        [Fact]
        public void InitialStartupSwitchesAGammaProjectToLinearOnceOnly()
        {
            var project = Start.NewProject();
            Start.Run(project, "quit");
            var settings = Path.Combine(project, "ProjectSettings", "StandInPlayerSettings.json");
            Assert.Contains("\"colorSpace\": 1", File.ReadAllText(settings));

            File.WriteAllText(settings, File.ReadAllText(settings).Replace("\"colorSpace\": 1", "\"colorSpace\": 0"));
            Start.Run(project, "quit");
            Assert.Contains("\"colorSpace\": 0", File.ReadAllText(settings));
        }

        [Fact]
        public void ExternalPackageImporterAddsItsScopedRegistriesOnce()
        {
            var project = Start.NewProject();
            Start.Run(project, "quit");
            Start.Run(project, "quit");
            var manifest = File.ReadAllText(Path.Combine(project, "Packages", "manifest.json"));
            Assert.Equal(1, manifest.Split("\"name\": \"Deeplink\"").Length - 1);
            Assert.Equal(1, manifest.Split("\"name\": \"EditorTutorialSystem\"").Length - 1);
            Assert.Contains("com.needle.deeplink", manifest);
        }
    }
}
