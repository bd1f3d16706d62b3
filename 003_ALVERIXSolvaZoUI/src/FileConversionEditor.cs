/*
 * Editor window that sends a selected project asset to a remote conversion service and writes the
 * results back next to it. OnGUI resolves the picked asset to an absolute path and reads a
 * conversion type, and the Convert button hands both to ConvertFile. For the two zip-based types,
 * ConvertFile packs a temporary zip, awaits the matching FileConversion call and extracts the
 * returned zip into the asset's folder. For VRM it sends the asset path itself and downloads up to
 * three returned files. IsWithinFolder checks each written path so that downloads and extracted
 * entries land inside that folder.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ALVERIX.SolvaZo.Core;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

public class FileConversionEditor : EditorWindow
{
    /// <summary>
    /// Absolute path of the selected asset. OnGUI sets it only while a file is selected, so
    /// clearing the field leaves the previous path in place.
    /// </summary>
    private string _localZipPath;
    private readonly string _oauthServer = "https://file-conversion.api.example/";
    /// <summary>
    /// Created in OnEnable and used by ConvertFile. The Convert button is drawn only while this is
    /// non-null.
    /// </summary>
    private FileConversion _fileConversion;
    private FileConversionEditor.FileType _conversionType; // 0 = HEO, 1 = HEP, 2 = VRM
    private Object _selectedFile;

    /// <summary>
    /// GetWindow focuses an open instance of this window, or creates one with the given title.
    /// </summary>
    public static void ShowWindow()
    {
        FileConversionEditor.GetWindow<FileConversionEditor>("File Conversion Test");
    }

    /// <summary>
    /// OnEnable runs again each time the window is re-enabled, so the client is rebuilt with the
    /// same server address each time.
    /// </summary>
    private void OnEnable()
    {
        // FileConversion の初期化
        _fileConversion = new FileConversion(_oauthServer);
    }

    private void OnGUI()
    {
        GUILayout.Label("File Conversion Test", EditorStyles.boldLabel);

        // ファイルをドラッグ＆ドロップでセット
        _selectedFile = EditorGUILayout.ObjectField("Select File:", _selectedFile, typeof(Object), false);
        if (_selectedFile != null)
        {
            var assetPath = AssetDatabase.GetAssetPath(_selectedFile);
            // The asset path is relative to the project root, which is the parent of the Assets
            // folder. With dataPath /proj/Assets and asset path Assets/Models/a.fbx, the result is
            // /proj/Assets/Models/a.fbx.
            _localZipPath = Path.Combine(Directory.GetParent(Application.dataPath).FullName, assetPath);
        }

        // Conversion Type を選択
        _conversionType = (FileConversionEditor.FileType)EditorGUILayout.EnumPopup("Conversion Type:", _conversionType);

        // Convert ボタン
        if (_fileConversion != null && GUILayout.Button("Convert File"))
        {
            // ConvertFile is not awaited. OnGUI returns at once, and the conversion continues
            // across later editor frames and reports only through the console.
            ConvertFile(_conversionType, _localZipPath);
        }
    }

    /// <summary>
    /// async void with a catch-all. Any exception raised inside, including from the service calls
    /// and downloads, is logged by its message and not rethrown.
    /// </summary>
    private async void ConvertFile(FileType conversionType, string localZipPath)
    {
        try
        {
            // The name carries the local time to the second, so a run started in a different
            // second gets its own temp file.
            string tempFileName = $"ConversionFile{DateTime.Now:yyyyMMddHHmmss}.zip";
            string tempZipPath = Path.Combine(Path.GetTempPath(), tempFileName);

            switch (conversionType)
            {
                case FileType.HEO:
                    // 一時zipファイル作成
                    ArchiveResultToZip.ArchiveFileParentFolderToZip(localZipPath, tempZipPath);
                    // The service receives the temp zip built just above, not the selected file
                    // itself.
                    FileConversionWebAPI.HEOResult heoResult = await _fileConversion.ConvertHEOAsync(tempZipPath);
                    Debug.Log($"HEO Conversion Completed: {heoResult.Heo_Compress_Request.Status}");

                    if (!string.IsNullOrEmpty(heoResult.Heo_Compress_Request.Zip))
                    {
                        // An empty or missing Zip URL means nothing is downloaded. Otherwise the
                        // archive is unpacked into the folder that holds the selected asset.
                        await DownloadAndExtractZip(heoResult.Heo_Compress_Request.Zip, Directory.GetParent(localZipPath).ToString());
                    }
                    break;

                case FileType.HEP:
                    // 一時zipファイル作成
                    ArchiveResultToZip.ArchiveFileParentFolderToZip(localZipPath, tempZipPath);
                    // Same flow as the HEO case, differing only in the service call and the result
                    // type.
                    FileConversionWebAPI.HEPResult hepResult = await _fileConversion.ConvertHEPAsync(tempZipPath);
                    Debug.Log($"HEP Conversion Completed: {hepResult.Hep_Compress_Request.Status}");

                    if (!string.IsNullOrEmpty(hepResult.Hep_Compress_Request.Zip))
                    {
                        await DownloadAndExtractZip(hepResult.Hep_Compress_Request.Zip, Directory.GetParent(localZipPath).ToString());
                    }
                    break;

                case FileType.VRM:
                    // No temp zip is built here. The asset path goes to the service directly, so
                    // the cleanup below finds no temp file.
                    FileConversionWebAPI.VRMResult vrmResult = await _fileConversion.ConvertVRMAsync(localZipPath);

                    // Each of the three result URLs is fetched separately into the asset's folder,
                    // and an empty one is skipped.
                    if (!string.IsNullOrEmpty(vrmResult.Vrm_Compress_Request.HRM_PNG))
                    {
                        await DownloadFile(vrmResult.Vrm_Compress_Request.HRM_PNG, Directory.GetParent(localZipPath).ToString());
                    }

                    if (!string.IsNullOrEmpty(vrmResult.Vrm_Compress_Request.HRM_ASTC))
                    {
                        await DownloadFile(vrmResult.Vrm_Compress_Request.HRM_ASTC, Directory.GetParent(localZipPath).ToString());
                    }

                    if (!string.IsNullOrEmpty(vrmResult.Vrm_Compress_Request.HRM_ETC2))
                    {
                        await DownloadFile(vrmResult.Vrm_Compress_Request.HRM_ETC2, Directory.GetParent(localZipPath).ToString());
                    }

                    Debug.Log($"VRM Conversion Completed: {vrmResult.Vrm_Compress_Request.Status}");
                    break;

                default:
                    Debug.LogError("Invalid Conversion Type");
                    break;
            }

            // Reached only when nothing above threw; removes the uploaded temp zip.
            if (File.Exists(tempZipPath))
            {
                File.Delete(tempZipPath);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError($"Error during conversion: {ex.Message}");
        }
    }

    public async Task DownloadFile(string fileUrl, string savePath)
    {
        using (var client = new System.Net.Http.HttpClient())
        {
            // The file name is everything after the last '/': .../out/a.png gives a.png. A URL
            // with no '/' is used whole, because LastIndexOf returns -1 and the substring starts
            // at 0.
            string fileName = fileUrl.Substring(fileUrl.LastIndexOf('/') + 1);
            string fullPath = System.IO.Path.Combine(savePath, fileName);
            // Checked before any request, so a name that resolves outside savePath throws without
            // downloading anything.
            if (!IsWithinFolder(savePath, fullPath))
            {
                throw new IOException($"Download target is outside the destination folder: {fileName}");
            }

            var response = await client.GetAsync(fileUrl);
            // A non-success status code throws here, and the exception propagates to ConvertFile's
            // catch.
            response.EnsureSuccessStatusCode();

            // The whole body is buffered in memory, then written, replacing any existing file at
            // fullPath.
            byte[] fileBytes = await response.Content.ReadAsByteArrayAsync();
            File.WriteAllBytes(fullPath, fileBytes);
        }
    }

    private async Task DownloadAndExtractZip(string url, string extractPath)
    {
        // Every call uses the same temp file name and deletes the file after extraction.
        string tempZipFile = Path.Combine(Path.GetTempPath(), "downloaded.zip");
        using (var client = new System.Net.WebClient())
        {
            await client.DownloadFileTaskAsync(new Uri(url), tempZipFile);
        }

        using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(tempZipFile))
        {
            foreach (Ionic.Zip.ZipEntry entry in zip)
            {
                // Entries whose combined path resolves outside extractPath, for example through ..
                // segments, are logged and skipped while the rest still extract.
                if (!IsWithinFolder(extractPath, Path.Combine(extractPath, entry.FileName)))
                {
                    Debug.LogWarning($"Skipped zip entry outside the destination folder: {entry.FileName}");
                    continue;
                }
                // Existing files with the same name are replaced without prompting.
                entry.Extract(extractPath, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
            }
        }

        if (File.Exists(tempZipFile))
        {
            File.Delete(tempZipFile);
        }

        // Makes the editor import the extracted files.
        AssetDatabase.Refresh();
    }

    /// <summary>
    /// The base gets exactly one trailing separator before the prefix test. So base C:\out accepts
    /// C:\out\a.png but rejects C:\out2\a.png, and rejects C:\out\..\a.png, which resolves to
    /// C:\a.png. The comparison ignores case.
    /// </summary>
    private static bool IsWithinFolder(string baseFolder, string path)
    {
        string basePath = Path.GetFullPath(baseFolder)
            .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// ConvertFile switches on these values, and any other value reaches its default branch, which
    /// only logs an error.
    /// </summary>
    public enum FileType
    {
        HEO,
        HEP,
        VRM
    }
}
