// Stand-in for the translation server. It does not translate: it only echoes the text marked with
// the target language, as "<target>:<q>".
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Web;

namespace Stubs.Servers
{
    /// <summary>
    /// Answers GET ?q=TEXT&amp;target=LANG with {"data":{"translations":[{"translatedText":"LANG:TEXT"}]}},
    /// and a request without q with 400.
    /// </summary>
    public sealed class TranslationServer : IDisposable
    {
        private readonly LocalListener _listener;

        /// <summary>Creates the server; Start makes it listen.</summary>
        public TranslationServer()
        {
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

        private static void Handle(HttpListenerContext context)
        {
            string raw = context.Request.RawUrl;
            int mark = raw.IndexOf('?');
            NameValueCollection query = HttpUtility.ParseQueryString(mark < 0 ? string.Empty : raw.Substring(mark + 1));
            string q = query["q"];
            if (q == null)
            {
                LocalListener.Answer(context, 400, Encoding.UTF8.GetBytes("missing q"), "text/plain");
                return;
            }
            var answer = new { data = new { translations = new[] { new { translatedText = query["target"] + ":" + q } } } };
            LocalListener.Answer(context, 200, JsonSerializer.SerializeToUtf8Bytes(answer), "application/json; charset=utf-8");
        }
    }
}
