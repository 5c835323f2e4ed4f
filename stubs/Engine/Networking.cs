// Plain stand-in for the Unity engine's web requests, not the engine: a form POST made with HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Every request here gives up after 30 seconds and reports the network error "Request
        /// timeout"; in Unity the default timeout is 0, which means no limit.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly string url;
        readonly WWWForm form;
        static int _pending;

        // Requests sent and not answered yet (engine-internal: a fast-stepping host waits on them).
        public static int pendingCount => System.Threading.Volatile.Read(ref _pending);

        UnityWebRequest(string url, WWWForm form) { this.url = url; this.form = form; }

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, formData);

        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        // Starts the POST; the operation's isDone turns true once the answer (or the failure) is in.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation();
            System.Threading.Interlocked.Increment(ref _pending);
            Task.Run(async () =>
            {
                try
                {
                    using var content = new FormUrlEncodedContent(form.fields);
                    using var response = await client.PostAsync(url, content);
                    downloadHandler.text = await response.Content.ReadAsStringAsync();
                    if ((int)response.StatusCode >= 400)
                    {
                        isHttpError = true;
                        error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
                    }
                }
                catch (Exception e)
                {
                    isNetworkError = true;
                    error = e is TaskCanceledException ? "Request timeout" : e.Message;
                }
                finally { operation.isDone = true; System.Threading.Interlocked.Decrement(ref _pending); }
            });
            return operation;
        }

        /// <summary>
        /// Dispose does nothing here; in Unity it frees the request's native resources.
        /// </summary>
        public void Dispose() { }
    }
}
