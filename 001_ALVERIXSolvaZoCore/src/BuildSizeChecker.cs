/*
 * Measures how many bytes a set of files occupies: either the top-level files of one folder that
 * match a search pattern, or a whole folder tree. Each public method logs a readable size and
 * returns the exact byte count. CalcFolderSize gets its total from the recursion in
 * GetDirectrySize. Both logging methods shorten the size by repeated integer division by 1024.
 */
using System.IO;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
    public static class BuildSizeChecker
    {
        public static long CalcFileSize(string path, string fileFormat)
        {
            Debug.Log("--- CalcTarget : " + path + " ---");
            long totalSize = 0;
            string[] scaleUnit = new string[] { "", "K", "M", "G", "T", "P" };
            // fileFormat is a Directory.GetFiles search pattern such as "*.png". Only the folder
            // itself is searched, not its subfolders.
            foreach (string target in Directory.GetFiles(path, fileFormat))
            {
                FileInfo fileInfo = new FileInfo(target);
                // ファイルサイズ
                long size = fileInfo.Length;
                totalSize += size;

                // 見やすい変換
                int i = 0;
                // Integer division drops the remainder at each step, and i counts the divisions as
                // an index into scaleUnit. For example, 1536 bytes becomes 1 with unit "K" and is
                // logged as "1KB".
                while (size >= 1024)
                {
                    size /= 1024;
                    ++i;
                }
                Debug.Log(string.Format("file : {0} : {1:##0.##}{2}B", fileInfo.Name, size, scaleUnit[i]));
            }
            // The scaling is done on a copy, so the exact byte total can still be returned.
            long loadSize = totalSize;

            // 見やすい変換
            int j = 0;
            while (loadSize >= 1024)
            {
                loadSize /= 1024;
                ++j;
            }
            Debug.Log(string.Format("totalSize : {0}{1}B", loadSize, scaleUnit[j]));
            return totalSize;
        }
        public static long CalcFolderSize(string path)
        {
            Debug.Log("--- targetFolder : " + path + " ---");

            DirectoryInfo targetFolder = new DirectoryInfo(path);
            long totalSize = GetDirectrySize(targetFolder);

            // 見やすい変換
            long loadSize = totalSize;
            int i = 0;
            string[] scaleUnit = new string[] { "", "K", "M", "G", "T", "P" };
            while (loadSize >= 1024)
            {
                loadSize /= 1024;
                ++i;
            }

            Debug.Log(string.Format("totalSize : {0}{1}B", loadSize, scaleUnit[i]));
            return totalSize;
        }
        /// <summary>
        /// Adds up the lengths of this folder's files, then recurses into every subfolder, so the
        /// result covers the whole tree. A folder with no files gives 0.
        /// </summary>
        public static long GetDirectrySize(DirectoryInfo info)
        {
            long totalSize = 0;

            //自分のフォルダのファイルのサイズを取る
            foreach (FileInfo fInfo in info.GetFiles())
            {
                totalSize += fInfo.Length;
            }

            //サブディレクトリでこの関数を再帰呼び出し
            foreach (DirectoryInfo dInfo in info.GetDirectories())
            {
                totalSize += GetDirectrySize(dInfo);
            }

            return totalSize;
        }
    }
}
