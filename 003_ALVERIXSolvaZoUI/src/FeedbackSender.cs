/*
 * Sends one feedback submission to the backend. First it checks sign-in, then it optionally
 * uploads a PNG of the attached image, then it saves a JSON record. FeedbackData builds that
 * record when it is constructed: the caller's type, image link and text, plus the OS, SDK and
 * Unity versions, the user id, the project root path and the current debug log entries. The method
 * returns false as soon as a step fails, and true only when the final save succeeds.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ALVERIX.SolvaZo.Core;
using ALVERIX.SolvaZo.DebugLog;
using Newtonsoft.Json;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.UI
{
    public static class FeedbackSender
    {
        public static async Task<bool> SendAsync(string feedbackType, Texture2D texture, params string[] contents)
        {
            // If the sign-in check fails, nothing is uploaded and the caller gets false.
            if (!await FirebaseWebRequest.SignInCheck())
            {
                return false;
            }

            // Stays an empty string when no image is attached, so ImageLink is written as empty.
            var link = string.Empty;
            if (texture != null)
            {
                // The image is uploaded before the record is written so the record can hold its
                // link. A failed upload stops the method before any record is saved.
                var (success, imageLink) = await FirebaseWebRequest.PostFeedbackImageAsync(texture.EncodeToPNG());
                if (!success)
                {
                    return false;
                }
                link = imageLink;
            }
            
            var data = new FeedbackData(feedbackType, link, contents);
            // The key is the local time to the second as fourteen digits. Two submissions within
            // the same second produce the same path.
            var path = $"Feedbacks/{DateTime.Now:yyyyMMddHHmmss}";
            var json = JsonConvert.SerializeObject(data);
            
            return await FirebaseDatabaseHelper.SaveJsonAsync(path, json);
        }
        
        /// <summary>
        /// Opt-in serialization writes only the fields marked JsonProperty, under the given names,
        /// even though they are private.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class FeedbackData
        {
            [JsonProperty(PropertyName = "OSVersion")] private string _osVersion;
		
            [JsonProperty(PropertyName = "SDKVersion")] private string _sdkVersion;
		
            [JsonProperty(PropertyName = "UnityVersion")] private string _unityVersion;
        
            [JsonProperty(PropertyName = "UserId")] private int _userId;
        
            [JsonProperty(PropertyName = "FeedbackType")] private string _feedbackType;

            [JsonProperty(PropertyName = "ProjectPath")]
            private string _projectPath;

            [JsonProperty(PropertyName = "DebugConsole")]
            private DebugLog[] _debugLogs;
            
            [JsonProperty(PropertyName = "ImageLink")]
            private string _imageLink;

            [JsonProperty(PropertyName = "Contents")]
            private string[] _contents;
            
            /// <summary>
            /// Every environment value is read here, so the record describes the editor at the
            /// moment of sending.
            /// </summary>
            public FeedbackData(string feedbackType, string imageLink, params string[] contents)
            {
                _osVersion = SystemInfo.operatingSystem;
                _sdkVersion = VersionUpdateManager.GetVersion();
                _unityVersion = Application.unityVersion;
                _userId = User.id;
                _feedbackType = feedbackType;
                _imageLink = imageLink;
                _contents = contents;
                _projectPath = GetProjectRootPath();
                _debugLogs = GetDebugLogs();
            }

            private string GetProjectRootPath()
            {
                var currentPath = Application.dataPath;
                const string assetsPath = "/Assets";
                // Cuts the trailing "/Assets", so ".../MyProject/Assets" becomes ".../MyProject".
                // This relies on dataPath ending in those seven characters.
                var rootPath = currentPath.Substring(0, currentPath.Length - assetsPath.Length);
                
                return rootPath;
            }

            private DebugLog[] GetDebugLogs()
            {
                var manager = new LogManager();
                // This call fills the new LogManager before its Logs are read.
                manager.KnownLogsMessageReceived();
                var array = manager.Logs.Select(x => new DebugLog(x)).ToArray();

                return array;
            }
            
            [JsonObject(MemberSerialization.OptIn)]
            private class DebugLog
            {
                [JsonProperty(PropertyName = "LogType")]
                private string _logType;
                
                [JsonProperty(PropertyName = "LogGroup")]
                private string _logGroup;

                [JsonProperty(PropertyName = "Message")]
                private string _message;

                [JsonProperty(PropertyName = "StackTrace")]
                private string _stackTrace;

                [JsonProperty(PropertyName = "Timestamp")]
                private string _timestamp;

                public DebugLog(LogEntry entry)
                {
                    _logType = entry.LogType.ToString();
                    _logGroup = entry.LogGroup.ToString();
                    _message = entry.Message;
                    _stackTrace = entry.StackTrace;
                    // Written as an ISO-style timestamp with six fractional digits; K adds the
                    // offset or kind marker.
                    _timestamp = entry.Timestamp.ToString("yyyy-MM-ddTHH:mm:ss.ffffffK");
                }
            }
        }
    }
}
