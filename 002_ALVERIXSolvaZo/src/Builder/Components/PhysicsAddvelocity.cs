/*
 * Sets up a velocity action for a scene object, which can be dragged into the object field or
 * picked through a filtered selector window. The target GameObject and the Vector3 stay out of
 * JSON. What gets exported is the target's name, empty when none is set, and the vector as an x,
 * y, z float array. The vector lives in a private Unity-serialized field that vecInEditor reads
 * and writes.
 */
using heliodor;
using Newtonsoft.Json;
using System;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    [Action("PhysicsAddVelocity", ActionCategory = "Physics Engine")]
    public class PhysicsAddvelocity : IAction
    {
        [JsonIgnore]
        public GameObject target;
        [SerializeField]
        private Vector3 _vecInEditor;

        public string type => "physics_addvelocity";

        [JsonIgnore]
        public int fieldLength => 2;

        /// <summary>
        /// Scans the open editor windows for the first one whose type name is InspectorWindow. If
        /// it is narrower than 331 pixels the height grows from 60 to 80, and with no inspector the
        /// result stays 60.
        /// </summary>
        int IAction.PropertyHeight
        {
            get
            {
                float w = 331;
                foreach (var wind in Resources.FindObjectsOfTypeAll<EditorWindow>())
                {
                    if (wind.GetType().Name == "InspectorWindow")
                    {
                        if(wind.position.width < w)
                        {
                            return 60 + 20;
                        }
                        break;
                    }
                }
                return 60;
            }
        }
        public string name => target == null ? "" : target.name;
        /// <summary>
        /// A new array on each read, e.g. a vector of (0, 5, 0) exports as [0, 5, 0].
        /// </summary>
        public float[] vec => new float[] { vecInEditor.x, vecInEditor.y, vecInEditor.z };
        [JsonIgnore]
        public Vector3 vecInEditor 
        { 
            get { return _vecInEditor; }
            set { _vecInEditor = value; }
        }

        public void ShowComponentLayout(Rect rect)
        {
            Rect ru1 = new Rect(rect.x, rect.y, rect.width, 20);
            Rect ru2 = new Rect(rect.x, rect.y + 20, rect.width - 64, 18);
            Rect ru3 = new Rect(rect.x + rect.width - 62, rect.y + 20, 60, 18);
            Rect ru4 = new Rect(rect.x, rect.y + 40, rect.width, 18);

            EditorGUI.LabelField(ru1, ALVERIX.SolvaZo.Core.TranslationDatabase.GetTranslation("HEOActionLabel_PhysicsAddVelocity"));
            using (new EditorGUILayout.HorizontalScope())
            {
                target = EditorGUI.ObjectField(ru2, ALVERIX.SolvaZo.Core.TranslationDatabase.GetTranslation("HEOAction_Target"), target, typeof(GameObject), true) as GameObject;
                if (GUI.Button(ru3, ALVERIX.SolvaZo.Core.TranslationDatabase.GetTranslation("HEOAction_Select")))
                {
                    FilteredSceneObjectSelector selector = (FilteredSceneObjectSelector)EditorWindow.GetWindow(typeof(FilteredSceneObjectSelector), true , ALVERIX.SolvaZo.Core.TranslationDatabase.GetTranslation("HEOAction_Select"));
                    // Runs only once the user confirms a pick in the selector window, so target
                    // updates after this draw has returned.
                    selector.Set<HEOObject, HEOCollider>((GameObject asset) => 
                    { 
                        target = asset; 
                    });
                }
            }
            
            vecInEditor = EditorGUI.Vector3Field(ru4, ALVERIX.SolvaZo.Core.TranslationDatabase.GetTranslation("HEOAction_Vector"), vecInEditor);

        }

        public void onUpdate(ALVERIX.SolvaZo.Core.VersionInfo info)
        {
        }

        /// <summary>
        /// The clone points at the same scene object and holds its own copy of the vector value.
        /// </summary>
        public IAction clone()
        {
            PhysicsAddvelocity r = new PhysicsAddvelocity()
            {
                target = target,
                vecInEditor = vecInEditor,
            };

            return r;
        }
    }
}
