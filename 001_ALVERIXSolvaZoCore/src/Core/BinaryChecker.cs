using System.IO;

namespace ALVERIX.SolvaZo.Core
{
    /// <summary>
    /// Tells whether an image file can be read by the web player.
    /// </summary>
    public static class BinaryChecker
    {
        static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        /// <summary>
        /// True when the file is a PNG: its signature followed by the IHDR chunk.
        /// </summary>
        public static bool Analize(string path)
        {
            var head = new byte[16];
            using (var stream = File.OpenRead(path))
            {
                if (stream.Read(head, 0, head.Length) < head.Length) return false;
            }
            for (int i = 0; i < PngSignature.Length; i++)
                if (head[i] != PngSignature[i]) return false;
            return head[12] == 'I' && head[13] == 'H' && head[14] == 'D' && head[15] == 'R';
        }
    }
}
