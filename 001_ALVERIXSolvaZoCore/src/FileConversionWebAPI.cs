/*
 * Client for a conversion server reached through a base URL, with the same four calls for each of
 * three kinds: HEO, HEP and VRM. A POST fetch returns a result holding an upload URL and a request
 * record with an id and a status. UploadZipPackage PUTs a local zip's bytes to such a URL, and a
 * PUT to compress/{assetId}/start and a GET on compress/{assetId} then address the server-side
 * record. The UnityWebRequest calls report network failures inside a ProvideHandle, the upload
 * throws NetworkException, and the HttpClient calls throw through EnsureSuccessStatusCode. The
 * only shared state is the base URL.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using Newtonsoft.Json.Serialization;
using UnityEngine.Networking;
using System.IO;

namespace ALVERIX.SolvaZo.Core
{
    public class FileConversionWebAPI
    {
        /// <summary>
        /// Joined to each path by plain string concatenation, so it must end with "/". A base of
        /// api/ plus hep/compress gives api/hep/compress, while a base of api gives
        /// apihep/compress.
        /// </summary>
        private readonly string _serverUrl;

        public FileConversionWebAPI(string serverUrl)
        {
            this._serverUrl = serverUrl;
        }

        /// <summary>
        /// Asks the server to open an HEO compression request. On success the handle holds the
        /// parsed HEOResult; on a connection or HTTP error it holds a NetworkException carrying the
        /// response code.
        /// </summary>
        public async Task<ProvideHandle<HEOResult>> FetchPresignedUrlForHEO()
        {
            // The form is empty, so the POST carries no form fields.
            WWWForm form                                     = new WWWForm();
            // Turns Unity's completed callback into a task, so the method can await the request
            // without blocking.
            TaskCompletionSource<AsyncOperation> completionSource = new TaskCompletionSource<AsyncOperation>();
            // This path starts with "v2/" and no leading slash. The HEP and VRM fetches also use no
            // leading slash, so a base ending in "/" joins cleanly.
            UnityWebRequest request                          = UnityWebRequest.Post($"{_serverUrl}v2/heo/compress", form);
            request.SetRequestHeader("Accept", "application/json");
            // The callback runs once, when the request finishes, whatever the outcome. The await
            // below therefore resumes for both success and failure, and the result has to be
            // checked afterwards.
            request.SendWebRequest().completed += (x) => completionSource.SetResult(x);

            await completionSource.Task;

            ProvideHandle<HEOResult> response = new ProvideHandle<HEOResult>();
            // Only these two results count as failure. Any other non-success result, such as a
            // data processing error, falls through to deserialization.
            if (request.result == UnityWebRequest.Result.ConnectionError ||
                request.result == UnityWebRequest.Result.ProtocolError)
            {
                // The response code, for example 500 for a server error, becomes the exception's
                // StatusCode.
                response.Fail(new NetworkException(request.error, request.responseCode));
                return response;
            }

            // The body text is parsed as JSON. A malformed body makes JsonConvert throw, and that
            // exception leaves the method instead of failing the handle.
            HEOResult result = JsonConvert.DeserializeObject<HEOResult>(request.downloadHandler.text);
            // The handle was created in this method, so nothing has subscribed to Completed yet.
            // Callers read IsFailed and Result after awaiting.
            response.Success(result);
            return response;
        }
        
        public async Task<ProvideHandle<HEPResult>> FetchPresignedUrlForHEP()
        {
            WWWForm form                                     = new WWWForm();
            TaskCompletionSource<AsyncOperation> completionSource = new TaskCompletionSource<AsyncOperation>();
            UnityWebRequest request                          = UnityWebRequest.Post($"{_serverUrl}hep/compress", form);
            // Unlike the HEO and VRM fetches, this one sets Content-Type rather than Accept.
            // Otherwise the flow matches FetchPresignedUrlForHEO.
            request.SetRequestHeader("Content-Type", "application/json");
            request.SendWebRequest().completed += (x) => completionSource.SetResult(x);

            await completionSource.Task;

            ProvideHandle<HEPResult> response = new ProvideHandle<HEPResult>();
            if (request.result == UnityWebRequest.Result.ConnectionError ||
                request.result == UnityWebRequest.Result.ProtocolError)
            {
                response.Fail(new NetworkException(request.error, request.responseCode));
                return response;
            }

            HEPResult result = JsonConvert.DeserializeObject<HEPResult>(request.downloadHandler.text);
            response.Success(result);
            return response;
        }
        
        /// <summary>
        /// Same flow as the HEO fetch, but against vrm/compress and returning a VRMResult.
        /// </summary>
        public async Task<ProvideHandle<VRMResult>> FetchPresignedUrlForVRM()
        {
            WWWForm form                                     = new WWWForm();
            TaskCompletionSource<AsyncOperation> completionSource = new TaskCompletionSource<AsyncOperation>();
            UnityWebRequest request                          = UnityWebRequest.Post($"{_serverUrl}vrm/compress", form);
            request.SetRequestHeader("Accept", "application/json");
            request.SendWebRequest().completed += (x) => completionSource.SetResult(x);

            await completionSource.Task;

            ProvideHandle<VRMResult> response = new ProvideHandle<VRMResult>();
            if (request.result == UnityWebRequest.Result.ConnectionError ||
                request.result == UnityWebRequest.Result.ProtocolError)
            {
                response.Fail(new NetworkException(request.error, request.responseCode));
                return response;
            }

            VRMResult result = JsonConvert.DeserializeObject<VRMResult>(request.downloadHandler.text);
            response.Success(result);
            return response;
        }

        /// <summary>
        /// Uploads a local zip to a presigned URL and returns the HTTP status code, for example
        /// 200. Unlike the fetch and status calls, a failure here throws NetworkException instead
        /// of returning a failed handle.
        /// </summary>
        public async Task<long> UploadZipPackage(string localZipPath, string presignedUrl)
        {
            // A missing file throws before any network work, and the exception carries the
            // absolute path.
            if (!File.Exists(localZipPath))
                throw new FileNotFoundException("Build result files do not exist.", Path.GetFullPath(localZipPath));

            byte[] bytes;
            // The whole file is loaded into one array, sized from the stream length, because the
            // PUT below takes its body as bytes.
            using (FileStream strem = new FileStream(localZipPath, FileMode.Open, FileAccess.Read))
            {
                bytes = new byte[strem.Length];
                strem.Read(bytes, 0, bytes.Length);
            }

            TaskCompletionSource<AsyncOperation> tcs     = new TaskCompletionSource<AsyncOperation>();
            UnityWebRequest request                      = UnityWebRequest.Put(presignedUrl, bytes);
            request.SetRequestHeader("Content-Type", "application/zip");
            request.SendWebRequest().completed += (x) => tcs.SetResult(x);

            await tcs.Task;

            if (request.result == UnityWebRequest.Result.ConnectionError ||
                request.result == UnityWebRequest.Result.ProtocolError)
            {
                throw new NetworkException(request.error, request.responseCode);
            }
            
            return request.responseCode;
        }   
        
        /// <summary>
        /// Starts HEO compression for an asset by sending a PUT with no body to
        /// heo/compress/{assetId}/start. For example, assetId 42 with base api/ gives
        /// api/heo/compress/42/start.
        /// </summary>
        public async Task<long> PutZipPackageHEO(string localZipPath, int assetId)
        {
            // Requires the local zip to exist; otherwise it throws before contacting the server.
            if (!File.Exists(localZipPath))
                throw new FileNotFoundException("Build result files do not exist.", Path.GetFullPath(localZipPath));

            HttpClient httpClient = new HttpClient();
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Put,
                RequestUri = new Uri($"{_serverUrl}heo/compress/{assetId}/start"),
            };
            httpRequestMessage.Headers.Add("Accept", "application/json");
            
            // Disposing the response releases its content once the status has been read.
            using (HttpResponseMessage httpResponseMessage = await httpClient.SendAsync(httpRequestMessage))
            {
                // Any status outside 2xx throws HttpRequestException here, so callers get an
                // exception rather than a returned error code.
                httpResponseMessage.EnsureSuccessStatusCode();
                string message = await httpResponseMessage.Content.ReadAsStringAsync();

                // The status enum is cast to its number, so HttpStatusCode.OK becomes 200.
                return (long)httpResponseMessage.StatusCode;
            }
        }
        
        /// <summary>
        /// Same as PutZipPackageHEO, but sends to hep/compress/{assetId}/start.
        /// </summary>
        public async Task<long> PutZipPackageHEP(string localZipPath, int assetId)
        {
            if (!File.Exists(localZipPath))
                throw new FileNotFoundException("Build result files do not exist.", Path.GetFullPath(localZipPath));

            HttpClient httpClient = new HttpClient();
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Put,
                RequestUri = new Uri($"{_serverUrl}hep/compress/{assetId}/start"),
            };
            httpRequestMessage.Headers.Add("Accept", "application/json");
            
            using (HttpResponseMessage httpResponseMessage = await httpClient.SendAsync(httpRequestMessage))
            {
                httpResponseMessage.EnsureSuccessStatusCode();
                string message = await httpResponseMessage.Content.ReadAsStringAsync();

                return (long)httpResponseMessage.StatusCode;
            }
        }
        
        /// <summary>
        /// Same as PutZipPackageHEO, but sends to vrm/compress/{assetId}/start.
        /// </summary>
        public async Task<long> PutZipPackageVRM(string localZipPath, int assetId)
        {
            if (!File.Exists(localZipPath))
                throw new FileNotFoundException("Build result files do not exist.", Path.GetFullPath(localZipPath));

            HttpClient httpClient = new HttpClient();
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Put,
                RequestUri = new Uri($"{_serverUrl}vrm/compress/{assetId}/start"),
            };
            httpRequestMessage.Headers.Add("Accept", "application/json");
            
            using (HttpResponseMessage httpResponseMessage = await httpClient.SendAsync(httpRequestMessage))
            {
                httpResponseMessage.EnsureSuccessStatusCode();
                string message = await httpResponseMessage.Content.ReadAsStringAsync();

                return (long)httpResponseMessage.StatusCode;
            }
        }
        
        /// <summary>
        /// Reads the current state of an HEO compression request by asset id. Failures come back in
        /// the handle, as in the fetch methods.
        /// </summary>
        public async Task<ProvideHandle<HEOResult>> GetConvertedHEOInformation(int assetId)
        {
            TaskCompletionSource<AsyncOperation> tcs     = new TaskCompletionSource<AsyncOperation>();
            UnityWebRequest request                      = UnityWebRequest.Get($"{_serverUrl}heo/compress/{assetId}");
            request.SetRequestHeader("Accept", "application/json");
            request.SendWebRequest().completed += (x) => tcs.SetResult(x);

            await tcs.Task;

            ProvideHandle<HEOResult> response = new ProvideHandle<HEOResult>();
            if (request.result == UnityWebRequest.Result.ConnectionError ||
                request.result == UnityWebRequest.Result.ProtocolError)
            {
                response.Fail(new NetworkException(request.error, request.responseCode));
                return response;
            }

            // Any field missing from the JSON keeps its default value: null for strings and
            // records, 0 for the id.
            HEOResult result = JsonConvert.DeserializeObject<HEOResult>(request.downloadHandler.text);

            response.Success(result);
            return response;
        }
        
        /// <summary>
        /// Same as GetConvertedHEOInformation, but against hep/compress/{assetId}, returning a
        /// HEPResult.
        /// </summary>
        public async Task<ProvideHandle<HEPResult>> GetConvertedHEPInformation(int assetId)
        {
            TaskCompletionSource<AsyncOperation> tcs     = new TaskCompletionSource<AsyncOperation>();
            UnityWebRequest request                      = UnityWebRequest.Get($"{_serverUrl}hep/compress/{assetId}");
            request.SetRequestHeader("Accept", "application/json");
            request.SendWebRequest().completed += (x) => tcs.SetResult(x);

            await tcs.Task;

            ProvideHandle<HEPResult> response = new ProvideHandle<HEPResult>();
            if (request.result == UnityWebRequest.Result.ConnectionError ||
                request.result == UnityWebRequest.Result.ProtocolError)
            {
                response.Fail(new NetworkException(request.error, request.responseCode));
                return response;
            }

            HEPResult result = JsonConvert.DeserializeObject<HEPResult>(request.downloadHandler.text);

            response.Success(result);
            return response;
        }
        
        /// <summary>
        /// Same as GetConvertedHEOInformation, but against vrm/compress/{assetId}, returning a
        /// VRMResult.
        /// </summary>
        public async Task<ProvideHandle<VRMResult>> GetConvertedVRMInformation(int assetId)
        {
            TaskCompletionSource<AsyncOperation> tcs     = new TaskCompletionSource<AsyncOperation>();
            UnityWebRequest request                      = UnityWebRequest.Get($"{_serverUrl}vrm/compress/{assetId}");
            request.SetRequestHeader("Accept", "application/json");
            request.SendWebRequest().completed += (x) => tcs.SetResult(x);

            await tcs.Task;

            ProvideHandle<VRMResult> response = new ProvideHandle<VRMResult>();
            if (request.result == UnityWebRequest.Result.ConnectionError ||
                request.result == UnityWebRequest.Result.ProtocolError)
            {
                response.Fail(new NetworkException(request.error, request.responseCode));
                return response;
            }

            VRMResult result = JsonConvert.DeserializeObject<VRMResult>(request.downloadHandler.text);

            response.Success(result);
            return response;
        }

        /// <summary>
        /// Maps the server's HEO JSON. With OptIn, only fields marked JsonProperty are read, and
        /// their JSON keys are the field names heo_compress_request and upload_url.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class HEOResult
        {
            [JsonProperty]
            private HEOResultRequest heo_compress_request;
            
            [JsonProperty]
            private readonly string upload_url;

            /// <summary>
            /// The request record can be replaced after parsing, while Upload_URL has no setter.
            /// </summary>
            public HEOResultRequest Heo_Compress_Request
            {
                get { return heo_compress_request; }
                set { heo_compress_request = value; }
            }

            public string Upload_URL
            {
                get{ return upload_url;}
            }
            
            /// <summary>
            /// Inner request record with id, status and zip, exposed through get-only properties.
            /// </summary>
            [JsonObject(MemberSerialization.OptIn)]
            public class HEOResultRequest
            {
                [JsonProperty]
                private readonly int id;
                
                [JsonProperty]
                private readonly string status;

                [JsonProperty]
                private readonly string zip;

                public int Id { get {return id;} }
                public string Status { get{ return status;} }
                public string Zip { get{return zip;} }
            }
        }
        
        /// <summary>
        /// Same shape as HEOResult, with the record under the key hep_compress_request.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class HEPResult
        {
            [JsonProperty]
            private HEPResultRequest hep_compress_request;
            
            [JsonProperty]
            private readonly string upload_url;

            public HEPResultRequest Hep_Compress_Request
            {
                get { return hep_compress_request; }
                set { hep_compress_request = value; }
            }

            public string Upload_URL
            {
                get{ return upload_url;}
            }
            
            [JsonObject(MemberSerialization.OptIn)]
            public class HEPResultRequest
            {
                [JsonProperty]
                private readonly int id;
            
                [JsonProperty]
                private readonly string status;

                [JsonProperty]
                private readonly string zip;

                public int Id { get {return id;} }
                public string Status { get{ return status;} }
                public string Zip { get{return zip;} }
            }
        }
        
        /// <summary>
        /// Same outer shape as HEOResult, keyed by vrm_compress_request. The inner record carries
        /// three output fields in place of zip.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class VRMResult
        {
            [JsonProperty]
            private VRMResultRequest vrm_compress_request;
            
            [JsonProperty]
            private readonly string upload_url;

            public VRMResultRequest Vrm_Compress_Request
            {
                get { return vrm_compress_request; }
                set { vrm_compress_request = value; }
            }

            public string Upload_URL
            {
                get{ return upload_url;}
            }
            
            [JsonObject(MemberSerialization.OptIn)]
            public class VRMResultRequest
            {
                [JsonProperty]
                private readonly int id;
            
                [JsonProperty]
                private readonly string status;
                
                [JsonProperty]
                private readonly string hrm_png;
                
                [JsonProperty]
                private readonly string hrm_astc;
                
                [JsonProperty]
                private readonly string hrm_etc2;
                
                public int Id { get {return id;} }
                public string Status { get{ return status;} }
                public string HRM_PNG { get{return hrm_png;} }
                public string HRM_ASTC { get{return hrm_astc;} }
                public string HRM_ETC2 { get{return hrm_etc2;} }
            }
        }
    }
}
