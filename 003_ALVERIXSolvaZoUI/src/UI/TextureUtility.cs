using UnityEngine;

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
            return texture == null ? 0 : texture.GetRawTextureData().LongLength;
        }
    }
}
