// Stand-in for Unity's renderers, MeshFilter, Camera and Light: their settings held as plain serialized values, bounds and camera projections computed; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        /// <summary>As in Unity, reading mesh gives this filter its own copy of the shared mesh the first time.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh is null || !m_Mesh) { m_Mesh = new Mesh(); ownsMesh = true; }
                else if (!ownsMesh) { var copy = (Mesh)Instantiate(m_Mesh); copy.name = m_Mesh.name + " Instance"; m_Mesh = copy; ownsMesh = true; }
                return m_Mesh;
            }
            set { m_Mesh = value; ownsMesh = false; }
        }
        [NonSerialized] bool ownsMesh;
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] ShadowCastingMode m_CastShadows = ShadowCastingMode.On;
        [SerializeField] bool m_ReceiveShadows = true;
        [SerializeField] int m_LightmapIndex = -1;
        [SerializeField] Vector4 m_LightmapScaleOffset = new Vector4(1, 1, 0, 0);
        [SerializeField] int m_SortingOrder;
        [SerializeField] int m_SortingLayerID;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] LightProbeUsage m_LightProbeUsage = LightProbeUsage.BlendProbes;
        [SerializeField] ReflectionProbeUsage m_ReflectionProbeUsage = ReflectionProbeUsage.BlendProbes;
        [SerializeField] uint m_RenderingLayerMask = 1;
        [SerializeField] bool m_AllowOcclusionWhenDynamic = true;
        [SerializeField] Transform m_ProbeAnchor;
        [NonSerialized] readonly HashSet<Material> instances = new HashSet<Material>();
        [NonSerialized] MaterialPropertyBlock block;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        /// <summary>
        /// Here a renderer counts as visible whenever it is enabled and its game object is active
        /// in the hierarchy. Unity instead reports whether any camera currently sees the renderer,
        /// so a renderer that is off screen still reads true in this stub.
        /// </summary>
        public bool isVisible => m_Enabled && gameObject != null && gameObject.activeInHierarchy;
        public ShadowCastingMode shadowCastingMode { get => m_CastShadows; set => m_CastShadows = value; }
        public bool receiveShadows { get => m_ReceiveShadows; set => m_ReceiveShadows = value; }
        public int lightmapIndex { get => m_LightmapIndex; set => m_LightmapIndex = value; }
        public Vector4 lightmapScaleOffset { get => m_LightmapScaleOffset; set => m_LightmapScaleOffset = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public int sortingLayerID { get => m_SortingLayerID; set => m_SortingLayerID = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value; }
        public LightProbeUsage lightProbeUsage { get => m_LightProbeUsage; set => m_LightProbeUsage = value; }
        public ReflectionProbeUsage reflectionProbeUsage { get => m_ReflectionProbeUsage; set => m_ReflectionProbeUsage = value; }
        public uint renderingLayerMask { get => m_RenderingLayerMask; set => m_RenderingLayerMask = value; }
        public bool allowOcclusionWhenDynamic { get => m_AllowOcclusionWhenDynamic; set => m_AllowOcclusionWhenDynamic = value; }
        public Transform probeAnchor { get => m_ProbeAnchor; set => m_ProbeAnchor = value; }
        public Matrix4x4 localToWorldMatrix => transform.localToWorldMatrix;
        public Matrix4x4 worldToLocalMatrix => transform.worldToLocalMatrix;

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new[] { value }; else m_Materials[0] = value; }
        }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        public void GetSharedMaterials(List<Material> m) { m.Clear(); m.AddRange(m_Materials); }

        /// <summary>As in Unity, reading material(s) replaces each shared material by this renderer's own copy the first time.</summary>
        public Material material
        {
            get { if (m_Materials.Length == 0) return null; m_Materials[0] = Own(m_Materials[0]); return m_Materials[0]; }
            set => sharedMaterial = value;
        }
        public Material[] materials
        {
            get { for (int i = 0; i < m_Materials.Length; i++) m_Materials[i] = Own(m_Materials[i]); return (Material[])m_Materials.Clone(); }
            set => sharedMaterials = value;
        }
        public void GetMaterials(List<Material> m) { m.Clear(); m.AddRange(materials); }
        Material Own(Material m)
        {
            if (m is null || !m || instances.Contains(m)) return m;
            var copy = new Material(m) { name = m.name + " (Instance)" };
            instances.Add(copy);
            return copy;
        }

        public bool HasPropertyBlock() => block != null && !block.isEmpty;
        public void SetPropertyBlock(MaterialPropertyBlock properties) => block = properties?.Copy();
        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (block == null) return;
            var copy = block.Copy();
            foreach (var f in typeof(MaterialPropertyBlock).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)) f.SetValue(dest, f.GetValue(copy));
        }

        internal virtual Bounds LocalBounds() => new Bounds(Vector3.zero, Vector3.zero);
        /// <summary>The world-space box around the local bounds.</summary>
        public Bounds bounds
        {
            get
            {
                var lb = LocalBounds();
                var m = transform.localToWorldMatrix;
                var c = m.MultiplyPoint3x4(lb.center);
                var e = lb.extents;
                var ext = new Vector3(
                    Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
                    Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
                    Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z);
                return new Bounds(c, ext * 2f);
            }
        }
        public Bounds localBounds => LocalBounds();
    }

    public class MeshRenderer : Renderer
    {
        [SerializeField] Mesh m_AdditionalVertexStreams;
        public Mesh additionalVertexStreams { get => m_AdditionalVertexStreams; set => m_AdditionalVertexStreams = value; }
        /// <summary>
        /// This is always 0 in this stub. Unity gives the index of the first submesh when the mesh
        /// is part of a statically batched combined mesh.
        /// </summary>
        public int subMeshStartIndex => 0;
        internal override Bounds LocalBounds()
        {
            var mf = gameObject != null ? gameObject.GetComponent<MeshFilter>() : null;
            return mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : base.LocalBounds();
        }
    }

    public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] Mesh m_Mesh;
        [SerializeField] Transform[] m_Bones = new Transform[0];
        [SerializeField] Transform m_RootBone;
        [SerializeField] List<float> m_BlendShapeWeights = new List<float>();
        [SerializeField] Bounds m_AABB;
        [SerializeField] bool m_UpdateWhenOffscreen;
        [SerializeField] SkinQuality m_Quality;
        [SerializeField] bool m_SkinnedMotionVectors = true;

        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; if (value != null) m_AABB = value.bounds; } }
        public Transform[] bones { get => (Transform[])m_Bones.Clone(); set => m_Bones = value == null ? new Transform[0] : (Transform[])value.Clone(); }
        public Transform rootBone { get => m_RootBone; set => m_RootBone = value; }
        public bool updateWhenOffscreen { get => m_UpdateWhenOffscreen; set => m_UpdateWhenOffscreen = value; }
        public SkinQuality quality { get => m_Quality; set => m_Quality = value; }
        public bool skinnedMotionVectors { get => m_SkinnedMotionVectors; set => m_SkinnedMotionVectors = value; }
        public new Bounds localBounds { get => m_AABB; set => m_AABB = value; }
        internal override Bounds LocalBounds() => m_AABB;

        public float GetBlendShapeWeight(int index)
        {
            if (m_Mesh == null || index < 0 || index >= m_Mesh.blendShapeCount) return 0f;
            return index < m_BlendShapeWeights.Count ? m_BlendShapeWeights[index] : 0f;
        }
        public void SetBlendShapeWeight(int index, float value)
        {
            if (m_Mesh == null || index < 0 || index >= m_Mesh.blendShapeCount) return;
            while (m_BlendShapeWeights.Count <= index) m_BlendShapeWeights.Add(0f);
            m_BlendShapeWeights[index] = value;
        }

        /// <summary>The current pose as a plain mesh: blend shapes applied by weight, then vertices skinned by the bones, in this renderer's local space.</summary>
        public void BakeMesh(Mesh mesh) => BakeMesh(mesh, false);
        public void BakeMesh(Mesh mesh, bool useScale)
        {
            if (mesh == null) throw new ArgumentNullException(nameof(mesh));
            mesh.Clear();
            if (m_Mesh == null) return;
            var src = m_Mesh;
            var verts = src.vertices; var norms = src.normals;
            for (int s = 0; s < src.blendShapeCount; s++)
            {
                float w = GetBlendShapeWeight(s);
                if (w == 0f || src.GetBlendShapeFrameCount(s) == 0) continue;
                int frames = src.GetBlendShapeFrameCount(s);
                int f = 0;
                while (f < frames - 1 && src.GetBlendShapeFrameWeight(s, f) < w) f++;
                float fw = src.GetBlendShapeFrameWeight(s, f);
                var dv = new Vector3[verts.Length]; var dn = new Vector3[verts.Length];
                src.GetBlendShapeFrameVertices(s, f, dv, dn, null);
                float k = fw == 0f ? 0f : w / fw;
                for (int i = 0; i < verts.Length; i++) { verts[i] += dv[i] * k; if (i < norms.Length) norms[i] += dn[i] * k; }
            }
            var weights = src.boneWeights; var binds = src.bindposes;
            if (weights.Length == verts.Length && m_Bones.Length > 0)
            {
                var toLocal = useScale ? transform.worldToLocalMatrix : Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
                var skin = new Matrix4x4[m_Bones.Length];
                for (int b = 0; b < skin.Length; b++)
                    skin[b] = m_Bones[b] != null && b < binds.Length ? toLocal * m_Bones[b].localToWorldMatrix * binds[b] : Matrix4x4.identity;
                for (int i = 0; i < verts.Length; i++)
                {
                    var bw = weights[i];
                    Vector3 p = Vector3.zero, n = Vector3.zero;
                    void Add(int bi, float wt) { if (wt == 0f || bi < 0 || bi >= skin.Length) return; p += skin[bi].MultiplyPoint3x4(verts[i]) * wt; if (i < norms.Length) n += skin[bi].MultiplyVector(norms[i]) * wt; }
                    Add(bw.boneIndex0, bw.weight0); Add(bw.boneIndex1, bw.weight1); Add(bw.boneIndex2, bw.weight2); Add(bw.boneIndex3, bw.weight3);
                    verts[i] = p; if (i < norms.Length) norms[i] = n.normalized;
                }
            }
            mesh.vertices = verts; mesh.normals = norms; mesh.uv = src.uv; mesh.colors = src.colors; mesh.tangents = src.tangents;
            mesh.subMeshCount = src.subMeshCount;
            for (int i = 0; i < src.subMeshCount; i++) mesh.SetIndices(src.GetIndices(i), src.GetTopology(i), i, false);
            mesh.RecalculateBounds();
        }
    }

    /// <summary>
    /// This class does not override LocalBounds, so bounds is a zero-size box at the transform's
    /// position. Unity sizes a sprite renderer's bounds from its sprite.
    /// </summary>
    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_FlipX, m_FlipY;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public bool flipX { get => m_FlipX; set => m_FlipX = value; }
        public bool flipY { get => m_FlipY; set => m_FlipY = value; }
    }

    /// <summary>
    /// LocalBounds is not overridden here either, so bounds does not grow with the line's positions
    /// or width, as it does in Unity.
    /// </summary>
    public sealed class LineRenderer : Renderer
    {
        [SerializeField] List<Vector3> m_Positions = new List<Vector3>();
        [SerializeField] float m_StartWidth = 1f, m_EndWidth = 1f;
        [SerializeField] Color m_StartColor = Color.white, m_EndColor = Color.white;
        [SerializeField] bool m_UseWorldSpace = true, m_Loop;
        public int positionCount { get => m_Positions.Count; set { while (m_Positions.Count < value) m_Positions.Add(Vector3.zero); if (value >= 0 && m_Positions.Count > value) m_Positions.RemoveRange(value, m_Positions.Count - value); } }
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
        /// <summary>
        /// This replaces the whole position list, so positionCount becomes the array's length.
        /// Unity leaves positionCount unchanged and only fills the existing positions.
        /// </summary>
        public void SetPositions(Vector3[] positions) { m_Positions = positions.ToList(); }
        public int GetPositions(Vector3[] positions) { int n = Math.Min(positions.Length, m_Positions.Count); m_Positions.CopyTo(0, positions, 0, n); return n; }
        public float startWidth { get => m_StartWidth; set => m_StartWidth = value; }
        public float endWidth { get => m_EndWidth; set => m_EndWidth = value; }
        public Color startColor { get => m_StartColor; set => m_StartColor = value; }
        public Color endColor { get => m_EndColor; set => m_EndColor = value; }
        public bool useWorldSpace { get => m_UseWorldSpace; set => m_UseWorldSpace = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
    }

    // ---- Camera ----
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public sealed class Camera : Behaviour
    {
        [SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] Color m_BackGroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        [SerializeField] Rect m_NormalizedViewPortRect = new Rect(0, 0, 1, 1);
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] float m_FarClipPlane = 1000f;
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_Depth;
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] RenderTexture m_TargetTexture;
        [SerializeField] int m_TargetDisplay;
        [SerializeField] bool m_HDR = true;
        [SerializeField] bool m_AllowMSAA = true;
        [SerializeField] bool m_OcclusionCulling = true;
        [NonSerialized] float aspectOverride = -1f;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
        public static Camera current { get; internal set; }
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray();
        public static int allCamerasCount => allCameras.Length;

        public CameraClearFlags clearFlags { get => m_ClearFlags; set => m_ClearFlags = value; }
        public Color backgroundColor { get => m_BackGroundColor; set => m_BackGroundColor = value; }
        public Rect rect { get => m_NormalizedViewPortRect; set => m_NormalizedViewPortRect = value; }
        public float nearClipPlane { get => m_NearClipPlane; set => m_NearClipPlane = value; }
        public float farClipPlane { get => m_FarClipPlane; set => m_FarClipPlane = value; }
        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = Mathf.Clamp(value, 1e-5f, 179f); }
        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float depth { get => m_Depth; set => m_Depth = value; }
        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }
        public int targetDisplay { get => m_TargetDisplay; set => m_TargetDisplay = value; }
        public bool allowHDR { get => m_HDR; set => m_HDR = value; }
        public bool allowMSAA { get => m_AllowMSAA; set => m_AllowMSAA = value; }
        public bool useOcclusionCulling { get => m_OcclusionCulling; set => m_OcclusionCulling = value; }
        public DepthTextureMode depthTextureMode { get; set; }
        public CameraType cameraType { get; set; } = CameraType.Game;
        public int pixelWidth => (int)(FullWidth * m_NormalizedViewPortRect.width);
        public int pixelHeight => (int)(FullHeight * m_NormalizedViewPortRect.height);
        public Rect pixelRect => new Rect(m_NormalizedViewPortRect.x * FullWidth, m_NormalizedViewPortRect.y * FullHeight, pixelWidth, pixelHeight);
        int FullWidth => m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
        int FullHeight => m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
        public float aspect
        {
            get => aspectOverride > 0 ? aspectOverride : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;
            set => aspectOverride = value;
        }
        public void ResetAspect() => aspectOverride = -1f;

        public Matrix4x4 projectionMatrix
        {
            get => m_Orthographic
                ? Matrix4x4.Ortho(-m_OrthographicSize * aspect, m_OrthographicSize * aspect, -m_OrthographicSize, m_OrthographicSize, m_NearClipPlane, m_FarClipPlane)
                : Matrix4x4.Perspective(m_FieldOfView, aspect, m_NearClipPlane, m_FarClipPlane);
        }
        /// <summary>Camera space looks down -z, as in OpenGL.</summary>
        public Matrix4x4 worldToCameraMatrix => Matrix4x4.Scale(new Vector3(1, 1, -1)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float z = position.z, x = 2f * position.x - 1f, y = 2f * position.y - 1f;
            Vector3 local;
            if (m_Orthographic) local = new Vector3(x * m_OrthographicSize * aspect, y * m_OrthographicSize, z);
            else
            {
                float h = Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * z;
                local = new Vector3(x * h * aspect, y * h, z);
            }
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (m_Orthographic) return new Vector3((local.x / (m_OrthographicSize * aspect) + 1f) * 0.5f, (local.y / m_OrthographicSize + 1f) * 0.5f, local.z);
            float h = Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
            if (Mathf.Approximately(h, 0f)) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3((local.x / (h * aspect) + 1f) * 0.5f, (local.y / h + 1f) * 0.5f, local.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(new Vector3((p.x - pixelRect.x) / Math.Max(1, pixelWidth), (p.y - pixelRect.y) / Math.Max(1, pixelHeight), p.z));
        public Vector3 WorldToScreenPoint(Vector3 p) { var v = WorldToViewportPoint(p); return new Vector3(pixelRect.x + v.x * pixelWidth, pixelRect.y + v.y * pixelHeight, v.z); }
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(pixelRect.x + p.x * pixelWidth, pixelRect.y + p.y * pixelHeight, p.z);
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3((p.x - pixelRect.x) / Math.Max(1, pixelWidth), (p.y - pixelRect.y) / Math.Max(1, pixelHeight), p.z);
        public Ray ViewportPointToRay(Vector3 p)
        {
            var near = ViewportToWorldPoint(new Vector3(p.x, p.y, m_NearClipPlane));
            var far = ViewportToWorldPoint(new Vector3(p.x, p.y, m_NearClipPlane + 1f));
            return new Ray(m_Orthographic ? near : transform.position, m_Orthographic ? transform.forward : far - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));

        /// <summary>Nothing is drawn: rendering leaves the target as it was.</summary>
        public void Render() { }
        /// <summary>
        /// The body is empty, so nothing is drawn into the target with the replacement shader,
        /// which Unity would do.
        /// </summary>
        public void RenderWithShader(Shader shader, string replacementTag) { }
        public void CopyFrom(Camera other) { if (other != null) Serialization.CopyFields(other, this); }
    }

    public enum CameraType { Game = 1, SceneView = 2, Preview = 4, VR = 8, Reflection = 16 }

    // ---- Light ----
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3, Rectangle = 3, Disc = 4 }
    public enum LightShadows { None, Hard, Soft }
    public enum LightRenderMode { Auto, ForcePixel, ForceVertex }
    public enum LightmapBakeType { Realtime = 4, Baked = 2, Mixed = 1 }

    public sealed class Light : Behaviour
    {
        [SerializeField] LightType m_Type = LightType.Point;
        [SerializeField] Color m_Color = new Color(1f, 0.95686275f, 0.8392157f, 1f);
        [SerializeField] float m_Intensity = 1f;
        [SerializeField] float m_Range = 10f;
        [SerializeField] float m_SpotAngle = 30f;
        [SerializeField] float m_InnerSpotAngle = 21.80208f;
        [SerializeField] float m_BounceIntensity = 1f;
        [SerializeField] float m_ColorTemperature = 6570f;
        [SerializeField] bool m_UseColorTemperature;
        [SerializeField] LightShadows m_Shadows = LightShadows.None;
        [SerializeField] float m_ShadowStrength = 1f;
        [SerializeField] float m_ShadowBias = 0.05f;
        [SerializeField] float m_ShadowNormalBias = 0.4f;
        [SerializeField] LightRenderMode m_RenderMode;
        [SerializeField] LightmapBakeType m_Lightmapping = LightmapBakeType.Mixed;
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] Texture m_Cookie;
        [SerializeField] float m_CookieSize = 10f;
        [SerializeField] Vector2 m_AreaSize = Vector2.one;

        public LightType type { get => m_Type; set => m_Type = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public float intensity { get => m_Intensity; set => m_Intensity = value; }
        public float range { get => m_Range; set => m_Range = value; }
        public float spotAngle { get => m_SpotAngle; set => m_SpotAngle = value; }
        public float innerSpotAngle { get => m_InnerSpotAngle; set => m_InnerSpotAngle = value; }
        public float bounceIntensity { get => m_BounceIntensity; set => m_BounceIntensity = value; }
        public float colorTemperature { get => m_ColorTemperature; set => m_ColorTemperature = value; }
        public bool useColorTemperature { get => m_UseColorTemperature; set => m_UseColorTemperature = value; }
        public LightShadows shadows { get => m_Shadows; set => m_Shadows = value; }
        public float shadowStrength { get => m_ShadowStrength; set => m_ShadowStrength = value; }
        public float shadowBias { get => m_ShadowBias; set => m_ShadowBias = value; }
        public float shadowNormalBias { get => m_ShadowNormalBias; set => m_ShadowNormalBias = value; }
        public LightRenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
        public LightmapBakeType lightmapBakeType { get => m_Lightmapping; set => m_Lightmapping = value; }
        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
        public Texture cookie { get => m_Cookie; set => m_Cookie = value; }
        public float cookieSize { get => m_CookieSize; set => m_CookieSize = value; }
        public Vector2 areaSize { get => m_AreaSize; set => m_AreaSize = value; }
    }

    // ---- Reflection probes and LOD groups ----
    public sealed class ReflectionProbe : Behaviour
    {
        [SerializeField] ReflectionProbeMode m_Mode = ReflectionProbeMode.Baked;
        [SerializeField] Vector3 m_BoxSize = new Vector3(10, 10, 10);
        [SerializeField] Vector3 m_BoxOffset;
        [SerializeField] float m_Intensity = 1f;
        [SerializeField] int m_Resolution = 128;
        [SerializeField] int m_Importance = 1;
        [SerializeField] bool m_BoxProjection;
        [SerializeField] Texture m_CustomBakedTexture;
        public ReflectionProbeMode mode { get => m_Mode; set => m_Mode = value; }
        public Vector3 size { get => m_BoxSize; set => m_BoxSize = value; }
        public Vector3 center { get => m_BoxOffset; set => m_BoxOffset = value; }
        public float intensity { get => m_Intensity; set => m_Intensity = value; }
        public int resolution { get => m_Resolution; set => m_Resolution = value; }
        public int importance { get => m_Importance; set => m_Importance = value; }
        public bool boxProjection { get => m_BoxProjection; set => m_BoxProjection = value; }
        public Texture customBakedTexture { get => m_CustomBakedTexture; set => m_CustomBakedTexture = value; }
        public Bounds bounds => new Bounds(transform.position + m_BoxOffset, m_BoxSize);
    }
    public enum ReflectionProbeMode { Baked, Realtime, Custom }

    [Serializable]
    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public float fadeTransitionWidth;
        public Renderer[] renderers;
        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers) { this.screenRelativeTransitionHeight = screenRelativeTransitionHeight; fadeTransitionWidth = 0f; this.renderers = renderers; }
    }

    public class LODGroup : Component
    {
        [SerializeField] LOD[] m_LODs = new LOD[0];
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Vector3 m_LocalReferencePoint;
        [SerializeField] float m_Size = 1f;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public int lodCount => m_LODs.Length;
        public Vector3 localReferencePoint { get => m_LocalReferencePoint; set => m_LocalReferencePoint = value; }
        public float size { get => m_Size; set => m_Size = value; }
        public LOD[] GetLODs() => (LOD[])m_LODs.Clone();
        public void SetLODs(LOD[] lods) => m_LODs = lods == null ? new LOD[0] : (LOD[])lods.Clone();
        public void RecalculateBounds()
        {
            var rs = m_LODs.SelectMany(l => l.renderers ?? new Renderer[0]).Where(r => r != null).ToList();
            if (rs.Count == 0) return;
            var b = rs[0].bounds; foreach (var r in rs) b.Encapsulate(r.bounds);
            m_LocalReferencePoint = transform.InverseTransformPoint(b.center);
            m_Size = Mathf.Max(b.size.x, b.size.y, b.size.z);
        }
    }
}
