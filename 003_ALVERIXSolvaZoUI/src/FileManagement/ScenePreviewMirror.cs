using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ALVERIX.SolvaZo.FileManagement
{
    /// <summary>
    /// Scene-view previews of mirrors: for each mirror a hidden, unsaved camera under it that
    /// looks at the scene as the scene camera reflected in the mirror's plane (through the mirror's
    /// position, facing its up axis). UpdatePreviews keeps them following the scene camera.
    /// </summary>
    public class ScenePreviewMirror
    {
        private readonly Dictionary<Object, Camera> _previews = new Dictionary<Object, Camera>();

        public void CreatePreview(Camera sourceCamera, Object target)
        {
            var mirror = target as Component;
            if (mirror == null || _previews.ContainsKey(target)) return;

            var previewObject = new GameObject("ScenePreviewMirror");
            previewObject.hideFlags = HideFlags.HideAndDontSave;
            previewObject.transform.SetParent(mirror.transform, false);
            var camera = previewObject.AddComponent<Camera>();
            _previews[target] = camera;
            Reflect(sourceCamera, mirror.transform, camera);
        }

        public void CreatePreview(Camera sourceCamera, Object[] targets)
        {
            foreach (var target in targets)
            {
                CreatePreview(sourceCamera, target);
            }
        }

        public void DestroyPreview(Object[] targets)
        {
            foreach (var target in targets)
            {
                if (!_previews.TryGetValue(target, out var camera)) continue;
                if (camera != null) Object.DestroyImmediate(camera.gameObject);
                _previews.Remove(target);
            }
        }

        public void UpdatePreviews(Camera sourceCamera)
        {
            // Previews whose mirror or camera was destroyed meanwhile are dropped.
            foreach (var target in _previews.Keys.ToList())
            {
                var camera = _previews[target];
                if (target == null || camera == null)
                {
                    _previews.Remove(target);
                    continue;
                }
                Reflect(sourceCamera, ((Component)target).transform, camera);
            }
        }

        private static void Reflect(Camera sourceCamera, Transform mirror, Camera camera)
        {
            if (sourceCamera == null) return;
            var normal = mirror.up;
            var source = sourceCamera.transform;
            var distance = Vector3.Dot(source.position - mirror.position, normal);
            camera.transform.position = source.position - 2f * distance * normal;
            camera.transform.rotation = Quaternion.LookRotation(Vector3.Reflect(source.forward, normal), Vector3.Reflect(source.up, normal));
        }
    }
}
