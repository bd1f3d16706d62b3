/*
 * Consent gate and thin wrapper for database writes and reads through FirebaseWebRequest. Each
 * write first passes CheckBeforeSave, which reads the stored AnalyticsAgreement from
 * EncryptedDataManager. With Agree the write goes ahead and with Disagree it is skipped. With None
 * the consent dialog opens and the write is skipped for now, then re-sent through SaveJsonAsync if
 * the user agrees. Skipped writes still return true. Reads go straight to FirebaseWebRequest
 * without the consent check.
 */
using Newtonsoft.Json;
using System;
using System.Reflection;
using System.Threading.Tasks;
using UnityEditor;
using Object = UnityEngine.Object;

namespace ALVERIX.SolvaZo.Core
{
    public static class FirebaseDatabaseHelper
    {
        /// <summary>
        /// Stored under the "AnalyticsAgreement" key; None means the user has not answered yet.
        /// </summary>
        public enum AnalyticsAgreement
        {
            None,
            Agree,
            Disagree
        }
        
        public static async Task<bool> SaveJsonAsync(string path, string data)
        {
            if (!CheckBeforeSave(path, data))
            {
                // Returns true even when consent holds the write back, so callers cannot tell a
                // skipped write from a sent one.
                return true;
            }
            
            return await FirebaseWebRequest.SaveJsonAsync(path, data);
        }

        public static async Task<bool> SetValueAsync(string path, string data)
        {
            if (!CheckBeforeSave(path, data))
            {
                return true;
            }
            
            return await FirebaseWebRequest.SaveValueAsync(path, data);
        }

        private static bool CheckBeforeSave(string path, string data)
        {
            AnalyticsAgreement agreement = EncryptedDataManager.GetData("AnalyticsAgreement", AnalyticsAgreement.None);
            if (agreement == AnalyticsAgreement.None)
            {
                AnalyticsAgreementDialog window = AnalyticsAgreementDialog.ShowAnalyticsAgreementDialog();
                // Each held-back write adds its own handler capturing its path and data; because
                // GetWindow reuses one window, agreeing re-sends every write made while the dialog
                // was open.
                window.OnAgreeResultClicked += async result =>
                {
                    if (result)
                    {
                        EncryptedDataManager.SaveData("AnalyticsAgreement", AnalyticsAgreement.Agree);
                        EncryptedDataManager.SaveFile();
                        // The re-send passes the check because Agree was saved just above; writes
                        // that began in SetValueAsync are re-sent through SaveJsonAsync.
                        await SaveJsonAsync(path, data);
                    }
                    else
                    {
                        EncryptedDataManager.SaveData("AnalyticsAgreement", AnalyticsAgreement.Disagree);
                        EncryptedDataManager.SaveFile();
                    }
                };
            }

            // Still returns false right after the dialog is shown, because agreement holds the
            // value read before it opened.
            if (agreement != AnalyticsAgreement.Agree)
            {
                return false;
            }

            return true;
        }
        
        public static async Task<bool> SaveAsync(string path, object data)
        {
            string jsonStr = JsonConvert.SerializeObject(data);
            return await SaveJsonAsync(path, jsonStr);
        }

        public static async Task<string> GetJsonAsync(string path)
        {
            return await FirebaseWebRequest.GetAsync(path);
        }

        public static async Task<T> GetAsync<T>(string path)
        {
            string result = await GetJsonAsync(path);

            // Deserializes the raw JSON text into T with Newtonsoft's default settings.
            return JsonConvert.DeserializeObject<T>(result);
        }

        [MenuItem("SolvaZo/DebugUser")]
        public static void DebugUser()
        {
            // Logs every static field of User, public and non-public, with its current value.
            FieldInfo[] fs = typeof(User).GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);

            foreach (FieldInfo item in fs)
            {
                object val = item.GetValue(null);
                UnityEngine.Debug.Log($"{item.Name}: {val}");
            }
        }
    }
}
