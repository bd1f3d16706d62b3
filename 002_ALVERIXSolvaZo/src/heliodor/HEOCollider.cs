using HEOExporter;

namespace heliodor
{
    /// <summary>
    /// Marks a node as a collider of the given type and target, with its physics settings.
    /// </summary>
    public class HEOCollider : HEOComponent
    {
        public EHEOColliderType colliderType = EHEOColliderType.Collider;
        public EHEOColliderTarget colliderTarget = EHEOColliderTarget.All;

        public bool usePhysics = false;
        public bool Fixed = false;
        public bool EnableBody = true;
        public float mass = 1f;
        public float restitution = 0f;
        public bool AllowCrossOver = false;
        public float CrossOverRate = 0f;
        public float ExtrudeSpeed = 0f;
        public EGroundingDetection GroundingDetection = EGroundingDetection.Auto;

        /// <summary>
        /// The grounding detection choices, in the order the inspector lists them.
        /// </summary>
        public enum EGroundingDetection
        {
            Auto,
            Enable,
            Disable,
        }
    }
}
