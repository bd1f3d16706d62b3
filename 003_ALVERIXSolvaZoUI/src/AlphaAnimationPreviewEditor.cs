/*
 * Makes the inspected object render translucent while its inspector is open. Awake swaps the
 * renderer's shared material for an alpha-blended clone, and OnDestroy puts the saved original
 * back and destroys the clone. Outside play mode, before each scene view draws, that view's camera
 * is handed to the preview component and its Update is called.
 */
using UnityEngine;
using UnityEditor;
using ALVERIX.SolvaZo.FileManagement;
using UnityEngine.Rendering;

namespace ALVERIX.SolvaZo.UI
{
	[CustomEditor(typeof(AlphaAnimationPreview))]
	public class AlphaAnimationPreviewEditor : UnityEditor.Editor
	{
		private Material _oldMaterial;
		private Material _cloneMaterial;
		private Renderer _renderer;

		public void Awake()
		{
			if (!Application.isPlaying) {
				SceneView.beforeSceneGui += this.OnBeforeSceneGui;
			}

			var renderer = (target as AlphaAnimationPreview).GetComponent<Renderer>();
			_renderer = renderer;
			_oldMaterial = renderer.sharedMaterial;
			// The clone becomes the shared material below, so these blend settings stay off the
			// original material, which _oldMaterial keeps for restoring.
			_cloneMaterial = Instantiate(renderer.sharedMaterial);
			_cloneMaterial.name = "PreviewMaterial";
			var cloneMat = _cloneMaterial;

			if (cloneMat != null)
			{
				cloneMat.SetFloat("_Mode", 3);
				cloneMat.SetInt("_SrcBlend", (int)BlendMode.SrcAlpha);
				cloneMat.SetInt("_DstBlend", (int)BlendMode.OneMinusSrcAlpha);
				cloneMat.SetInt("_ZWrite", 0);
				cloneMat.DisableKeyword("_ALPHATEST_ON");
				cloneMat.EnableKeyword("_ALPHABLEND_ON");
				cloneMat.DisableKeyword("_ALPHAPREMULTIPLY_ON");
				cloneMat.renderQueue = 3000;
			}
	        renderer.sharedMaterial = _cloneMaterial;
        }

		private void OnBeforeSceneGui(SceneView view)
		{
			if (!target) return;
			(target as AlphaAnimationPreview).SrcCamera = view.camera;
			(target as AlphaAnimationPreview).Update();
		}

		public void OnDestroy()
		{
			SceneView.beforeSceneGui -= this.OnBeforeSceneGui;
			if (_cloneMaterial != null)
			{
				_renderer.sharedMaterial = _oldMaterial;
				DestroyImmediate(_cloneMaterial);
			}
		}
	}
}
