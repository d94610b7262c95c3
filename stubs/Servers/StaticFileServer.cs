// Stand-in for the game's asset server: serves the files of a folder over HTTP on 127.0.0.1.
using System;
using System.IO;
using System.Net;

namespace Stubs.Servers
{
    /// <summary>
    /// A static file server over a folder, on a free local port.
    /// </summary>
    public sealed class StaticFileServer : LocalServer
    {
        private readonly string _root;

        /// <summary>Creates a server for the files under rootFolder; Start makes it listen.</summary>
        public StaticFileServer(string rootFolder)
        {
            _root = Path.TrimEndingDirectorySeparator(Path.GetFullPath(rootFolder));
        }

        /// <summary>Answers a file, 404 when there is none, 403 outside the root.</summary>
        protected override void Handle(HttpListenerContext context)
        {
            string path = context.Request.RawUrl.Split('?')[0];
            string[] parts = Uri.UnescapeDataString(path).Split('/', StringSplitOptions.RemoveEmptyEntries);
            string file = Path.GetFullPath(Path.Combine(_root, string.Join(Path.DirectorySeparatorChar, parts)));
            if (file != _root && !file.StartsWith(_root + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            {
                Answer(context, 403, Array.Empty<byte>(), "text/plain");
            }
            else if (!File.Exists(file))
            {
                Answer(context, 404, Array.Empty<byte>(), "text/plain");
            }
            else
            {
                Answer(context, 200, File.ReadAllBytes(file), "application/octet-stream");
            }
        }
    }
}
