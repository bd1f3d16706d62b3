/*
 * Builds with HEO texture optimisation switched on in Settings and checks that the model still
 * ends up in release. With the servers running, the conversion completes. Without them, through
 * RunLoggedIn, the conversion error is logged, yet the build finishes and keeps the copied model.
 */
using System.IO;
using Xunit;

namespace SolvaZo.Tests
{
    public class ConversionTests
    {
        /// <summary>
        /// The command list switches on Optimize HEO Textures before adding the world and a cube,
        /// so that Build Only has a model to send.
        /// </summary>
        static readonly string[] OptimizedBuild = { "window SettingsWindow", "click Build", "click Optimize HEO Textures",
            "menu GameObject/Add Essential Objects", "select World", "menu GameObject/Cube", "menu SolvaZo/Build Only", "quit" };

        [Fact]
        public void WithHEOOptimizationOnBuildOnlySendsTheModelThroughTheConversionServiceAndUnpacksItsResult()
        {
            using var servers = new Servers();
            var project = Start.NewProject();
            var output = Start.RunWith(project, servers.Url, OptimizedBuild, "GateHost.dll");
            Assert.Contains("[Log] HEO Conversion Completed: finished", output);
            Assert.DoesNotContain("Error during conversion", output);
            Assert.Contains("dialog \"SolvaZo\": The build has finished.", output);
            Assert.True(File.Exists(Path.Combine(project, "release", "data", "field", "Cube", "Cube.heo")));
        }

        [Fact]
        public void AnUnreachableConversionServiceIsLoggedAndTheCopyKept()
        {
            var project = Start.NewProject();
            // No servers URL is given here, so the conversion call cannot reach the service.
            var output = Start.RunLoggedIn(project, OptimizedBuild);
            Assert.Contains("[Error] Error during conversion:", output);
            Assert.Contains("dialog \"SolvaZo\": The build has finished.", output);
            Assert.True(File.Exists(Path.Combine(project, "release", "data", "field", "Cube", "Cube.heo")));
        }
    }
}
