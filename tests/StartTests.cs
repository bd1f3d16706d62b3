/*
 * Drives the example start end to end through Start.Run and Start.RunLoggedIn, each test feeding
 * text commands to a fresh temporary project and then checking the printed transcript or the files
 * the run left behind. Two tests boot the same folder twice to show that setup done at first
 * startup is neither repeated nor undone. The gated test counts menu items by reflection over
 * three assemblies and compares that count with the menus printed behind GateHost.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace SolvaZo.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsOnlyTheLoginMenuWhileLoggedOutAndItOpensTheLoginPage()
        {
            // Each test gets its own empty folder, so whatever the first boot creates is seen from
            // scratch.
            var project = Start.NewProject();
            var output = Start.Run(project, "menus", "menu SolvaZo/Login", "quit");

            // The plain [MenuItem] SolvaZo/DebugUser is outside the gate; no translated item behind it shows.
            var sdkMenus = output.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("SolvaZo/")).OrderBy(l => l);
            // Lines are trimmed and sorted first, so print order and indentation don't matter; any
            // extra SolvaZo/ entry fails the equality.
            Assert.Equal(new[] { "SolvaZo/DebugUser", "SolvaZo/Login" }, sdkMenus);
            Assert.Contains("open https://deeplink.worldcloud.example/?mode=token", output);
            Assert.True(Directory.Exists(Path.Combine(project, "Assets")));
        }

        [Fact]
        public void InitialStartupSwitchesAGammaProjectToLinearOnceOnly()
        {
            var project = Start.NewProject();
            // This first boot writes colorSpace 1. The test then puts 0 back by hand and boots
            // again, and 0 surviving shows that the switch is not redone.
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
            // The split count minus one is the number of occurrences: one entry splits into two
            // parts (2 - 1 = 1), while a duplicate from the second run would give 3 - 1 = 2.
            Assert.Equal(1, manifest.Split("\"name\": \"Deeplink\"").Length - 1);
            Assert.Equal(1, manifest.Split("\"name\": \"EditorTutorialSystem\"").Length - 1);
            Assert.Contains("com.needle.deeplink", manifest);
        }

        [Fact]
        public void BehindTheGateTheMenusHoldEveryMenuItemOfTheThreePartsAndTheStartupWindowOpens()
        {
            var methods = new[] { "ALVERIXSolvaZoCore", "ALVERIXSolvaZo", "ALVERIXSolvaZoUI" }
                .SelectMany(name => Assembly.Load(name).GetTypes())
                .SelectMany(type => type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic));
            // Validator methods are dropped because they add no menu entry of their own.
            var plain = methods.SelectMany(m => m.GetCustomAttributes<UnityEditor.MenuItem>()).Where(a => !a.validate).Select(a => a.menuItem);
            // Login is left out to match the DoesNotContain below; a localized path is MenuPath
            // followed by Name.
            var localized = methods.SelectMany(m => m.GetCustomAttributes<ALVERIX.SolvaZo.Core.LocalizedMenuItemAttribute>())
                .Where(a => a.Name != "LoginSystem_Login").Select(a => a.MenuPath + a.Name);
            // Distinct counts a path once even if it is declared twice.
            var expected = plain.Concat(localized).Distinct().Count();

            var output = Start.RunLoggedIn(Start.NewProject(), "menus", "quit");
            // These lines are not trimmed, so only unindented menu lines count.
            var menus = output.Split('\n').Where(l => l.StartsWith("SolvaZo/") || l.StartsWith("GameObject/") || l.StartsWith("Assets/")).ToList();

            Assert.Equal(expected, menus.Count);
            Assert.Contains("SolvaZo/Build Only", menus);
            Assert.Contains("GameObject/Add Essential Objects", menus);
            Assert.DoesNotContain("SolvaZo/Login", menus);
            Assert.DoesNotContain("No Translation Data", output);
            Assert.Contains("window \"Control Panel\" (StartupWindow)", output);
        }
    }
}
