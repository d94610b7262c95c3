// Shared by the stand-in servers: an HTTP server on 127.0.0.1 at a free port that serves each
// request on the thread pool.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Stubs.Servers
{
    /// <summary>
    /// Listens on a free local port and hands each request to Handle.
    /// </summary>
    public abstract class LocalServer : IDisposable
    {
        private HttpListener _listener;

        /// <summary>The base address, "http://127.0.0.1:PORT" with no trailing slash.</summary>
        public string Url { get; private set; }

        /// <summary>Picks a free port and starts answering requests.</summary>
        public void Start()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            _listener = new HttpListener();
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            Task.Run(Loop);
        }

        private async Task Loop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            try
            {
                Handle(context);
            }
            catch (Exception)
            {
                context.Response.StatusCode = 500;
            }
            finally
            {
                context.Response.Close();
            }
        }

        /// <summary>Stops listening.</summary>
        public void Dispose()
        {
            _listener?.Close();
        }

        /// <summary>Answers one request.</summary>
        protected abstract void Handle(HttpListenerContext context);

        /// <summary>Writes the status code and body to the response.</summary>
        protected static void Answer(HttpListenerContext context, int status, byte[] body, string contentType)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
