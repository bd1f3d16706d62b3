// Stand-in for the engine's HEM format: writes the plain JSON clip list { "clips": [...] } that DecodeHEM reads.
using System;
using System.IO;
using System.Linq;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json.Linq;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.FileManagement
{
    /// <summary>
    /// Writes the animation clips of a GameObject (its Animation, or its Animator's controller)
    /// as an HEM motion file, in the JSON form DecodeHEM reads.
    /// </summary>
    public static class HEMExporter
    {
        /// <summary>Exports the selected GameObject; with showDialog the outcome is shown.</summary>
        public static void Export(bool showDialog)
        {
            var target = Selection.activeObject as GameObject;
            if (target == null) return;
            var path = ExportPublic(target);
            if (!showDialog || path == "") return;
            EditorUtility.DisplayDialog("HEMExporter",
                TranslationDatabase.GetTranslation(path != null ? "Dialog_HEOExporter_Success" : "Dialog_HEOExporter_Error"),
                TranslationDatabase.GetTranslation("Dialog_HEOExporter_Close"));
        }

        /// <summary>
        /// Writes target's clips as target.name + ".hem": into folderPath when one is given (the
        /// animation converter's output folder), else where the user picks in a save panel.
        /// </summary>
        /// <returns>The written file's path, "" when the save panel was cancelled, null on failure.</returns>
        public static string ExportPublic(GameObject target, string folderPath = null)
        {
            var path = folderPath != null
                ? Path.Combine(folderPath, target.name + ".hem")
                : EditorUtility.SaveFilePanel("Save HEM", string.Empty, target.name + ".hem", "hem");
            if (string.IsNullOrEmpty(path)) return "";
            try
            {
                var clips = new JArray();
                foreach (var clip in AnimationUtility.GetAnimationClips(target))
                {
                    var curves = new JArray();
                    foreach (var binding in AnimationUtility.GetCurveBindings(clip))
                    {
                        var curve = AnimationUtility.GetEditorCurve(clip, binding);
                        curves.Add(new JObject
                        {
                            ["path"] = binding.path,
                            ["type"] = binding.type.Name,
                            ["property"] = binding.propertyName,
                            ["keys"] = new JArray(curve.keys.Select(k => new JArray(k.time, k.value)))
                        });
                    }
                    clips.Add(new JObject { ["name"] = clip.name, ["curves"] = curves });
                }
                File.WriteAllText(path, new JObject { ["clips"] = clips }.ToString());
                return path;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }
    }
}
