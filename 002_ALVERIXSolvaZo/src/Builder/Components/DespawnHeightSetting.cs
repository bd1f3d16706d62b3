/*
 * Marks a height plane below which the player is sent back to the player start. In the editor it
 * draws a flat, tiled quad at that height. During a build it adds a temporary area collider that
 * runs the return-to-start actions. OnBuildProcessBegin creates that collider under the HEOField,
 * and the build-fail, export-end and export-fail handlers destroy it, so it exists only from build
 * start until the export ends or fails. The gizmo draws with one cached quad mesh and one cached
 * material copy, which every instance shares.
 */
using System.IO;
using System.Runtime.CompilerServices;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;

namespace ALVERIX.SolvaZo.Builder.Components
{
    /// <summary>
    /// 落ちる高さの設定（HEOAreaColliderを作成するスクリプト）
    /// </summary>
    [AddComponentMenu("")]
    [DisallowMultipleComponent]
    [MovedFrom(false, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components")]
    public class DespawnHeightSetting : MonoBehaviour, IExportProcessEndHandler, IExportProcessFailHandler, IBuildProcessBeginHandler, IBuildProcessFailHandler
    {
        private static readonly Color s_blackColor = new Color(0f, 0f, 0f, 0.8f);//BackgroundColor
        private static readonly Color32 s_defaultColor = new Color32(121, 115, 78, 255);//GrayBrown#79734E
        [HideInInspector] [SerializeField] private Vector2 _areaSize;
        /// <summary>
        /// Only the height follows the transform, and x and z are fixed at zero, so an object at
        /// (5, -20, 3) draws its gizmo centered on (0, -20, 0).
        /// </summary>
        Vector3 drawPos => new Vector3(0f, transform.position.y, 0f);

        /// <summary>
        /// ワールドセッティングで参照する際のエリアサイズ
        /// </summary>
        public Vector2 areaSize
        {
            get => _areaSize;
            set => _areaSize = value;
        }
        
        private void Reset()
        {
            // With no active login the component removes itself as soon as it is added or reset,
            // so it cannot be placed; otherwise the area defaults to 100 by 100.
            if (!LoginManager.getLogin()){ DestroyImmediate(this); return;}
            
            areaSize = new Vector2(100, 100);
        }
        
        [HideInInspector] [SerializeField]
        GameObject tempAreaCollider;
        public void OnBuildProcessBegin()
        {
            // Despawn用のAreaColliderを作成
            tempAreaCollider = new GameObject("AreaColliderForDespawn");
            tempAreaCollider.transform.parent = FindObjectOfType<HEOField>().transform;
            // The area's x size scales the X axis and its y size scales the Z axis, with the
            // height scale left at 1.
            tempAreaCollider.transform.localScale = new Vector3(areaSize.x, 1, areaSize.y);
            tempAreaCollider.transform.position = transform.position;
            var areaCollider = tempAreaCollider.AddComponent<HEOAreacollider>();
            // Takes the same priority as the scene's HEOField, the object it was just parented to.
            areaCollider.Priority = FindObjectOfType<HEOField>().Priority;
            // The actions run in list order. The collider with the same name as this temporary
            // object is switched off, and the screen fades out over 0.2 s. The player is then
            // warped to the PlayerSetting position and rotation read at build time, the screen
            // fades back in, and the collider is switched on again.
            areaCollider.areacollider.actions = new System.Collections.Generic.List<IAction>()
            {
                new DisableCollider()
                {
                    name = "AreaColliderForDespawn",
                    nodename = "AreaColliderForDespawn"
                },
                new FadeOut()
                {
                    time = 0.2f
                },
                new Warp()
                {
                    posInEditor = FindObjectOfType<PlayerSetting>().transform.position,
                    rotateInEditor = FindObjectOfType<PlayerSetting>().transform.eulerAngles
                },
                new FadeIn()
                {
                    time = 0.2f
                },
                new EnableCollider()
                {
                    name = "AreaColliderForDespawn",
                    nodename = "AreaColliderForDespawn"
                }
            };
        }
        public void OnBuildProcessFail()
        {
            DestroyImmediate(tempAreaCollider);
        }
        public void OnExportProcessEnd()
        {
            DestroyImmediate(tempAreaCollider);
        }
        public void OnExportProcessFail()
        {
            DestroyImmediate(tempAreaCollider);            
        }
        
        static Mesh s_quadMesh = null;
        static Mesh QuadMesh
        {
            get
            {
                // The Unity null check also treats a destroyed cached mesh as missing, so it is
                // loaded again from the built-in Quad resource.
                if (!s_quadMesh) s_quadMesh = Resources.GetBuiltinResource<Mesh>("Quad.fbx");
                return s_quadMesh;
            }
        }
        
        static Material s_despawnHeightMaterial = null;
        static Material DespawnHeightMaterial
        {
            get
            {
                if(s_despawnHeightMaterial == null)
                {
                    string path = Path.Combine(PathManager.GetGizmosPath, "DespawnHeightSettingMat.mat");
                    var mat = AssetDatabase.LoadAssetAtPath<Material>(path);
                    if (mat != null) s_despawnHeightMaterial = Instantiate(mat);
                }
                // Returns one cached copy, so gizmo draws change that material instance
                // instead of the shared asset; if the asset failed to load, null is returned.
                return s_despawnHeightMaterial;
            }
        }
        
        void OnDrawGizmos()
        {
            var mat = DespawnHeightMaterial;
            if (mat == null) return;
            var mesh = QuadMesh;
            if (mesh == null) return;

            // Tiles the texture once per world unit, so a 100 by 100 area repeats it 100 times on
            // each axis.
            mat.SetTextureScale("_MainTex", new Vector2(areaSize.x, areaSize.y));

            // The pass must be set before DrawMeshNow, which draws with whatever pass is active.
            mat.SetPass(0);
            Vector3 pos = drawPos;
            // Rotating 90 degrees about X lays the unit quad flat, so its local X and Y scale
            // become the world X and Z extent of the area.
            Quaternion rot = Quaternion.Euler(90, 0, 0);
            Vector3 scale = new Vector3(areaSize.x, areaSize.y, 1);
            Graphics.DrawMeshNow(mesh, Matrix4x4.TRS(pos, rot, scale));
        }
        /// <summary>
        /// Takes over the area size, position, rotation and scale from an HEODespawnHeight
        /// component.
        /// </summary>
        [System.Obsolete]
        public void CopyFromHEODespawnHeight(HEODespawnHeight hEODespawnHeight)
        {
            areaSize = hEODespawnHeight.areaSize;
            transform.SetPositionAndRotation(hEODespawnHeight.transform.position, hEODespawnHeight.transform.rotation);
            transform.localScale = hEODespawnHeight.transform.localScale;
        }
    }
}
