/*
 * Records one editor connection session. When analytics load, it stamps a start time from
 * AnalyticsDateTimeHelper. On exit, it stamps an end time and saves the session through
 * FirebaseDatabaseHelper under SessionPath plus a date path. The AnalyticsLoad and AnalyticsExit
 * attributes let AnalyticsManager find and call both methods by reflection. OnConnetSession must
 * have finished before OnQuit for anything to be saved.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
    public static class AnalyticsConnetSession
    {
        public class ConnectSession
        {
            public string EndingTime;

            /// <summary>
            /// Excluded from the saved JSON; StartTime is only used to build the storage path.
            /// </summary>
            [JsonIgnore]
            public DateTime StartTime;
        }

        public const string SESSION_REMAIN = "Session remain";
        private static ConnectSession _session;

        public static string SessionPath
        {
            get
            {
                if (string.IsNullOrEmpty(_sessionPath))
                {
                    _sessionPath = AnalyticsManager.BasePath + "/SessionDatas/";
                }

                return _sessionPath;
            }
        }
        
        private static string _sessionPath = string.Empty;

        [AnalyticsLoad]
        public static async void OnConnetSession()
        {
            DateTime dateTime = await AnalyticsDateTimeHelper.GetDateTime();
            _session = new ConnectSession()
            {
                StartTime = dateTime
            };
        }

        [AnalyticsExit]
        public static async void OnQuit()
        {
            DateTime endTime = await AnalyticsDateTimeHelper.GetDateTime();
            if (_session == null)
            {
                return;
            }
            _session.EndingTime = endTime.ToString("G"); // 格式化时间成文本
            // Year and month are unpadded while the day uses two digits, so day 5 of month 3 gives
            // "…/3/05".
            string datePath = $"{_session.StartTime.Year}/{_session.StartTime.Month}/{_session.StartTime:dd}";
            // The key ends with the start time in short-time format, so two sessions starting in
            // the same minute of one day target the same path.
            await FirebaseDatabaseHelper.SaveAsync($"{SessionPath}/{datePath}/{_session.StartTime:t}", _session);
        }
    }

}
