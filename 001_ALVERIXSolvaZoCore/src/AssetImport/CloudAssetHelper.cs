/*
 * Converts between the cloud service's asset and file type strings and the CloudAssetType and
 * CloudFileType enums, and maps file types to extensions. It also formats byte counts and date
 * strings for display. Parsing ignores case. An empty input gives the None value, and an
 * unrecognised string gives Other or Unknown.
 */
using System;

namespace ALVERIX.SolvaZo.Core.AssetImport
{
    /// <summary>
    /// クラウドアセット用のヘルパー関数
    /// </summary>
    public static class CloudAssetHelper
    {
        /// <summary>
        /// アセットタイプ文字列をCloudAssetType列挙型に変換
        /// </summary>
        public static CloudAssetType ParseAssetType(string assetType)
        {
            // Null or empty gives None. Any other string that no case matches gives Other.
            if (string.IsNullOrEmpty(assetType))
            {
                return CloudAssetType.None;
            }

            // Lowercasing makes "Model" and "MODEL" match. "model" and "3d_model" both map to
            // Model.
            switch (assetType.ToLower())
            {
                case "model":
                case "3d_model":
                    return CloudAssetType.Model;
                case "audio":
                    return CloudAssetType.Audio;
                case "image":
                    return CloudAssetType.Image;
                case "video":
                    return CloudAssetType.Video;
                case "particle":
                    return CloudAssetType.Particle;
                case "animation":
                    return CloudAssetType.Animation;
                case "material":
                    return CloudAssetType.Material;
                case "script":
                    return CloudAssetType.Script;
                default:
                    return CloudAssetType.Other;
            }
        }

        /// <summary>
        /// ファイルタイプ文字列をCloudFileType列挙型に変換
        /// </summary>
        public static CloudFileType ParseFileType(string fileType)
        {
            // Null or empty gives Unknown's sibling, None. Any non-empty string that no case
            // matches gives Unknown.
            if (string.IsNullOrEmpty(fileType))
            {
                return CloudFileType.None;
            }

            switch (fileType.ToUpper())
            {
                case "HEO":
                    return CloudFileType.HEO;
                case "HRM":
                    return CloudFileType.HRM;
                case "VRM":
                    return CloudFileType.VRM;
                case "VRMA":
                    return CloudFileType.VRMA;
                case "GLB":
                    return CloudFileType.GLB;
                case "FBX":
                    return CloudFileType.FBX;
                case "MP3":
                    return CloudFileType.MP3;
                case "OGG":
                    return CloudFileType.OGG;
                case "WAV":
                    return CloudFileType.WAV;
                case "PNG":
                    return CloudFileType.PNG;
                case "JPG":
                // "JPEG" maps to JPG, so this parser never returns CloudFileType.JPEG.
                // GetFileExtension still maps JPEG to ".jpg".
                case "JPEG":
                    return CloudFileType.JPG;
                case "MP4":
                    return CloudFileType.MP4;
                case "HEM":
                    return CloudFileType.HEM;
                case "HEP":
                    return CloudFileType.HEP;
                case "HS":
                    return CloudFileType.HS;
                case "JS":
                    return CloudFileType.JS;
                default:
                    return CloudFileType.Unknown;
            }
        }

        /// <summary>
        /// CloudFileTypeから拡張子を取得
        /// </summary>
        public static string GetFileExtension(CloudFileType fileType)
        {
            switch (fileType)
            {
                case CloudFileType.HEO:
                    return ".heo";
                case CloudFileType.HRM:
                    return ".hrm";
                case CloudFileType.VRM:
                    return ".vrm";
                case CloudFileType.VRMA:
                    return ".vrma";
                case CloudFileType.GLB:
                    return ".glb";
                case CloudFileType.FBX:
                    return ".fbx";
                case CloudFileType.MP3:
                    return ".mp3";
                case CloudFileType.OGG:
                    return ".ogg";
                case CloudFileType.WAV:
                    return ".wav";
                case CloudFileType.PNG:
                    return ".png";
                case CloudFileType.JPG:
                case CloudFileType.JPEG:
                    return ".jpg";
                case CloudFileType.MP4:
                    return ".mp4";
                case CloudFileType.HEM:
                    return ".hem";
                case CloudFileType.HEP:
                    return ".hep";
                case CloudFileType.HS:
                    return ".hs";
                case CloudFileType.JS:
                    return ".js";
                default:
                    // None, Unknown and any other enum value that has no case here give the empty
                    // string.
                    return "";
            }
        }

        /// <summary>
        /// ファイルサイズを人間が読みやすい形式に変換
        /// </summary>
        public static string FormatFileSize(long bytes)
        {
            string[] suffix = { "B", "KB", "MB", "GB", "TB" };
            double size = bytes;
            int suffixIndex = 0;

            // Divides by 1024 until the size is under 1024 or TB is reached. For example, 1536
            // becomes 1.5 KB and 1048576 becomes 1 MB. Negative and small counts stay in B.
            while (size >= 1024 && suffixIndex < suffix.Length - 1)
            {
                size /= 1024;
                suffixIndex++;
            }

            // "0.##" shows at most two decimals and drops trailing zeros, so 1.50 is printed as
            // "1.5".
            return $"{size:0.##} {suffix[suffixIndex]}";
        }

        /// <summary>
        /// ISO 8601形式の日付文字列を読みやすい形式に変換
        /// </summary>
        public static string FormatDate(string dateString)
        {
            // Parsing uses the current culture. An input with a UTC designator is converted to
            // local time by TryParse.
            if (DateTime.TryParse(dateString, out DateTime date))
            {
                return date.ToString("yyyy/MM/dd HH:mm");
            }
            // Unparseable input, including null, is returned unchanged.
            return dateString;
        }
    }
}
