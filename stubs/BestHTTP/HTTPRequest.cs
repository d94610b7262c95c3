// Stand-in for BestHTTP: a GET request sent through a shared HttpClient on a background task, its
// callback raised on the engine's main thread (EngineHost.Post).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    /// <summary>Called when a request has finished; response is null when it could not complete.</summary>
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    /// <summary>
    /// An HTTP GET request.
    /// </summary>
    public class HTTPRequest
    {
        private static readonly HttpClient _client = new HttpClient();

        private readonly Uri _uri;
        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private volatile bool _aborted;

        /// <summary>Any object the caller wants to keep with the request.</summary>
        public object Tag { get; set; }

        /// <summary>Called on the main thread when the request finishes (not when it is aborted).</summary>
        public OnRequestFinishedDelegate Callback { get; set; }

        /// <summary>Creates a GET request for the uri.</summary>
        public HTTPRequest(Uri uri)
        {
            _uri = uri;
        }

        /// <summary>Adds a header sent with the request.</summary>
        public void AddHeader(string name, string value)
        {
            _headers.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>Starts sending the request in the background and returns it.</summary>
        public HTTPRequest Send()
        {
            var message = new HttpRequestMessage(HttpMethod.Get, _uri);
            foreach (KeyValuePair<string, string> header in _headers)
            {
                message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            Task.Run(async () =>
            {
                HTTPResponse response = null;
                try
                {
                    using (HttpResponseMessage reply = await _client.SendAsync(message, _cancel.Token))
                    {
                        byte[] data = await reply.Content.ReadAsByteArrayAsync(_cancel.Token);
                        response = new HTTPResponse((int)reply.StatusCode, data);
                    }
                }
                catch (Exception)
                {
                    response = null;
                }
                EngineHost.Post(() =>
                {
                    if (!_aborted)
                    {
                        Callback?.Invoke(this, response);
                    }
                });
            });
            return this;
        }

        /// <summary>Stops the request; its callback is not called.</summary>
        public void Abort()
        {
            _aborted = true;
            _cancel.Cancel();
        }
    }
}
