/*
 * Writes a PNG copy of a texture asset to exportPath. It compares the image file's real pixel size
 * with the importer's max texture size. If they differ, or the texture is not a power of two on
 * both sides, it makes the asset readable for a moment and copies its pixels. It then picks a
 * power-of-two target that fits the max size and roughly keeps the aspect ratio, scales the copy
 * with TextureScaler, and restores readability before writing. Otherwise the pixels are copied
 * unchanged into an ARGB32 texture and saved.
 */
using System;
using System.IO;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
  public class TextureResizer
  {
    /// <summary>
    /// LoadImage resizes the 2x2 placeholder to the decoded image, so its size is the file's true
    /// size.
    /// </summary>
    private static (int width, int height) GetImageDimensions(string imagePath)
    {
      byte[] data = File.ReadAllBytes(imagePath);
      Texture2D texture = new Texture2D(2, 2);
      ImageConversion.LoadImage(texture, data);
      int width = texture.width;
      int height = texture.height;
      return (width, height);
    }

    /// <summary>
    /// Builds an absolute path with the platform's separators; other OS families use forward
    /// slashes.
    /// </summary>
    private static string GetFullPath(Texture2D texture)
    {
      switch (SystemInfo.operatingSystemFamily)
      {
        case OperatingSystemFamily.Windows:
          var assetPath1 = AssetDatabase.GetAssetPath(texture);
          return Path.Combine(Directory.GetCurrentDirectory(), assetPath1).Replace("/", "\\");
        case OperatingSystemFamily.MacOSX:
        default:
          var assetPath2 = AssetDatabase.GetAssetPath(texture);
          return Path.Combine(Directory.GetCurrentDirectory(), assetPath2).Replace("\\", "/");
      }
    }

    public static void TextureResizeCopy(Texture2D texture, string exportPath)
    {
      var texturePath = AssetDatabase.GetAssetPath(texture);
      var (sourceWidth, sourceHeight) = GetImageDimensions(GetFullPath(texture));

      // resize
      var importer = AssetImporter.GetAtPath(texturePath) as TextureImporter;
      // False only when the source is square and exactly maxTextureSize. For example, 1024x1024
      // with max 1024 gives false, while 1000x500 with max 2048 gives true.
      bool resizeFlag = importer.maxTextureSize != sourceWidth || importer.maxTextureSize !=
        sourceHeight;
      if (!Mathf.IsPowerOfTwo(texture.height) || !Mathf.IsPowerOfTwo(texture.width)
                                         || resizeFlag)
      {
        // テクスチャ変更権限付与
        bool isReadable = importer.isReadable;
        // GetPixels needs a readable texture, and SaveAndReimport applies the flag.
        importer.isReadable = true;
        importer.SaveAndReimport();
        Texture2D source =
          new Texture2D(texture.width, texture.height, 
            importer.DoesSourceTextureHaveAlpha() ? TextureFormat.RGBA32 : TextureFormat.RGB24, false);
        Color[] pixels = texture.GetPixels();
        source.SetPixels(pixels);
        source.Apply();

        int maxSize = importer.maxTextureSize;

        var  originalWidth = texture.width;
        var originalHeight = texture.height;
        var aspectRatio = (float) originalWidth / (float) originalHeight;

        int width;
        int height;

        // Example: 3000x1500 with max 2048 gives width 2048 and height round(2048 / 2) = 1024.
        if (originalWidth > maxSize || originalHeight > maxSize)
        {
          if (originalWidth > originalHeight)
          {
            width = maxSize;
            height = Mathf.RoundToInt(maxSize / aspectRatio);
          }
          else
          {
            height = maxSize;
            width = Mathf.RoundToInt(maxSize * aspectRatio);
          }
        }
        else
        {
          width = originalWidth;
          height = originalHeight;
        }

        width = Mathf.Min(width, maxSize);
        height = Mathf.Min(height, maxSize);

        // Rounding may go up or down: 700 becomes 512 and 800 becomes 1024, so the next check caps
        // the result again.
        width = Mathf.ClosestPowerOfTwo(width);
        height = Mathf.ClosestPowerOfTwo(height);

        // If rounding passed the max, the longer side is pinned to maxSize and the other side is
        // derived again from the aspect ratio.
        if (width > maxSize || height > maxSize)
        {
          if (width > height)
          {
            width = maxSize;
            height = Mathf.ClosestPowerOfTwo(Mathf.RoundToInt(maxSize / aspectRatio));
          }
          else
          {
            height = maxSize;
            width = Mathf.ClosestPowerOfTwo(Mathf.RoundToInt(maxSize * aspectRatio));
          }
        }

        // Scale returns source itself when the size already matches.
        source = TextureScaler.Scale(source, width, height);

        // テクスチャ変更権限を戻す
        importer.isReadable = isReadable;
        importer.SaveAndReimport();
        using FileStream fileStream = File.Open(exportPath, FileMode.Create);
        using BinaryWriter binary = new BinaryWriter(fileStream);
        byte[] bytes = ImageConversion.EncodeToPNG(source);
        binary.Write(bytes);
        return;
      }

      // resize以外
      Texture2D croppedTexture =
        new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, false);
      croppedTexture.SetPixels(texture.GetPixels());
      croppedTexture.Apply();

      byte[] bytes1 = ImageConversion.EncodeToPNG(croppedTexture);
      File.WriteAllBytes(exportPath, bytes1);
      Debug.Log("Texture saved to " + exportPath);
    }
  }
}
