/*
 * Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: real HTTP with HttpClient on a
 * background task. Every URL goes through StandIn.Settings.MapUrl first (the hosts the code names go
 * to the server stand-in on 127.0.0.1). The reply is applied on the main loop (EngineLoop.Post): the
 * next frame waits for it, so a request takes one frame of simulated time whatever the real one, and
 * isDone turns true on a frame as in Unity.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        Dictionary<string, string> responseHeaders;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        UnityWebRequestAsyncOperation operation;
        long received, expected = -1;

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        /// <summary>Seconds; 0 waits for ever.</summary>
        public int timeout { get; set; }
        /// <summary>
        /// Never read in this stub, so redirects follow HttpClient's own defaults, unlike Unity,
        /// which stops following them after redirectLimit redirects.
        /// </summary>
        public int redirectLimit { get; set; } = 32;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool isDone { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public ulong downloadedBytes => (ulong)Interlocked.Read(ref received);
        public float downloadProgress => isDone ? 1f : expected > 0 ? (float)Interlocked.Read(ref received) / expected : 0f;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(Uri uri) { url = uri.AbsoluteUri; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(Uri uri, string method) { url = uri.AbsoluteUri; this.method = method; }

        public static UnityWebRequest Get(string uri) =>
            new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, kHttpVerbPOST)
        {
            downloadHandler = new DownloadHandlerBuffer(),
            uploadHandler = new UploadHandlerRaw(formData.data) { contentType = formData.headers["Content-Type"] },
        };

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;

        public string GetResponseHeader(string name) =>
            responseHeaders != null && responseHeaders.TryGetValue(name, out var value) ? value : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            var message = new HttpRequestMessage(new HttpMethod(method), StandIn.Settings.MapUrl(url));
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                if (uploadHandler.contentType != null) message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
            }
            foreach (var header in requestHeaders)
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                {
                    message.Content.Headers.Remove(header.Key);
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            var fetch = Task.Run(() => Fetch(message));
            EngineLoop.Post(() => fetch.GetAwaiter().GetResult()());
            return operation;
        }

        // Runs on a worker thread; gives what the main loop then does with the reply.
        async Task<Action> Fetch(HttpRequestMessage message)
        {
            try
            {
                using var response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
                expected = response.Content.Headers.ContentLength ?? -1;
                var body = new MemoryStream();
                using (var stream = await response.Content.ReadAsStreamAsync(cancel.Token))
                {
                    var buffer = new byte[81920];
                    int n;
                    while ((n = await stream.ReadAsync(buffer, cancel.Token)) > 0)
                    {
                        body.Write(buffer, 0, n);
                        Interlocked.Add(ref received, n);
                    }
                }
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var h in response.Headers) headers[h.Key] = string.Join(", ", h.Value);
                foreach (var h in response.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
                int code = (int)response.StatusCode;
                return () => Finish(code, headers, body.ToArray(), null);
            }
            catch (Exception e)
            {
                string text = e is OperationCanceledException ? (isDone ? "Request aborted" : "Request timeout")
                    : e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
                return () => Finish(0, null, null, text);
            }
        }

        void Finish(long code, Dictionary<string, string> headers, byte[] body, string failure)
        {
            if (isDone) return;
            responseCode = code;
            responseHeaders = headers;
            if (failure != null) { result = Result.ConnectionError; error = failure; }
            else if (code >= 400) { result = Result.ProtocolError; error = "HTTP/1.1 " + code + " " + ReasonPhrase(code); }
            else result = Result.Success;
            if (body != null) downloadHandler?.Receive(body);
            isDone = true;
            operation.Complete();
        }

        static string ReasonPhrase(long code) => new HttpResponseMessage((System.Net.HttpStatusCode)code).ReasonPhrase;

        /// <summary>Stops the request: it is done at once with a connection error.</summary>
        public void Abort()
        {
            if (isDone || operation == null) return;
            isDone = true;
            result = Result.ConnectionError;
            error = "Request aborted";
            cancel.Cancel();
            downloadHandler?.Abort();
            operation.Complete();
        }

        public void Dispose()
        {
            if (operation != null && !isDone) Abort();
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
        public static UnityWebRequest GetTexture(Uri uri) => GetTexture(uri.AbsoluteUri, false);
        /// <summary>
        /// The readable flag is handed to this stub's DownloadHandlerTexture constructor, which
        /// ignores it, while in Unity nonReadable decides whether the texture keeps a CPU-readable
        /// copy of its pixels.
        /// </summary>
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) =>
            new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerTexture(!nonReadable) };
    }
}
