/*
 * Edits an action that names an object by string, typed in or picked from a list. The list is
 * gathered on each button press from the objectOnAvatars of every avatar in the scene's
 * DalnevikCloudSetting, with repeated names removed. JSON receives only name and type, because the
 * other public members are ignored or explicit.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ALVERIX.SolvaZo.Builder.Model;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    [Action("StopObject", ActionCategory = "Object")]
    public class StopObject : IAction
    {
        /// <summary>
        /// Public field, so it reaches JSON and Unity serialization alike.
        /// </summary>
        public string name;
        public string type => "stopobject";

        [JsonIgnore] public int fieldLength => 1;
        int IAction.PropertyHeight => 40;

        #region Interface

        public void ShowComponentLayout(Rect rect)
        {
            var titleRect = new Rect(rect.x, rect.y, rect.width, 20);
            // The text field stops 64 pixels short of the right edge, where the 60-pixel button
            // sits.
            var itemRect = new Rect(rect.x, rect.y + 20, rect.width - 64, 18);
            var item_buttonRect = new Rect(rect.x + rect.width - 62, rect.y + 20, 60, 18);

            EditorGUI.LabelField(titleRect, TranslationDatabase.GetTranslation("HEOActionLabel_StopObject"));
            using (new EditorGUILayout.HorizontalScope())
            {
                name = EditorGUI.TextField(itemRect, TranslationDatabase.GetTranslation("HEOAction_Name"), name);
                if (GUI.Button(item_buttonRect, TranslationDatabase.GetTranslation("HEOAction_Select")))
                {
                    var window =
                        (FilteredSelector)EditorWindow.GetWindow(typeof(FilteredSelector), true,
                            TranslationDatabase.GetTranslation("HEOAction_Select"));
                    var items = new List<string>();
                    // This assumes a DalnevikCloudSetting exists in the open scene, because
                    // FindObjectOfType returns null when there is none.
                    foreach (var avatarfile in UnityEngine.Object.FindObjectOfType<DalnevikCloudSetting>().avatars)
                    {
                        foreach (var o in avatarfile.objectOnAvatars)
                        {
                            items.Add(o.name);
                        }
                    }

                    // Duplicate names across avatars collapse to one entry, so two avatars both
                    // holding Cap produce a single Cap.
                    var distinctionItems = items.Distinct().ToList();
                    // Choosing an entry overwrites whatever was typed; typing afterwards
                    // overwrites the choice.
                    window.Set(asset => { name = asset; }, distinctionItems);
                }
            }
        }

        public void onUpdate(VersionInfo info)
        {
        }

        /// <summary>
        /// The string reference is shared, which is harmless because strings cannot be modified.
        /// </summary>
        public IAction clone()
        {
            var action = new StopObject
            {
                name = this.name
            };
            return action;
        }

        #endregion
    }
}
