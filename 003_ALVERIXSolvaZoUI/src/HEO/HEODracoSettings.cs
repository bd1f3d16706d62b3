namespace HEOExporter.HEO
{
    /// <summary>
    /// Draco mesh compression of an HEO export: on or off, the encoder's compression level (0-10),
    /// and the quantization bits of positions, normals and texture coordinates. Fewer bits give
    /// smaller files and coarser meshes.
    /// </summary>
    public class HEODracoSettings
    {
        public bool Enabled;
        public int CompressionLevel;
        public int PositionQuantizationBits;
        public int NormalQuantizationBits;
        public int TexCoordQuantizationBits;

        public HEODracoSettings(bool enabled, int compressionLevel, int positionQuantizationBits, int normalQuantizationBits, int texCoordQuantizationBits)
        {
            Enabled = enabled;
            CompressionLevel = compressionLevel;
            PositionQuantizationBits = positionQuantizationBits;
            NormalQuantizationBits = normalQuantizationBits;
            TexCoordQuantizationBits = texCoordQuantizationBits;
        }

        public static HEODracoSettings Low => new HEODracoSettings(true, 10, 11, 7, 8);
        public static HEODracoSettings Default => new HEODracoSettings(true, 7, 14, 10, 12);
        public static HEODracoSettings High => new HEODracoSettings(true, 4, 16, 12, 14);
    }
}
