/*
 * Sends text to a web translation endpoint one request at a time and hands each result to the
 * caller's callback together with the caller's data. Translate sends at once when idle and
 * otherwise queues a Context. Each result handler clears the current request, delivers the result,
 * and then sends the next queued item, so requests go out in the order they were made. Clear
 * aborts the open request, drops its callback and empties the queue.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class TranslateService
{
    /// <summary>
    /// Everything needed to send one request and rebuild its result.
    /// </summary>
    private class Context
    {
        public object data;
        public string orignalText;
        public int startIndex;
        public string language;
        public Action<string, object> callback;
    }

    /// <summary>
    /// Created lazily on first access to instance; it is not tied to any Unity object.
    /// </summary>
    private static TranslateService _instance = null;

    public static TranslateService instance
    {
        get
        {
            _instance = _instance ?? new TranslateService();
            return _instance;
        }
    }

    private string _token;
    private HTTPRequest _tokenRequest;
    private int _retryTokenCount;
    private HTTPRequest _currentRequest = null;
    private readonly Queue<Context> _tranlateQueue = new Queue<Context>();
    private float _lastGetTokenTime = -1.0f;

    /// <summary>
    /// Address of the translation endpoint that requests are sent to.
    /// </summary>
    public static string Endpoint = "https://translation.googleapis.com/language/translate/v2";

    public void Translate(string orignalText, int startIndex, string language, object data,
        Action<string, object> callback)
    {
        // A request is in flight exactly while _currentRequest is non-null. A call from a result
        // callback goes behind the requests already queued, which are sent after it returns.
        if (_currentRequest == null && _tranlateQueue.Count == 0)
        {
            DoSend(new Context() {orignalText = orignalText, startIndex = startIndex, language = language, data = data, callback = callback});
        }
        else
        {
            _tranlateQueue.Enqueue(new Context() { orignalText = orignalText, startIndex = startIndex, language = language, data = data, callback = callback });
        }

    }

    private void SendTranslationRequest()
    {
        if (_tranlateQueue.Count > 0)
        {
            var context = _tranlateQueue.Dequeue();
            DoSend(context);
        }
    }

    private void DoSend(Context context)
    {
        // Only the text from startIndex on is sent; for example, "Hello world" with startIndex 6
        // sends "world". The text is URL-escaped, while the target language is appended unescaped.
        var text = context.startIndex > 0 ? context.orignalText.Substring(context.startIndex) : context.orignalText;
        string url = Endpoint + "?q=" + Uri.EscapeDataString(text) +
            "&target=" + context.language + "&key=YOUR_GOOGLE_API_KEY";
        _currentRequest = new HTTPRequest(new Uri(url));
        _currentRequest.AddHeader("Referer", "http://translate.example"); 
        // The Context travels on the request's Tag, so the result handler knows which call it is
        // answering.
        _currentRequest.Tag = context;
        _currentRequest.Callback = OnGetTranslateResult;
        _currentRequest.Send();
    }

    private void OnGetTranslateResult(HTTPRequest request, HTTPResponse response)
    {
        // A result is delivered only while a request is current; in either case the next queued
        // request is sent at the end.
        if (_currentRequest != null)
        {
            _currentRequest.Callback = null;
            _currentRequest = null;
            var context = request.Tag as Context;
            string text = string.Empty;
            // A missing response, a failed request, or JSON without
            // data.translations[0].translatedText all yield an empty string instead of an error,
            // so callers must treat "" as failure.
            if (response != null && response.IsSuccess)
            {
                text = response.DataAsText;
                try
                {
                    JObject jo = JObject.Parse(text);
                    text = (string)jo["data"]["translations"][0]["translatedText"];
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    text = string.Empty;
                }
            }
            if (context != null)
            {
                if (context.startIndex > 0)
                {
                    // The untranslated prefix is put back: "Hello " plus a returned "monde" gives
                    // "Hello monde".
                    text = context.orignalText.Substring(0, context.startIndex) + text;
                }
                // callback is invoked without a null check, so every caller must pass one.
                context.callback(text, context.data);
            }
            
        }
        // Moves the queue forward. Without this step the queue would never drain, since Translate
        // sends directly only when the queue is empty.
        SendTranslationRequest();
    }

    public void Clear()
    {
        if (_tokenRequest != null)
        {
            _tokenRequest.Callback = null;
            _tokenRequest.Abort();
            _tokenRequest = null;
        }
        if (_currentRequest != null)
        {
            // Callback and Tag are removed before Abort, so the aborted request delivers nothing
            // to its caller.
            _currentRequest.Callback = null;
            _currentRequest.Tag = null;
            _currentRequest.Abort();
            _currentRequest = null;
        }
        // Queued requests are dropped without their callbacks being called.
        _tranlateQueue.Clear();
    }
}
