// Stand-in for the game's asset server: serves the files of a folder over HTTP on 127.0.0.1.
using System;
using System.IO;
using System.Net;

namespace Stubs.Servers
{
    /// <summary>
    /// A static file server over a folder, on a free local port.
    /// </summary>
    public sealed class StaticFileServer : IDisposable
    {
        private readonly string _root;
        private readonly LocalListener _listener;

        /// <summary>Creates a server for the files under rootFolder.</summary>
        public StaticFileServer(string rootFolder)
        {
            _root = Path.TrimEndingDirectorySeparator(Path.GetFullPath(rootFolder));
            _listener = new LocalListener(Handle);
        }

        /// <summary>The base address, "http://127.0.0.1:PORT" with no trailing slash.</summary>
        public string Url => _listener.Url;

        /// <summary>Starts serving.</summary>
        public void Start()
        {
            _listener.Start();
        }

        /// <summary>Stops serving.</summary>
        public void Dispose()
        {
            _listener.Dispose();
        }

        private void Handle(HttpListenerContext context)
        {
            string path = context.Request.RawUrl.Split('?')[0];
            string[] parts = Uri.UnescapeDataString(path).Split('/', StringSplitOptions.RemoveEmptyEntries);
            string file = Path.GetFullPath(Path.Combine(_root, string.Join(Path.DirectorySeparatorChar, parts)));
            if (file != _root && !file.StartsWith(_root + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            {
                LocalListener.Answer(context, 403, Array.Empty<byte>(), "text/plain");
            }
            else if (!File.Exists(file))
            {
                LocalListener.Answer(context, 404, Array.Empty<byte>(), "text/plain");
            }
            else
            {
                LocalListener.Answer(context, 200, File.ReadAllBytes(file), "application/octet-stream");
            }
        }
    }
}
