/*
 * Editor component marking the player spawn point. It keeps a serialized Player record, which
 * SetLatestJsonableValue fills from the transform and the editor TPS rotation. In the Scene view
 * it draws flat quads for the spawn centre and a forward pointer, scaled by the editor's icon
 * size. Materials and the quad mesh are loaded once into static caches and reloaded when the
 * cached object becomes null.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.FileManagement;

using Newtonsoft.Json;

using UnityEditor;

using UnityEngine;
using UnityEngine.Scripting.APIUpdating;

using Object = UnityEngine.Object;
using Material = UnityEngine.Material;



namespace ALVERIX.SolvaZo.Builder.Components
{
    [AddComponentMenu("")]
    [DisallowMultipleComponent]
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components")]
    [ExecuteInEditMode]
    public class PlayerSetting : MonoBehaviour, IJsonable
    {
        [HideInInspector]
        [SerializeField]
        public GUISkin guiSkin;
        

        /// <summary>
        /// The constructor gives it a three-element rotate array; Reset replaces it with a fresh
        /// Player.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        Player _player = new Player();

        [HideInInspector]
        [SerializeField]
        Vector3 _tpsRotateInEditor;

        [HideInInspector]
        [SerializeField]
        bool _isAdvancedFoldout;

        
        
        static Mesh s_quadMesh;

        static Material s_spawnCenter;

        static Material s_spawnPointer;

        static Material s_spawnCharacter;

        /// <summary>
        /// Base gizmo size multiplied by the icon size: with an icon size of 0.03 the centre quad
        /// is about 0.99 units wide.
        /// </summary>
        static readonly float s_gizmosSize = 33f;
        static readonly float s_pointerSize = 0.3125f;
        static readonly float s_characterSize = 0.4f;

        static string s_spawnPath => PathManager.GetGizmosPath;

        /// <summary>
        /// Reads the non-public static iconSize of the editor's AnnotationUtility type through
        /// reflection; s_iconSize fetches the current value on each gizmo draw.
        /// </summary>
        static PropertyInfo s_iconSizeProperty = typeof(UnityEditor.Editor).Assembly.GetType("UnityEditor.AnnotationUtility").GetProperty("iconSize",
            BindingFlags.NonPublic | BindingFlags.Static);
        static float s_iconSize => (float)s_iconSizeProperty.GetValue(null);
        



        [JsonableProperty()]
        public Player player
        {
            get => _player;
            set => _player = value;
        }


        [JsonIgnore]
        public Vector3 tpsRotateInEditor
        {
            get => _tpsRotateInEditor;
            set => _tpsRotateInEditor = value;
        }

        [HideInInspector]
        public bool isAdvancedFoldout
        {
            get => _isAdvancedFoldout;
            set => _isAdvancedFoldout = value;
        }

        public PlayerSetting()
        {
            _player.rotate = new float[3];
        }

       

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor. Without a login
        /// the component removes itself; otherwise the record starts over.
        /// </summary>
        private void Reset()
        {
            if (!Core.LoginManager.getLogin())
            {
                DestroyImmediate(this);
                
            }
            else
            {
                player = new Player();
            }
        }

        /// <summary>
        /// Copies position and euler angles from the transform, and tpsrotate from the editor
        /// value, into the existing arrays. So pos, rotate and tpsrotate must each hold at least
        /// three elements.
        /// </summary>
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

        /// <param name="player"></param>
        [System.Obsolete]
        public void CopyFromHEOPlayer(HEOPlayer player)
        {
            this.player = player.player;
            guiSkin = player.guiSkin;
            tpsRotateInEditor = player.tpsRotateInEditor;
            isAdvancedFoldout = player.isAdvancedFoldout;

            transform.position = player.transform.position;
            transform.rotation = player.transform.rotation;
            transform.localScale = player.transform.localScale;
            
        }




        static Mesh QuadMesh
        {
            get
            {
                if (s_quadMesh == null)
                {
                    s_quadMesh = Resources.GetBuiltinResource<Mesh>("Quad.fbx");
                }

                return s_quadMesh;
            }
        }

        static Material SpawnCenter
        {
            get
            {
                // Unity's == null also holds for a destroyed asset, so the material is then
                // reloaded from the gizmos folder.
                if (s_spawnCenter == null)
                {
                    string path = Path.Combine(s_spawnPath, "SpawnCenter.mat");
                    s_spawnCenter = AssetDatabase.LoadAssetAtPath<Material>(path);
                }

                return s_spawnCenter;
            }
        }

        static Material SpawnPointer
        {
            get
            {
                if (s_spawnPointer == null)
                {
                    string path = Path.Combine(s_spawnPath, "SpawnPointer.mat");
                    s_spawnPointer = AssetDatabase.LoadAssetAtPath<Material>(path);
                }

                return s_spawnPointer;
            }
        }

        static Material SpawnCharacter
        {
            get
            {
                if (s_spawnCharacter == null)
                {
                    string path = Path.Combine(s_spawnPath, "SpawnCharacter.mat");
                    s_spawnCharacter = AssetDatabase.LoadAssetAtPath<Material>(path);
                }

                return s_spawnCharacter;
            }
        }

        private void OnDrawGizmos()
        {
            var size = s_iconSize;

            DrawCenterGizmos(size);
            DrawPointer(size);
        }

        void DrawCenterGizmos(float iconSize)
        {
            var mesh = QuadMesh;
            var material = SpawnCenter;
            // DrawMeshNow renders with the most recently set pass, so the material is set right
            // before drawing.
            material.SetPass(0);

            Vector3 position = transform.position;
            // A 90° turn about X lays the quad flat on the horizontal plane.
            Vector3 eulerAngle = 90f * Vector3.right;
            Vector3 scale = s_gizmosSize * iconSize * Vector3.one;
            
            Matrix4x4 matrix = Matrix4x4.TRS(position, Quaternion.Euler(eulerAngle), scale);
            
            
            Graphics.DrawMeshNow(mesh, matrix);
        }

        void DrawPointer(float iconSize)
        {
            var mesh = QuadMesh;
            var material = SpawnPointer;
            material.SetPass(0);

            // Half the centre quad plus half the pointer quad: with an icon size of 0.03 this is
            // 0.99 × 0.5 × 1.3125 ≈ 0.65, so the pointer sits just outside the centre quad's edge.
            float length = iconSize * s_gizmosSize * 0.5f * (1f + s_pointerSize);
            Vector3 dir = transform.forward;
            // Flattening the forward direction keeps the pointer on the ground when the object is
            // pitched; only the Y rotation turns the quad.
            dir.y = 0;
            dir.Normalize();

            Vector3 position = transform.position + dir * length;
            Vector3 eulerAngle = new Vector3(90, transform.eulerAngles.y, 0);
            Vector3 scale = s_gizmosSize * iconSize * s_pointerSize * Vector3.one;
            
            Matrix4x4 matrix = Matrix4x4.TRS(position, Quaternion.Euler(eulerAngle), scale);
            
            
            Graphics.DrawMeshNow(mesh, matrix);
        }

        void DrawCenterCharacter(float iconSize)
        {
            var mesh = QuadMesh;
            var material = SpawnCharacter;
            material.SetPass(0);

            // Faces the last active Scene view camera, turning only about the vertical axis.
            UnityEngine.Camera sceneCam = SceneView.lastActiveSceneView.camera;

            Vector3 dir = transform.position - sceneCam.transform.position;
            dir.y = 0;
            dir.Normalize();
            Quaternion rotate = Quaternion.LookRotation(dir, Vector3.up);


            Vector3 scale = s_characterSize * s_gizmosSize * iconSize * new Vector3(1f, 2.3529f, 1f);
            
            // Raised by half its height so the quad's bottom edge sits at the spawn point.
            Vector3 position = transform.position + 0.5f * scale.y * Vector3.up;
            
            Matrix4x4 matrix = Matrix4x4.TRS(position, rotate, scale);
            
            
            Graphics.DrawMeshNow(mesh, matrix);
        }
    }
}
