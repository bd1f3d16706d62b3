/*
 * Edits an action that stops one item, chosen as a scene GameObject by dragging it into the object
 * field or through the picker. The picker offers only objects carrying HEOObject, HEOAudio or
 * HEOParticle. The GameObject stays out of JSON; name exposes its name instead and is empty while
 * no target is set.
 */
using System;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    [Action("StopItem", ActionCategory = "Item")]
    public class StopItem : IAction
    {
        /// <summary>
        /// Held as a direct reference with no stored scene path, unlike ShowNode's targets.
        /// </summary>
        [JsonIgnore] public GameObject target;

        public string type => "stopitem";

        [JsonIgnore] public int fieldLength => 1;

        int IAction.PropertyHeight => 40;

        public string name => target == null ? "" : target.name;

        public void ShowComponentLayout(Rect rect)
        {
            var titleRect = new Rect(rect.x, rect.y, rect.width, 20);
            var itemRect = new Rect(rect.x, rect.y + 20, rect.width - 64, 18);
            var item_buttonRect = new Rect(rect.x + rect.width - 62, rect.y + 20, 60, 18);

            EditorGUI.LabelField(titleRect, TranslationDatabase.GetTranslation("HEOActionLabel_StopItem"));
            using (new EditorGUILayout.HorizontalScope())
            {
                // Allows scene objects, and the field accepts any GameObject, not only those the
                // picker offers.
                target = (GameObject)EditorGUI.ObjectField(itemRect, TranslationDatabase.GetTranslation("HEOAction_TargetItem"), target, typeof(GameObject), true);
                if (GUI.Button(item_buttonRect, TranslationDatabase.GetTranslation("HEOAction_Select")))
                {
                    var window =
                        (FilteredSceneObjectSelector)EditorWindow.GetWindow(typeof(FilteredSceneObjectSelector), true,
                            TranslationDatabase.GetTranslation("HEOAction_Select"));
                    window.Set<HEOObject, HEOAudio, HEOParticle>(asset => { target = asset; });
                }
            }
        }

        public void onUpdate(VersionInfo info)
        {
        }

        /// <summary>
        /// The copy refers to the same GameObject rather than a duplicate.
        /// </summary>
        public IAction clone()
        {
            var action = new StopItem
            {
                target = this.target
            };
            return action;
        }
    }
}
