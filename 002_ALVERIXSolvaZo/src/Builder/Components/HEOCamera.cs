/*
 * Camera item component that mirrors its object's transform into a Camera data object and draws an
 * editor preview. Update and SetLatestInfo copy position and Euler angles into the pos and rotate
 * arrays; SetLatestInfo also sets the name and HEOProperty pairs. When the object is selected, the
 * first child's UnityEngine.Camera gets wire frustum lines and a 256x144 render shown in the
 * lower-right corner of the scene view. That render goes to a single RenderTexture, which
 * OnDestroy releases.
 */
using System.Collections.Generic;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;
using UnityEngine.Scripting.APIUpdating;

namespace ALVERIX.SolvaZo.Builder.Components
{
    [MovedFromAttribute(false, "ALVERIX.SolvaZo.Builder.Components", "ALVERIX.SolvaZo.Builder.Components")]
    [AddComponentMenu("VKC Item/VKC Item Camera")]
    [System.Serializable]
    public class HEOCamera : MonoBehaviour, IItem
    {
        [HideInInspector, SerializeField]
        private Camera _camera;
        [HideInInspector, SerializeField]
        private bool _isAdvancedFoldout;
        [HideInInspector]
        [JsonableProperty]
        public Camera Camera
        {
            get => _camera;
            set => _camera = value;
        }

        [HideInInspector, SerializeField]
        private int _Priority = 0;

        #region interface IItem の実装
        public int Priority
        {
            get => _Priority;
            // Negative priorities become 0; for example, -5 is stored as 0.
            set => _Priority = value < 0 ? 0 : value;
        }
        [HideInInspector]
        public bool isAdvancedFoldout
        {
            get => _isAdvancedFoldout;
            set => _isAdvancedFoldout = value;
        }
        #endregion

        public void Update()
        {
            //Cameraを編集した時に強制的に実行(transform Changed Call だとmemberにアクセスできなかった)
            this.Camera.pos[0] = this.transform.position.x;
            this.Camera.pos[1] = this.transform.position.y;
            this.Camera.pos[2] = this.transform.position.z;
            this.Camera.rotate[0] = this.transform.eulerAngles.x;
            this.Camera.rotate[1] = this.transform.eulerAngles.y;
            this.Camera.rotate[2] = this.transform.eulerAngles.z;
        }

        #region interface IItem の実装
        public void SetLatestInfo(bool isUpload)
        {
            this.Camera.name = this.gameObject.name;
            this.Camera.pos[0] = this.transform.position.x;
            this.Camera.pos[1] = this.transform.position.y;
            this.Camera.pos[2] = this.transform.position.z;
            this.Camera.rotate[0] = this.transform.eulerAngles.x;
            this.Camera.rotate[1] = this.transform.eulerAngles.y;
            this.Camera.rotate[2] = this.transform.eulerAngles.z;
            // Properties are rebuilt only when a HEOProperty is present; otherwise the earlier
            // entries stay.
            if (gameObject.TryGetComponent<HEOProperty>(out HEOProperty prop))
            {
                this.Camera.properties.Clear();
                foreach (var item in prop.properties)
                {
                    this.Camera.properties.Add(new Dictionary<string, string>() { { item.Key, item.Value } });
                }
            }
        }

        public List<string> GetComponentsInModel()
        {
            return _camera.components;
        }
        #endregion

        void Reset()
        {
            //コンポーネントがついた瞬間にログインしてなかったら除去 
            if (!LoginManager.getLogin())
            {
                DestroyImmediate(this);
            }
        }

        /// <summary>
        /// The preview is 256 wide. Its height is 256 * 9 / 16 = 144, which gives a 16:9 image, and
        /// a 20-pixel title row sits above it.
        /// </summary>
        private static readonly float s_cameraWidth = 256;
        private static readonly float s_cameraHeight = s_cameraWidth * 9 / 16;
        private static readonly float s_labelHeight = 20;

        public void OnDrawGizmosSelected() //Sceneピック時のみ
        {
            DrawSubCameraPreview();
        }

        public void OnDrawGizmos()
        {
            GizmosHelper.DrawGizmosIcon(this, Priority);
        }

        /// <summary>
        /// SubCameraの見えているものをシーンエディター上に描画する
        /// </summary>
        private void DrawSubCameraPreview()
        {
            var sceneView = SceneView.currentDrawingSceneView;
            // Draws nothing outside scene-view rendering or when the object has no children.
            if (sceneView == null) return;
            if (transform.childCount == 0) return; //子Cameraがない場合は描画しない

            // Only the first child is checked for a camera; cameras on later children are ignored.
            var child = transform.GetChild(0);
            if (!child.TryGetComponent(out UnityEngine.Camera cam)) return; //コンポーネントがない場合は描画しない

            DrawCameraGizmos(cam);

            // The box is the preview plus a two-spacing margin, and its height also includes the
            // label. It is placed 20 pixels from the right edge and 10 from the bottom of the
            // scene view.
            float boxWidth = s_cameraWidth + EditorGUIUtility.standardVerticalSpacing * 2;
            float boxHeight = s_cameraHeight + s_labelHeight + EditorGUIUtility.standardVerticalSpacing * 2;
            Rect boxRect = new Rect(
                sceneView.position.width - boxWidth - 20,
                sceneView.position.height - boxHeight - 10,
                boxWidth,
                boxHeight);

            Rect labelRect = new Rect(
                boxRect.x,
                boxRect.y,
                boxRect.width,
                s_labelHeight);

            // The image is inset by one spacing on the left and placed just below the label row.
            Rect cameraRect = new Rect(
                boxRect.x + EditorGUIUtility.standardVerticalSpacing,
                boxRect.y + s_labelHeight + EditorGUIUtility.standardVerticalSpacing,
                s_cameraWidth,
                s_cameraHeight);

            Handles.BeginGUI();
            // The previous GUI colour is restored so that the black tint affects only the
            // background box.
            Color old = GUI.color;
            GUI.color = Color.black;
            GUI.Box(boxRect, "");
            GUI.color = old;
            GUI.Label(labelRect, "Camera Preview");
            // The child camera renders anew on every gizmo draw, so the preview follows scene
            // changes.
            GUI.DrawTexture(cameraRect, GetCameraPreview(cam));
            Handles.EndGUI();
        }

        private RenderTexture _previewTexture;

        void OnDestroy()
        {
            if (_previewTexture != null) DestroyImmediate(_previewTexture);
        }

        RenderTexture GetCameraPreview(UnityEngine.Camera camera)
        {
            // A 256x144 texture with a 16-bit depth buffer is created once and reused on every
            // draw.
            if (_previewTexture == null)
            {
                // The size is cast from the float constants, 256 and 144, with a 16-bit depth
                // buffer. The texture is created once and reused until OnDestroy.
                _previewTexture = new RenderTexture((int)s_cameraWidth, (int)s_cameraHeight, 16);
            }
            var renderTexture = _previewTexture;
            // The target is cleared after Render so the camera goes back to its normal output and
            // does not keep drawing into the preview.
            camera.targetTexture = renderTexture;
            camera.Render();
            camera.targetTexture = null;

            return renderTexture;
        }

        /// <summary>
        /// カメラのFOVを視覚化する
        /// </summary>
        /// <param name="camera"></param>
        void DrawCameraGizmos(UnityEngine.Camera camera)
        {
            //カメラの描画範囲
            Vector3 farBottomLeft = camera.ViewportToWorldPoint(new Vector3(0, 0, camera.farClipPlane * 0.5f));
            Vector3 farBottomRight = camera.ViewportToWorldPoint(new Vector3(1, 0, camera.farClipPlane * 0.5f));
            Vector3 farTopRight = camera.ViewportToWorldPoint(new Vector3(1, 1, camera.farClipPlane * 0.5f));
            Vector3 farTopLeft = camera.ViewportToWorldPoint(new Vector3(0, 1, camera.farClipPlane * 0.5f));


            Gizmos.DrawLine(farBottomLeft, farBottomRight);
            Gizmos.DrawLine(farBottomRight, farTopRight);
            Gizmos.DrawLine(farTopRight, farTopLeft);
            Gizmos.DrawLine(farTopLeft, farBottomLeft);

            Vector3 nearBottomLeft = camera.ViewportToWorldPoint(new Vector3(0, 0, camera.nearClipPlane));
            Vector3 nearBottomRight = camera.ViewportToWorldPoint(new Vector3(1, 0, camera.nearClipPlane));
            Vector3 nearTopRight = camera.ViewportToWorldPoint(new Vector3(1, 1, camera.nearClipPlane));
            Vector3 nearTopLeft = camera.ViewportToWorldPoint(new Vector3(0, 1, camera.nearClipPlane));

            Gizmos.DrawLine(nearBottomLeft, nearBottomRight);
            Gizmos.DrawLine(nearBottomRight, nearTopRight);
            Gizmos.DrawLine(nearTopRight, nearTopLeft);
            Gizmos.DrawLine(nearTopLeft, nearBottomLeft);

            // These four lines join the matching corners, so the two rectangles form a truncated
            // pyramid.
            Gizmos.DrawLine(farBottomLeft, nearBottomLeft);
            Gizmos.DrawLine(farBottomRight, nearBottomRight);
            Gizmos.DrawLine(farTopRight, nearTopRight);
            Gizmos.DrawLine(farTopLeft, nearTopLeft);
        }
    }
}
