/*
 * Legacy spawn-point component that stores player start data for JSON output.
 * SetLatestJsonableValue copies the object's world position and Euler rotation into player, plus
 * the editor-side tpsRotateInEditor vector into player.tpsrotate. In the Scene view it draws a
 * "Spawn Point" label with two discs and eight arcs around the transform's up axis, all sized from
 * the editor's gizmo icon size. Reset keeps the component only while logged in, and then starts
 * from a new Player.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

using UnityEngine.Scripting.APIUpdating;
using Newtonsoft.Json;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [AddComponentMenu("VKC Legacy/HEO Player (Legacy)")]
    [ExecuteInEditMode]
    [Obsolete("Use HEOPlayer instead of PlayerSetting")]
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components", null)]
    public class HEOPlayer : MonoBehaviour, IJsonable
    {
        [HideInInspector]
        [SerializeField]
        public GUISkin guiSkin;

        [HideInInspector]
        [SerializeField]
        private Player _player = new Player();


        [JsonableProperty]
        public Player player
        {
            get => _player;
            set
            {
                _player = value;
            }
        }

        /// <summary>
        /// Runs after the _player field initializer, so _player exists here; it gives rotate the
        /// three slots that SetLatestJsonableValue writes.
        /// </summary>
        public HEOPlayer()
        {
            _player.rotate = new float[3];
        }

        [HideInInspector]
        [SerializeField]
        private Vector3 _tpsRotateInEditor;
        /// <summary>
        /// Kept out of JSON; its x, y and z reach the output only through player.tpsrotate when
        /// SetLatestJsonableValue runs.
        /// </summary>
        [JsonIgnore]
        public Vector3 tpsRotateInEditor
        {
            get => _tpsRotateInEditor;
            set { _tpsRotateInEditor = value; }
        }
        
        [HideInInspector]
        [SerializeField]
        private bool _isAdvancedFoldout;
        [HideInInspector]
        public bool isAdvancedFoldout
        {
            get => _isAdvancedFoldout;
            set { _isAdvancedFoldout = value; }
        }

        /* Build */
        void Reset()
        {
            var isLogin = ALVERIX.SolvaZo.Core.LoginManager.getLogin();
            if (!isLogin)
            {
                DestroyImmediate(this);
            }
            else
            {
                player = new Player();
            }
        }
        public void SetLatestJsonableValue(bool isUpload)
        {
            player.pos[0] = transform.position.x;
            player.pos[1] = transform.position.y;
            player.pos[2] = transform.position.z;
            player.rotate[0] = transform.eulerAngles.x;
            player.rotate[1] = transform.eulerAngles.y;
            player.rotate[2] = transform.eulerAngles.z;

            player.tpsrotate[0] = _tpsRotateInEditor.x;
            player.tpsrotate[1] = _tpsRotateInEditor.y;
            player.tpsrotate[2] = _tpsRotateInEditor.z;
        }
        public List<string> GetComponentsInModel()
        {
            return null;
        }

        // ============================ GUI部分 ============================
        private void OnDrawGizmos()
        {
            // Reads the non-public static iconSize of UnityEditor.AnnotationUtility by reflection
            // and multiplies it by 36.8; if the property is not found, GetProperty returns null
            // and this line throws. For a read value of 0.05, iconSize is 1.84, the font size is
            // (int)22.08 = 22 and the inner disc radius is 0.092.
            float iconSize = (float)typeof(UnityEditor.Editor).Assembly.GetType("UnityEditor.AnnotationUtility")
            .GetProperty("iconSize", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null, new object[0]) * 36.8f;

            GUIStyle labelStyle = new GUIStyle(GUI.skin.label)
            {
                fontSize = (int)(12f * iconSize),
                alignment = TextAnchor.MiddleCenter
            };
            Handles.Label(this.transform.position, "Spawn Point", labelStyle);
            Handles.DrawWireDisc(transform.position, transform.up, 0.05f * iconSize);
            Handles.DrawWireDisc(transform.position, transform.up, 0.1f * iconSize);
            // Each arc starts at the given direction and sweeps the given number of degrees around
            // transform.up; these four, at radius 0.135, start from forward, right, back and left.
            Handles.DrawWireArc(transform.position, transform.up, (transform.forward), 75, 0.135f * iconSize);
            Handles.DrawWireArc(transform.position, transform.up, (transform.right), 45, 0.135f * iconSize);
            Handles.DrawWireArc(transform.position, transform.up, (-transform.forward), 65, 0.135f * iconSize);
            Handles.DrawWireArc(transform.position, transform.up, (-transform.right), 55, 0.135f * iconSize);
            // The inner ring of four arcs, at radius 0.113, starts from the diagonals between
            // those directions.
            Handles.DrawWireArc(transform.position, transform.up, (transform.forward + transform.right), 65, 0.113f * iconSize);
            Handles.DrawWireArc(transform.position, transform.up, (transform.right + -transform.forward), 55, 0.113f * iconSize);
            Handles.DrawWireArc(transform.position, transform.up, (-transform.forward + -transform.right), 65, 0.113f * iconSize);
            Handles.DrawWireArc(transform.position, transform.up, (-transform.right + transform.forward), 45, 0.113f * iconSize);
        }
    }

}
