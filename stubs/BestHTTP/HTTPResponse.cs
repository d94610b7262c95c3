// Stand-in for BestHTTP: the answer to an HTTP request.
using System.Text;

namespace BestHTTP
{
    /// <summary>
    /// The status and body of an HTTP answer.
    /// </summary>
    public class HTTPResponse
    {
        /// <summary>The HTTP status code.</summary>
        public int StatusCode { get; }

        /// <summary>The body bytes.</summary>
        public byte[] Data { get; }

        /// <summary>Whether the status code is 2xx.</summary>
        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;

        /// <summary>The body decoded as UTF-8 text.</summary>
        public string DataAsText => Encoding.UTF8.GetString(Data);

        internal HTTPResponse(int statusCode, byte[] data)
        {
            StatusCode = statusCode;
            Data = data;
        }
    }
}
