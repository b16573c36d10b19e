// Stand-in for the Unity engine's UnityEngine.Networking and WWWForm: real HTTP through one shared HttpClient.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    /// <summary>Fields sent as application/x-www-form-urlencoded.</summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? "")))); }
        }
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] bytes;
        public string contentType { get; set; }
        public byte[] data { get { return bytes; } }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { bytes = data; }
    }

    public class DownloadHandler
    {
        internal byte[] bytes;
        public byte[] data { get { return bytes; } }
        public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }
        internal virtual void Receive(byte[] body) { bytes = body; }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    /// <summary>Makes a Texture2D of the received image (its size read from the image header).</summary>
    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }
        internal override void Receive(byte[] body)
        {
            base.Receive(body);
            texture = new Texture2D(0, 0);
            if (!texture.LoadImage(body)) texture.LoadRawTextureData(body);
        }
        public static Texture2D GetContent(UnityWebRequest www) { return ((DownloadHandlerTexture)www.downloadHandler).texture; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() };
        }
    }

    /// <summary>Done as soon as its request is; completed is raised on the sending thread.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone { get { return webRequest.isDone; } }
        internal void Complete() { progress = 1; Finish(); }
    }

    /// <summary>
    /// Sends on a worker thread; the result fields and isDone are set there when the answer is in,
    /// and the operation's completed event is raised on the thread that sent (its SynchronizationContext).
    /// With the FOOTPATH_SERVER setting (a base address like http://127.0.0.1:5123) every request goes
    /// to that scheme, host and port, keeping its path and query.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        internal static readonly HttpClient client = new HttpClient();

        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        volatile bool done;

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public bool isDone { get { return done; } }

        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, "POST")
            {
                uploadHandler = new UploadHandlerRaw(formData.data) { contentType = "application/x-www-form-urlencoded" },
                downloadHandler = new DownloadHandlerBuffer()
            };
        }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        /// <summary>Lets go of the handlers: what was received is no longer read through this request.</summary>
        public void Dispose() { downloadHandler = null; uploadHandler = null; }

        [Obsolete("Use SendWebRequest")]
        public AsyncOperation Send() { return SendWebRequest(); }

        /// <summary>
        /// Nothing here stops a second call, which would start a second exchange on the same
        /// request; Unity throws when a request is sent twice.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            SynchronizationContext caller = SynchronizationContext.Current;
            Task.Run(async () =>
            {
                await Exchange();
                done = true;
                // With no SynchronizationContext, as on a plain thread or in a test, completed is
                // raised on the worker thread; Unity always raises it on the main thread.
                if (caller != null) caller.Post(_ => op.Complete(), null);
                else op.Complete();
            });
            return op;
        }

        async Task Exchange()
        {
            try
            {
                using var request = new HttpRequestMessage(new HttpMethod(method), Target(url));
                if (uploadHandler != null)
                {
                    request.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                    if (uploadHandler.contentType != null) request.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
                foreach (var h in headers)
                {
                    if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    {
                        request.Content.Headers.Remove(h.Key);
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using HttpResponseMessage response = await client.SendAsync(request);
                byte[] body = await response.Content.ReadAsByteArrayAsync();
                int status = (int)response.StatusCode;
                downloadHandler?.Receive(body);
                if (status >= 400)
                {
                    isHttpError = true;
                    error = "HTTP/1.1 " + status + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is UriFormatException || e is InvalidOperationException)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }

        /// <summary>The URL as written, or pointed at FOOTPATH_SERVER when that setting is present.</summary>
        internal static string Target(string url)
        {
            string server = Environment.GetEnvironmentVariable("FOOTPATH_SERVER");
            if (string.IsNullOrEmpty(server)) return url;
            return server.TrimEnd('/') + new Uri(url).PathAndQuery;
        }
    }
}
