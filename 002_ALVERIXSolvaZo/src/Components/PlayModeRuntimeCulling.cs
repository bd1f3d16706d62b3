/*
 * While Enable is set, shows or hides each frame the mesh renderers that were enabled at Start. It
 * does this by casting a ray from each corner of a renderer's bounds toward this camera. A
 * renderer is hidden only when every corner's ray hits a non-mesh collider belonging to a
 * Walk-type HEOCollider. Both the targets and the blocking colliders are gathered once in Start,
 * and turning Enable off leaves renderers in whatever state they last had.
 */
using HEOExporter.HEOComponent;
using heliodor;
using System.Linq;
using UnityEngine;

namespace ALVERIX.SolvaZo.Components
{
    [RequireComponent(typeof(Camera))]
    public class PlayModeRuntimeCulling : MonoBehaviour
    {
        public bool Enable = false;

        private Camera _camera;

        private MeshRenderer[] _cullingTargets;
        private Collider[] _colliders;

        public void Start()
        {
            _camera = GetComponent<Camera>();

            // This list is captured only once, so renderers that are disabled at Start, or created
            // later, are never managed.
            _cullingTargets = FindObjectsOfType<MeshRenderer>()
                .Where(renderer => renderer.enabled)
                .ToArray();

            _colliders = FindObjectsOfType<HEOCollider>()
                .Where(collider => collider.colliderType == EHEOColliderType.Walk)
                .Select(collider => collider.GetComponent<Collider>())
                .Where(collider => !(collider is MeshCollider)).ToArray();
        }

        public void Update()
        {
            if (!Enable) return;

            foreach (var target in _cullingTargets)
            {
                target.enabled = IsVisible(target);
            }
        }

        private bool IsVisible(MeshRenderer target)
        {
            var bounds = target.bounds;
            var visible = false;

            for (var i = 0; i < 8; i++)
            {
                var boundVertex = GetBoundVertex(bounds, i);

                var direction = _camera.transform.position - boundVertex;
                var distance = direction.magnitude;
                var ray = new Ray(boundVertex, direction);

                // The ray ends at the camera, so colliders behind the camera are ignored. Contains
                // is a linear search over the occluder array.
                if (Physics.Raycast(ray, out var hit, distance) && hit.collider != null && _colliders.Contains(hit.collider))
                {
                    visible = true;
                    continue;
                }

                // A single unblocked corner is enough to keep the target shown.
                return true;
            }

            // This is reached only when all eight corners are blocked, and visible is true by
            // then, so the method returns false.
            return !visible;
        }

        private static Vector3 GetBoundVertex(Bounds bounds, int index)
        {
            // Bit 0 of the index picks x, bit 1 picks y and bit 2 picks z, so index 5 (binary 101)
            // gives (max.x, min.y, max.z).
            return new Vector3(
                (index & (1 << 0)) == 0 ? bounds.min.x : bounds.max.x,
                (index & (1 << 1)) == 0 ? bounds.min.y : bounds.max.y,
                (index & (1 << 2)) == 0 ? bounds.min.z : bounds.max.z
            );
        }
    }
}
