// Stand-in for the Unity engine (UnityEngine): WWW downloads. http(s) URLs are fetched with
// HttpClient on a background task; file:// URLs and plain paths are read from the file system.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Downloads a URL; yield it in a coroutine to wait until isDone.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly WebLoad _load;

        /// <summary>Starts downloading the URL (http, https, file:// or a plain path).</summary>
        public WWW(string url)
        {
            this.url = url;
            _load = new WebLoad(url);
        }

        /// <summary>The URL being downloaded.</summary>
        public string url { get; }

        /// <summary>Whether the download has finished (successfully or not).</summary>
        public bool isDone => _load.IsDone;

        /// <summary>Null on success; "404 Not Found" style text for an HTTP error; the failure message otherwise.</summary>
        public string error => _load.IsDone ? _load.Error : null;

        /// <summary>The downloaded bytes.</summary>
        public byte[] bytes => _load.Bytes;

        /// <summary>The downloaded bytes as UTF-8 text.</summary>
        public string text => TextAsset.Decode(_load.Bytes);

        /// <summary>Bytes received so far.</summary>
        public int bytesDownloaded => (int)Interlocked.Read(ref _load.Downloaded);

        /// <summary>Waits while the download runs.</summary>
        public override bool keepWaiting => !isDone;

        /// <summary>Cancels a running download.</summary>
        public void Dispose() => _load.Cancel();
    }

    /// <summary>One fetch of a URL, shared by WWW and UnityWebRequest.</summary>
    internal sealed class WebLoad
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private volatile bool _done;

        internal byte[] Bytes;
        internal string Error;
        internal bool NetworkError;
        internal long ResponseCode;
        internal long Downloaded;

        internal WebLoad(string url)
        {
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                Task.Run(() => FetchAsync(url));
                return;
            }

            try
            {
                var path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
                Bytes = File.ReadAllBytes(path);
                Downloaded = Bytes.Length;
            }
            catch (Exception e)
            {
                Error = e.Message;
                NetworkError = true;
            }

            _done = true;
        }

        internal bool IsDone => _done;

        internal void Cancel() => _cancel.Cancel();

        private async Task FetchAsync(string url)
        {
            try
            {
                using (var response = await Client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, _cancel.Token))
                using (var stream = await response.Content.ReadAsStreamAsync(_cancel.Token))
                using (var memory = new MemoryStream())
                {
                    ResponseCode = (long)response.StatusCode;
                    var buffer = new byte[81920];
                    int read;
                    while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, _cancel.Token)) > 0)
                    {
                        memory.Write(buffer, 0, read);
                        Interlocked.Add(ref Downloaded, read);
                    }

                    Bytes = memory.ToArray();
                    if (!response.IsSuccessStatusCode)
                    {
                        Error = (int)response.StatusCode + " " + (response.ReasonPhrase ?? response.StatusCode.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                Error = e.Message;
                NetworkError = true;
            }
            finally
            {
                _done = true;
            }
        }
    }
}
