// Stand-in for Unity's WWW and UnityEngine.Networking (UnityWebRequest, DownloadHandler): a request is served at
// the start of the next frame, from disk for file:// URLs and over HTTP for this machine only (localhost); any
// other host answers as unreachable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>The requests waiting for the next frame.</summary>
    internal static class WebRequests
    {
        private static readonly List<Action> pending = new List<Action>();
        private static readonly HttpClient http = new HttpClient();

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void Hook()
        {
            EngineLoop.FrameStarting += RunPending;
            EngineLoop.Resetting += pending.Clear;
        }
#pragma warning restore CA2255

        internal static void Enqueue(Action serve) { pending.Add(serve); }

        private static void RunPending()
        {
            Action[] now = pending.ToArray();
            pending.Clear();
            foreach (Action serve in now) serve();
        }

        /// <summary>Fetches url: its bytes, or an error; code is the HTTP status (200 for a file read).</summary>
        internal static byte[] Fetch(string url, out string error, out long code)
        {
            error = null;
            code = 0;
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = Uri.UnescapeDataString(url.Substring("file://".Length));
                    if (!File.Exists(path))
                    {
                        error = "Cannot connect to destination host";
                        return null;
                    }
                    code = 200;
                    return File.ReadAllBytes(path);
                }
                Uri uri = new Uri(url);
                if (!uri.IsLoopback)
                {
                    error = "Cannot resolve destination host";
                    return null;
                }
                HttpResponseMessage response = http.GetAsync(uri).GetAwaiter().GetResult();
                code = (long)response.StatusCode;
                byte[] data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                {
                    error = "HTTP/1.1 " + code + " " + response.ReasonPhrase;
                }
                return data;
            }
            catch (Exception e)
            {
                error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
                return null;
            }
        }
    }

    /// <summary>Legacy download: yielded by a coroutine until done.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly string requestUrl;
        private byte[] data;
        private string errorText;
        private bool done;

        public WWW(string url)
        {
            requestUrl = url;
            WebRequests.Enqueue(Serve);
        }

        private void Serve()
        {
            long code;
            data = WebRequests.Fetch(requestUrl, out errorText, out code);
            done = true;
        }

        public override bool keepWaiting { get { return !done; } }

        public string url { get { return requestUrl; } }
        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : 0f; } }
        public string error { get { return errorText; } }
        public byte[] bytes { get { return data ?? new byte[0]; } }
        public string text { get { return data != null ? System.Text.Encoding.UTF8.GetString(data) : ""; } }

        /// <summary>The downloaded video: a placeholder that plays for zero seconds.</summary>
        public MovieTexture GetMovieTexture()
        {
            return new MovieTexture { name = Path.GetFileNameWithoutExtension(requestUrl) };
        }

        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes;

        public byte[] data { get { return bytes; } }
        public string text { get { return bytes != null ? System.Text.Encoding.UTF8.GetString(bytes) : null; } }
        public bool isDone { get; internal set; }

        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }

        internal void Finish() { SetDone(); }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        private UnityWebRequestAsyncOperation operation;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public Result result { get; private set; }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }

        /// <summary>Legacy flag: a failure to reach the source (an HTTP error status does not count).</summary>
        public bool isError { get { return isNetworkError; } }

        public float downloadProgress { get { return isDone ? 1f : operation != null ? 0f : -1f; } }

        /// <summary>Starts the request; it is served at the start of the next frame.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation == null)
            {
                operation = new UnityWebRequestAsyncOperation { webRequest = this };
                WebRequests.Enqueue(Serve);
            }
            return operation;
        }

        /// <summary>Legacy name of SendWebRequest.</summary>
        public AsyncOperation Send() { return SendWebRequest(); }

        private void Serve()
        {
            string errorText;
            long code;
            byte[] data = WebRequests.Fetch(url, out errorText, out code);
            responseCode = code;
            error = errorText;
            result = code == 0 ? Result.ConnectionError : errorText != null ? Result.ProtocolError : Result.Success;
            if (downloadHandler != null)
            {
                downloadHandler.bytes = data;
                downloadHandler.isDone = true;
            }
            isDone = true;
            operation.Finish();
        }

        public void Dispose() { }
    }
}
