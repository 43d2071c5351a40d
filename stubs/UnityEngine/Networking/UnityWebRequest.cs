// Stand-in for UnityEngine.Networking's UnityWebRequest over System.Net.Http.HttpClient (POST only,
// no proxy, cookies only as headers). The exchange runs in the background; the next frame waits for its
// outcome (up to 10 s) and then completes the request's UnityWebRequestAsyncOperation, so it ends on the
// main thread, on the same frame each run.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : System.IDisposable
    {
        private sealed class Response
        {
            public long code;
            public byte[] body;
            public string error;
            public Dictionary<string, string> headers = new Dictionary<string, string>();
        }

        private static readonly HttpClient s_client = new HttpClient(new SocketsHttpHandler { UseProxy = false, UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };
        private static readonly List<UnityWebRequest> s_running = new List<UnityWebRequest>();
        private static bool s_polling;

        private readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>();
        private Dictionary<string, string> _responseHeaders = new Dictionary<string, string>();
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private Task<Response> _task;
        private UnityWebRequestAsyncOperation _operation;

        public string url;

        public DownloadHandler downloadHandler;

        public UploadHandler uploadHandler;

        /// <summary>
        /// Unity also exposes responseCode and result. Here the status code reaches the caller only
        /// inside this error text.
        /// </summary>
        public string error { get; private set; }

        public bool isDone { get; private set; }

        public UnityWebRequest(string url, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UploadHandlerRaw upload = new UploadHandlerRaw(formData.data) { contentType = formData.headers["Content-Type"] };
            return new UnityWebRequest(uri, new DownloadHandlerBuffer(), upload);
        }

        public void SetRequestHeader(string name, string value)
        {
            _requestHeaders[name] = value;
        }

        public string GetResponseHeader(string name)
        {
            foreach (KeyValuePair<string, string> pair in _responseHeaders)
            {
                if (string.Equals(pair.Key, name, System.StringComparison.OrdinalIgnoreCase))
                {
                    return pair.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Unity throws when a request is sent a second time and accepts a null uploadHandler. Here
        /// every call starts a fresh exchange, always as POST, and a null uploadHandler throws.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            _operation = new UnityWebRequestAsyncOperation();
            HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, url);
            message.Content = new ByteArrayContent(uploadHandler._data);
            message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
            foreach (KeyValuePair<string, string> pair in _requestHeaders)
            {
                if (!message.Headers.TryAddWithoutValidation(pair.Key, pair.Value))
                {
                    message.Content.Headers.Remove(pair.Key);
                    message.Content.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
                }
            }
            _task = Exchange(message, _cancel.Token);
            if (!s_polling)
            {
                s_polling = true;
                Player.AfterUpdate += Poll;
            }
            s_running.Add(this);
            return _operation;
        }

        private static async Task<Response> Exchange(HttpRequestMessage message, CancellationToken token)
        {
            Response response = new Response();
            try
            {
                using (HttpResponseMessage reply = await s_client.SendAsync(message, token))
                {
                    response.code = (long)reply.StatusCode;
                    response.body = await reply.Content.ReadAsByteArrayAsync(token);
                    foreach (KeyValuePair<string, IEnumerable<string>> h in reply.Headers)
                    {
                        response.headers[h.Key] = string.Join(", ", h.Value);
                    }
                    foreach (KeyValuePair<string, IEnumerable<string>> h in reply.Content.Headers)
                    {
                        response.headers[h.Key] = string.Join(", ", h.Value);
                    }
                    if (response.code >= 400)
                    {
                        response.error = "HTTP/1.1 " + response.code + " " + reply.ReasonPhrase;
                    }
                }
            }
            catch (System.OperationCanceledException)
            {
                response.error = "Request aborted";
            }
            catch (System.Exception)
            {
                // Every other failure, a name that cannot be resolved included, gets this one
                // message, while Unity's error text varies with the cause, for example "Cannot
                // resolve destination host".
                response.error = "Cannot connect to destination host";
            }
            return response;
        }

        // Runs on the frame loop: takes the outcome of each exchange, once finished.
        private static void Poll()
        {
            foreach (UnityWebRequest request in s_running.ToArray())
            {
                // Unity never blocks a frame, but this wait can stall the frame loop once for each
                // running request. An exchange still unfinished after the wait stays in the list
                // and is waited on again next frame.
                if (request._task.Wait(10000))
                {
                    s_running.Remove(request);
                    request.Finish(request._task.Result);
                }
            }
            if (s_running.Count == 0)
            {
                s_polling = false;
                Player.AfterUpdate -= Poll;
            }
        }

        private void Finish(Response response)
        {
            if (isDone)
            {
                return;
            }
            _responseHeaders = response.headers;
            downloadHandler._data = response.body;
            error = response.error;
            isDone = true;
            _operation.Complete();
        }

        public void Abort()
        {
            if (_task == null || isDone)
            {
                return;
            }
            _cancel.Cancel();
            s_running.Remove(this);
            Finish(new Response { error = "Request aborted" });
        }

        public void Dispose()
        {
            Abort();
        }
    }
}
