/*
 * On editor start, reads the current time, works out how many ticks have passed since the count
 * saved on the previous start, and then saves the new tick count for the next run.
 */
using ALVERIX.EditorTutorialSystem;
using ALVERIX.SolvaZo.Core;

namespace ALVERIX.SolvaZo.Editor.AnalyticsManager.AnalyticsDataFromGitHub
{
    public class ActiveUser
    {
        public const string SAVED_TICK_TIME = "Save tick time";
        public const string END_FLAG = "actived end flag";
        public const string ACTIVE_USER_HEAD = "ActiveUserData";

        public long SpanTime;
        public long StartTime;

        [AnalyticsLoad]
        public static async void OnEditorStart()
        {
            var dateTime = await AnalyticsDateTimeHelper.GetDateTime();
            var savedTicks = long.Parse(EncryptedDataManager.GetData(SAVED_TICK_TIME, "0"));

            ActiveUser currentUssage = new ActiveUser();
            currentUssage.StartTime = dateTime.Ticks;
            // A saved value of 0 means there was no earlier start, so the span stays 0. For
            // example, a saved count of 1,000 and a current count of 1,600 give a span of 600.
            currentUssage.SpanTime = savedTicks == 0 ? 0 : dateTime.Ticks - savedTicks;

            string path = ACTIVE_USER_HEAD + "/" + AnalyticsUserHelper.isDeveloperOrUser + "/" +
                          AnalyticsUserHelper.UserName;

            EncryptedDataManager.SaveData(SAVED_TICK_TIME, dateTime.Ticks.ToString());
        }
    }
}
