/*
 * Resizes a texture on the GPU by blitting it into a temporary render texture of the target size
 * and reading that back into a new Texture2D. A matching size returns the original unchanged. The
 * requested filter mode applies only during the blit.
 */
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
  public class TextureScaler
  {
    public static Texture2D Scale(
      Texture2D original,
      int newWidth,
      int newHeight,
      FilterMode? mode = null)
    {
      if (original.width == newWidth && original.height == newHeight)
        return original;

      FilterMode filterMode = original.filterMode;
      original.filterMode = mode ?? original.filterMode;
      if (original.isReadable)
        original.Apply();

      RenderTexture temporary = RenderTexture.GetTemporary(newWidth, newHeight);
      RenderTexture.active = temporary;
      Graphics.Blit(original, temporary);

      Texture2D texture2D = new Texture2D(newWidth, newHeight);
      Rect source = new Rect(0.0f, 0.0f, newWidth, newHeight);
      // ReadPixels reads from the active render texture, which was set just above.
      texture2D.ReadPixels(source, 0, 0);
      texture2D.Apply();
      RenderTexture.active = null;
      RenderTexture.ReleaseTemporary(temporary);
      original.filterMode = filterMode;
      if (original.isReadable)
        original.Apply();
      return texture2D;
    }
  }
}
