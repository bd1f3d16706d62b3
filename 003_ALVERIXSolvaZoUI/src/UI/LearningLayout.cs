using System.Collections.Generic;
using ALVERIX.SolvaZo.Core;
using UnityEditor.PackageManager.UI;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// The learning resources page shared by the Learning window and the Learning settings page:
    /// one button per tutorial sample of the package, importing it.
    /// </summary>
    public class LearningLayout
    {
        private List<Sample> _tutorials = new List<Sample>();

        public void OnEnable()
        {
            _tutorials = LearningImpoter.TutorialSamples;
        }

        public void OnGUI()
        {
            EditorGUILayout.LabelField(TranslationDatabase.GetTranslation("Setting_Learning"), EditorStyles.boldLabel);
            DrawLearningResourcesButtons();
        }

        public void DrawLearningResourcesButtons()
        {
            foreach (var tutorial in _tutorials)
            {
                if (GUILayout.Button(tutorial.displayName))
                {
                    LearningImpoter.ImportTutorial(tutorial);
                }
            }
        }
    }
}
