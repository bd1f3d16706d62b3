/*
 * Checks language switching, CSV import and a validator-bound menu item in the start behind
 * GateHost. ProjectWithOwnTranslations gives each project a writable copy of the package's
 * Translation files under Packages/com.alverix.solvazo, so switching language or importing a CSV
 * changes only that copy. Tests then read the printed menus, window titles and labels before and
 * after the change, or the rewritten language asset on disk.
 */
using System.IO;
using Xunit;

namespace SolvaZo.Tests
{
    public class TranslationTests
    {
        /// <summary>A project with its own copy of the package's translation data (its other data linked in), so language and import changes stay in it.</summary>
        static string ProjectWithOwnTranslations(out string translations)
        {
            var project = Start.NewProject();
            var package = Path.Combine(project, "Packages", "com.alverix.solvazo");
            translations = Path.Combine(package, "PackageResources", "Translation");
            Directory.CreateDirectory(translations);
            // package.json is copied with the translation files, and every other PackageResources
            // folder is linked rather than copied.
            File.Copy(Path.Combine(Start.Root, "package.json"), Path.Combine(package, "package.json"));
            foreach (var file in Directory.GetFiles(Path.Combine(Start.Root, "PackageResources", "Translation")))
                File.Copy(file, Path.Combine(translations, Path.GetFileName(file)));
            foreach (var folder in Directory.GetDirectories(Path.Combine(Start.Root, "PackageResources")))
                if (Path.GetFileName(folder) != "Translation") Directory.CreateSymbolicLink(Path.Combine(package, "PackageResources", Path.GetFileName(folder)), folder);
            return project;
        }

        [Fact]
        public void SwitchingToJapaneseRenamesTheMenusAndEmptyJapaneseCellsFallBackToEnglish()
        {
            var output = Start.RunLoggedIn(ProjectWithOwnTranslations(out _), "menus", "window Preferences/DalnevikCloud SDK/Language", "set Language = 日本語", "menus", "quit");
            // The Language page's settings output splits the transcript: menus printed before it
            // are in English, and those after follow the switch.
            var at = output.IndexOf("settings \"Preferences/DalnevikCloud SDK/Language\"");
            var before = output.Substring(0, at);
            var after = output.Substring(at);

            Assert.Contains("\nSolvaZo/Launch Local Server\n", before);
            Assert.Contains("\nSolvaZo/ローカルサーバーを起動する\n", after);
            // The English name must be gone, not just joined by the Japanese one.
            Assert.DoesNotContain("\nSolvaZo/Launch Local Server\n", after);
            Assert.Contains("popup \"言語\" = 日本語", after);
            // No Japanese text for these: they keep their English names.
            Assert.Contains("\nSolvaZo/Build Only\n", before);
            Assert.Contains("\nSolvaZo/Build Only\n", after);
        }

        [Fact]
        public void ASwitchOnTheLanguagePageRetitlesTheOpenSettingsWindowAndItsPageButtons()
        {
            // The settings title has no Japanese text of its own: this project gives it one.
            var project = ProjectWithOwnTranslations(out var translations);
            var japanese = Path.Combine(translations, "Japanese.asset");
            // The Replace must match the file's layout exactly, including the newline and the
            // eight spaces; on any other layout nothing changes and the title assertion below
            // fails.
            File.WriteAllText(japanese, File.ReadAllText(japanese).Replace("\"HEOPreferences_Title\",\n        \"Text\": \"\"", "\"HEOPreferences_Title\",\n        \"Text\": \"設定\""));

            var output = Start.RunLoggedIn(project, "menu #s", "click Language", "set Language = 日本語", "quit");
            // Checking starts at the switch so titles drawn before it don't count.
            var after = output.Substring(output.IndexOf("popup \"Language\" = 日本語"));
            Assert.Contains("window \"設定\" (SettingsWindow)", after);
            // The page buttons are retitled in the same drawing as the window title.
            Assert.Contains("  button \"言語\"\n  button \"ビルド\"\n", after);
            Assert.Contains("popup \"言語\" = 日本語", after);
        }

        [Fact]
        public void ImportingACsvRebuildsTheLanguageAssetsTheLabelsComeFrom()
        {
            var project = ProjectWithOwnTranslations(out var translations);
            Directory.CreateDirectory(Path.Combine(project, "Assets"));
            // A header of Key, English and Japanese, with one row renaming the language page
            // title; this file has no trailing newline.
            File.WriteAllText(Path.Combine(project, "Assets", "Strings.csv"), "Key,English,Japanese\nGeneral_LanguageSetting_Title,Tongue,舌");

            var output = Start.RunLoggedIn(project,
                "select Packages/com.alverix.solvazo/PackageResources/Translation/Settings.asset", "inspect",
                "set TranslationCSV = Assets/Strings.csv", "click Import",
                "window Preferences/DalnevikCloud SDK/Language", "quit");

            // The popup label comes from the rebuilt English asset while the language stays
            // English.
            Assert.Contains("popup \"Tongue\" = English", output);
            // The Japanese cell is written into the project's own copy of Japanese.asset.
            Assert.Contains("\"Text\": \"舌\"", File.ReadAllText(Path.Combine(translations, "Japanese.asset")));
        }

        [Fact]
        public void TheLanguagePageImportsACsvThatEndsWithANewline()
        {
            var project = ProjectWithOwnTranslations(out _);
            Directory.CreateDirectory(Path.Combine(project, "Assets"));
            // Unlike the previous CSV this one ends with a newline, and importing from the
            // Language page must still read the row.
            File.WriteAllText(Path.Combine(project, "Assets", "Strings.csv"), "Key,English,Japanese\nGeneral_LanguageSetting_Title,Tongue,舌\n");

            var output = Start.RunLoggedIn(project, "window Preferences/DalnevikCloud SDK/Language",
                "set TranslationCSV = Assets/Strings.csv", "click Import", "window Preferences/DalnevikCloud SDK/Language", "quit");

            Assert.Contains("popup \"Tongue\" = English", output);
        }

        [Fact]
        public void AValidatorBoundMenuItemRunsOnlyWhenItsValidatorSaysSo()
        {
            // The item is tried before any essential objects exist, then again with World
            // selected.
            var output = Start.RunLoggedIn(Start.NewProject(), "menu GameObject/Export as HEO", "menu GameObject/Add Essential Objects", "select World", "menu GameObject/Export as HEO", "quit");
            // The first try prints the disabled line, and nothing may open before it.
            var disabled = output.IndexOf("menu item disabled GameObject/Export as HEO");
            Assert.True(disabled >= 0);
            Assert.DoesNotContain("(DracoSettingWindow)", output.Substring(0, disabled));
            // The second try, with World selected, opens the Draco settings window.
            Assert.Contains("(DracoSettingWindow)", output.Substring(disabled));
        }
    }
}
