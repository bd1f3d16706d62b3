/*
 * Plain data holders for user identity, install environment and sign-in records, with public
 * fields so they serialize as they are.
 */
namespace ALVERIX.SolvaZo.Core
{
    public class AnalyticsChunk
    {
        public string UserID;
        public string UserType;  // User or Developer
        public string email;
    }

    public class InstallDataChunk
    {
        public string SDKVersion;
        public string OSVersion;
        public string UnityVersion;
    }
    
    public class LoginMachine
    {
        public string SignInTime;
        public InstallDataChunk InstallData;
    }
}
