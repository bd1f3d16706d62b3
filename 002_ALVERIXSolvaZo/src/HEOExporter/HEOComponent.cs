using UnityEngine;

namespace HEOExporter
{
    /// <summary>
    /// Base of the components the HEO exporter reads from a model's nodes (heliodor.HEOCollider),
    /// with the kinds they share, so HEOCollider.EHEOColliderType and
    /// HEOComponent.EHEOColliderType are one type.
    /// </summary>
    public abstract class HEOComponent : MonoBehaviour
    {
        /// <summary>
        /// What a collider node does; the first five are the inspector's choices in this order.
        /// VisibilityCollider is the occlusion volume under its culling name.
        /// </summary>
        public enum EHEOColliderType
        {
            Collider,
            Clickable,
            Area,
            Occlusion,
            InView,
            VisibilityCollider = Occlusion,
        }

        /// <summary>
        /// What a collider node acts on; -1 is every target.
        /// </summary>
        public enum EHEOColliderTarget
        {
            All = -1,
            Player = 0,
            Avatar = 1,
        }

        /// <summary>
        /// Which LOD level of a node is exported: one of LOD0 to LOD7, all of them, or none.
        /// </summary>
        public enum LODLevel
        {
            LOD0,
            LOD1,
            LOD2,
            LOD3,
            LOD4,
            LOD5,
            LOD6,
            LOD7,
            ALL,
            NONE,
        }

        /// <summary>
        /// A component whose node uses a custom (HCSL) shader; the exporter stores its
        /// InternalDataStorage with the node.
        /// </summary>
        public interface IHEOCustomShaderComponent
        {
            HEO.CHEOInternalDataStorage InternalDataStorage { get; set; }
        }
    }
}
