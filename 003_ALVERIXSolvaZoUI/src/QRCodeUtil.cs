/*
 * Wraps the ZXing library to decode a QR code from the current webcam frame and to render a string
 * as a QR code texture. Create calls Write for the encoded pixels, copies them into a new texture
 * and uploads them with Apply.
 */
using UnityEngine;
using ZXing;
using ZXing.QrCode;

namespace ALVERIX.SolvaZo.UI
{
    public class QRCodeUtil
    {
        public Result Read(WebCamTexture cameraTexture)
        {
            var barcodeReader = new BarcodeReader();
            var color32 = cameraTexture.GetPixels32();

            // Decode returns null when no barcode is found in the frame.
            return barcodeReader.Decode(color32, cameraTexture.width, cameraTexture.height);
        }

        public Texture2D Create(string inputString, int width, int height)
        {
            var texture = new Texture2D(width, height);
            var color32 = Write(inputString, width, height);
            texture.SetPixels32(color32);
            texture.Apply();

            return texture;
        }

        private Color32[] Write(string content, int width, int height)
        {
            var writer = new BarcodeWriter
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new QrCodeEncodingOptions
                {
                    Height = height,
                    Width = width
                }
            };

            return writer.Write(content);
        }
    }
}
