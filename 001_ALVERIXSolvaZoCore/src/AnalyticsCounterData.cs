/*
 * Keeps a build-run count and a build-succeeded count in local encrypted storage and mirrors both
 * to a remote database path under AnalyticsManager.BasePath. A load-marked method copies the
 * remote counts into local storage; each increment method bumps its local key and then pushes both
 * counts together as one BuildData. The toolbar counter keeps a separate per-name count in the
 * remote database. The size of the release folder is summed over all of its files, formatted with
 * 1024-based units, and stored remotely, either inline or via a started task.
 */
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
    public class AnalyticsCounterData
    {
        /// <summary>
        /// Both counts are always written together, so raising one count never drops the other
        /// count from the remote copy.
        /// </summary>
        public class BuildData
        {
            public int BuildCount;
            public int BuildSucceedCount;
        }

        private static string _analyticsDataPath;

        public static string AnalyticsDataPath
        {
            get
            {
                // Built on first access only, so a later change to BasePath does not change this
                // path.
                if (string.IsNullOrEmpty(_analyticsDataPath))
                {
                    _analyticsDataPath = AnalyticsManager.BasePath + "/CounterData";
                }

                return _analyticsDataPath;
            }
        }

        public const string ITEM_NAME = "ItemName";
        public const string ITEM_PATH = "Items";
        public const string TOOLBAR_DATA = "ToolbarData";

        [AnalyticsLoad]
        public static async void OnBuildCounter()
        {
            BuildData analyticsHistory = await FirebaseDatabaseHelper.GetAsync<BuildData>(AnalyticsDataPath);
            // When the remote read gives null, the local counts are left as they are.
            if (analyticsHistory != null)
            {
                EncryptedDataManager.SaveData(AnalyticsManager.BUILD_RUN_COUNT_KEY, analyticsHistory.BuildCount);
                EncryptedDataManager.SaveData(AnalyticsManager.BUILD_RUN_SUCCEED_KEY, analyticsHistory.BuildSucceedCount);
            }
        }

        public static async void AddBuildCount()
        {
            // A missing key reads as 0; if the stored value is 4, local becomes 5 and the remote
            // copy gets BuildCount 5 plus the current succeeded count.
            int buildCount = EncryptedDataManager.GetData(AnalyticsManager.BUILD_RUN_COUNT_KEY, 0);
            EncryptedDataManager.SaveData(AnalyticsManager.BUILD_RUN_COUNT_KEY, buildCount + 1);

            BuildData analyticsHistory = new BuildData()
            {
                BuildCount = buildCount + 1,
                BuildSucceedCount = EncryptedDataManager.GetData(AnalyticsManager.BUILD_RUN_SUCCEED_KEY, 0)
            };

            // Callers cannot await completion because the method is async void.
            await FirebaseDatabaseHelper.SaveAsync(AnalyticsDataPath, analyticsHistory);
        }

        public static async void AddBuildSucceedCount()
        {
            int buildSucceedCount = EncryptedDataManager.GetData(AnalyticsManager.BUILD_RUN_SUCCEED_KEY, 0);
            EncryptedDataManager.SaveData(AnalyticsManager.BUILD_RUN_SUCCEED_KEY, buildSucceedCount + 1);

            BuildData analyticsHistory = new BuildData()
            {
                BuildCount = EncryptedDataManager.GetData(AnalyticsManager.BUILD_RUN_COUNT_KEY, 0),
                BuildSucceedCount = buildSucceedCount + 1
            };

            await FirebaseDatabaseHelper.SaveAsync(AnalyticsDataPath, analyticsHistory);
        }

        /// <summary>
        /// Pushes the current local counts without changing them.
        /// </summary>
        public static async void OnDataCounter()
        {
            BuildData analyticsHistory = new BuildData()
            {
                BuildCount = EncryptedDataManager.GetData(AnalyticsManager.BUILD_RUN_COUNT_KEY, 0),
                BuildSucceedCount = EncryptedDataManager.GetData(AnalyticsManager.BUILD_RUN_SUCCEED_KEY, 0)
            };

            await FirebaseDatabaseHelper.SaveAsync(AnalyticsDataPath, analyticsHistory);
        }

        public static async void CounterToolbar(string name)
        {
            string path = AnalyticsManager.BasePath + "/" + TOOLBAR_DATA + "/" + name;
            string storedCount = await FirebaseDatabaseHelper.GetJsonAsync(path);
            int count;

            // A stored value such as "\"7\"" has its quotes stripped and parses to 7, so "8" is
            // written; a missing or unparseable value counts as 0, so the first write is "1".
            if (string.IsNullOrEmpty(storedCount) || !int.TryParse(storedCount.Replace("\"", ""), out count))
            {
                count = 0;
            }

            // The write is started but not awaited.
            FirebaseDatabaseHelper.SetValueAsync(path, (count + 1).ToString());
        }

        [AnalyticsLoad]
        public static async void CountDownAssetsSize()
        {
            // Only the folder walk runs on a worker; the consent check and the save touch the
            // editor's state and run back on its thread.
            string stat = await GetReleaseFolderSizeAsync();
            FirebaseDatabaseHelper.SetValueAsync(AnalyticsManager.BasePath + "/" + "ReleaseFolderSize", stat);
        }

        public static void ReleaseFolderSize()
        {
            string path = AnalyticsManager.BasePath + "/" + "ReleaseFolderSize";
            string stat = GetReleaseFolderSize();

            FirebaseDatabaseHelper.SetValueAsync(path, stat);
        }
        
        public static async Task<string> GetReleaseFolderSizeAsync()
        {
            // The task is created cold, so nothing runs until Start is called.
            Task<string> calculateSizeTask = new Task<string>(() =>
            {
                return GetReleaseFolderSize();
            });
            calculateSizeTask.Start();

            return await calculateSizeTask;
        }

        private static string GetReleaseFolderSize()
        {
            long totalSize = 0;
            // A relative path, resolved against the process's working directory.
            string folderPath = "release";
            if (!Directory.Exists(folderPath))
            {
                return "0B"; // フォルダが存在しない場合は0Bを返します
            }

            DirectoryInfo folderInfo = new DirectoryInfo(folderPath);
            // Includes files in every subfolder.
            FileInfo[] files = folderInfo.GetFiles("*", SearchOption.AllDirectories);

            foreach (FileInfo file in files)
            {
                totalSize += file.Length;
            }

            return FormatBytes(totalSize);
        }

        private static string FormatBytes(long totalSize)
        {
            string[] sizeSuffixes = { "B", "KB", "MB", "GB", "TB" };
            int suffixIndex = 0;
            double size = totalSize;

            // Divides by 1024 until the value is below 1024 or the unit reaches TB; for example,
            // 1536 becomes 1.5 and is shown as "1.50 KB".
            while (size >= 1024 && suffixIndex < sizeSuffixes.Length - 1)
            {
                size /= 1024;
                suffixIndex++;
            }

            // An existing but empty folder gives "0.00 B".
            return string.Format("{0:f2} {1}", size, sizeSuffixes[suffixIndex]);
        }
    }
}
