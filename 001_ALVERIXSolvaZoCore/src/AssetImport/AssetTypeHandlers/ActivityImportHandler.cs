/*
 * Imports an activity asset from its .json file into the Unity project. It accepts a .json only
 * when a .hs file with the same base name sits beside it. It copies the JSON, the .hs, a
 * same-named content folder, a thumbnail and README files into one folder per activity. It then
 * builds metadata from the JSON and refreshes the asset database. BaseAssetTypeHandler reaches
 * this class through its overrides: CanHandle gates the path, PerformTypeSpecificValidation writes
 * into the caller's error and warning lists, and PerformImportAsync does the copying.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEditor;
using Newtonsoft.Json;
using ALVERIX.SolvaZo.Core.AssetImport;

namespace ALVERIX.SolvaZo.Core.AssetImport.AssetTypeHandlers
{
    /// <summary>
    /// アクティビティアセットのインポートハンドラー
    /// </summary>
    public class ActivityImportHandler : BaseAssetTypeHandler
    {
        private static readonly string[] SupportedExtensions = { ".json" };
        private static readonly string[] RequiredFiles = { ".hs", ".json" };

        public override string AssetType => "Activity";

        /// <summary>
        /// Lowercases the extension before the lookup, so ".JSON" matches the ".json" entry as
        /// well.
        /// </summary>
        protected override bool IsValidExtension(string extension)
        {
            return SupportedExtensions.Contains(extension.ToLower());
        }

        /// <summary>
        /// Returns true only for a .json path whose directory also holds "&lt;base name&gt;.hs" and
        /// that passes the base check. For example, "dl/Dance.json" passes only if "dl/Dance.hs"
        /// exists. Every other extension returns false.
        /// </summary>
        public override bool CanHandle(string assetPath)
        {
            if (!base.CanHandle(assetPath)) return false;

            string extension = Path.GetExtension(assetPath).ToLower();
            if (extension == ".json")
            {
                string baseName = Path.GetFileNameWithoutExtension(assetPath);
                string directory = Path.GetDirectoryName(assetPath);
                string hsFile = Path.Combine(directory, baseName + ".hs");
                return File.Exists(hsFile);
            }

            return false;
        }

        /// <summary>
        /// Copies in a fixed order: the JSON, the .hs, the content folder, the thumbnail, then the
        /// READMEs. Each copied target path is recorded so that both the success and the failure
        /// results can list it.
        /// </summary>
        protected override async Task<AssetImportResult> PerformImportAsync(string assetPath, AssetImportContext context)
        {
            var importedPaths = new List<string>();

            try
            {
                string baseName = Path.GetFileNameWithoutExtension(assetPath);
                string sourceDirectory = Path.GetDirectoryName(assetPath);
                // With no TargetDirectory, "dl/Dance.json" goes to "Assets/Activities/Dance". With
                // TargetDirectory "Assets/X", it goes to "Assets/X/Dance".
                string targetDirectory = string.IsNullOrEmpty(context.TargetDirectory)
                    ? Path.Combine("Assets", "Activities", baseName)
                    : Path.Combine(context.TargetDirectory, baseName);

                if (!Directory.Exists(targetDirectory))
                {
                    Directory.CreateDirectory(targetDirectory);
                }

                // JSONファイルをコピー
                string targetJsonPath = Path.Combine(targetDirectory, Path.GetFileName(assetPath));
                // The JSON is copied first. If its target exists and OverwriteExisting is false,
                // CopyFileAsync throws, and the catch below returns a failure before anything else
                // is copied.
                await CopyFileAsync(assetPath, targetJsonPath, context.OverwriteExisting);
                importedPaths.Add(targetJsonPath);

                // .hsファイルをコピー
                string hsFileName = baseName + ".hs";
                string sourceHsPath = Path.Combine(sourceDirectory, hsFileName);
                // A missing .hs does not stop the import here. Validation reports it as an error
                // instead.
                if (File.Exists(sourceHsPath))
                {
                    string targetHsPath = Path.Combine(targetDirectory, hsFileName);
                    await CopyFileAsync(sourceHsPath, targetHsPath, context.OverwriteExisting);
                    importedPaths.Add(targetHsPath);
                }

                // 同名フォルダの内容をコピー
                string activityContentDir = Path.Combine(sourceDirectory, baseName);
                // The folder is nested inside the target: "dl/Dance/" becomes
                // "Assets/Activities/Dance/Dance". Only the folder path is recorded, not the files
                // inside it.
                if (Directory.Exists(activityContentDir))
                {
                    string targetContentDir = Path.Combine(targetDirectory, baseName);
                    await CopyDirectoryAsync(activityContentDir, targetContentDir, context.OverwriteExisting);
                    importedPaths.Add(targetContentDir);
                }

                // thumbnail.pngをコピー
                string thumbnailPath = Path.Combine(sourceDirectory, "thumbnail.png");
                // The thumbnail name is fixed and does not use the base name. Every activity JSON
                // in the same source folder picks up the same thumbnail.png.
                if (File.Exists(thumbnailPath))
                {
                    string targetThumbnailPath = Path.Combine(targetDirectory, "thumbnail.png");
                    await CopyFileAsync(thumbnailPath, targetThumbnailPath, context.OverwriteExisting);
                    importedPaths.Add(targetThumbnailPath);
                }

                // README.mdをコピー
                string[] readmeFiles = new[] { "README.md", "README_en.md" };
                // Each of the two README names is copied only if that file exists.
                foreach (string readmeFile in readmeFiles)
                {
                    string sourceReadmePath = Path.Combine(sourceDirectory, readmeFile);
                    if (File.Exists(sourceReadmePath))
                    {
                        string targetReadmePath = Path.Combine(targetDirectory, readmeFile);
                        await CopyFileAsync(sourceReadmePath, targetReadmePath, context.OverwriteExisting);
                        importedPaths.Add(targetReadmePath);
                    }
                }

                // メタデータを作成
                var metadata = await CreateActivityMetadata(assetPath);

                // インポートしたファイルがあればリフレッシュ
                if (importedPaths.Count > 0)
                {
                    // Makes the Unity editor pick up the files that were just written to disk.
                    AssetDatabase.Refresh();
                }

                return new AssetImportResult
                {
                    Success = true,
                    ImportedPaths = importedPaths.ToArray(),
                    Metadata = metadata
                };
            }
            catch (Exception ex)
            {
                // Files copied before the exception stay on disk and are listed in ImportedPaths.
                // This method does not delete them.
                return new AssetImportResult
                {
                    Success = false,
                    ErrorMessage = $"Failed to import activity: {ex.Message}",
                    ImportedPaths = importedPaths.ToArray()
                };
            }
        }

        /// <summary>
        /// Adds problems to the caller's lists and never throws for them. A missing .hs file,
        /// unreadable JSON or a missing "name" key count as errors. A missing "version" key or
        /// content folder only count as warnings.
        /// </summary>
        protected override async Task PerformTypeSpecificValidation(string assetPath, List<string> errors, List<string> warnings)
        {
            string baseName = Path.GetFileNameWithoutExtension(assetPath);
            string directory = Path.GetDirectoryName(assetPath);

            // 必須ファイルのチェック
            string hsFile = Path.Combine(directory, baseName + ".hs");
            if (!File.Exists(hsFile))
            {
                errors.Add($"Missing required HeliScript file: {baseName}.hs");
            }

            // JSONファイル内容のチェック
            try
            {
                string jsonContent = await File.ReadAllTextAsync(assetPath);
                // JSON whose top level is not an object, such as an array, makes this throw. The
                // catch below records that as a parse error.
                var data = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonContent);
                
                // Newtonsoft returns null for an empty file or the literal null.
                if (data == null)
                {
                    errors.Add("Invalid JSON structure");
                }
                else
                {
                    // 必要なフィールドの存在チェック
                    if (!data.ContainsKey("name"))
                    {
                        errors.Add("Missing required field: name");
                    }

                    if (!data.ContainsKey("version"))
                    {
                        warnings.Add("Missing version field");
                    }
                }
            }
            catch (Exception ex)
            {
                errors.Add($"Failed to parse JSON: {ex.Message}");
            }

            // 依存関係のあるファイルやフォルダの確認
            string sceneDir = Path.Combine(directory, baseName);
            // The content folder is optional for the import itself, so its absence is only a
            // warning.
            if (!Directory.Exists(sceneDir))
            {
                warnings.Add($"Activity folder '{baseName}' not found. Some assets may be missing.");
            }
        }

        /// <summary>
        /// Starts from the base class's metadata for the path. It then overrides Name and Version
        /// from the JSON's "name" and "version" keys when they are present, and stores the whole
        /// parsed dictionary under "activityData".
        /// </summary>
        private async Task<AssetMetadata> CreateActivityMetadata(string assetPath)
        {
            var metadata = CreateMetadata(assetPath);

            // JSONからメタデータを抽出
            try
            {
                string jsonContent = await File.ReadAllTextAsync(assetPath);
                var data = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonContent);
                
                // The metadata is returned even when the JSON is null or unreadable. It then just
                // lacks the JSON-derived values.
                if (data != null)
                {
                    if (data.TryGetValue("name", out var name))
                    {
                        metadata.Name = name.ToString();
                    }

                    if (data.TryGetValue("version", out var version))
                    {
                        metadata.Version = version.ToString();
                    }

                    // その他の属性をAdditionalPropertiesに格納
                    metadata.AdditionalProperties["activityData"] = data;
                }
            }
            catch (Exception ex)
            {
                // A parse failure is only logged, so it never fails the import.
                UnityEngine.Debug.LogWarning($"Failed to parse activity metadata: {ex.Message}");
            }

            return metadata;
        }

        /// <summary>
        /// Throws IOException before copying when the target exists and overwrite is false.
        /// Otherwise it creates any missing parent folder and copies on a thread-pool thread.
        /// </summary>
        private async Task CopyFileAsync(string sourcePath, string targetPath, bool overwrite)
        {
            if (File.Exists(targetPath) && !overwrite)
            {
                throw new IOException($"File already exists: {targetPath}");
            }

            // ターゲットディレクトリが存在しない場合は作成
            string targetDirectory = Path.GetDirectoryName(targetPath);
            if (!Directory.Exists(targetDirectory))
            {
                Directory.CreateDirectory(targetDirectory);
            }

            await Task.Run(() => File.Copy(sourcePath, targetPath, overwrite));
        }

        private async Task CopyDirectoryAsync(string sourceDir, string targetDir, bool overwrite)
        {
            await Task.Run(() =>
            {
                if (!Directory.Exists(targetDir))
                {
                    Directory.CreateDirectory(targetDir);
                }

                // ファイルをコピー
                foreach (string file in Directory.GetFiles(sourceDir))
                {
                    string destFile = Path.Combine(targetDir, Path.GetFileName(file));
                    // There is no existence check before this copy. With overwrite false,
                    // File.Copy itself throws IOException on an existing file, and
                    // PerformImportAsync reports it.
                    File.Copy(file, destFile, overwrite);
                }

                // サブディレクトリを再帰的にコピー
                foreach (string subDir in Directory.GetDirectories(sourceDir))
                {
                    string destSubDir = Path.Combine(targetDir, Path.GetFileName(subDir));
                    // Recurses one level per subfolder, so the source tree is mirrored under
                    // targetDir. Each nested call is waited on synchronously inside this task.
                    CopyDirectoryAsync(subDir, destSubDir, overwrite).Wait();
                }
            });
        }
    }
}
