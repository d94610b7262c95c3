// Stand-in for the Unity engine (UnityEngine.Networking): UnityWebRequest and texture downloads,
// fetched the same way as WWW.
using System;

namespace UnityEngine.Networking
{
    /// <summary>A request for a URL, sent with SendWebRequest.</summary>
    public class UnityWebRequest : IDisposable
    {
        private WebLoad _load;

        /// <summary>A request for that URL.</summary>
        public UnityWebRequest(string url)
        {
            this.url = url;
            downloadHandler = new DownloadHandler();
        }

        /// <summary>The requested URL.</summary>
        public string url { get; }

        /// <summary>Receives the downloaded data.</summary>
        public DownloadHandler downloadHandler { get; set; }

        /// <summary>Whether the request has finished.</summary>
        public bool isDone => _load != null && _load.IsDone;

        /// <summary>The request failed to connect or read.</summary>
        public bool isNetworkError => isDone && _load.NetworkError;

        /// <summary>The server answered with an error status (400 or above).</summary>
        public bool isHttpError => isDone && _load.ResponseCode >= 400;

        /// <summary>Null on success, else the failure text.</summary>
        public string error => isDone ? _load.Error : null;

        /// <summary>Starts the download; the operation is done when the request is.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            _load = new WebLoad(url);
            downloadHandler.Load = _load;
            return new UnityWebRequestAsyncOperation(this);
        }

        /// <summary>Cancels a running download.</summary>
        public void Dispose() => _load?.Cancel();
    }

    /// <summary>The running operation of a sent UnityWebRequest.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly UnityWebRequest _request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request) => _request = request;

        /// <summary>Whether the request has finished.</summary>
        public override bool isDone => _request.isDone;
    }

    /// <summary>Holds the data a request downloaded.</summary>
    public class DownloadHandler
    {
        internal WebLoad Load;

        /// <summary>The downloaded bytes.</summary>
        public byte[] data => Load?.Bytes;
    }

    /// <summary>Turns downloaded PNG data into a Texture2D.</summary>
    public class DownloadHandlerTexture : DownloadHandler
    {
        private static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        /// <summary>The texture of a finished request: its size read from the PNG header; null if the data is not a PNG.</summary>
        public static Texture2D GetContent(UnityWebRequest www)
        {
            var bytes = www.downloadHandler.data;
            if (bytes == null || bytes.Length < 24)
            {
                return null;
            }

            for (int i = 0; i < PngSignature.Length; i++)
            {
                if (bytes[i] != PngSignature[i])
                {
                    return null;
                }
            }

            return new Texture2D(ReadBigEndian(bytes, 16), ReadBigEndian(bytes, 20));
        }

        private static int ReadBigEndian(byte[] bytes, int offset) =>
            (bytes[offset] << 24) | (bytes[offset + 1] << 16) | (bytes[offset + 2] << 8) | bytes[offset + 3];
    }

    /// <summary>Requests that download textures.</summary>
    public static class UnityWebRequestTexture
    {
        /// <summary>A request for an image URL with a texture download handler.</summary>
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() };
    }
}
