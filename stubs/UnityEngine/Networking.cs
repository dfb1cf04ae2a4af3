// Stand-in for Unity's web requests (UnityEngine.Networking.UnityWebRequest and UnityEngine.WWW): real HTTP through
// HttpClient; a request completes while frames run, and a coroutine that yields it resumes when it is done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal static class Http
    {
        private static readonly HttpClient client = new HttpClient();

        internal sealed class Reply
        {
            internal long code;
            internal byte[] data = new byte[0];
            internal string error;
            internal bool networkError;
        }

        internal static async Task<Reply> Send(string method, string url, byte[] body, Dictionary<string, string> headers)
        {
            var reply = new Reply();
            try
            {
                if (url.StartsWith("file://"))
                {
                    reply.data = await File.ReadAllBytesAsync(new Uri(url).LocalPath);
                    return reply;
                }
                var request = new HttpRequestMessage(new HttpMethod(method), url);
                if (body != null) request.Content = new ByteArrayContent(body);
                foreach (var header in headers.Where(h => h.Value != null))
                {
                    if (header.Key.ToLowerInvariant() != "content-type") request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    else if (request.Content != null) request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                using var response = await client.SendAsync(request);
                reply.code = (long)response.StatusCode;
                reply.data = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode) reply.error = "HTTP/1.1 " + reply.code + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                reply.networkError = true;
                reply.error = e.Message;
            }
            return reply;
        }
    }

    public class WWW : CustomYieldInstruction
    {
        private readonly Task<Http.Reply> task;

        public WWW(string url) : this(url, null, new Dictionary<string, string>()) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            task = Http.Send(postData == null ? "GET" : "POST", url, postData, headers ?? new Dictionary<string, string>());
        }

        public string url { get; }
        public override bool keepWaiting => !task.IsCompleted;
        public string error => task.Result.error;
        public string text => Encoding.UTF8.GetString(task.Result.data);
        public Texture2D texture => new Texture2D { name = Path.GetFileNameWithoutExtension(url), data = task.Result.data };
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] data;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task<Http.Reply> task;
        internal UnityWebRequest request;

        public override bool isDone
        {
            get
            {
                if (!task.IsCompleted) return false;
                request.Complete(task.Result);
                return true;
            }
        }
    }

    public class UnityWebRequest : IDisposable
    {
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        /// <summary>
        /// Stored but never read here. In Unity, true asks for the upload to use HTTP/1.1 chunked
        /// transfer encoding.
        /// </summary>
        public bool chunkedTransfer { get; set; }
        public UploadHandler uploadHandler { get; set; }
        /// <summary>
        /// Always present here. In Unity, the (url, method) constructor leaves downloadHandler
        /// null, and only helpers such as Get attach one. This DownloadHandler also lacks Unity's
        /// text property.
        /// </summary>
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public bool isNetworkError { get; private set; }
        public string error { get; private set; }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET");

        public static UnityWebRequest Post(string url, Dictionary<string, string> formFields)
        {
            string form = string.Join("&", formFields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));
            var request = new UnityWebRequest(url, "POST") { uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(form)) };
            request.SetRequestHeader("content-type", "application/x-www-form-urlencoded");
            return request;
        }

        public static UnityWebRequest Put(string url, string bodyData) => new UnityWebRequest(url, "PUT") { uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(bodyData)) };

        public void SetRequestHeader(string name, string value) => headers[name] = value;
        public string GetRequestHeader(string name) => headers.TryGetValue(name, out string value) ? value : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Every call here starts a new HTTP request. Unity allows one send per UnityWebRequest
            // and throws on a second.
            return new UnityWebRequestAsyncOperation { request = this, task = Http.Send(method, url, uploadHandler?.data, headers) };
        }

        internal void Complete(Http.Reply reply)
        {
            responseCode = reply.code;
            isNetworkError = reply.networkError;
            error = reply.error;
            downloadHandler.data = reply.data;
        }

        /// <summary>
        /// Does nothing here, so a running request goes on. Unity's Dispose aborts the request and
        /// frees its handlers.
        /// </summary>
        public void Dispose() { }
    }
}
