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
    public sealed class TranslationServer : LocalServer
    {
        /// <summary>Answers a translation request.</summary>
        protected override void Handle(HttpListenerContext context)
        {
            string raw = context.Request.RawUrl;
            int mark = raw.IndexOf('?');
            NameValueCollection query = HttpUtility.ParseQueryString(mark < 0 ? string.Empty : raw.Substring(mark + 1));
            string q = query["q"];
            if (q == null)
            {
                Answer(context, 400, Encoding.UTF8.GetBytes("missing q"), "text/plain");
                return;
            }
            var answer = new { data = new { translations = new[] { new { translatedText = query["target"] + ":" + q } } } };
            Answer(context, 200, JsonSerializer.SerializeToUtf8Bytes(answer), "application/json; charset=utf-8");
        }
    }
}
