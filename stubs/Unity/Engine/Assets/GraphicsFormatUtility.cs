// Stand-in for Unity's GraphicsFormatUtility (UnityEngine.Experimental.Rendering): the byte size of a texture level in a format, blocks for the compressed ones.
using System;

namespace UnityEngine.Experimental.Rendering
{
    public static class GraphicsFormatUtility
    {
        /// <summary>Bytes of one mip level of width x height in the format (block formats round up to whole blocks).</summary>
        public static uint ComputeMipmapSize(int width, int height, TextureFormat format)
        {
            int bw = 1, bh = 1, bytes;
            switch (format)
            {
                case TextureFormat.Alpha8: case TextureFormat.R8: bytes = 1; break;
                case TextureFormat.ARGB4444: case TextureFormat.RGBA4444: case TextureFormat.RGB565: case TextureFormat.R16: case TextureFormat.RHalf: case TextureFormat.RG16: case TextureFormat.YUY2: bytes = 2; break;
                case TextureFormat.RGB24: bytes = 3; break;
                case TextureFormat.RGBA32: case TextureFormat.ARGB32: case TextureFormat.BGRA32: case TextureFormat.RGHalf: case TextureFormat.RFloat: case TextureFormat.RGB9e5Float: bytes = 4; break;
                case TextureFormat.RGBAHalf: case TextureFormat.RGFloat: bytes = 8; break;
                case TextureFormat.RGBAFloat: bytes = 16; break;
                case TextureFormat.DXT1: case TextureFormat.DXT1Crunched: case TextureFormat.BC4: case TextureFormat.ETC_RGB4: case TextureFormat.ETC_RGB4Crunched: case TextureFormat.EAC_R: case TextureFormat.ETC2_RGB: bw = bh = 4; bytes = 8; break;
                case TextureFormat.ASTC_6x6: bw = bh = 6; bytes = 16; break;
                case TextureFormat.ASTC_8x8: bw = bh = 8; bytes = 16; break;
                default: bw = bh = 4; bytes = 16; break;   // DXT5, BC5, BC6H, BC7, ETC2_RGBA8, ASTC_4x4 and their crunched kinds
            }
            return (uint)(((Math.Max(1, width) + bw - 1) / bw) * ((Math.Max(1, height) + bh - 1) / bh) * bytes);
        }
    }
}
