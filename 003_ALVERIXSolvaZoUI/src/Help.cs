/*
 * Opens the online documentation for the installed package version in the current language.
 * CallHelpPage reads the package version for this assembly, shortens it to major and minor, and
 * appends that to the documentation base address. English adds an "/en" suffix, Japanese uses the
 * bare version path, and any other language opens nothing.
 */
using ALVERIX.SolvaZo.Core;
using System.Reflection;
using UnityEditor;
using UnityEditor.PackageManager;
using UnityEngine;
namespace ALVERIX.SolvaZo.UI
{
    public class Help : MonoBehaviour
    {
        private static string documentURL => "https://sdk-docs.example/documents/";

        /// <summary>
        /// Holds the TranslationSettings instance, which is fetched again on every call.
        /// </summary>
        private static TranslationSettings settings;
        [LocalizedMenuItem("SolvaZo/", name: "Help_Title", priority: 130)]
        public static void CallHelpPage()
        {
            string version = UnityEditor.PackageManager.PackageInfo.FindForAssembly(Assembly.GetExecutingAssembly()).version;
            string truncatedVersion = GetSubstringUntilFirstPeriod(version);
            settings = TranslationSettings.instance;
            if (settings.Language == SystemLanguage.English)
            {
                Application.OpenURL(documentURL + truncatedVersion + "/" + "en");
            }
            else if (settings.Language == SystemLanguage.Japanese)
            {
                Application.OpenURL(documentURL + truncatedVersion);
            }
        }
        /// <summary>
        /// Keeps everything before the second period. For example, "2.3.1" gives "2.3", while "2.3"
        /// and "2" come back unchanged.
        /// </summary>
        private static string GetSubstringUntilFirstPeriod(string input)
        {
            int firstPeriodIndex = input.IndexOf('.');

            if (firstPeriodIndex >= 0)
            {
                int secondPeriodIndex = input.IndexOf('.', firstPeriodIndex + 1);

                if (secondPeriodIndex >= 0)
                {
                    return input.Substring(0, secondPeriodIndex);
                }
                else
                {
                    return input;
                }
            }
            else
            {
                return input;
            }
        }
    }
}
