/*
 * Derives identity strings for analytics: a per-user name from User.id, a cached "User" or
 * "Developer" label chosen by the standalone scripting backend, and a creation timestamp stored
 * once through EncryptedDataManager and read back on every access.
 */
using System;
using UnityEditor;
using UnityEngine;
using UnityEngine.Networking;

namespace ALVERIX.SolvaZo.Core
{
    public static class AnalyticsUserHelper
    {
        /// <summary>
        /// Cache for isDeveloperOrUser; an empty string means it has not been computed yet.
        /// </summary>
        static string _isDeveloperOrUser = string.Empty;
        
        public const string CREATE_TIME = "AnalyticsUserHelper_CREATE_TIME";
        
        public static string UserName => $"User-{User.id}";

        /// <summary>
        /// Get whether the user is a regular user or a developer
        /// </summary>
        public static string isDeveloperOrUser
        {
            get
            {
                if (string.IsNullOrEmpty(_isDeveloperOrUser))
                {
                    _isDeveloperOrUser = GetStringIfDeveloperOrUser();
                }

                return _isDeveloperOrUser;
            }
        }

        public static string CreateTime
        {
            get
            {
                // Only the first read stores a value; later reads return that same stored
                // timestamp.
                if (!EncryptedDataManager.HasValue(CREATE_TIME))
                {
                    // Ticks are 100-nanosecond intervals since year 1 in local time, kept as a
                    // decimal string.
                    string ticks = DateTime.Now.Ticks.ToString();
                    EncryptedDataManager.SaveData(CREATE_TIME, ticks);
                }
                
                return EncryptedDataManager.GetData(CREATE_TIME, "");
            }
        }

        public static string GetUserName()
        {
            return FirebaseWebRequest.LoginUserName;
        }

        public static string GetStringIfDeveloperOrUser()
        {
            // An IL2CPP standalone backend counts as "User"; any other backend counts as
            // "Developer".
            if (PlayerSettings.GetScriptingBackend(BuildTargetGroup.Standalone) == ScriptingImplementation.IL2CPP)
            {
                return "User";
            }
            else
            {
                return "Developer";
            }
        }
    }
}
