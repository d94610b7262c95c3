/*
 * Drives TranslateService against a local TranslationServer whose address replaces the static
 * Endpoint for each test. Requests are answered in the order they were queued, and Collect joins
 * each callback's data and text so one list shows both order and content.
 */
using System.Collections.Generic;
using Stubs.Servers;
using UnityEngine;
using Xunit;

namespace FennoDor.Tests
{
    /// <summary>
    /// Job 7: Translation (TranslateService against the translation server stand-in).
    /// </summary>
    public class TranslationTests : EngineTest
    {
        /// <summary>
        /// Endpoint is static, so the value seen before this test is kept here and put back in
        /// Dispose.
        /// </summary>
        private readonly string _endpoint = TranslateService.Endpoint;
        private readonly TranslationServer _server = new TranslationServer();
        private readonly List<string> _results = new List<string>();

        public TranslationTests()
        {
            _server.Start();
            TranslateService.Endpoint = _server.Url;
        }

        public override void Dispose()
        {
            // Clear runs before the endpoint is restored and the server disposed, so no pending
            // request of this test stays in the shared instance.
            TranslateService.instance.Clear();
            TranslateService.Endpoint = _endpoint;
            _server.Dispose();
            base.Dispose();
        }

        [Fact]
        public void QueuedTranslationsAreAnsweredInOrderWithThePrefixKept()
        {
            // The 5 keeps the first five characters, "Bob: ", in front of the translated rest. The
            // request queued inside this callback lands behind "good night", which is why it is
            // answered third.
            TranslateService.instance.Translate("Bob: hello there", 5, "fr", 1, (text, data) =>
            {
                Collect(text, data);
                TranslateService.instance.Translate("see you", 0, "it", 3, Collect);
            });
            TranslateService.instance.Translate("good night", 0, "de", 2, Collect);

            Assert.True(EngineHost.RunUntil(() => _results.Count == 3, 10f));
            Assert.Equal(new[] { "1=Bob: fr:hello there", "2=de:good night", "3=it:see you" }, _results);
        }

        [Fact]
        public void FailedRequestGivesEmptyTextAndTheQueueGoesOn()
        {
            // The fragment is not sent, so the server sees no q and answers 400.
            TranslateService.Endpoint = _server.Url + "/#";
            TranslateService.instance.Translate("Bob: hello", 5, "fr", 1, Collect);
            TranslateService.instance.Translate("hi", 0, "it", 2, Collect);
            TranslateService.Endpoint = _server.Url;

            Assert.True(EngineHost.RunUntil(() => _results.Count == 2, 10f));
            // The failed request still calls back, with only its kept prefix and an empty
            // translation, and the next request is then served.
            Assert.Equal(new[] { "1=Bob: ", "2=it:hi" }, _results);
        }

        [Fact]
        public void ClearDropsPendingAndQueuedRequests()
        {
            TranslateService.instance.Translate("one", 0, "fr", 1, Collect);
            TranslateService.instance.Translate("two", 0, "fr", 2, Collect);
            TranslateService.instance.Clear();
            // The half-second wait is expected to time out with nothing collected.
            EngineHost.RunUntil(() => _results.Count > 0, 0.5f);
            Assert.Empty(_results);

            TranslateService.instance.Translate("three", 0, "fr", 3, Collect);
            Assert.True(EngineHost.RunUntil(() => _results.Count == 1, 10f));
            Assert.Equal("3=fr:three", _results[0]);
        }

        private void Collect(string text, object data)
        {
            _results.Add(data + "=" + text);
        }
    }
}
