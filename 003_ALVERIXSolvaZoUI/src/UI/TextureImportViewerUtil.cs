namespace ALVERIX.SolvaZo.UI
{
    public static class TextureImportViewerUtil
    {
        /// <summary>True when both sides are powers of two.</summary>
        public static bool IsPOT(int width, int height)
        {
            return width > 0 && height > 0 && (width & (width - 1)) == 0 && (height & (height - 1)) == 0;
        }
    }
}
