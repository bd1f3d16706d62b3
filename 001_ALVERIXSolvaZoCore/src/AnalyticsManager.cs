/*
 * Drives the analytics lifecycle in the editor. On editor load, Init subscribes to quit requests
 * and login status changes. On a login event, ReloadCheck weighs a flag kept in
 * EncryptedDataManager against existing remote data under BasePath. If allowed, every static
 * method in this assembly marked AnalyticsLoad is invoked by reflection. On quit, every
 * AnalyticsExit method is invoked the same way and the flag is set to End. BasePath is the root
 * under which the other analytics classes write.
 */
using System;
using System.Reflection;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
    /// <summary>
    /// Marker for methods to run when analytics start; the manager searches only static methods and
    /// calls them with no arguments, so tagged methods must be parameterless.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public sealed class AnalyticsLoadAttribute : Attribute
    {
    }

    /// <summary>
    /// Marker for static, parameterless methods that OnQuit invokes when the editor is about to
    /// quit.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public sealed class AnalyticsExitAttribute : Attribute
    {
    }
    
    public static class AnalyticsManager
    {
        const string REPLACE_PATH = "/Packages/com.alverix.solvazo/PackageResources/Firebase";
        public const string BUILD_RUN_COUNT_KEY = "Build Run Count";
        public const string BUILD_RUN_SUCCEED_KEY = "Build Run Succeed";
        
        // Login Analytics
        private const string MACHINE_NAME_KEY = "Machin_name_key";
        private const string MACHINE_KEY_KEY = "Machin_key_key";

        /// <summary>
        /// Example: a user name of "User-42" gives "Auths/User-42/".
        /// </summary>
        public static string BasePath => $"{AnalyticsV3_Path}/{AnalyticsUserHelper.UserName}/";

        [InitializeOnLoadMethod]
        public static void Init()
        {
            // Removing before adding keeps a single quit subscription when Init runs again after a
            // domain reload.
            EditorApplication.wantsToQuit -= OnQuit;
            EditorApplication.wantsToQuit += OnQuit;
            
            LoginManager.OnLoginStatusChanged += LoginEvent;
        }

        public static string AnalyticsV3_Path => "Auths";
        
        /// <summary>
        /// Persisted state read by ReloadCheck: Reload is set when load methods run, End on quit,
        /// and None when nothing has been stored yet.
        /// </summary>
        public enum ManagerInitFlag
        {
            None,
            Reload,
            End,
        }
        
        private static async System.Threading.Tasks.Task<bool> ReloadCheck()
        {
            ManagerInitFlag initFlag = EncryptedDataManager.GetData<ManagerInitFlag>(
                nameof(ManagerInitFlag), ManagerInitFlag.None);
            string existingUserAnalytics = await FirebaseDatabaseHelper.GetJsonAsync(BasePath);

            // Start-up is skipped only when the flag still says Reload and remote data already
            // exists. After a quit (End), or with no remote data, the load methods run and the
            // flag is set back to Reload.
            if (initFlag == ManagerInitFlag.Reload && !string.IsNullOrEmpty(existingUserAnalytics))
            {
                return false;
            }
            
            EncryptedDataManager.SaveData(nameof(ManagerInitFlag), ManagerInitFlag.Reload);
            EncryptedDataManager.SaveFile();
            return true;
        }

        private static async void LoginEvent(bool isLoggedIn)
        {
            if (!await ReloadCheck())
            {
                return;
            }
            
            // Scans every type in this assembly. An exception while reflecting on or invoking
            // methods of one type is logged, the rest of that type's methods are skipped, and the
            // loop moves on to the next type.
            foreach (var itemType in typeof(AnalyticsManager).Assembly.GetTypes())
            {
                try
                {
                    foreach (var itemMethod in itemType.GetMethods(
                                 BindingFlags.Static
                                 | BindingFlags.Public
                                 | BindingFlags.NonPublic))
                    {
                        object[] attributes = itemMethod.GetCustomAttributes(typeof(AnalyticsLoadAttribute), false);
                        if (attributes.Length > 0)
                        {
                            // Tagged methods run in whatever order reflection returns them, so no
                            // load method should depend on another having run first.
                            itemMethod.Invoke(null, null);
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }

        /// <summary>
        /// Always returns true, so quitting is never blocked; async exit methods are started here
        /// but not awaited.
        /// </summary>
        private static bool OnQuit()
        {
            foreach (var itemType in typeof(AnalyticsManager).Assembly.GetTypes())
            {
                try
                {
                    foreach (var itemMethod in itemType.GetMethods(
                                 BindingFlags.Static
                                 | BindingFlags.Public
                                 | BindingFlags.NonPublic))
                    {
                        object[] attributes = itemMethod.GetCustomAttributes(typeof(AnalyticsExitAttribute), false);
                        if (attributes.Length > 0)
                        {
                            itemMethod.Invoke(null, null);
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }

            try
            {
                // Setting End lets the next login run the load methods again.
                EncryptedDataManager.SaveData(nameof(ManagerInitFlag), ManagerInitFlag.End);
                EncryptedDataManager.SaveFile();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            return true;
        }
    }
}
