/*
 * Custom inspector for PNGImporter assets. On enable it loads the asset through
 * BinaryHelper.GetTexture, records the texture's width and height, shows them as read-only text
 * and draws the texture in the preview pane. The project-window thumbnail is built separately: the
 * file's bytes are read, passed through BinaryHelper.HeadExchange in place, and decoded as an
 * image.
 */
using System.IO;
using ALVERIX.SolvaZo.AssetGenerator;
using ALVERIX.SolvaZo.FileManagement;
using UnityEditor;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace ALVERIX.SolvaZo.UI
{
    [CustomEditor(typeof(PNGImporter))]
    public class PNGImporterEditor : UnityEditor.Editor
    {
        private class HETInformation
        {
            public float Width { get; }
            public float Height { get; }

            private HETInformation() { }

            public HETInformation(float width, float height)
            {
                Width = width;
                Height = height;
            }
            
            public string ToInspectorString()
            {
                return "HET Information:\n" +
                       $"Width: {Width}\n" +
                       $"Height: {Height}";
            }
            
        }

        private HETInformation _information;
        private Texture2D _previewTexture;

        /// <summary>
        /// Returning true makes the editor show the preview area that OnPreviewGUI fills.
        /// </summary>
        public override bool HasPreviewGUI()
        {
            return true;
        }
        
        private void OnEnable()
        {
            // The texture and its size are loaded once per enable; OnInspectorGUI and OnPreviewGUI
            // both read these fields.
            var assetPath = AssetDatabase.GetAssetPath(target);
            _previewTexture = BinaryHelper.GetTexture(assetPath);
            _information = new HETInformation(_previewTexture.width, _previewTexture.height);
        }

        public override void OnPreviewGUI (Rect r, GUIStyle background)
        {
            // The background is drawn only during the repaint event, not during layout or input
            // events.
            if (Event.current.type == EventType.Repaint)
            {
                background.Draw(r, false, false, false, false);
            }

            // Preview
            EditorGUI.DrawPreviewTexture(r, _previewTexture, null, ScaleMode.ScaleToFit);
        }

        public override void OnInspectorGUI()
        {
            base.OnInspectorGUI();

            // The disabled scope makes the size text read-only.
            using(new EditorGUI.DisabledScope(true))
            {
                EditorGUILayout.TextArea(_information.ToInspectorString());
            }
        }

        public override Texture2D RenderStaticPreview(string assetPath, Object[] subAssets, int width, int height)
        {
            // The width and height only size the starting texture; LoadImage resizes it to the
            // decoded image.
            var tex = new Texture2D(width, height);
            
            using (var stream = new FileStream(assetPath, FileMode.Open, FileAccess.Read))
            {
                var datas = new byte[stream.Length];
                stream.Read(datas, 0, datas.Length);
                // The byte array is modified in place before decoding, so LoadImage sees the
                // exchanged header.
                BinaryHelper.HeadExchange(datas);
                tex.LoadImage(datas);
                return tex;
            }
        }
    }
}
