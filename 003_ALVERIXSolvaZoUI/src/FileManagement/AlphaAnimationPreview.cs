using UnityEngine;

namespace ALVERIX.SolvaZo.FileManagement
{
    /// <summary>
    /// Previews an item's alpha animation in the scene view: the item's material fades out as the
    /// viewing camera (SrcCamera) comes nearer than FadeDistance to it. Its inspector switches
    /// the renderer to a fade-blending copy of the material and calls Update before each scene
    /// view draw.
    /// </summary>
    [ExecuteInEditMode]
    public class AlphaAnimationPreview : MonoBehaviour
    {
        public Camera SrcCamera;
        public float FadeDistance = 1f;

        public void Update()
        {
            if (SrcCamera == null) return;
            var renderer = GetComponent<Renderer>();
            if (renderer == null || renderer.sharedMaterial == null) return;

            var distance = Vector3.Distance(SrcCamera.transform.position, renderer.bounds.ClosestPoint(SrcCamera.transform.position));
            var color = renderer.sharedMaterial.color;
            color.a = FadeDistance > 0f ? Mathf.Clamp01(distance / FadeDistance) : 1f;
            renderer.sharedMaterial.color = color;
        }
    }
}
