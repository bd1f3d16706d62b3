// Stand-in for Unity's physics components: colliders with real shapes, ray casts against the colliders in the open scene,
// a CharacterController that moves its transform and stands on what is under it, and a Rigidbody that holds its state (no simulation).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum PhysicMaterialCombine { Average = 0, Minimum = 2, Multiply = 1, Maximum = 3 }
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

    public class PhysicMaterial : Object
    {
        [SerializeField] float m_DynamicFriction = 0.6f, m_StaticFriction = 0.6f, m_Bounciness;
        [SerializeField] PhysicMaterialCombine m_FrictionCombine, m_BounceCombine;
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
        public float dynamicFriction { get => m_DynamicFriction; set => m_DynamicFriction = value; }
        public float staticFriction { get => m_StaticFriction; set => m_StaticFriction = value; }
        public float bounciness { get => m_Bounciness; set => m_Bounciness = value; }
        public PhysicMaterialCombine frictionCombine { get => m_FrictionCombine; set => m_FrictionCombine = value; }
        public PhysicMaterialCombine bounceCombine { get => m_BounceCombine; set => m_BounceCombine = value; }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point, m_Normal;
        internal float m_Distance;
        internal int m_FaceID;
        public Vector3 point { get => m_Point; set => m_Point = value; }
        public Vector3 normal { get => m_Normal; set => m_Normal = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }
        public Collider collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public int triangleIndex => m_FaceID;
        /// <summary>
        /// Always zero here. Unity returns the interpolated UV of the hit point for hits on a
        /// MeshCollider.
        /// </summary>
        public Vector2 textureCoord => Vector2.zero;
        /// <summary>
        /// No cast in this stub ever fills this in. Unity sets it for hits on a MeshCollider
        /// triangle.
        /// </summary>
        public Vector3 barycentricCoordinate { get; set; }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        [SerializeField] PhysicMaterial m_Material;
        [SerializeField] float m_ContactOffset = 0.01f;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public float contactOffset { get => m_ContactOffset; set => m_ContactOffset = value; }
        public PhysicMaterial sharedMaterial { get => m_Material; set => m_Material = value; }
        /// <summary>As in Unity, reading material gives this collider its own copy of the shared one.</summary>
        public PhysicMaterial material
        {
            get
            {
                if (m_Material is null || !m_Material) { m_Material = new PhysicMaterial("Default (Instance)"); ownsMaterial = true; }
                else if (!ownsMaterial) { var copy = (PhysicMaterial)Instantiate(m_Material); copy.name = m_Material.name + " (Instance)"; m_Material = copy; ownsMaterial = true; }
                return m_Material;
            }
            set { m_Material = value; ownsMaterial = false; }
        }
        [NonSerialized] bool ownsMaterial;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal virtual Bounds LocalBounds() => new Bounds(Vector3.zero, Vector3.zero);
        /// <summary>The world-space box around the collider.</summary>
        public Bounds bounds
        {
            get
            {
                var lb = LocalBounds();
                var m = transform.localToWorldMatrix;
                var e = lb.extents;
                var ext = new Vector3(
                    Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
                    Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
                    Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z);
                return new Bounds(m.MultiplyPoint3x4(lb.center), ext * 2f);
            }
        }

        /// <summary>Ray against this collider's shape, in world space.</summary>
        internal virtual bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            if (!bounds.IntersectRay(ray, out var d) || d > maxDistance) return false;
            hit.m_Distance = d; hit.m_Point = ray.GetPoint(d); hit.m_Normal = -ray.direction; hit.m_Collider = this;
            return true;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            return m_Enabled && gameObject.activeInHierarchy && Intersect(ray, maxDistance, out hitInfo);
        }
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
        /// <summary>
        /// This returns the nearest point on the world bounding box. Unity returns the nearest
        /// point on the collider's actual shape, so results differ for spheres, capsules, rotated
        /// boxes and meshes.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);

        // ---- helpers shared by the shapes ----
        internal static bool RayBox(Ray local, Vector3 center, Vector3 size, out float t, out Vector3 normal)
        {
            t = 0; normal = Vector3.zero;
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axisMin = 0; float signMin = 0;
            for (int i = 0; i < 3; i++)
            {
                float o = local.origin[i], d = local.direction[i];
                if (Mathf.Abs(d) < 1e-9f) { if (o < min[i] || o > max[i]) return false; continue; }
                float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
                float s = -1f;
                if (t1 > t2) { var tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
                if (t1 > tmin) { tmin = t1; axisMin = i; signMin = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (tmax < 0) return false;
            // A ray that starts inside the box reports a hit at distance 0. Unity's raycasts do
            // not detect a collider whose inside holds the ray origin.
            if (tmin < 0) { t = 0; normal = -local.direction; return true; } // origin inside
            t = tmin; normal = Vector3.zero; normal[axisMin] = signMin;
            return true;
        }
        internal static bool RaySphere(Ray ray, Vector3 c, float r, out float t)
        {
            t = 0;
            var oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction), cc = Vector3.Dot(oc, oc) - r * r;
            // An origin inside the sphere counts as a hit at distance 0, which also affects
            // capsule ends. Unity skips colliders that contain the ray origin.
            if (cc <= 0) return true;
            float disc = b * b - cc;
            if (disc < 0 || b > 0) return false;
            t = -b - Mathf.Sqrt(disc);
            return t >= 0;
        }
        /// <summary>Casts a world ray into local space, finds the hit there, and turns it back into world space.</summary>
        internal bool IntersectLocal(Ray ray, float maxDistance, Func<Ray, (bool hit, float t, Vector3 n)> test, out RaycastHit hit)
        {
            hit = default;
            var w2l = transform.worldToLocalMatrix;
            var lo = w2l.MultiplyPoint3x4(ray.origin);
            var ld = w2l.MultiplyVector(ray.direction);
            if (ld.sqrMagnitude < 1e-18f) return false;
            var r = test(new Ray(lo, ld));
            if (!r.hit) return false;
            var lp = lo + ld.normalized * r.t;
            var wp = transform.TransformPoint(lp);
            float d = Vector3.Dot(wp - ray.origin, ray.direction);
            if (d > maxDistance || d < 0) return false;
            hit.m_Point = wp; hit.m_Distance = d; hit.m_Collider = this;
            hit.m_Normal = transform.worldToLocalMatrix.transpose.MultiplyVector(r.n).normalized;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Size = Vector3.one;
        [SerializeField] Vector3 m_Center;
        public Vector3 size { get => m_Size; set => m_Size = value; }
        public Vector3 center { get => m_Center; set => m_Center = value; }
        internal override Bounds LocalBounds() => new Bounds(m_Center, m_Size);
        internal override bool Intersect(Ray ray, float maxDistance, out RaycastHit hit) =>
            IntersectLocal(ray, maxDistance, r => RayBox(r, m_Center, m_Size, out var t, out var n) ? (true, t, n) : (false, 0f, Vector3.zero), out hit);
        void Reset() { var b = ShapeBounds(this); if (b.HasValue) { m_Center = b.Value.center; m_Size = b.Value.size; } }
        internal static Bounds? ShapeBounds(Component c)
        {
            var mf = c.GetComponent<MeshFilter>();
            if (mf != null && mf.sharedMesh != null) return mf.sharedMesh.bounds;
            var smr = c.GetComponent<SkinnedMeshRenderer>();
            if (smr != null && smr.sharedMesh != null) return smr.sharedMesh.bounds;
            return null;
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] Vector3 m_Center;
        public float radius { get => m_Radius; set => m_Radius = value; }
        public Vector3 center { get => m_Center; set => m_Center = value; }
        internal override Bounds LocalBounds() => new Bounds(m_Center, Vector3.one * (2 * m_Radius));
        float WorldRadius { get { var s = transform.lossyScale; return m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }
        internal override bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            var c = transform.TransformPoint(m_Center);
            if (!RaySphere(ray, c, WorldRadius, out var t) || t > maxDistance) return false;
            hit.m_Distance = t; hit.m_Point = ray.GetPoint(t); hit.m_Collider = this;
            hit.m_Normal = t == 0 ? -ray.direction : (hit.m_Point - c).normalized;
            return true;
        }
        void Reset() { var b = BoxCollider.ShapeBounds(this); if (b.HasValue) { m_Center = b.Value.center; m_Radius = Mathf.Max(b.Value.extents.x, b.Value.extents.y, b.Value.extents.z); } }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;
        [SerializeField] int m_Direction = 1;
        [SerializeField] Vector3 m_Center;
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }
        public int direction { get => m_Direction; set => m_Direction = value; }
        public Vector3 center { get => m_Center; set => m_Center = value; }
        internal override Bounds LocalBounds()
        {
            var size = Vector3.one * (2 * m_Radius);
            size[m_Direction] = Mathf.Max(m_Height, 2 * m_Radius);
            return new Bounds(m_Center, size);
        }
        internal override bool Intersect(Ray ray, float maxDistance, out RaycastHit hit) =>
            RayCapsule(this, ray, maxDistance, transform.TransformPoint(m_Center), transform.rotation * AxisOf(m_Direction), m_Radius, m_Height, out hit);
        internal static Vector3 AxisOf(int d) => d == 0 ? Vector3.right : d == 2 ? Vector3.forward : Vector3.up;

        internal static bool RayCapsule(Collider owner, Ray ray, float maxDistance, Vector3 centre, Vector3 axis, float radius, float height, out RaycastHit hit)
        {
            hit = default;
            var s = owner.transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            float half = Mathf.Max(0f, height * 0.5f * Mathf.Abs(Vector3.Dot(s, new Vector3(Mathf.Abs(axis.x), Mathf.Abs(axis.y), Mathf.Abs(axis.z)).normalized)) - r);
            Vector3 a = centre - axis * half, b = centre + axis * half;
            float best = float.PositiveInfinity; Vector3 bestN = Vector3.zero;
            // the side
            var d = ray.direction; var m = ray.origin - a;
            float dd = Vector3.Dot(d, axis), md = Vector3.Dot(m, axis);
            Vector3 dp = d - axis * dd, mp = m - axis * md;
            float qa = Vector3.Dot(dp, dp), qb = 2 * Vector3.Dot(dp, mp), qc = Vector3.Dot(mp, mp) - r * r;
            if (qa > 1e-12f)
            {
                float disc = qb * qb - 4 * qa * qc;
                if (disc >= 0)
                {
                    float t = (-qb - Mathf.Sqrt(disc)) / (2 * qa);
                    if (t >= 0)
                    {
                        float along = md + t * dd;
                        if (along >= 0 && along <= 2 * half) { best = t; var p = ray.GetPoint(t); bestN = (p - (a + axis * along)).normalized; }
                    }
                }
            }
            foreach (var c in new[] { a, b })
                if (RaySphere(ray, c, r, out var ts) && ts < best) { best = ts; bestN = ts == 0 ? -ray.direction : (ray.GetPoint(ts) - c).normalized; }
            if (float.IsPositiveInfinity(best) || best > maxDistance) return false;
            hit.m_Distance = best; hit.m_Point = ray.GetPoint(best); hit.m_Normal = bestN; hit.m_Collider = owner;
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] Mesh m_Mesh;
        [SerializeField] bool m_Convex;
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        public bool convex { get => m_Convex; set => m_Convex = value; }
        internal override Bounds LocalBounds() => m_Mesh != null ? m_Mesh.bounds : base.LocalBounds();
        void Reset() { var mf = GetComponent<MeshFilter>(); if (mf != null) m_Mesh = mf.sharedMesh; }

        internal override bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            if (m_Mesh == null) return false;
            // A convex mesh is tested against its world bounding box, with the reversed ray
            // direction as normal. Unity tests the convex hull and returns its surface normal.
            if (m_Convex) return base.Intersect(ray, maxDistance, out hit);
            var l2w = transform.localToWorldMatrix;
            var v = m_Mesh.vertices.Select(p => l2w.MultiplyPoint3x4(p)).ToArray();
            var tris = m_Mesh.triangles;
            float best = maxDistance; int bestTri = -1; Vector3 bestN = Vector3.zero;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 p0 = v[tris[i]], p1 = v[tris[i + 1]], p2 = v[tris[i + 2]];
                Vector3 e1 = p1 - p0, e2 = p2 - p0, pv = Vector3.Cross(ray.direction, e2);
                float det = Vector3.Dot(e1, pv);
                // Back faces are always skipped, because Physics.queriesHitBackfaces is never read
                // in this stub. Unity hits them when that setting is on.
                if (det < 1e-9f) continue; // back faces are not hit, as in Unity
                var tv = ray.origin - p0;
                float u = Vector3.Dot(tv, pv) / det; if (u < 0 || u > 1) continue;
                var qv = Vector3.Cross(tv, e1);
                float w = Vector3.Dot(ray.direction, qv) / det; if (w < 0 || u + w > 1) continue;
                float t = Vector3.Dot(e2, qv) / det;
                if (t >= 0 && t <= best) { best = t; bestTri = i / 3; bestN = Vector3.Cross(e1, e2).normalized; }
            }
            if (bestTri < 0) return false;
            hit.m_Distance = best; hit.m_Point = ray.GetPoint(best); hit.m_Normal = bestN; hit.m_Collider = this; hit.m_FaceID = bestTri;
            return true;
        }
    }

    /// <summary>A capsule that moves its transform: it stands on the colliders below it and keeps the velocity of its last move.</summary>
    public class CharacterController : Collider
    {
        [SerializeField] float m_Height = 2f;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_SlopeLimit = 45f;
        [SerializeField] float m_StepOffset = 0.3f;
        [SerializeField] float m_SkinWidth = 0.08f;
        [SerializeField] float m_MinMoveDistance = 0.001f;
        [NonSerialized] bool grounded;
        [NonSerialized] Vector3 lastVelocity;
        [NonSerialized] CollisionFlags flags;

        public float height { get => m_Height; set => m_Height = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float slopeLimit { get => m_SlopeLimit; set => m_SlopeLimit = value; }
        public float stepOffset { get => m_StepOffset; set => m_StepOffset = value; }
        public float skinWidth { get => m_SkinWidth; set => m_SkinWidth = value; }
        public float minMoveDistance { get => m_MinMoveDistance; set => m_MinMoveDistance = value; }
        public bool isGrounded => grounded;
        public Vector3 velocity => lastVelocity;
        public CollisionFlags collisionFlags => flags;
        public bool detectCollisions { get; set; } = true;
        public bool enableOverlapRecovery { get; set; } = true;

        internal override Bounds LocalBounds() => new Bounds(m_Center, new Vector3(2 * m_Radius, Mathf.Max(m_Height, 2 * m_Radius), 2 * m_Radius));
        internal override bool Intersect(Ray ray, float maxDistance, out RaycastHit hit) =>
            CapsuleCollider.RayCapsule(this, ray, maxDistance, transform.TransformPoint(m_Center), transform.rotation * Vector3.up, m_Radius, m_Height, out hit);

        float HalfHeight => Mathf.Max(m_Height, 2 * m_Radius) * 0.5f * Mathf.Abs(transform.lossyScale.y);

        public CollisionFlags Move(Vector3 motion)
        {
            flags = CollisionFlags.None;
            var start = transform.position;
            // A move too short to make touches nothing, so it is not grounded either.
            if (motion.magnitude < m_MinMoveDistance) { lastVelocity = Vector3.zero; grounded = false; return flags; }
            // Only the ground below and the ceiling above are probed. Horizontal motion passes
            // through walls and CollisionFlags.Sides is never set, whereas Unity's Move slides
            // along colliders and reports Sides.
            var target = start + motion;
            // Ground: look down from step height above the new foot position; the capsule rests skinWidth above what it stands on.
            var footOffset = transform.TransformVector(m_Center) - Vector3.up * HalfHeight;
            var foot = target + footOffset;
            float lift = m_StepOffset + Mathf.Max(0f, -motion.y);
            grounded = false;
            if (motion.y <= 0f && Physics.RaycastExcept(this, new Ray(foot + Vector3.up * lift, Vector3.down), lift + 2f * m_SkinWidth, out var ground, Physics.DefaultRaycastLayers)
                && Vector3.Angle(ground.normal, Vector3.up) <= m_SlopeLimit + 0.01f && foot.y <= ground.point.y + 2f * m_SkinWidth)
            {
                target.y = ground.point.y + m_SkinWidth - footOffset.y;
                grounded = true;
                flags |= CollisionFlags.Below;
            }
            // Head: stop at a ceiling when moving up.
            if (motion.y > 0f && Physics.RaycastExcept(this, new Ray(start + transform.TransformVector(m_Center) + Vector3.up * HalfHeight, Vector3.up), motion.y, out var ceiling, Physics.DefaultRaycastLayers))
            {
                target.y = start.y + ceiling.distance;
                flags |= CollisionFlags.Above;
            }
            var before = bounds;
            transform.position = target;
            lastVelocity = Time.deltaTime > 0 ? (target - start) / Time.deltaTime : Vector3.zero;
            // Only trigger enter and exit are sent. Unity also sends OnTriggerStay and, for solid
            // contacts during Move, OnControllerColliderHit, and neither is ever sent here.
            Triggers(before);
            return flags;
        }

        /// <summary>Trigger colliders the capsule's sweep touches get OnTriggerEnter (and those it has left OnTriggerExit), on both sides.</summary>
        void Triggers(Bounds before)
        {
            var swept = bounds;
            swept.Encapsulate(before);
            var now = Object.FindObjectsOfType<Collider>().Where(c => c != this && c.enabled && c.isTrigger && c.bounds.Intersects(swept)).ToList();
            foreach (var c in now.Where(c => !inside.Contains(c)).ToList()) { inside.Add(c); Message(c, "OnTriggerEnter"); }
            foreach (var c in inside.Where(c => !now.Contains(c)).ToList()) { inside.Remove(c); if (c) Message(c, "OnTriggerExit"); }
        }
        void Message(Collider trigger, string method)
        {
            foreach (var b in trigger.GetComponents<MonoBehaviour>()) Behaviour.Call(b, method, this);
            foreach (var b in GetComponents<MonoBehaviour>()) Behaviour.Call(b, method, trigger);
        }
        [NonSerialized] readonly HashSet<Collider> inside = new HashSet<Collider>();

        public bool SimpleMove(Vector3 speed)
        {
            var v = new Vector3(speed.x, 0f, speed.z);
            fallSpeed = grounded ? 0f : fallSpeed + Physics.gravity.y * Time.deltaTime;
            Move((v + Vector3.up * fallSpeed) * Time.deltaTime);
            if (grounded) fallSpeed = 0f;
            return grounded;
        }
        [NonSerialized] float fallSpeed;
    }

    /// <summary>Holds a body's physical state; forces change its velocity, no simulation moves it.</summary>
    public class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1f;
        [SerializeField] float m_Drag;
        [SerializeField] float m_AngularDrag = 0.05f;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] RigidbodyInterpolation m_Interpolate;
        [SerializeField] RigidbodyConstraints m_Constraints;
        [SerializeField] CollisionDetectionMode m_CollisionDetection;
        [NonSerialized] Vector3 v, w;
        [NonSerialized] bool sleeping;

        public float mass { get => m_Mass; set => m_Mass = Mathf.Max(1e-7f, value); }
        public float drag { get => m_Drag; set => m_Drag = value; }
        public float angularDrag { get => m_AngularDrag; set => m_AngularDrag = value; }
        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public RigidbodyInterpolation interpolation { get => m_Interpolate; set => m_Interpolate = value; }
        public RigidbodyConstraints constraints { get => m_Constraints; set => m_Constraints = value; }
        public CollisionDetectionMode collisionDetectionMode { get => m_CollisionDetection; set => m_CollisionDetection = value; }
        public Vector3 velocity { get => v; set { v = value; sleeping = false; } }
        public Vector3 angularVelocity { get => w; set { w = value; sleeping = false; } }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public Vector3 centerOfMass { get; set; }
        public bool detectCollisions { get; set; } = true;
        public float maxAngularVelocity { get; set; } = 7f;

        /// <summary>
        /// The position is set at once. Unity applies MovePosition during the next physics step,
        /// and for interpolated kinematic bodies it moves them smoothly.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion r) => transform.rotation = r;
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (m_IsKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / m_Mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / m_Mass; break;
                default: velocity += force; break;
            }
        }
        public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z));
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: angularVelocity += torque / m_Mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: angularVelocity += torque * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: angularVelocity += torque / m_Mass; break;
                default: angularVelocity += torque; break;
            }
        }
        public bool IsSleeping() => sleeping;
        public void Sleep() { sleeping = true; v = Vector3.zero; w = Vector3.zero; }
        public void WakeUp() => sleeping = false;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesHitBackfaces { get; set; }
        public static bool autoSimulation { get; set; } = true;
        public static float bounceThreshold { get; set; } = 2f;
        public static float defaultContactOffset { get; set; } = 0.01f;

        static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (triggers || !c.isTrigger) && ((1 << c.gameObject.layer) & layerMask) != 0);
        }

        static RaycastHit[] Cast(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction q, Collider except = null)
        {
            var hits = new List<RaycastHit>();
            if (ray.direction == Vector3.zero) return new RaycastHit[0];
            foreach (var c in Candidates(layerMask, q))
                if (c != except && c.Intersect(ray, maxDistance, out var h)) hits.Add(h);
            return hits.OrderBy(h => h.distance).ToArray();
        }
        internal static bool RaycastExcept(Collider self, Ray ray, float maxDistance, out RaycastHit hit, int layerMask)
        {
            var all = Cast(ray, maxDistance, layerMask, QueryTriggerInteraction.Ignore, self);
            hit = all.FirstOrDefault();
            return all.Length > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var all = Cast(ray, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = all.FirstOrDefault();
            return all.Length > 0;
        }
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Raycast(ray, out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Raycast(new Ray(origin, direction), out _, maxDistance, layerMask, queryTriggerInteraction);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(ray, maxDistance, layerMask, queryTriggerInteraction);
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) =>
            Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers) => Linecast(start, end, out _, layerMask);

        /// <summary>The colliders whose bounds come within radius of position.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Candidates(layerMask, queryTriggerInteraction).Where(c => c.bounds.SqrDistance(position) <= radius * radius).ToArray();
        /// <summary>
        /// Like OverlapSphere, this tests world bounding boxes only, so it can report overlap where
        /// Unity, which tests the real shapes, reports none.
        /// </summary>
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;
        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true) { }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { }
        public static void SyncTransforms() { }
        /// <summary>
        /// Does nothing, so stepping physics never moves bodies or applies gravity. Unity advances
        /// the whole simulation by the given step.
        /// </summary>
        public static void Simulate(float step) { }
    }
}
