/*
 * Fetches the list of avatar types from a web service and turns the JSON reply into
 * ResponseAvatarTypes objects. ShenronApi builds the URL from a base that is mapped once, Http
 * runs the GET, and Newtonsoft.Json fills the response class. Http logs a failure with a
 * translated message and then rethrows the original exception, so callers must still handle it.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ALVERIX.SolvaZo.Core
{
    public static class Http
    {
        public static async Task<string> GetAsync(string url, CancellationToken token)
        {
            var content = await SendRequestAsync(new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, url), token);
            return content;
        }
        
        private static async Task<string> SendRequestAsync(System.Net.Http.HttpRequestMessage request, CancellationToken token)
        {
            // A new HttpClient is created and disposed for every request.
            using var client = new System.Net.Http.HttpClient();
            System.Net.Http.HttpResponseMessage response = null;
            try
            {
                // If SendAsync itself throws, response stays null; the HttpRequestException
                // handler uses that to tell a failed connection from an error status.
                response = await client.SendAsync(request, token);

                // Any status outside 200–299 throws HttpRequestException, which is caught below
                // with response already set.
                response.EnsureSuccessStatusCode();

                return await response.Content.ReadAsStringAsync();
            }
            catch (System.OperationCanceledException ex)
            {
                // Cancellation of the caller's token is logged as a cancel. Any other
                // OperationCanceledException, such as an HttpClient timeout, is logged as a
                // timeout.
                if (token.IsCancellationRequested)
                {
                    UnityEngine.Debug.Log(TranslationDatabase.GetTranslation("DebugConsole_Network_RequestCancel") + " : " + ex.Message);
                }
                else
                {
                    UnityEngine.Debug.LogError(TranslationDatabase.GetTranslation("DebugConsole_Network_RequestTimeout") + " : " + ex.Message);
                }

                throw;
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                if (response is not null)
                {
                    // Codes 400–499 log a client error and codes of 500 and above log a server
                    // error. Other failing codes, such as 3xx, are rethrown with no log line.
                    if (response.StatusCode >= System.Net.HttpStatusCode.BadRequest && response.StatusCode < System.Net.HttpStatusCode.InternalServerError)
                    {
                        UnityEngine.Debug.LogError(TranslationDatabase.GetTranslation("DebugConsole_Network_ClientError") + " : " + ex.Message);
                    }
                    else if (response.StatusCode >= System.Net.HttpStatusCode.InternalServerError)
                    {
                        UnityEngine.Debug.LogError(TranslationDatabase.GetTranslation("DebugConsole_Network_ServerError") + " : " + ex.Message);
                    }
                }
                else
                {
                    UnityEngine.Debug.LogError(TranslationDatabase.GetTranslation("DebugConsole_Network_NoResponse") + " : " + ex.Message);
                }

                throw;
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogError(TranslationDatabase.GetTranslation("DebugConsole_Network_UnknownError") + " : " + ex.Message);
                throw;
            }
        }
    }

    /// <summary>
    /// With OptIn, only members marked JsonProperty are read, so the private fields map to the keys
    /// avatar_types, label, name and name_en.
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class ResponseAvatarTypes
    {
        [Newtonsoft.Json.JsonProperty("avatar_types")]
        readonly InternalData[] _data; 
        public InternalData[] Data => _data;

        [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
        public class InternalData
        {
            [Newtonsoft.Json.JsonProperty("label")]
            readonly string _label;
            [Newtonsoft.Json.JsonProperty("name")]
            readonly string _name;
            [Newtonsoft.Json.JsonProperty("name_en")]
            readonly string _nameEn;
            public string Label => _label;
            public string Name => _name;
            public string NameEn => _nameEn;
        }

    }

    public static class ShenronApi
    {
        /// <summary>
        /// Computed once when ShenronApi is first used, and shared by every request.
        /// </summary>
        static readonly string EndPointBase = WebServiceUrl.Map("https://sdk-api.example");
        public static async System.Threading.Tasks.Task<ResponseAvatarTypes> GetAvatarTypesAsync(System.Threading.CancellationToken token)
        {
            // Any exception from Http passes out of this method unchanged.
            var result = await Http.GetAsync($"{EndPointBase}/sdk/avatar_types", token);
            var response = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseAvatarTypes>(result);
            return response;
        }
    }
}
