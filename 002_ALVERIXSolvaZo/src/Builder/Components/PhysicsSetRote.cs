/*
 * Defines an editor action that records a target scene object and a rotation, draws fields for
 * editing them inside a given inspector rectangle, and exposes the values for JSON output.
 * ShowComponentLayout writes the chosen object and vector back into the instance, either directly
 * or later through the selector window's callback. The JSON form carries the type string, the
 * target's name and the rotation as a three-float array, while the object reference and the
 * Vector3 are held back with JsonIgnore. PropertyHeight tells the host how tall a rect to pass to
 * ShowComponentLayout.
 */
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using System;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable, Action("PhysicsSetRot", ActionCategory = "Physics Engine")]
    public class PhysicsSetrote : IAction
    {
        /// <summary>
        /// Kept out of JSON; only the object's name is written, through the name property.
        /// </summary>
        [JsonIgnore] public GameObject target = null;
        [SerializeField] private Vector3 _rotateInEditor;
        public string type => "physics_setrotation";
        [JsonIgnore] public int fieldLength => 2;

        int IAction.PropertyHeight
        {
            get
            {
                // Inspector width below which the action asks for 20 more pixels.
                var width = 331;

                // Only the first window whose type name is InspectorWindow is checked, and the
                // loop breaks after it; with no inspector open the loop simply ends and 60 is
                // returned.
                foreach (var window in Resources.FindObjectsOfTypeAll<EditorWindow>())
                {
                    if (window.GetType().Name == "InspectorWindow")
                    {
                        if (window.position.width < width)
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
        /// Built fresh on each read from the vector, so (0, 90, 0) gives [0, 90, 0]; this array,
        /// not the Vector3, is what reaches JSON.
        /// </summary>
        public float[] rotate => new float[3] { rotateInEditor.x, rotateInEditor.y, rotateInEditor.z };

        [JsonIgnore]
        public Vector3 rotateInEditor
        {
            get => _rotateInEditor;
            set => _rotateInEditor = value;
        }

        public void ShowComponentLayout(Rect rect)
        {
            var pointNameRect = new Rect(rect.x, rect.y, rect.width, 20);
            // For a 300-wide rect the object field is 236 wide and the button starts at x+238,
            // ending at x+298.
            var objectRect = new Rect(rect.x, rect.y + 20, rect.width - 64, 18);
            var selectButtonRect = new Rect(rect.x + rect.width - 62, rect.y + 20, 60, 18);
            var rotationRect = new Rect(rect.x, rect.y + 40, rect.width, 18);

            EditorGUI.LabelField(pointNameRect, TranslationDatabase.GetTranslation("HEOActionLabel_PhysicsSetRot"));
            using (new EditorGUILayout.HorizontalScope())
            {
                target = (GameObject)EditorGUI.ObjectField(objectRect, TranslationDatabase.GetTranslation("HEOAction_Target"), target, typeof(GameObject), true);
                if (GUI.Button(selectButtonRect, TranslationDatabase.GetTranslation("HEOAction_Select")))
                {
                    var p = (FilteredSceneObjectSelector)EditorWindow.GetWindow(typeof(FilteredSceneObjectSelector), true, TranslationDatabase.GetTranslation("HEOAction_Select"));
                    // The callback runs when a pick is made in the selector, assigning target on
                    // this instance after this draw call may already have returned.
                    p.Set<HEOObject, heliodor.HEOCollider>((GameObject asset) => { target = asset; });
                }
            }
            _rotateInEditor = EditorGUI.Vector3Field(rotationRect, TranslationDatabase.GetTranslation("HEOAction_Rotation"), _rotateInEditor);
        }
        public void onUpdate(VersionInfo info) { }
        public IAction clone()
        {
            // The target reference is shared with the original, while the vector, a struct, is
            // copied.
            var cloned = new PhysicsSetrote()
            {
                target = target,
                _rotateInEditor = _rotateInEditor,
            };
            return cloned;
        }
    }
}
