using System.IO;
using System.IO.Compression;

namespace ALVERIX.SolvaZo.Core
{
    public static class ArchiveResultToZip
    {
        /// <summary>
        /// Zips the whole folder that holds filePath into zipPath, replacing an older zip.
        /// </summary>
        public static void ArchiveFileParentFolderToZip(string filePath, string zipPath)
        {
            if (File.Exists(zipPath)) File.Delete(zipPath);
            ZipFile.CreateFromDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)), zipPath);
        }
    }
}
