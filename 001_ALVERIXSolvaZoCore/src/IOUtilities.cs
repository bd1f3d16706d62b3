/*
 * Copies a directory tree recursively, replacing files that have the same name, and builds a move
 * from that copy followed by a delete.
 */
using System.IO;

namespace ALVERIX.SolvaZo.Core
{
    public static class IOUtilities
    {
        public static void CopyDirectory(string sourceDir, string destDir)
        {
            if (!Directory.Exists(destDir))
            {
                Directory.CreateDirectory(destDir);
                // Attributes are copied only when the destination is newly created; an existing
                // folder keeps its own attributes.
                File.SetAttributes(destDir, File.GetAttributes(sourceDir));
            }
            
            sourceDir = sourceDir.Replace("\\", "/");
            destDir = destDir.Replace("\\", "/");
            
            if (!destDir.EndsWith("/"))
            {
                destDir += "/";
            }
            
            string[] files = Directory.GetFiles(sourceDir);
            foreach (string file in files)
            {
                // Overwrite is on, so matching files in the destination are replaced, while extra
                // files already there stay.
                File.Copy(file, destDir + Path.GetFileName(file), true);
            }
            
            string[] directories = Directory.GetDirectories(sourceDir);
            foreach (string directory in directories)
            {
                CopyDirectory(directory, destDir + Path.GetFileName(directory));
            }
        }
        
        public static void MoveDirectory(string sourceDir, string destDir)
        {
            CopyDirectory(sourceDir, destDir);
            // The source is deleted only after the whole copy returns. If copying throws, the
            // source is left in place.
            Directory.Delete(sourceDir, true);
        }
    }
}
