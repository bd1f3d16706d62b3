using System;
using System.IO;
using System.Linq;
using ALVERIX.SolvaZo.Core;
using UnityEngine;

namespace ALVERIX.SolvaZo.Pipeline
{
    /// <summary>
    /// Sizes of what a built world loads, read from the release folder (in MB, two decimals), or
    /// from the folder MeasuringFolder hands in, and the triangle count of the open scene's meshes.
    /// </summary>
    public static class SceneSizeReader
    {
        private static string _root = PathManager.GetReleaseFolderPath;

        /// <summary>
        /// Runs measure with the sizes read from root, e.g. the upload folder the profiler measures
        /// before an upload; release/ again afterwards.
        /// </summary>
        public static void MeasuringFolder(string root, Action measure)
        {
            _root = root;
            try { measure(); }
            finally { _root = PathManager.GetReleaseFolderPath; }
        }

        private static readonly string[] ModelExtensions = { ".heo", ".glb", ".vrm", ".hrm" };
        private static readonly string[] TextureExtensions = { ".png", ".jpg", ".jpeg", ".ktx", ".ktx2", ".dds", ".webp" };

        public static double GetAll3DModelFileSize() => SizeOf(_root + "data/", ModelExtensions);

        public static double GetTextureSize() => SizeOf(_root + "data/", TextureExtensions);

        public static double GetWorldObjectHeoFilenameOnlySize() => SizeOf(_root + "data/field/", ".heo");

        /// <summary>
        /// HEO files of the world outside the field folder (objects, particles).
        /// </summary>
        public static double GetSumOfHEOObjectFileSize()
        {
            var field = Path.GetFullPath(_root + "data/field/");
            return ToMB(Files(_root + "data/", ".heo")
                .Where(f => !Path.GetFullPath(f).StartsWith(field, StringComparison.Ordinal))
                .Sum(f => new FileInfo(f).Length));
        }

        public static double GetWorldObjectAll3DModelFileSize() => SizeOf(_root + "data/", ".glb", ".vrm", ".hrm");

        public static double GetAvatarsHrmFileSize() => SizeOf(_root + "data/avatar/");

        public static double GetWorldObjectAudioFileSize() => SizeOf(_root + "data/sound/");

        public static double GetAvatarSettingHemFileSize() => SizeOf(_root + "data/motion/");

        public static double GetWorldObjectTotalFileSize() => SizeOf(_root + "data/");

        /// <summary>
        /// The largest side in pixels of the PNG images the world loads, read from each file's
        /// IHDR header; files that are not PNGs count as 0.
        /// </summary>
        public static int GetWorldObjectMaxPngTextureResolution()
        {
            var max = 0;
            foreach (var file in Files(_root + "data/", ".png"))
            {
                var head = new byte[24];
                using (var stream = File.OpenRead(file))
                {
                    if (stream.Read(head, 0, head.Length) < head.Length) continue;
                }
                // Signature \x89PNG, then the IHDR chunk: width and height as big-endian ints.
                if (head[0] != 0x89 || head[1] != 'P' || head[2] != 'N' || head[3] != 'G') continue;
                var width = (head[16] << 24) | (head[17] << 16) | (head[18] << 8) | head[19];
                var height = (head[20] << 24) | (head[21] << 16) | (head[22] << 8) | head[23];
                max = Math.Max(max, Math.Max(width, height));
            }
            return max;
        }

        public static double GetWorldObjectMaxVideoFileSize()
        {
            var files = Files(_root + "data/video/");
            return files.Length == 0 ? 0 : ToMB(files.Max(f => new FileInfo(f).Length));
        }

        public static int GetTotalTriangles()
        {
            var meshes = UnityEngine.Object.FindObjectsOfType<MeshFilter>().Select(x => x.sharedMesh)
                .Concat(UnityEngine.Object.FindObjectsOfType<SkinnedMeshRenderer>().Select(x => x.sharedMesh));
            return meshes.Where(m => m != null).Sum(m => m.triangles.Length / 3);
        }

        private static double SizeOf(string folder, params string[] extensions)
        {
            return ToMB(Files(folder, extensions).Sum(f => new FileInfo(f).Length));
        }

        private static string[] Files(string folder, params string[] extensions)
        {
            if (!Directory.Exists(folder)) return Array.Empty<string>();
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Where(f => extensions.Length == 0 || extensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .ToArray();
        }

        private static double ToMB(long bytes) => Math.Round(bytes / (1024.0 * 1024.0), 2);
    }
}
