/*
 * Editor-side model of a "motion" action holding one motion name. The layout is a heading plus a
 * name field and a Select button. The button builds a de-duplicated list of motion names from the
 * scene's avatars and opens a FilteredSelector, whose callback stores the pick in name. clone
 * copies name into a new instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.Builder.Model;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Action("Motion", ActionCategory = "Motion/Emotion")]
    [Serializable]
    public class Motion : IAction
    {
        public string name;

        public string type => "motion";

        [JsonIgnore]
        public int fieldLength => 1;

        int IAction.PropertyHeight => 40;

        public void ShowComponentLayout(Rect rect)
        {
            Rect left = new Rect(rect.x, rect.y, rect.width, 20);
            Rect r0 = new Rect(rect.x, rect.y + 20, rect.width - 64, 18);
            // Field and button share the row at y + 20: 64 pixels are reserved on the right and
            // the 60-pixel button sits 62 from the edge, so a width of 200 gives a 136-pixel field
            // and a button from 138 to 198.
            Rect r1 = new Rect(rect.x + rect.width - 62, rect.y + 20, 60, 18);

            EditorGUI.LabelField(left, TranslationDatabase.GetTranslation("HEOActionLabel_Motion"));

            using (new EditorGUILayout.HorizontalScope())
            {
                name = EditorGUI.TextField(r0, TranslationDatabase.GetTranslation("HEOAction_MotionName"), name);

                if (GUI.Button(r1, TranslationDatabase.GetTranslation("HEOAction_Select")))
                {
                    // GetWindow with utility set to true opens a floating utility window, reusing
                    // one of that type if it is already open.
                    var window = (FilteredSelector)(EditorWindow.GetWindow(typeof(FilteredSelector), true, TranslationDatabase.GetTranslation("HEOAction_Select")));
                    var motionNames = new List<string>();
                    // The list gathers motionName from the motions of every avatar in the scene's
                    // DalnevikCloudSetting.
                    foreach (var i in UnityEngine.Object.FindObjectOfType<DalnevikCloudSetting>().avatars)
                    {
                        foreach (var j in i.motions)
                        {
                            motionNames.Add(j.motionName);
                        }
                    }
                    var distinctNames = motionNames.Distinct().ToList();

                    window.Set((asset) =>
                    {
                        name = asset;
                    }, distinctNames);
                }
            }
        }

        public void onUpdate(VersionInfo info)
        {
        }

        public IAction clone()
        {
            var clone = new Motion() {
                name = name,
            };
            return clone;
        }
    }
}
