/*
 * Sets up a clear-force action that needs only a target scene object, chosen either in the object
 * field or through the filtered selector window. JSON leaves out the GameObject and carries its
 * name instead, along with the type string physics_clearforce.
 */
using heliodor;
using Newtonsoft.Json;
using System;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    [Action("PhysicsClearForce", ActionCategory = "Physics Engine")]
    public class PhysicsCrearforce : IAction
    {
        [JsonIgnore]
        public GameObject target;

        public string type => "physics_clearforce";

        [JsonIgnore]
        public int fieldLength => 2;

        /// <summary>
        /// Two rows: the label, and the target picker with its 60-pixel select button.
        /// </summary>
        int IAction.PropertyHeight => 40;

        /// <summary>
        /// Exports an empty string when no target is set.
        /// </summary>
        public string name => target == null ? "" : target.name;

        public void ShowComponentLayout(Rect rect)
        {
            Rect ru1 = new Rect(rect.x, rect.y, rect.width, 20);
            Rect ru2 = new Rect(rect.x, rect.y + 20, rect.width - 64, 18);
            Rect ru3 = new Rect(rect.x + rect.width - 62, rect.y + 20, 60, 18);

            EditorGUI.LabelField(ru1, ALVERIX.SolvaZo.Core.TranslationDatabase.GetTranslation("HEOActionLabel_PhysicsClearForce"));
            using (new EditorGUILayout.HorizontalScope())
            {
                target = EditorGUI.ObjectField(ru2, ALVERIX.SolvaZo.Core.TranslationDatabase.GetTranslation("HEOAction_Target"), target, typeof(GameObject), true) as GameObject;
                if (GUI.Button(ru3, ALVERIX.SolvaZo.Core.TranslationDatabase.GetTranslation("HEOAction_Select")))
                {
                    FilteredSceneObjectSelector selector = (FilteredSceneObjectSelector)EditorWindow.GetWindow(typeof(FilteredSceneObjectSelector), true, ALVERIX.SolvaZo.Core.TranslationDatabase.GetTranslation("HEOAction_Select"));
                    // The selector calls back after the user picks, assigning target outside this
                    // draw call.
                    selector.Set<HEOObject, HEOCollider>((GameObject asset) =>
                    {
                        target = asset;
                    });
                }
            }

        }
        public void onUpdate(ALVERIX.SolvaZo.Core.VersionInfo info)
        {
        }

        public IAction clone()
        {
            PhysicsCrearforce r = new PhysicsCrearforce()
            {
                target = target,
            };

            return r;
        }
    }
}
