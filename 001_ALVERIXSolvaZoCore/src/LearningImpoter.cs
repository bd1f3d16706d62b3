/*
 * Lists this package's tutorial samples and imports one on request, then opens and selects its
 * first scene. TutorialSamples asks the Package Manager for the package's samples and keeps only
 * those with a folder under Samples~. ImportTutorial(string) picks one of them by display name and
 * hands it to ImportTutorial(Sample), which asks the user to save scenes and to confirm before
 * importing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEditor.PackageManager;
using UnityEditor.PackageManager.UI;
using UnityEditor.SceneManagement;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
    public static class LearningImpoter
    {
        private static readonly string samplesPath = $"Packages/com.alverix.solvazo/Samples~";
        public static List<Sample> TutorialSamples
        {
            get
            {
                PackageInfo info = null;
                try
                {
                    // If the lookup throws, the error is logged and info stays null, so version
                    // "0.0.0" is used below.
                    info = PackageInfo.FindForAssembly(typeof(LearningImpoter).Assembly);
                }catch(System.Exception ex)
                {
                    Debug.LogError(ex);
                }

                var samples = Sample.FindByPackage("com.alverix.solvazo", info == null? "0.0.0" : info.version).ToList();
                var display = new List<Sample>();
                foreach (var sample in samples)
                {
                    // A sample named "Intro", for example, is kept only if
                    // "Packages/com.alverix.solvazo/Samples~/Intro" exists.
                    if (Directory.Exists(samplesPath + "/" + sample.displayName))
                        display.Add(sample);
                }

                return display;
            }
        }

        public static void ImportTutorial(string targetName)
        {
            // targetName must equal the display name of a listed sample; otherwise First throws
            // InvalidOperationException.
            ImportTutorial(TutorialSamples.Where(c=>c.displayName == targetName).First());
        }

        public static void ImportTutorial(Sample target)
        {
            // OpenScene below replaces the open scenes, so unsaved changes are offered for saving
            // first; cancelling that prompt stops the import.
            if (!EditorSceneManager.SaveCurrentModifiedScenesIfUserWantsTo())
                return;
            if (EditorUtility.DisplayDialog("Import Tutorial Scenes", $"Import Tutorial -{target.displayName}- under Assets/...", "Yes", "No"))
            {
                var result = target.Import(Sample.ImportOptions.OverridePreviousImports);
                var file = string.Empty;
                if (result)
                {
                    // Only files directly inside importPath are searched, not subfolders; the
                    // first .unity file whose path contains "01_" is opened.
                    var getFIles = Directory.GetFiles(target.importPath);
                    foreach (var f in getFIles)
                    {
                        if (Path.GetExtension(f) == ".unity" && f.Contains("01_"))
                        {
                            EditorSceneManager.OpenScene(f);
                            file = f;
                            break;
                        }
                    }
                    Object obj = AssetDatabase.LoadAssetAtPath(FileUtil.GetProjectRelativePath(file), typeof(Object));
                    Selection.activeObject = obj;
                    EditorGUIUtility.PingObject(obj);

                }
                else
                {
                    var title = TranslationDatabase.GetTranslation("LearningImportDialog_Title");
                    var message = TranslationDatabase.GetTranslation("LearningImportDialog_Message");
                    var button = TranslationDatabase.GetTranslation("LearningImportDialog_OK");
                    EditorUtility.DisplayDialog(title,message,button);
                }
            }
        }
    } 
}
