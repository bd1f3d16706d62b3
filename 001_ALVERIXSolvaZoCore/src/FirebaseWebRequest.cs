/*
 * Sends HTTP requests to a JSON database, to an identity sign-up and sign-in endpoint and to a
 * storage bucket, and records install analytics. Every data call first awaits SignInCheck and then
 * appends the shared AuthManager's Token as the auth query parameter. Database paths become
 * "{base}{path}.json" URLs. InstallCounter reads a stored sign-in time, then writes an analytics
 * chunk and a machine record to the same path through FirebaseDatabaseHelper.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using static ALVERIX.SolvaZo.Core.AuthManager;

namespace ALVERIX.SolvaZo.Core
{
    public static class FirebaseWebRequest
    {
        /// <summary>
        /// Paths are appended directly, so path "users/abc" becomes
        /// "{FIRE_BASE_URL}users/abc.json?auth={token}"; the base must end with "/" and the path
        /// should not start with one.
        /// </summary>
        public static readonly string FIRE_BASE_URL = WebServiceUrl.Map("https://sdk-database.example/");

        public static readonly string SING_URL = WebServiceUrl.Map("https://identitytoolkit.googleapis.com/v1/accounts:signUp?key=YOUR_FIREBASE_API_KEY");

        public static readonly string LOGIN_URL = WebServiceUrl.Map("https://identitytoolkit.googleapis.com/v1/accounts:signInWithPassword?key=YOUR_FIREBASE_API_KEY");
        private static readonly string FeedbackUrl = WebServiceUrl.Map("https://firebasestorage.googleapis.com/v0/b/YOUR_STORAGE_BUCKET/o/");

        /// <summary>
        /// Shared by every method here except SaveJsonAsync, which creates its own client for each
        /// call.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient();
        /// <summary>
        /// Single instance whose IsAuthenticated and Token are read by every request, so one
        /// sign-in serves all later calls.
        /// </summary>
        private static readonly AuthManager _authManager = new AuthManager();

        /// <summary>
        /// Returns the body on HTTP 200 and null on any other status. It returns an empty string
        /// when sign-in fails or the request throws, so callers must treat both null and "" as no
        /// data.
        /// </summary>
        public async static Task<string> GetAsync(string path)
        {
            var signIn = await SignInCheck();
            if (signIn == false)
                return "";

            try
            {
                var response = await _client.GetAsync(new Uri($"{FIRE_BASE_URL}{path}.json?auth={_authManager.Token}"));
                return response.StatusCode == System.Net.HttpStatusCode.OK ? await response.Content.ReadAsStringAsync() : null;
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError(ex);
                return "";
            }
        }

        public static string LoginUserName => $"User-{User.id}@sdk-users.example";

        /// <summary>
        /// Returns null without sending anything while LoginManager.isLogin is false. It first
        /// tries to create the account; a 400 reply is taken as the cue to sign in with the same
        /// body through Login, and any other failure returns null.
        /// </summary>
        public async static Task<FirebaseSignInResponse> SignIn(RequestBody body)
        {
            if (LoginManager.isLogin == false)
            {
                UnityEngine.Debug.Log("Wait for login");
                return null;
            }
        
            //Create Account
            var jsonBodyData = Newtonsoft.Json.JsonConvert.SerializeObject(body);
            var content = new StringContent(jsonBodyData, Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(new Uri(SING_URL), content);
            if (response.IsSuccessStatusCode)
            {
                var readData = await response.Content.ReadAsStringAsync();
                return Newtonsoft.Json.JsonConvert.DeserializeObject<FirebaseSignInResponse>(readData);
            }
            //Login
            if (response.StatusCode == System.Net.HttpStatusCode.BadRequest)
                return await Login(body);

            return null;
        }

        private async static Task<FirebaseSignInResponse> Login(RequestBody body)
        {
            var jsonBodyData = Newtonsoft.Json.JsonConvert.SerializeObject(body);
            var content = new StringContent(jsonBodyData, Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(new Uri(LOGIN_URL), content);
            if (response.IsSuccessStatusCode)
            {
                var readData = await response.Content.ReadAsStringAsync();
                return Newtonsoft.Json.JsonConvert.DeserializeObject<FirebaseSignInResponse>(readData);
            }
            return null;
        }

        public async static Task<bool> SaveJsonAsync(string path, string data)
        {
            var signIn = await SignInCheck();
            if (signIn == false)
                return false;

            var endPoint = $"{FIRE_BASE_URL}{path}.json?auth={_authManager.Token}";

            try
            {
                // The data string is sent unchanged as the body, so it must already be valid JSON.
                var request = new HttpRequestMessage(new HttpMethod("PATCH"), endPoint)
                {
                    Content = new StringContent(data, Encoding.UTF8, "application/json")
                };
                
                using (HttpClient client = new HttpClient())
                {
                    var response = await client.SendAsync(request);
                    // Throws on any non-2xx status, and the catch turns that into false; a 2xx
                    // other than 200, such as 204, reaches the log below and also returns false.
                    response.EnsureSuccessStatusCode();

                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        return true;

                    UnityEngine.Debug.Log(response.StatusCode);
                    return false;
                }
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError(ex);
                return false;
            }
        }

        public async static Task<bool> SaveValueAsync(string path, string data)
        {
            var signIn = await SignInCheck();
            if (signIn == false)
                return false;

            var endPoint = $"{FIRE_BASE_URL}{path}.json?auth={_authManager.Token}";

            try
            {
                // Wraps data in quotes so it is stored as a JSON string: data abc is sent as
                // "abc".
                var content = new StringContent("\"" + data + "\"", Encoding.UTF8, "application/json");
                var response = await _client.PutAsync(endPoint, content);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    return true;
                UnityEngine.Debug.Log(response.StatusCode);
                return false;
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError(ex);
                return false;
            }
        }

        /// <summary>
        /// Short-circuits, so AuthManager.SignIn runs only while IsAuthenticated is false, using
        /// the User-{id} name.
        /// </summary>
        public async static Task<bool> SignInCheck()
        {
            return _authManager.IsAuthenticated || await _authManager.SignIn($"User-{User.id}");
        }

        /// <summary>
        /// Extension method on HttpClient that wraps content in a PATCH request and sends it
        /// through client.
        /// </summary>
        public static Task<HttpResponseMessage> PatchAsync(this HttpClient client, string requestUri, HttpContent content)
        {
            var request = new HttpRequestMessage(new HttpMethod("PATCH"), requestUri)
            {
                Content = content
            };
            return client.SendAsync(request);
        }

        /// <summary>
        /// Returns (true, download URL) on HTTP 200 and (false, empty) when sign-in fails or the
        /// upload gets any other status; exceptions from the upload are not caught here.
        /// </summary>
        public async static Task<(bool,string)> PostFeedbackImageAsync(byte[] bytes)
        {
            string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            var random = new System.Random();
            // Picks 16 random characters from the 62 letters and digits above; with ".png" added,
            // the file name is 20 characters long.
            string fileName = new string(Enumerable.Range(0, 16)
                .Select(_ => chars[random.Next(chars.Length)])
                .ToArray());

            fileName += ".png";
            var signIn = await SignInCheck();
            if (signIn == false)
                return (false, string.Empty);
            // SignInCheck above makes sure a signed-in token is available for this request.
            var endPoint = $"{FeedbackUrl}{fileName}?auth={_authManager.Token}";

            using (MemoryStream stream = new MemoryStream(bytes))
            using (StreamContent content = new StreamContent(stream))
            {

                content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("image/jpeg");

                using (HttpResponseMessage response = await _client.PostAsync(endPoint, content))
                {

                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // The returned URL leaves out the auth token and adds alt=media, which
                        // asks for the stored file's contents.
                        return (true, $"{FeedbackUrl}{fileName}?alt=media");
                    }
                    else
                    {
                        var error = await response.Content.ReadAsStringAsync();
                        error = TranslationDatabase.GetTranslation("FEEDBACK_SEND_ERROR") + "\n"+ error;
                        return (false, string.Empty);
                    }
                }
            }
        }
    }

    public class InstallCounter
    {
        public const string INSTALL_DATA_CHUNK = "Install_data_chunk";
        public const string INSTALL_FLAG = "Install_Value_Data_13.0";

        private enum InstallFlag
        {
            None,
            Done
        }

        /// <summary>
        /// Reads the stored SignInTime before writing anything, so a time that is already stored is
        /// kept. It then saves the analytics chunk and the LoginMachine record under the same path,
        /// in that order. A null BasePath becomes "", which makes the first read "/SignInTime".
        /// </summary>
        [AnalyticsLoad]
        public static async void InstallCheck()
        {
            string path = AnalyticsManager.BasePath ?? "";
            var oldTimeString = await FirebaseDatabaseHelper.GetAsync<string>($"{path}/SignInTime");
            try{
                var chunk = GetInstallChunk();
                await FirebaseDatabaseHelper.SaveAsync(path, chunk);

                var loginMachine = GetLoginMachine(oldTimeString);
                await FirebaseDatabaseHelper.SaveAsync($"{path}", loginMachine);
            }
            catch (Exception ex){
                UnityEngine.Debug.LogError(ex);
                return;
            }
        }
        /// <summary>
        /// SignInTime keeps oldTime when it is non-empty and otherwise takes the current time in
        /// the "u" sortable pattern; the version fields are read fresh on every call.
        /// </summary>
        private static LoginMachine GetLoginMachine(string oldTime)
        {
            var now = System.DateTime.Now;
            var loginMachineData = new LoginMachine()
            {
                SignInTime = string.IsNullOrEmpty(oldTime) ? now.ToString("u") : oldTime,
                InstallData = new InstallDataChunk
                {
                    SDKVersion = VersionUpdateManager.PackageVersion,
                    UnityVersion = UnityEngine.Application.unityVersion,
                    OSVersion = System.Environment.OSVersion.VersionString
                },
            };
            return loginMachineData;
        }
        /// <summary>
        /// The email is the lowercased UserName plus a fixed domain suffix, so "Dev01" and "dev01"
        /// give the same value.
        /// </summary>
        private static AnalyticsChunk GetInstallChunk()
        {
            var id = AnalyticsUserHelper.UserName;
            var type = AnalyticsUserHelper.isDeveloperOrUser;

            var chunk = new AnalyticsChunk()
            {
                UserID = id,
                UserType = type,
                email = id.ToLower() + "@sdk-users.example"
            };
            return chunk;
        }

        /// <summary>
        /// InstallCheck is async void, so this returns before its reads and writes finish.
        /// </summary>
        public static void InstallDataTest()
        {
            InstallCheck();
        }
    }
}
