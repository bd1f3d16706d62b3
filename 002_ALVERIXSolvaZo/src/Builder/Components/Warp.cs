/*
 * Edits an action holding a position and rotation, either taken from a scene Transform (target
 * mode) or typed as two vectors (number mode). Both modes share the stored vectors. In target
 * mode, each read of pos or rotate copies the transform's current pose into them, and switching to
 * number mode seeds them from the target. The JSON-facing pos and rotate arrays are built from
 * these vectors, and onUpdate creates a scene object at the stored pose when no target is bound.
 */
using System;
using ALVERIX.SolvaZo.Core;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [Serializable]
    [Action("Warp", ActionCategory = "Transform")]
    public class Warp : IAction
    {
        /// <summary>
        /// Starts in target mode. [SerializeField] lets Unity keep it, while JSON leaves it out.
        /// </summary>
        [JsonIgnore] [SerializeField] private bool target_mode = true;
        /// <summary>
        /// Holds the number-mode values and the last pose copied from the target.
        /// </summary>
        [SerializeField] private Vector3 _posInEditor;
        [SerializeField] private Vector3 _rotateInEditor;
        [JsonIgnore] public Transform target;
        public string type => "warp";

        public float[] pos
        {
            get
            {
                // Reading has a side effect. With a target at (1, 2, 3) this returns [1, 2, 3] and
                // stores that position; with no target it returns the last stored value.
                if (target_mode && target != null) _posInEditor = target.position;
                return new[]
                {
                    posInEditor.x,
                    posInEditor.y,
                    posInEditor.z
                };
            }
        }

        public float[] rotate
        {
            get
            {
                // eulerAngles come back in the 0 to 360 range, so a rotation of -90 about Y is
                // reported and stored as 270.
                if (target_mode && target != null) _rotateInEditor = target.rotation.eulerAngles;
                return new[]
                {
                    rotateInEditor.x,
                    rotateInEditor.y,
                    rotateInEditor.z
                };
            }
        }

        /// <summary>
        /// Marked [JsonIgnore] so the vector reaches JSON only in the form of the pos array.
        /// </summary>
        [JsonIgnore]
        public Vector3 posInEditor
        {
            get => _posInEditor;
            set => _posInEditor = value;
        }

        [JsonIgnore]
        public Vector3 rotateInEditor
        {
            get => _rotateInEditor;
            set => _rotateInEditor = value;
        }

        /// <summary>
        /// Title, mode buttons and two value rows; the popup height is 22 * (4 + 1) = 110.
        /// </summary>
        [JsonIgnore] public int fieldLength => 4;

        int IAction.PropertyHeight => 80;

        public void ShowComponentLayout(Rect rect)
        {
            // Rows at y, y+20, y+40 and y+60 give the 80-pixel PropertyHeight. transformRect and
            // positionRect share a row because only one of them is drawn.
            var titleRect = new Rect(rect.x, rect.y, rect.width, 20);
            var selectRect = new Rect(rect.x, rect.y + 20, 150, 20);
            var modeRect = new Rect(selectRect.x + selectRect.width, rect.y + 20, 150, 20);
            var transformRect = new Rect(rect.x, rect.y + 40, rect.width, 20);
            var positionRect = new Rect(rect.x, rect.y + 40, rect.width, 20);
            var rotateRect = new Rect(rect.x, rect.y + 60, rect.width, 20);

            EditorGUI.LabelField(titleRect, TranslationDatabase.GetTranslation("HEOActionLabel_Warp"));
            var lastState = target_mode;
            // Neither toggle turns its own mode off, so clicking the active button leaves the mode
            // unchanged and the pair behaves like radio buttons.
            if (GUI.Toggle(selectRect, target_mode, TranslationDatabase.GetTranslation("HEOActionLabel_Warp_TargetMode"),
                    EditorStyles.miniButtonLeft))
            {
                target_mode = true;
            }

            if (GUI.Toggle(modeRect, !target_mode, TranslationDatabase.GetTranslation("HEOActionLabel_Warp_NumberMode"),
                    EditorStyles.miniButtonLeft))
            {
                target_mode = false;
            }

            if (target_mode != lastState)
            {
                // Only a switch into number mode with a target copies the pose, so the fields open
                // at the target's position and rotation. Switching back to target mode leaves the
                // vectors alone until pos or rotate is next read.
                if (!target_mode && target != null)
                {
                    posInEditor = target.position;
                    rotateInEditor = target.rotation.eulerAngles;
                }
            }

            if (target_mode)
            {
                target = (Transform)EditorGUI.ObjectField(transformRect, TranslationDatabase.GetTranslation("HEOActionLabel_Warp_Target"), target,
                    typeof(Transform), true);
            }
            else
            {
                posInEditor = EditorGUI.Vector3Field(positionRect, TranslationDatabase.GetTranslation("Action_Warp_Position"), posInEditor);
                rotateInEditor = EditorGUI.Vector3Field(rotateRect, TranslationDatabase.GetTranslation("Action_Warp_Rotation"), rotateInEditor);
            }
        }


        public void onUpdate(VersionInfo info)
        {
            if (target == null)
            {
                // Runs in either mode. Once target is set, later calls create nothing more;
                // Quaternion.Euler turns the stored angles back into a rotation.
                var gameObject = new GameObject { name = "Warp_Target" };
                gameObject.transform.position = _posInEditor;
                gameObject.transform.rotation = Quaternion.Euler(_rotateInEditor);
                target = gameObject.transform;
            }
        }

        /// <summary>
        /// The target, the mode and the stored position and rotation are copied.
        /// </summary>
        public IAction clone()
        {
            // The copy shares the same Transform, so in target mode both read the same pose.
            var action = new Warp
            {
                target = this.target,
                target_mode = this.target_mode,
                _posInEditor = this._posInEditor,
                _rotateInEditor = this._rotateInEditor
            };
            return action;
        }
    }
}
