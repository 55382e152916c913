// Stand-in for UnityEngine.Networking (UnityWebRequest, download handlers) and WWW: a real HTTP GET on a background task, completed inside the frame loop.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        readonly Task<Networking.HttpResult> task;
        public WWW(string url) { task = Networking.HttpResult.Get(url); }
        public bool isDone => task.IsCompleted;
        public override bool keepWaiting => !isDone;
        public string error => isDone ? task.Result.error : null;
    }
}

namespace UnityEngine.Networking
{
    class HttpResult
    {
        /// <summary>
        /// Requests give up after 30 seconds here, whereas UnityWebRequest has no timeout by
        /// default.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        public long code;
        public byte[] data = new byte[0];
        public string error;
        public bool networkError;

        public static Task<HttpResult> Get(string url) => Task.Run(async () =>
        {
            var r = new HttpResult();
            try
            {
                using var resp = await client.GetAsync(url);
                r.code = (long)resp.StatusCode;
                r.data = await resp.Content.ReadAsByteArrayAsync();
                if (r.code >= 400) r.error = "HTTP/1.1 " + r.code + " " + resp.ReasonPhrase;
            }
            catch (Exception e) { r.networkError = true; r.error = e.Message; }
            return r;
        });
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D tex;
        public Texture2D texture
        {
            get
            {
                if (tex == null && data != null) { tex = new Texture2D(2, 2); tex.LoadImage(data); }
                return tex;
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri };

        /// <summary>
        /// Each call starts a new request here, whereas Unity throws InvalidOperationException when
        /// a request is sent a second time.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation();
            Engine.UseMainThreadContext();
            Receive(operation);
            return operation;
        }

        // The await resumes on the engine's main-thread context, so results land inside a frame.
        async void Receive(UnityWebRequestAsyncOperation operation)
        {
            var r = await HttpResult.Get(url);
            responseCode = r.code;
            error = r.error;
            isNetworkError = r.networkError;
            downloadHandler.data = r.data;
            operation.Complete();
        }

        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest { url = uri, downloadHandler = new DownloadHandlerTexture() };
    }
}
