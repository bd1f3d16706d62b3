/*
 * Defines an editor action that holds a target scene object and a position, with the same row
 * layout and height rule as the rotation action. ShowComponentLayout draws a title row, an object
 * field with a select button, and a vector field in 20-pixel rows, storing each edit in the
 * instance. For JSON output the type string, the target's name and the position as a three-float
 * array are exposed, while the object reference and the Vector3 carry JsonIgnore.
 */
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using System;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable, Action("PhysicsSetPos", ActionCategory = "Physics Engine")]
    public class PhysicsSetpos : IAction
    {
        [JsonIgnore] public GameObject target = null;
        [SerializeField] private Vector3 _posInEditor;
        public string type => "physics_setpos";
        [JsonIgnore] public int fieldLength => 2;

        int IAction.PropertyHeight
        {
            get
            {
                var width = 331;

                foreach (var window in Resources.FindObjectsOfTypeAll<EditorWindow>())
                {
                    if (window.GetType().Name == "InspectorWindow")
                    {
                        if (window.position.width < width)
                        {
                            // A narrow inspector gets 80 pixels instead of 60; the three drawn
                            // rows themselves end at y+58.
                            return 60 + 20;
                        }
                        break;
                    }
                }

                return 60;
            }
        }

        /// <summary>
        /// Empty string when no target is set; Unity's overloaded null check also treats a
        /// destroyed object as null.
        /// </summary>
        public string name => target == null ? "" : target.name;

        /// <summary>
        /// Serialized in place of posInEditor, so (1, 2.5, -3) becomes [1, 2.5, -3].
        /// </summary>
        public float[] pos => new float[3] {posInEditor.x, posInEditor.y, posInEditor.z};

        [JsonIgnore]
        public Vector3 posInEditor
        {
            get => _posInEditor;
            set => _posInEditor = value;
        }

        public void ShowComponentLayout(Rect rect)
        {
            var pointNameRect = new Rect(rect.x, rect.y, rect.width, 20);
            var objectRect = new Rect(rect.x, rect.y + 20, rect.width - 64, 18);
            var selectButtonRect = new Rect(rect.x + rect.width - 62, rect.y + 20, 60, 18);
            // Third row, starting at y+40 below the label and target rows.
            var anchorRect = new Rect(rect.x, rect.y + 40, rect.width, 18);

            EditorGUI.LabelField(pointNameRect, TranslationDatabase.GetTranslation("HEOActionLabel_PhysicsSetPos"));
            using (new EditorGUILayout.HorizontalScope())
            {
                target = (GameObject)EditorGUI.ObjectField(objectRect, TranslationDatabase.GetTranslation("HEOAction_Target"), target, typeof(GameObject), true);
                if (GUI.Button(selectButtonRect, TranslationDatabase.GetTranslation("HEOAction_Select")))
                {
                    var p = (FilteredSceneObjectSelector)EditorWindow.GetWindow(typeof(FilteredSceneObjectSelector), true, TranslationDatabase.GetTranslation("HEOAction_Select"));
                    // The picked object replaces target when the selector invokes this callback,
                    // which can happen after this layout call returns.
                    p.Set<HEOObject, heliodor.HEOCollider>((GameObject asset) => { target = asset; });
                }
            }
            _posInEditor = EditorGUI.Vector3Field(anchorRect, TranslationDatabase.GetTranslation("HEOAction_Position"), _posInEditor);
        }
        public void onUpdate(VersionInfo info) { }
        public IAction clone()
        {
            // A shallow copy: both instances point at the same GameObject, while the position
            // vector is copied by value.
            var cloned = new PhysicsSetpos()
            {
                target = target,
                _posInEditor = _posInEditor,
            };
            return cloned;
        }
    }
}
