/*
 * Hides MeshRenderers that designated occluders cover from the camera. Start caches the renderers
 * that are enabled at that moment and the non-mesh colliders of visibility-type HEOColliders. Each
 * frame, when Enable is set, IsVisible casts a ray from each of the 8 corners of a renderer's
 * bounds toward the camera. The renderer stays enabled if any one of those rays is not stopped by
 * a cached occluder.
 */
using System;
using UnityEngine;
using System.Linq;
using heliodor;
using HEOExporter;
using Object = UnityEngine.Object;

namespace ALVERIX.SolvaZo.Components
{
    [RequireComponent(typeof(Camera))]
    public class PlayModeRuntingCulling : MonoBehaviour
    {
        public bool Enable;
        
        private Camera _camera;
        private MeshRenderer[] _cullingTargets;
        private Collider[] _colliders;

        public void Start()
        {
            _camera = GetComponent<Camera>();
            // Only renderers enabled at Start are tracked; ones disabled then are never switched
            // on by this component.
            _cullingTargets = FindObjectsOfType<MeshRenderer>().Where(renderer => renderer.enabled).ToArray();
            _colliders = FindObjectsOfType<HEOCollider>()
                .Where(collider => collider.colliderType == HEOComponent.EHEOColliderType.VisibilityCollider)
                .Select(collider => collider.GetComponent<Collider>())
                .Where(collider => collider is not MeshCollider)
                .ToArray();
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
            bool occluded = false;
            for (var index = 0; index < 8; index++)
            {
                var boundVertex = GetBoundVertex(bounds, index);
                var directionToTarget = _camera.transform.position - boundVertex;
                var ray = new Ray(boundVertex, directionToTarget);
                // Ray length equals the distance to the camera, so hits beyond the camera are
                // ignored. Only the nearest hit is checked, and a hit on any non-occluder collider
                // makes this corner count as visible.
                if (Physics.Raycast(ray, out var hitInfo, directionToTarget.magnitude) &&
                    hitInfo.collider != null && _colliders.Contains(hitInfo.collider))
                {
                    occluded = true;
                }
                else
                {
                    // One clear corner is enough to keep the renderer shown.
                    return true;
                }
            }
            // Reached only after all 8 corners were blocked, which leaves occluded true, so the
            // result is false.
            return occluded == false;
        }
        
        static Vector3 GetBoundVertex(Bounds bounds, int index)
        {
            // Bits 0, 1 and 2 of index choose min or max for x, y and z. For example, index 5
            // (binary 101) gives (max.x, min.y, max.z).
            return new Vector3(
                (index & 1) == 0 ? bounds.min.x : bounds.max.x,
                (index & 2) == 0 ? bounds.min.y : bounds.max.y,
                (index & 4) == 0 ? bounds.min.z : bounds.max.z
            );
        }
    }
}
