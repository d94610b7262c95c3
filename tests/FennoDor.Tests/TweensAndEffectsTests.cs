/*
 * Runs CoinEmitter, NumberChangeText, TweenScale and TweenerPlayer through engine frames and
 * checks positions, text and completion callbacks. Most components are added to inactive objects
 * and configured before SetActive(true), so their Awake and OnEnable run with the test's values;
 * later asserts then count frames or wait with RunUntil.
 */
using System.Linq;
using FennoDor.Core.Utils.Tweeners;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace FennoDor.Tests
{
    /// <summary>
    /// Job 14: Tweens and effects (CoinEmitter, NumberChangeText, TweenScale, TweenerPlayer).
    /// </summary>
    public class TweensAndEffectsTests : EngineTest
    {
        [Fact]
        public void CoinsLandAtTheTargetAndOnFinishedFiresOnce()
        {
            var emitter = Emitter();
            var finished = 0;
            var landedAtFinish = 0;
            emitter.OnFinished = () =>
            {
                finished++;
                // Counting hidden coins inside the callback shows every coin has already landed
                // when OnFinished runs.
                landedAtFinish = emitter.Coins.Count(coin => !coin.gameObject.activeSelf);
            };
            Assert.Equal(3, emitter.Coins.Count);
            // With Count 3 the prefab itself serves as the third coin.
            Assert.Same(emitter.CoinPrefab, emitter.Coins[2]);

            emitter.FlyTo(new Vector3(300, 400, 0));
            Assert.True(EngineHost.RunUntil(() => finished > 0, 5f));
            EngineHost.RunFrames(10);
            Assert.Equal(1, finished);
            Assert.Equal(3, landedAtFinish);
            foreach (var coin in emitter.Coins)
            {
                // The emitter sits at x 100, so the world target (300, 400, 0) is (200, 400, 0) in
                // local space.
                AssertNear(new Vector3(200, 400, 0), coin.localPosition);
                Assert.False(coin.gameObject.activeSelf);
            }
        }

        [Fact]
        public void ResetStopsTheFlightWithoutFinishing()
        {
            var emitter = Emitter();
            var finished = 0;
            emitter.OnFinished = () => finished++;
            emitter.FlyTo(new Vector3(300, 400, 0));
            EngineHost.RunFrames(3);

            emitter.Reset();
            EngineHost.RunFrames(40);
            Assert.Equal(0, finished);
            Assert.All(emitter.Coins, coin => Assert.Equal(Vector3.zero, coin.localPosition));
        }

        [Fact]
        public void NumberChangeTextCountsFromTheShownNumberToItsNumber()
        {
            var go = new GameObject("Gold");
            // Kept inactive until Target and Duration are set, so on activation the shown "5" is
            // read as the starting number.
            go.SetActive(false);
            var counter = go.AddComponent<NumberChangeText>();
            var text = go.GetComponent<Text>();
            text.text = "5";
            counter.Target = text;
            counter.Duration = 0.5f;
            go.SetActive(true);

            counter.Number = 25;
            EngineHost.RunFrames(10);
            Assert.Equal("11", text.text);
            EngineHost.RunFrames(25);
            Assert.Equal("25", text.text);

            var other = new GameObject("Gems");
            other.SetActive(false);
            var garbled = other.AddComponent<NumberChangeText>();
            garbled.Target = other.GetComponent<Text>();
            garbled.Target.text = "abc";
            other.SetActive(true);
            // Text that is not a number is replaced by 0 as soon as the component is enabled.
            Assert.Equal("0", garbled.Target.text);
        }

        [Fact]
        public void ANewNumberStopsTheCountStillRunning()
        {
            var counter = new GameObject("Gold").AddComponent<NumberChangeText>();
            counter.Target = counter.GetComponent<Text>();
            counter.Duration = 2f;
            counter.Number = 1000;
            EngineHost.RunFrames(30);
            counter.Duration = 0.5f;
            // The 2-second count toward 1000 is still running here; the new Number must stop it,
            // or it would keep writing over the text after the count to 80 ends.
            counter.Number = 80;
            EngineHost.RunFrames(120);
            Assert.Equal("80", counter.Target.text);
        }

        [Fact]
        public void TweenerPlayerCompletesWhenAllItsTweensFinish()
        {
            var root = new GameObject("Panel");
            root.SetActive(false);
            var quick = Scale(root, "Quick", 0.1f, 0f, new Vector3(2, 2, 2));
            var slow = Scale(root, "Slow", 0.3f, 0.1f, new Vector3(3, 3, 3));
            var player = root.AddComponent<TweenerPlayer>();
            root.SetActive(true);
            TweenerPlayer completed = null;
            var completions = 0;
            player.OnCompleted = p =>
            {
                completed = p;
                completions++;
            };

            player.Play();
            EngineHost.RunFrames(12);
            AssertNear(new Vector3(2, 2, 2), quick.Value);
            Assert.False(quick.enabled);
            // After 12 frames the quick tween has finished and disabled itself while the delayed
            // slow one is still short of 2, so OnCompleted has not fired yet.
            Assert.True(slow.Value.x < 2f);
            Assert.Equal(0, completions);
            Assert.True(EngineHost.RunUntil(() => completions > 0, 5f));
            Assert.Same(player, completed);
            AssertNear(new Vector3(3, 3, 3), slow.Value);

            // Playing again resets the slow tween to its from value at once; the test expects no
            // further OnCompleted in the following 40 frames.
            player.Play();
            AssertNear(Vector3.one, slow.Value);
            EngineHost.RunFrames(40);
            Assert.Equal(1, completions);
        }

        [Fact]
        public void TweenScaleBeginGrowsFromTheCurrentScaleAndJumpsWithoutDuration()
        {
            var go = new GameObject("Icon");
            go.transform.localScale = new Vector3(2, 2, 2);
            // A zero duration applies the target at once and leaves the tween disabled; the
            // Vector2 target gives the scale a z of 0.
            var tween = TweenScale.Begin(go, 0f, new Vector2(3, 4));
            AssertNear(new Vector3(3, 4, 0), go.transform.localScale);
            Assert.False(tween.enabled);

            // A second Begin on the same object returns the same tween and starts from the current
            // (3, 4, 0); after 6 frames it is expected halfway to (1, 2, 0), at (2, 3, 0).
            Assert.Same(tween, TweenScale.Begin(go, 0.2f, new Vector2(1, 2)));
            Assert.True(tween.enabled);
            EngineHost.RunFrames(6);
            AssertNear(new Vector3(2, 3, 0), go.transform.localScale);
            Assert.True(EngineHost.RunUntil(() => !tween.enabled, 5f));
            AssertNear(new Vector3(1, 2, 0), go.transform.localScale);
        }

        private static CoinEmitter Emitter()
        {
            var go = new GameObject("Emitter");
            go.transform.position = new Vector3(100, 0, 0);
            go.SetActive(false);
            var coin = Child(go, "Coin");
            var emitter = go.AddComponent<CoinEmitter>();
            emitter.Count = 3;
            emitter.Duration1 = 0.1f;
            emitter.Duration2 = 0.2f;
            emitter.RandomDelay = 0.05f;
            emitter.CoinPrefab = coin.transform;
            go.SetActive(true);
            return emitter;
        }

        private static TweenScale Scale(GameObject parent, string name, float duration, float delay, Vector3 to)
        {
            var tween = Child(parent, name).AddComponent<TweenScale>();
            tween.duration = duration;
            tween.delay = delay;
            tween.from = Vector3.one;
            tween.to = to;
            // Disabled so the tween waits for TweenerPlayer.Play instead of running on its own.
            tween.enabled = false;
            return tween;
        }

        private static void AssertNear(Vector3 expected, Vector3 actual)
        {
            // Each component must match to three decimal places.
            Assert.Equal(expected.x, actual.x, 3);
            Assert.Equal(expected.y, actual.y, 3);
            Assert.Equal(expected.z, actual.z, 3);
        }
    }
}
