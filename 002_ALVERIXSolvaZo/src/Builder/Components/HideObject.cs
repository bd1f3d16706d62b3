/*
 * Editor-side model of a "hideobject" action that holds one object name. ShowComponentLayout draws
 * a heading, a name field and a Select button. The button gathers the objectOnAvatars names of
 * every avatar in the scene's DalnevikCloudSetting, drops duplicates, and opens a FilteredSelector
 * whose callback writes the pick into name. clone copies name into a new instance.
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
    [Action("HideObject", ActionCategory = "Object")]
    [Serializable]
    public class HideObject : IAction
    {
        public string name;

        public string type => "hideobject";

        [JsonIgnore]
        public int fieldLength => 1;

        /// <summary>
        /// 40 pixels covers the 20-pixel heading row plus the 18-pixel field row at y + 20.
        /// </summary>
        int IAction.PropertyHeight => 40;

        public void ShowComponentLayout(Rect rect)
        {
            Rect left = new Rect(rect.x, rect.y, rect.width, 20);
            // The field stops 64 pixels short of the right edge and the 60-pixel button starts 62
            // short, leaving 2-pixel gaps; a width of 300 gives a field 236 wide and a button from
            // 238 to 298.
            Rect r0 = new Rect(rect.x, rect.y + 20, rect.width - 64, 18);
            Rect r1 = new Rect(rect.x + rect.width - 62, rect.y + 20, 60, 18);

            EditorGUI.LabelField(left, TranslationDatabase.GetTranslation("HEOActionLabel_HideObject"));

            using (new EditorGUILayout.HorizontalScope())
            {
                name = EditorGUI.TextField(r0, TranslationDatabase.GetTranslation("HEOAction_Name"), name);

                if (GUI.Button(r1, TranslationDatabase.GetTranslation("HEOAction_Select")))
                {
                    var window = (FilteredSelector)(EditorWindow.GetWindow(typeof(FilteredSelector), true, TranslationDatabase.GetTranslation("HEOAction_Select")));
                    var objectNames = new List<string>();
                    // The picker offers every objectOnAvatars name across all avatars of the
                    // scene's DalnevikCloudSetting.
                    foreach (var i in UnityEngine.Object.FindObjectOfType<DalnevikCloudSetting>().avatars)
                    {
                        foreach (var j in i.objectOnAvatars)
                        {
                            objectNames.Add(j.name);
                        }
                    }
                    // A name shared by several avatars appears once in the picker.
                    var distinctNames = objectNames.Distinct().ToList();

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
            var clone = new HideObject() {
                name = name,
            };
            return clone;
        }
    }
}
