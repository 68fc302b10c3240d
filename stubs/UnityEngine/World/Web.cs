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

        /// <summary>Fetches url: its bytes, or null and an error (an HTTP error status still returns the body, with its status code).</summary>
        internal static byte[] Fetch(string url, out string error, out long responseCode)
        {
            error = null;
            responseCode = 0;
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
                    return File.ReadAllBytes(path);
                }
                Uri uri = new Uri(url);
                if (!uri.IsLoopback)
                {
                    error = "Cannot resolve destination host";
                    return null;
                }
                HttpResponseMessage response = http.GetAsync(uri).GetAwaiter().GetResult();
                responseCode = (long)response.StatusCode;
                return response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
                return null;
            }
        }
    }

    /// <summary>Legacy download: yielded by a coroutine until done.</summary>
    public class WWW : CustomYieldInstruction
    {
        private readonly string requestUrl;
        private bool done;

        public WWW(string url)
        {
            requestUrl = url;
            WebRequests.Enqueue(Serve);
        }

        private void Serve()
        {
            string errorText;
            WebRequests.Fetch(requestUrl, out errorText, out _);
            error = errorText;
            done = true;
        }

        public override bool keepWaiting { get { return !done; } }

        public bool isDone { get { return done; } }
        public string error { get; private set; }

        /// <summary>The downloaded video: a placeholder that plays for zero seconds.</summary>
        public MovieTexture GetMovieTexture()
        {
            return new MovieTexture { name = Path.GetFileNameWithoutExtension(requestUrl) };
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes;

        public byte[] data { get { return bytes; } }
    }

    public class UnityWebRequest : IDisposable
    {
        private AsyncOperation operation;

        private UnityWebRequest(string url)
        {
            this.url = url;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandler() };
        }

        public string url { get; private set; }
        public DownloadHandler downloadHandler { get; private set; }
        public bool isDone { get; private set; }
        public string error { get; private set; }
        /// <summary>The HTTP status code; 0 for a file or no answer.</summary>
        public long responseCode { get; private set; }

        /// <summary>Legacy flag: the source could not be reached or read.</summary>
        public bool isError { get { return error != null; } }

        public float downloadProgress { get { return isDone ? 1f : 0f; } }

        /// <summary>Starts the request (legacy name of SendWebRequest); it is served at the start of the next frame.</summary>
        public AsyncOperation Send()
        {
            if (operation == null)
            {
                operation = new AsyncOperation();
                WebRequests.Enqueue(Serve);
            }
            return operation;
        }

        private void Serve()
        {
            string errorText;
            long code;
            downloadHandler.bytes = WebRequests.Fetch(url, out errorText, out code);
            error = errorText;
            responseCode = code;
            isDone = true;
            operation.SetDone();
        }

        public void Dispose() { }
    }
}
