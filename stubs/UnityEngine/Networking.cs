// Stand-in for the Unity engine (not Unity's code): web requests. A local path or file:// url is
// read from disk, an http:// url is fetched with a real HTTP GET.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes;
        public string text { get { return bytes == null ? string.Empty : System.Text.Encoding.UTF8.GetString(bytes); } }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        AssetBundle bundle;
        public static AssetBundle GetContent(UnityWebRequest www)
        {
            var h = www.downloadHandler as DownloadHandlerAssetBundle;
            if (h == null || h.bytes == null || !string.IsNullOrEmpty(www.error)) return null;
            if (h.bundle == null)
            {
                try { h.bundle = AssetBundle.Read(Caching.Key(www.url), h.bytes); }
                catch (Exception e) { Debug.LogError("Failed to read the asset bundle " + www.url + ": " + e.Message); }
            }
            return h.bundle;
        }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        static readonly System.Collections.Generic.List<Task> inFlight = new System.Collections.Generic.List<Task>();

        /// <summary>While HTTP requests are in flight a frame takes real time, up to its length, so that
        /// game time and the network's time agree.</summary>
        internal static void WaitInFlight(float seconds)
        {
            Task[] tasks;
            lock (inFlight) { inFlight.RemoveAll(t => t.IsCompleted); tasks = inFlight.ToArray(); }
            if (tasks.Length > 0) Task.WaitAny(tasks, TimeSpan.FromSeconds(seconds));
        }
        public string url { get; private set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; private set; }
        Hash128 hash;
        bool useCache;
        Task task;
        CancellationTokenSource cancel;
        string _error;
        bool aborted;

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest { url = uri, downloadHandler = new DownloadHandler() }; }
        /// <summary>
        /// The crc argument is ignored, so no checksum test is made; Unity fails the download when
        /// a non-zero crc does not match.
        /// </summary>
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
        {
            return new UnityWebRequest { url = uri, downloadHandler = new DownloadHandlerAssetBundle(), hash = hash, useCache = hash.isValid };
        }

        public string error { get { return isDone ? _error : null; } }
        public bool isDone { get { return task != null && task.IsCompleted; } }
        /// <summary>
        /// Jumps from 0 straight to 1 on completion; Unity reports partial progress while data
        /// arrives.
        /// </summary>
        public float downloadProgress { get { return isDone ? 1f : 0f; } }

        public AsyncOperation Send()
        {
            if (task == null)
            {
                byte[] cached = useCache ? Caching.Read(url, hash) : null;
                if (cached != null) { downloadHandler.bytes = cached; task = Task.CompletedTask; }
                else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
                    task = Fetch(cancel.Token);
                    lock (inFlight) inFlight.Add(task);
                }
                else
                {
                    string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
                    path = Uri.UnescapeDataString(path);
                    if (File.Exists(path)) Done(File.ReadAllBytes(path));
                    else _error = "Cannot connect to destination host (no file " + path + ")";
                    task = Task.CompletedTask;
                }
            }
            return new AsyncOperation { doneCheck = () => isDone };
        }

        async Task Fetch(CancellationToken token)
        {
            try
            {
                using (var response = await client.GetAsync(url, token))
                {
                    if (!response.IsSuccessStatusCode) { _error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase; return; }
                    Done(await response.Content.ReadAsByteArrayAsync(token));
                }
            }
            catch (OperationCanceledException) { _error = aborted ? "Request aborted" : "Request timeout"; }
            catch (Exception e) { _error = "Cannot connect to destination host: " + e.Message; }
        }

        void Done(byte[] bytes)
        {
            downloadHandler.bytes = bytes;
            if (useCache && downloadHandler is DownloadHandlerAssetBundle) Caching.Store(url, hash, bytes);
        }

        public void Abort()
        {
            aborted = true;
            if (cancel != null) cancel.Cancel();
            if (task == null) { _error = "Request aborted"; task = Task.CompletedTask; }
        }

        public void Dispose() { if (cancel != null) cancel.Dispose(); cancel = null; }
    }
}
