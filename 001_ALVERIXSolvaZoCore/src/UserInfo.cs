/*
 * Turns a refresh token into the logged-in user's profile and icon, kept in static fields of User.
 * GetUserInfo first posts a refresh-token grant through AccessTokenProvider to get an ID token. It
 * then calls Profile.GetAsync with that token as a bearer token and copies the user fields and
 * license array from the deserialized reply. Finally it downloads the icon and crops it to a
 * circle. Both network helpers wrap a UnityWebRequest completion in a TaskCompletionSource and
 * report through a ProvideHandle instead of throwing, with NetworkException carrying the HTTP
 * code.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Security.Authentication;
using UnityEditor;
using UnityEngine;
using System.Security.Policy;

namespace ALVERIX.SolvaZo.Core
{
    public class User
    {
        /// <summary>
        /// Wire shape of the user object. With opt-in serialization, Newtonsoft reads only the
        /// fields marked JsonProperty, matching their names to the JSON keys; the properties expose
        /// them read-only.
        /// </summary>
        [Serializable]
        [JsonObject(MemberSerialization.OptIn)]
        public class UserInfo
        {
            [JsonProperty] private readonly int id;
            [JsonProperty] private readonly string dalnevik_id;
            [JsonProperty] private readonly string name_ja;
            [JsonProperty] private readonly string name_en;
            [JsonProperty] private readonly Icon icon;
            /// <summary>
            /// Read from the license_plan key. GetUserInfo stores Profile.licenses instead of this
            /// array.
            /// </summary>
            [JsonProperty] private readonly Licenese[] license_plan;

            public int _Id
            {
                get
                {
                    return id;
                }
            }

            public string _Dalnevik_id
            {
                get
                {
                    return  dalnevik_id;
                }
            }


            public string _Name_ja
            {
                get
                {
                    return name_ja;
                }
            }

            public string _Name_en
            {
                get
                {
                    return name_en;
                }
            }

            public Icon _Icon
            {
                get
                {
                    return icon;
                }
            }

            public Licenese[] Liceneses
            {
                get { return license_plan; }
            }

            [JsonObject(MemberSerialization.OptIn)]
            public class Icon
            {
                [JsonProperty]
                private readonly string url;

                public string _Url
                {
                    get
                    {
                        return url;
                    }
                }
            }
        }

        /// <summary>
        /// Serves both as the request object, holding the server address and token, and as the
        /// deserialized reply carrying user and licenses.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class Profile
        {
            [JsonObject(MemberSerialization.OptIn)]
            public class Result
            {
                [JsonProperty] private readonly Profile profile;
            }


            [JsonProperty] readonly UserInfo user;
            [JsonProperty] readonly Licenese[] licenses;


            /// <summary>
            /// NetworkException nested in Profile, used by GetAsync; it has the same shape as
            /// User.NetworkException.
            /// </summary>
            public class NetworkException : Exception
            {
                public NetworkException(string message, long statusCode) : base(message)
                {
                    StatusCode = statusCode;
                }

                public long StatusCode { get; internal set; }
            }


            readonly string _oauthServer;
            readonly string _accessToken;

            public Profile(string oauthServer, string accessToken)
            {
                _oauthServer = oauthServer;
                _accessToken = accessToken;
            }

            public UserInfo _User
            {
                get
                {
                    return user;
                }
            }

            public Licenese[] _Licenses
            {
                get
                {
                    return licenses;
                }
            }



            public async Task<ProvideHandle<Profile>> GetAsync(string Token)
            {
                // The completed callback sets the TaskCompletionSource, which lets the await below
                // resume once the request ends.
                var tcs = new TaskCompletionSource<AsyncOperation>();
                var request = UnityEngine.Networking.UnityWebRequest.Get($"{_oauthServer}.jdon");
                request.SetRequestHeader("Authorization", $"Bearer {_accessToken}");
                request.SetRequestHeader("Content-Type", "application/json");

                request.SendWebRequest().completed += x => tcs.SetResult(x);

                await tcs.Task;

                var handle = new ProvideHandle<Profile>();

                // Only connection and protocol errors fail the handle; any other result goes on to
                // deserialization.
                if (request.result == UnityEngine.Networking.UnityWebRequest.Result.ConnectionError ||
                    request.result == UnityEngine.Networking.UnityWebRequest.Result.ProtocolError)
                {
                    handle.Fail(new NetworkException(request.error, request.responseCode));
                    return handle;
                }
                
                var result = JsonConvert.DeserializeObject<Profile>(request.downloadHandler.text);

                // The raw reply text is kept in editor preferences, and every logout path deletes
                // this key.
                EditorPrefs.SetString("SolvaZo_LoginDatas", request.downloadHandler.text);
                

                handle.Success(result);



                return handle;
            }
            /// <summary>
            /// Holds the outcome of one async operation. Either Success or Fail sets IsCompleted,
            /// and only Fail sets IsFailed.
            /// </summary>
            [Serializable]
            public class ProvideHandle<T>
            {
                public T Result { get; private set; }
                public Exception OperationException { get; private set; }

                public event Action<ProvideHandle<T>> Completed;

                public bool IsCompleted { get; private set; }
                public bool IsFailed { get; private set; }

                internal void Success(T value)
                {
                    Result = value;
                    IsCompleted = true;
                    Completed?.Invoke(this);
                }

                internal void Fail(Exception exception)
                {
                    OperationException = exception;
                    IsCompleted = true;
                    IsFailed = true;
                    // On failure Completed receives null, so subscribers must keep their own
                    // handle reference to read OperationException.
                    Completed?.Invoke(null);
                }

            }
        }
        /// <summary>
        /// Static state shared with LoginManager and UserMenu. Each successful GetUserInfo
        /// overwrites it, and neither failure nor Logout clears it.
        /// </summary>
        public static UserInfo.Icon icon;
        public static Licenese[] licenese;
        public static Texture iconImage;

        /// <summary>
        /// Stays -1 until a profile has loaded.
        /// </summary>
        public static int id = -1;
        public static string sub = "";
        public static string dalnevik_id = "";
        public static string name_ja = "";
        public static string name_en = "";
        /// <summary>
        /// True only when the last GetUserInfo got a profile; LoginManager.Login reads it right
        /// after awaiting.
        /// </summary>
        public static bool GetProfStatus = false;
        /// <summary>
        /// ID token from the refresh grant, used as the bearer token for the profile request.
        /// </summary>
        static string IdToken = "";
        readonly List<Team> teams;
        public static string DalnevikCloudWorldIDUrl = WebServiceUrl.Map("https://license.api.worldportal.example");
        public static string DalnevikCloudBaseUrl = WebServiceUrl.Map("https://account.worldportal.example");
        public static string DalnevikAccountClientId = "YOUR_CLIENT_ID";
        public static string DalnevikAccountRedirect = "urn:ietf:wg:oauth:2.0:oob";

        /// <summary>
        /// Returns default on every completed path; callers read the static fields instead. A
        /// failed profile request logs the error, clears GetProfStatus and calls Logout.
        /// </summary>
        public static async Task<Profile> GetUserInfo(string Token)
        {
            await GetIdToken(Token);

            var profile = new Profile($"{DalnevikCloudWorldIDUrl}/v1/profile/me", IdToken);

                          
            var result = await profile.GetAsync(Token);


            if (result.IsFailed == true) // リクエストしたデータに失敗したかどうかをチェック
            {
                Debug.LogError(result.OperationException);

                GetProfStatus = false;
                LoginManager.Logout(false);
                return default;
            }

            GetProfStatus = true;
            id = result.Result._User._Id;
            dalnevik_id = result.Result._User._Dalnevik_id;
            name_ja = result.Result._User._Name_ja;
            name_en = result.Result._User._Name_en;
            icon = result.Result._User._Icon;
            licenese = result.Result._Licenses;
            // The icon is fetched last, so iconImage changes only after the text fields and
            // licenses are set.
            iconImage = await User.GetIconAsync();
            return default;
        }

        public static async Task<Texture> GetIconAsync()
        {
            // With no icon or URL, the placeholder asset is returned and no network call is made.
            if (icon == null || String.IsNullOrEmpty(icon._Url))
            {
                return AssetDatabase.LoadAssetAtPath<Texture2D>(PathManager.GetUserIconPlaceholderPath);
            }
            using (var httpClient = new System.Net.Http.HttpClient())
            {
                var response = await httpClient.GetAsync(icon._Url);

                // A failed status returns null, which UserMenu treats as not yet loaded and
                // retries.
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }
                var imageData = await response.Content.ReadAsByteArrayAsync();
                // The 2x2 size is only a starting value; LoadImage resizes the texture to the
                // decoded image.
                Texture2D imageTexture = new Texture2D(2, 2);
                imageTexture.LoadImage(imageData);

                // Convert to circle texture
                Texture2D circleIcon = CropToCircle(imageTexture);

                return circleIcon;
            }
        }

        /// <summary>
        /// Keeps pixels inside a circle centered at (radius, radius) and makes the rest
        /// transparent. With width 4, radius is 2. Pixel (0,0) has 2*2+2*2=8 &gt; 4, so it becomes
        /// transparent. Pixel (2,0) has 0+4=4 ≤ 4, so it is kept.
        /// </summary>
        static Texture2D CropToCircle(Texture2D texture)
        {
            Texture2D circleIcon = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);
            Color32[] texturePixels = texture.GetPixels32();
            Color32[] circlePixels = new Color32[texturePixels.Length];
            
            // The circle depends on width only, so in a taller image every row farther than radius
            // from row radius is fully transparent.
            int radius = texture.width / 2; // Assuming the texture is a square

            for (int y = 0; y < texture.height; y++)
            {
                for (int x = 0; x < texture.width; x++)
                {
                    // GetPixels32 is row-major, so y*width+x indexes the same pixel in both
                    // arrays.
                    int pos = y * texture.width + x;
                    int dx = radius - x;
                    int dy = radius - y;

                    if (dx * dx + dy * dy <= radius * radius)
                    {
                        circlePixels[pos] = texturePixels[pos];
                    }
                    else
                    {
                        circlePixels[pos] = new Color32(0, 0, 0, 0); // Transparent pixel
                    }
                }
            }

            circleIcon.SetPixels32(circlePixels);
            // Apply uploads the pixel array; without it the texture keeps its previous contents.
            circleIcon.Apply();

            return circleIcon;
        }

        public static Texture2D GetPlaceholderIcon()
        {            
            return AssetDatabase.LoadAssetAtPath<Texture2D>(PathManager.GetUserIconPlaceholderPath);
        }

        /// <summary>
        /// Sends the profile request with the given bearer token and waits for it to finish;
        /// nothing from the response is read.
        /// </summary>
        public static async Task FetchPresignedUrl(string token)
        {
            var tcs = new TaskCompletionSource<AsyncOperation>();

            var request = UnityEngine.Networking.UnityWebRequest.Get(WebServiceUrl.Map("https://license.api.worldportal.example/v1/profile/me"));
            request.SetRequestHeader("Authorization", $"Bearer {token}");
            request.SetRequestHeader("Content-Type", "application/json");


            request.SendWebRequest().completed += x => tcs.SetResult(x);

            await tcs.Task;
        }

        static void ErrorMessage(string mes)
        {
            Debug.LogError(mes);
        }

        /// <summary>
        /// Runs the refresh-token grant. A null result schedules the logged-out menu and throws, so
        /// GetUserInfo stops before the profile request.
        /// </summary>
        async static Task GetIdToken(string refreshToken)
        {
            var result = await GetAccessTokenAsync(DalnevikCloudBaseUrl, DalnevikAccountClientId, DalnevikAccountRedirect, refreshToken);
            if (result == null)
            {
                EditorApplication.delayCall += () =>
                {
                    OnisLoginFalseCreateMenu();
                };
                throw new Exception("Login failed. Please check to see if you are authenticating with a registered account.");
            }
            IdToken = result.IdToken;
        }
        /// <summary>
        /// Same steps as LoginManager.OnisLoginFalseCreateMenu, so code in User can call it
        /// unqualified.
        /// </summary>
        public static void OnisLoginFalseCreateMenu()
        {
            LocalizedMenuItemsLoader.RemoveAll();
            LocalizedMenuItemsLoader.InitializeCustomMenuItemsAtLoggedOutState();
        }
        /// <summary>
        /// Logs the failure and returns null, which turns the handle into the null-or-result that
        /// GetIdToken checks.
        /// </summary>
        static async Task<AccessTokenProvider.Result> GetAccessTokenAsync(string oauthUri, string clientId, string redirectUri, string refreshToken)
        {
            var provider = new AccessTokenProvider(oauthUri, clientId, redirectUri);
            var handle = await provider.ProvideAccessTokenAsync(refreshToken);

            if (handle.IsFailed == true)
            {
                ErrorMessage($"Login failed. Failed to get access token.\n{handle.OperationException.Message}");
                return null;
            }

            
            return handle.Result;
        }

        /// <summary>
        /// Carries the HTTP response code; it is stored in a failed handle rather than thrown.
        /// </summary>
        public class NetworkException : Exception
        {
            public NetworkException(string message, long statusCode) : base(message)
            {
                StatusCode = statusCode;
            }

            public long StatusCode { get; internal set; }
        }

        /// <summary>
        /// Private handle for token requests, with the same rules as Profile.ProvideHandle,
        /// including null passed to Completed on failure.
        /// </summary>
        [Serializable]
        class ProvideHandle<T>
        {
            public T Result { get; private set; }
            public Exception OperationException { get; private set; }

            public event Action<ProvideHandle<T>> Completed;

            public bool IsCompleted { get; private set; }
            public bool IsFailed { get; private set; }

            internal void Success(T value)
            {
                Result = value;
                IsCompleted = true;
                Completed?.Invoke(this);
            }

            internal void Fail(Exception exception)
            {
                OperationException = exception;
                IsCompleted = true;
                IsFailed = true;
                Completed?.Invoke(null);
            }

        }

      
        /// <summary>
        /// Posts OAuth 2.0 token requests as form fields to the server address followed by
        /// /oauth/token.
        /// </summary>
        class AccessTokenProvider
        {


            /// <summary>
            /// The snake_case field names match the keys of the token response.
            /// </summary>
            [JsonObject(MemberSerialization.OptIn)]
            public class Result
            {
                [JsonProperty] private readonly string access_token;
                [JsonProperty] private readonly string token_type;
                [JsonProperty] private readonly int expires_in;
                [JsonProperty] private readonly string refresh_token;
                [JsonProperty] private readonly string scope;
                [JsonProperty] private readonly int created_at;
                [JsonProperty] private readonly string id_token;

                public string AccessToken { get { return access_token; } }
                public string TokenType { get { return token_type; } }
                public int ExpiresIn { get { return expires_in; } }
                public string RefreshToken { get { return refresh_token; } }
                public string Scope { get { return scope; } }
                public int CreatedAt { get { return created_at; } }
                public string IdToken { get { return id_token; } }
            }
            readonly string _oauthServer;
            readonly string _clientId;
            readonly string _redirectUri;
            public AccessTokenProvider(string oauthServer, string clientId, string redirectUri)
            {
                _oauthServer = oauthServer;
                _clientId = clientId;
                _redirectUri = redirectUri;
            }


            /// <summary>
            /// Authorization-code grant, which exchanges a one-time code for tokens.
            /// </summary>
            public async Task<ProvideHandle<AccessTokenProvider.Result>> ProvideRefreshTokenAsync(string code)
            {
                var dicFields = new Dictionary<string, string>
            {
                { "grant_type", "authorization_code" },
                { "client_id", _clientId },
                { "redirect_uri", _redirectUri },
                { "code", code },
            };

                return await ProvideAsync(dicFields);
            }

            /// <summary>
            /// Refresh-token grant; GetAccessTokenAsync uses this one.
            /// </summary>
            public async Task<ProvideHandle<AccessTokenProvider.Result>> ProvideAccessTokenAsync(string refreshToken)
            {
                var dicFields = new Dictionary<string, string>
            {
                { "grant_type", "refresh_token" },
                { "client_id", _clientId },
                { "redirect_uri", _redirectUri },
                { "refresh_token", refreshToken },
            };

                return await ProvideAsync(dicFields);
            }

            async Task<ProvideHandle<AccessTokenProvider.Result>> ProvideAsync(Dictionary<string, string> dicFields)
            {
                var form = new WWWForm();

                // Each dictionary entry becomes one form field.
                foreach (var keyValuePair in dicFields)
                {
                    form.AddField(keyValuePair.Key, keyValuePair.Value);
                }

                var tcs = new TaskCompletionSource<AsyncOperation>();

                var request = UnityEngine.Networking.UnityWebRequest.Post($"{_oauthServer}/oauth/token", form);
                request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");

                request.SendWebRequest().completed += x => tcs.SetResult(x);

                await tcs.Task;

                var handle = new ProvideHandle<AccessTokenProvider.Result>();

                // Same failure rule as Profile.GetAsync: only connection and protocol errors fail
                // the handle.
                if (request.result == UnityEngine.Networking.UnityWebRequest.Result.ConnectionError ||
                    request.result == UnityEngine.Networking.UnityWebRequest.Result.ProtocolError)
                {
                    handle.Fail(new NetworkException(request.error, request.responseCode));
                    return handle;
                }
                var result = JsonConvert.DeserializeObject<AccessTokenProvider.Result>(request.downloadHandler.text);
                handle.Success(result);
                return handle;
            }

        }
    }
}
