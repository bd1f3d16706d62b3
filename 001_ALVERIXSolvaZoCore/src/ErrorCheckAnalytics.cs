/*
 * Sends error telemetry and build outcomes to the database. After a login event reports logged in,
 * HandleLog listens to Unity's log stream. It uploads at most one error or exception per
 * ErrorUploadInterval and keeps only the first stack-trace line. SendBuildSucceed and
 * SendBuildError build a shared JSON object with CreateData, add their own fields, and write it
 * under a BuildResults key named by the current time. All writes go through
 * FirebaseDatabaseHelper, so the consent check applies.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
    public static class ErrorCheckAnalytics
    {
        /// <summary>
        /// 10s
        /// </summary>
        public const float ErrorUploadInterval = 10f; // 10s

        /// <summary>
        /// Throttle gate: error logs arriving before this time are dropped, not queued.
        /// </summary>
        public static DateTime NextErrorUploadTime = DateTime.Now;

        [InitializeOnLoadMethod]
        public static void Initialized()
        {
            LoginManager.OnLoginStatusChanged += LoginEvent;
        }

        private static void LoginEvent(bool isLoggedIn)
        {
            if (!isLoggedIn)
                return;
            
            // Remove-then-add keeps a single handler when several logged-in events arrive.
            Application.logMessageReceived -= HandleLog;
            Application.logMessageReceived += HandleLog;
        }

        private static void HandleLog(string condition, string stackTrace, LogType type)
        {
            if (type != LogType.Error && type != LogType.Exception)
            {
                return;
            }

            if (DateTime.Now < NextErrorUploadTime)
            {
                return;
            }

            // Example: an error at 12:00:00 moves the gate to 12:00:10, so a second error at
            // 12:00:04 is discarded.
            NextErrorUploadTime = DateTime.Now.AddSeconds(ErrorUploadInterval);

            // Check if it is an error or exception log
            if (type == LogType.Error || type == LogType.Exception)
            {
                // Send the log to Firebase Realtime Database
                string path = $"{AnalyticsManager.BasePath}/Errors/{DateTime.Now:u}";

                // Only the first line of the stack trace is uploaded.
                string[] stackTraceSplit = stackTrace.Split('\n');
                string stack = (stackTraceSplit != null && stackTraceSplit.Length > 0)
                    ? stackTraceSplit[0]
                    : stackTrace;

                var data = new
                {
                    message = condition,
                    stackTrace = stack,
                    SDKVersion = VersionUpdateManager.PackageVersion,
                    UnityVersion = Application.unityVersion,
                    OSVersion = Environment.OSVersion.VersionString,
                };

                string jsonData = JsonConvert.SerializeObject(data);
                FirebaseDatabaseHelper.SaveJsonAsync(path, jsonData);
            }
        }

        public static async void SendBuildSucceed(string texSize, int polygonCount)
        {
            // The "u" timestamp is precise to the second, so two build reports within the same
            // second target the same path.
            string path = $"{AnalyticsManager.BasePath}/BuildResults/{DateTime.Now:u}";
            
            // The component scan in CreateData runs after this await, so it reflects the scene
            // when the size lookup finishes.
            string releaseFolderSize = await AnalyticsCounterData.GetReleaseFolderSizeAsync();

            // CreateData fills the common fields, and the keys added below must differ from them,
            // since JObject.Add throws on a duplicate name.
            JObject data = CreateData(true);
            data.Add("ReleaseFolderSize", JToken.FromObject(releaseFolderSize));
            data.Add("TexSize", JToken.FromObject(texSize));
            data.Add("PolygonCount", JToken.FromObject(polygonCount));

            string dataStr = JsonConvert.SerializeObject(data);
            FirebaseDatabaseHelper.SaveJsonAsync(path, dataStr);
        }

        public static void SendBuildError(object[] errors)
        {
            string path = $"{AnalyticsManager.BasePath}/BuildResults/{DateTime.Now:u}";
            
            JObject data = CreateData(false);
            // The errors array is converted with JToken.FromObject, so its elements must be
            // serializable by Newtonsoft.
            data.Add("Errors", JToken.FromObject(errors));

            string dataStr = JsonConvert.SerializeObject(data);
            FirebaseDatabaseHelper.SaveJsonAsync(path, dataStr);
        }
        
        private static JObject CreateData(bool success)
        {
            string result = success ? "Success" : "Error";
            
            JObject jData = new JObject();
            jData["Result"] = result;
            // Scans the loaded scenes again on every call through GetSDKComponentMap.
            jData["Components"] = JToken.FromObject(ComponentAnalytics.GetSDKComponentMap());
            jData["SDKVersion"] = VersionUpdateManager.PackageVersion;
            jData["UnityVersion"] = Application.unityVersion;
            jData["OSVersion"] = Environment.OSVersion.VersionString;

            return jData;
        }
    }
}
