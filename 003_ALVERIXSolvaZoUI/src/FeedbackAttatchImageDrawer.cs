/*
 * Lets a feedback form attach one PNG or JPEG image. Draw shows a fixed-size preview box and a
 * single plus/minus button. The button either loads a file chosen in a file dialog or destroys the
 * loaded textures. Loading keeps the full image, exposed through Image for sending, plus a
 * downscaled copy made by Resize that is used only for the preview. Dispose destroys both textures
 * and is called by the owning page drawers.
 */
using System;
using System.IO;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public class FeedbackAttatchImageDrawer
    {
        /// <summary>
        /// After removal this compares equal to null, because Unity's equality treats destroyed
        /// objects as null.
        /// </summary>
        public Texture2D Image => _image;
        /// <summary>
        /// The preview bounds in pixels; they are also passed to Resize as the maximum size of the
        /// preview copy.
        /// </summary>
        private const float Width = 250f;
        private const float Height = 200f;
        private Texture2D _image;
        private Texture2D _resizedImage;

        public void Draw()
        {
            Label.Normal(TranslationDatabase.GetTranslation("FEEDBACK_ATTACHMENT_OF_IMAGE"));
            EditorGUILayout.Space(EditorGUIUtility.singleLineHeight);

            // preview
            using (new EditorGUILayout.HorizontalScope())
            {
                EditorGUILayout.Space();
                if (_resizedImage == null)
                {
                    var style = new GUIStyle(GUI.skin.box) { alignment = TextAnchor.MiddleCenter };
                    var options = new[] { GUILayout.Width(Width), GUILayout.Height(Height) };
                    GUILayout.Box("No Texture", style, options);
                }
                else
                {
                    // Only the width is fixed here, so the box height follows the resized texture.
                    GUILayout.Box(_resizedImage, new[] { GUILayout.Width(Width) });
                }
                EditorGUILayout.Space();
            }

            // button
            using (new EditorGUILayout.HorizontalScope())
            {
                EditorGUILayout.Space();
                using (new EditorGUILayout.HorizontalScope(new GUILayoutOption[] { GUILayout.Width(Width) }))
                {
                    EditorGUILayout.Space();

                    // Destroyed textures compare equal to null in Unity. So after RemoveImageCache
                    // this turns false and the button switches back to plus, even though the
                    // fields are never reassigned.
                    var isActive = _image != null;
                    var icon = EditorGUIUtility.IconContent(isActive ? "Toolbar Minus" : "Toolbar Plus");

                    if (GUILayout.Button(icon, EditorStyles.miniButtonRight, GUILayout.Width(50)))
                    {
                        if (isActive)
                            RemoveImageCache();
                        else
                            CacheImage();
                    }
                }
                EditorGUILayout.Space();
            }
        }

        private void CacheImage()
        {
            // An empty path means the dialog was cancelled, so any existing textures are left as
            // they are.
            string path = EditorUtility.OpenFilePanel("select image", "", "png,jpg,jpeg");

            if (!string.IsNullOrEmpty(path))
            {
                // The 2x2 size is only a starting size; LoadImage replaces it with the decoded
                // image's size.
                _image = new Texture2D(2, 2);
                _image.LoadImage(File.ReadAllBytes(path));
                _resizedImage = Resize(_image, (int)Width, (int)Height);
            }
        }

        private void RemoveImageCache()
        {
            UnityEngine.Object.DestroyImmediate(_image);
            UnityEngine.Object.DestroyImmediate(_resizedImage);
        }

        /// <summary>テクスチャをリサイズする</summary>
        private Texture2D Resize(Texture2D source, int maxWidth, int maxHeight)
        {
            // リサイズ後のサイズを計算（アスペクト比を維持）
            int width = source.width;
            int height = source.height;

            // Scaling by the smaller ratio makes both sides fit. For a 1000x400 image and 250x200
            // bounds, the ratios are 0.25 and 0.5, so scale is 0.25 and the result is 250x100.
            // Images smaller than the bounds get a scale above 1 and are enlarged.
            float widthRatio = (float)maxWidth / width;
            float heightRatio = (float)maxHeight / height;
            float scale = Mathf.Min(widthRatio, heightRatio);

            int newWidth = Mathf.RoundToInt(width * scale);
            int newHeight = Mathf.RoundToInt(height * scale);

            // 新しいテクスチャを作成
            Texture2D resizedTexture = new Texture2D(newWidth, newHeight, source.format, false);

            // ピクセルデータを取得して、リサイズ後のテクスチャに設定
            Color[] sourcePixels = source.GetPixels();
            Color[] resizedPixels = new Color[newWidth * newHeight];

            // These inverse ratios map each target pixel back to a source pixel. In the 1000x400
            // example both are 4, so target pixel (10, 5) reads source pixel (40, 20).
            float widthRatio2 = (float)width / newWidth;
            float heightRatio2 = (float)height / newHeight;

            // シンプルな画素補間法を使用
            for (int y = 0; y < newHeight; y++)
            {
                for (int x = 0; x < newWidth; x++)
                {
                    // Flooring takes the nearest lower source pixel, with no blending between
                    // neighbours.
                    int sourceX = Mathf.FloorToInt(x * widthRatio2);
                    int sourceY = Mathf.FloorToInt(y * heightRatio2);

                    // Both arrays are row-major, with index = row * width + column, which is the
                    // layout GetPixels returns and SetPixels expects.
                    resizedPixels[y * newWidth + x] = sourcePixels[sourceY * width + sourceX];
                }
            }

            // リサイズ後のテクスチャにピクセルデータを設定
            resizedTexture.SetPixels(resizedPixels);
            // Apply uploads the pixels written by SetPixels so the preview box can draw them.
            resizedTexture.Apply();

            return resizedTexture;
        }

        public void Dispose()
        {
            RemoveImageCache();
        }
    }
}
