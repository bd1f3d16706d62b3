using System.Linq;
using UnityEngine;
using UnityEngine.Experimental.Rendering;

namespace ALVERIX.SolvaZo.UI
{
    /// <summary>
    /// Size of a texture as stored after import: its pixel data in the imported format, mips
    /// included.
    /// </summary>
    public static class TextureUtility
    {
        public static long GetStorageMemorySizeLong(Texture2D texture)
        {
            return texture == null ? 0 : Enumerable.Range(0, texture.mipmapCount).Sum(mip => (long)GraphicsFormatUtility.ComputeMipmapSize(texture.width >> mip, texture.height >> mip, texture.format));
        }
    }
}
