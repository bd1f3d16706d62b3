// Stand-in for Unity's UnityWebRequest (and UnityWebRequestAsyncOperation, UnityWebRequestTexture): real HTTP over one shared HttpClient,
// run in the background; isDone turns true when the response is in, and completed is raised on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        /// <summary>
        /// Unity's timeout and redirectLimit properties are missing here. The fixed infinite
        /// Timeout and the limit of 32 redirects match Unity's defaults of 0 (no timeout) and 32.
        /// </summary>
        internal static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseCookies = false, AllowAutoRedirect = true, MaxAutomaticRedirections = 32 }) { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> responseHeaders;
        UnityWebRequestAsyncOperation operation;
        readonly CancellationTokenSource abort = new CancellationTokenSource();
        bool disposed;
        Result result_ = Result.InProgress;
        string error_;
        long responseCode_, received, expected = -1;

        /// <summary>The request body and its content type (what Unity's upload handler holds).</summary>
        internal byte[] body;
        internal string bodyContentType;

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result => result_;
        public string error => error_;
        public long responseCode => responseCode_;
        public bool isDone => operation != null && operation.isDone;

        internal UnityWebRequest(string url, string method, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer());

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer());
            var data = formData?.data;
            if (data != null && data.Length > 0) r.body = data;
            if (formData != null) foreach (var h in formData.headers) r.SetRequestHeader(h.Key, h.Value);
            return r;
        }

        /// <summary>The form text is URL-encoded as a whole and sent as application/x-www-form-urlencoded; an empty form sends no body.</summary>
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var form = new WWWForm();
            foreach (var f in formFields) form.AddField(f.Key, f.Value);
            return Post(uri, form);
        }

        public static UnityWebRequest PostWwwForm(string uri, string form)
        {
            var r = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer());
            if (!string.IsNullOrEmpty(form)) { r.body = Encoding.UTF8.GetBytes(WWWForm.Encode(form)); r.bodyContentType = "application/x-www-form-urlencoded"; }
            return r;
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
            => new UnityWebRequest(uri, "PUT", new DownloadHandlerBuffer()) { body = bodyData ?? new byte[0] };

        /// <summary>URL-encodes a string as Unity does: UTF-8 percent escapes, spaces as '+'.</summary>
        public static string EscapeURL(string s)
        {
            if (s == null) throw new ArgumentNullException(nameof(s));
            return WWWForm.Encode(s);
        }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            if (value == null) throw new ArgumentException("Cannot set a Request header with a null");
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent and its request headers cannot be altered");
            requestHeaders[name] = value;
        }

        public string GetResponseHeader(string name)
        {
            var h = responseHeaders;
            return h != null && name != null && h.TryGetValue(name, out var v) ? v : null;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its instance cannot be reused");
            operation = new UnityWebRequestAsyncOperation(this);
            operation.Begin();
            Task.Run(Run);
            return operation;
        }

        /// <summary>
        /// Unity's downloadProgress is public. In this stub it is internal and is read only through
        /// the operation's progress.
        /// </summary>
        internal float downloadProgress => isDone ? 1f : expected > 0 ? Math.Min(1f, (float)Interlocked.Read(ref received) / expected) : 0f;

        async Task Run()
        {
            try
            {
                if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) && !Uri.TryCreate("http://" + url, UriKind.Absolute, out uri)) { Fail(Result.ConnectionError, "Malformed URL"); return; }
                if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) { Fail(Result.ConnectionError, "Unsupported Protocol"); return; }
                using var message = new HttpRequestMessage(new HttpMethod(method ?? "GET"), uri);
                HttpContent content = body != null ? new ByteArrayContent(body) : null;
                message.Headers.TryAddWithoutValidation("User-Agent", $"UnityPlayer/{Application.unityVersion} (UnityWebRequest/1.0)");
                message.Headers.TryAddWithoutValidation("X-Unity-Version", Application.unityVersion);
                foreach (var h in requestHeaders)
                {
                    if (IsContentHeader(h.Key))
                    {
                        content ??= new ByteArrayContent(new byte[0]);
                        content.Headers.Remove(h.Key);
                        content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    else
                    {
                        message.Headers.Remove(h.Key);
                        message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                if (body != null && !requestHeaders.ContainsKey("Content-Type"))
                    content.Headers.TryAddWithoutValidation("Content-Type", bodyContentType ?? "application/octet-stream");
                message.Content = content;

                using var response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, abort.Token).ConfigureAwait(false);
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var h in response.Headers.Concat(response.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
                responseHeaders = headers;
                responseCode_ = (long)response.StatusCode;
                expected = response.Content.Headers.ContentLength ?? -1;

                var handler = downloadHandler;
                string failure = null;
                void Hand(Action a)
                {
                    if (handler == null || failure != null) return;
                    try { a(); }
                    catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ObjectDisposedException) { failure = e.Message; }
                }
                using (var stream = await response.Content.ReadAsStreamAsync(abort.Token).ConfigureAwait(false))
                {
                    Hand(() => handler.Begin(expected, GetResponseHeader("Content-Type")));
                    var buffer = new byte[81920];
                    int n;
                    while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, abort.Token).ConfigureAwait(false)) > 0)
                    {
                        Hand(() => handler.Receive(buffer, n));
                        Interlocked.Add(ref received, n);
                    }
                    Hand(() => handler.Complete());
                }
                if (failure != null) { downloadHandler?.Complete(); Fail(Result.DataProcessingError, failure); return; }
                if (responseCode_ >= 400) Fail(Result.ProtocolError, $"HTTP/1.1 {responseCode_} {response.ReasonPhrase}");
                else result_ = Result.Success;
            }
            catch (OperationCanceledException) { downloadHandler?.Complete(); Fail(Result.ConnectionError, "Request aborted"); }
            catch (HttpRequestException e) { downloadHandler?.Complete(); Fail(Result.ConnectionError, Describe(e)); }
            catch (IOException) { downloadHandler?.Complete(); Fail(Result.ConnectionError, "Received no data in response"); }
            catch (Exception e) { downloadHandler?.Complete(); Fail(Result.ConnectionError, "Unknown Error: " + e.Message); }
            finally { operation.Finish(); }
        }

        void Fail(Result r, string message) { error_ = message; result_ = r; }

        static string Describe(HttpRequestException e)
        {
            switch (e.HttpRequestError)
            {
                case HttpRequestError.NameResolutionError: return "Cannot resolve destination host";
                case HttpRequestError.ConnectionError: return "Cannot connect to destination host";
                case HttpRequestError.SecureConnectionError: return "Unable to complete SSL connection";
                case HttpRequestError.ProxyTunnelError: return "Cannot resolve proxy";
                case HttpRequestError.ResponseEnded: return "Received no data in response";
                case HttpRequestError.InvalidResponse: return "Generic HTTP Error";
                default: return "Cannot connect to destination host";
            }
        }

        static bool IsContentHeader(string name)
            => name.StartsWith("Content-", StringComparison.OrdinalIgnoreCase) || name.Equals("Expires", StringComparison.OrdinalIgnoreCase)
               || name.Equals("Last-Modified", StringComparison.OrdinalIgnoreCase) || name.Equals("Allow", StringComparison.OrdinalIgnoreCase);

        /// <summary>Stops a request in flight (it ends with "Request aborted") and releases its download handler.</summary>
        public void Dispose()
        {
            // Unity's class also has Abort() and disposeDownloadHandlerOnDispose. This stub has
            // neither, so only Dispose cancels a request in flight, and it always disposes the
            // download handler.
            if (disposed) return;
            disposed = true;
            if (operation != null && !operation.isDone) abort.Cancel();
            downloadHandler?.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest webRequest { get; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public override float progress => webRequest.downloadProgress;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(true));
    }
}
