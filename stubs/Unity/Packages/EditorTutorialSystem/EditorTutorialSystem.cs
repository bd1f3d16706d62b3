// Stand-in for the ALVERIX.EditorTutorialSystem package: its choice window (SelectWindow) drawn with IMGUI, and a scenario
// manager that reads the scenario file and reports it (the tutorial player itself is outside code).
using System;
using System.IO;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.EditorTutorialSystem
{
    /// <summary>The tutorial system's own language list, in the order its choice window shows them.</summary>
    public enum SystemLanguage { Japanese, English }

    /// <summary>A small window with a title, one choice among several, and a button that reports the choice.</summary>
    public class SelectWindow : EditorWindow
    {
        string title_ = "", label_ = "";
        string[] choices = new string[0];
        int selected;

        public event Action<int> OnDecideButton;

        public void SetChoiceInfo(string title, string label, string[] choices, int defaultIndex)
        {
            title_ = title ?? "";
            label_ = label ?? "";
            this.choices = choices ?? new string[0];
            selected = defaultIndex;
        }

        void OnGUI()
        {
            GUILayout.Label(title_);
            selected = EditorGUILayout.Popup(label_, selected, choices);
            if (GUILayout.Button("OK")) OnDecideButton?.Invoke(selected);
        }
    }

    public static class StaticScenarioManager
    {
        /// <summary>Reads the scenario file a tutorial would play and reports it with its content; a missing file is logged as an error.</summary>
        public static void StartScenario(string scenarioDataPath)
        {
            string scenario;
            try { scenario = File.ReadAllText(scenarioDataPath); }
            catch (IOException) { UnityEngine.Debug.LogError("Tutorial scenario not found: " + scenarioDataPath); return; }
            lock (UnityEngine.Debug.Output) UnityEngine.Debug.Output.WriteLine("tutorial scenario " + scenarioDataPath + " " + scenario.Trim());
        }
    }
}
