/*
 * Sets up an action that pairs a target scene object with an on/off flag. The target comes from
 * the object field or the filtered selector window. JSON holds its name in place of the
 * GameObject, together with flag and the type string physics_setenable.
 */
using heliodor;
using Newtonsoft.Json;
using System;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    [Action("PhysicsSetEnable", ActionCategory = "Physics Engine")]
    public class PhysicsSetEnable : IAction
    {
        [JsonIgnore]
        public GameObject target;
        public bool flag;

        public string type => "physics_setenable";

        [JsonIgnore]
        public int fieldLength => 2;

        /// <summary>
        /// Three rows of 20 pixels: the label, the target picker and the flag toggle.
        /// </summary>
        int IAction.PropertyHeight => 40 + 20;

        /// <summary>
        /// Empty when no target is chosen.
        /// </summary>
        public string name => target == null ? "" : target.name;

        public void ShowComponentLayout(Rect rect)
        {
            Rect ru1 = new Rect(rect.x, rect.y, rect.width, 20);
            Rect ru2 = new Rect(rect.x, rect.y + 20, rect.width - 64, 18);
            Rect ru3 = new Rect(rect.x + rect.width - 62, rect.y + 20, 60, 18);
            Rect ru4 = new Rect(rect.x, rect.y + 40, rect.width, 18);
            
            EditorGUI.LabelField(ru1, ALVERIX.SolvaZo.Core.TranslationDatabase.GetTranslation("HEOActionLabel_PhysicsSetEnable"));
            using (new EditorGUILayout.HorizontalScope())
            {
                target = EditorGUI.ObjectField(ru2, ALVERIX.SolvaZo.Core.TranslationDatabase.GetTranslation("HEOAction_Target"), target, typeof(GameObject), true) as GameObject;
                if (GUI.Button(ru3, ALVERIX.SolvaZo.Core.TranslationDatabase.GetTranslation("HEOAction_Select")))
                {
                    FilteredSceneObjectSelector selector = (FilteredSceneObjectSelector)EditorWindow.GetWindow(typeof(FilteredSceneObjectSelector), true, ALVERIX.SolvaZo.Core.TranslationDatabase.GetTranslation("HEOAction_Select"));
                    // Assigns target later, when the user picks in the selector window.
                    selector.Set<HEOObject, HEOCollider>((GameObject asset) =>
                    {
                        target = asset;
                    });
                }
            }
            flag = EditorGUI.Toggle(ru4, ALVERIX.SolvaZo.Core.TranslationDatabase.GetTranslation("HEOAction_Flag"), flag);

        }
        public void onUpdate(ALVERIX.SolvaZo.Core.VersionInfo info)
        {
        }

        /// <summary>
        /// The clone refers to the same GameObject and copies the flag.
        /// </summary>
        public IAction clone()
        {
            PhysicsSetEnable r = new PhysicsSetEnable()
            {
                target = target,
                flag = flag,
            };

            return r;
        }
    }
}
