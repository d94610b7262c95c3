/*
 * Tests UnitBase sorting by height, AnimationUnit handler callbacks through Animator and
 * ControllerBase, and UnitFactory caching from Resources and asset bundles. Files for Resources
 * and bundles are written under the Data and Streaming folders before loading.
 * Animator.DefaultClipLength is static, so tests that shorten it to 0.5 seconds rely on Dispose to
 * put it back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FennoDor.Core.Animation;
using FennoDor.Core.Unit;
using UnityEngine;
using Xunit;

namespace FennoDor.Tests
{
    /// <summary>
    /// Job 15: Units (UnitBase, AnimationUnit with ControllerBase, UnitFactory).
    /// </summary>
    public class UnitsTests : EngineTest
    {
        private readonly float _clipLength = Animator.DefaultClipLength;

        public override void Dispose()
        {
            Animator.DefaultClipLength = _clipLength;
            base.Dispose();
        }

        [Fact]
        public void UnitSortingOrderFollowsItsHeight()
        {
            var go = new GameObject("Unit");
            var body = Child(go, "Body");
            var renderer = body.AddComponent<Renderer>();
            var unit = go.AddComponent<UnitBase>();

            // A higher unit gets a lower order: y 2.5 gives 75 and y -1 gives 110, so lower units
            // draw over higher ones.
            go.transform.position = new Vector3(0, 2.5f, 0);
            unit.UpdateSortingLayer("Units");
            Assert.Equal("Units", renderer.sortingLayerName);
            Assert.Equal(75, renderer.sortingOrder);
            go.transform.position = new Vector3(0, -1f, 0);
            unit.UpdateSortingLayer("Units");
            Assert.Equal(110, renderer.sortingOrder);
            // Given a height directly, 2.5 gives 50 even though the object now stands at y -1.
            unit.UpdateSortingOrder(2.5f);
            Assert.Equal(50, renderer.sortingOrder);
        }

        [Fact]
        public void AnimationHandlerGetsStartAndCompleteAndClipEvents()
        {
            Animator.DefaultClipLength = 0.5f;
            var hero = Hero();
            var events = new List<string>();

            hero.Act("attack", events.Add);
            Assert.Equal(new[] { "start" }, events);
            // Twenty frames are not yet enough for complete with a 0.5-second clip; 35 in all are.
            EngineHost.RunFrames(20);
            Assert.Single(events);
            EngineHost.RunFrames(15);
            Assert.Equal(new[] { "start", "complete" }, events);
            // Clip events reach the handler through the ControllerBase on the same object.
            hero.GetComponent<ControllerBase>().OnEvent("hit");
            Assert.Equal("hit", events[2]);
        }

        [Fact]
        public void AnimationHandlersReplaceEachOtherPlayAndPauseHoldsAndInactiveUnitsDoNotPlay()
        {
            Animator.DefaultClipLength = 0.5f;
            var hero = Hero();
            var first = new List<string>();
            var second = new List<string>();
            hero.Act("walk", first.Add);
            // The second Play replaces the first handler, so the first one never hears complete.
            hero.Act("walk", second.Add);
            EngineHost.RunFrames(35);
            Assert.Equal(new[] { "start" }, first);
            Assert.Equal(new[] { "start", "complete" }, second);

            var held = 0;
            hero.Hold("die", () => held++);
            EngineHost.RunFrames(40);
            Assert.Equal(1, held);
            // The first read gives the held time, the clip's 0.5 seconds, and the test expects a
            // second read to give 0.
            Assert.Equal(0.5f, hero.PauseTrackTime, 4);
            Assert.Equal(0f, hero.PauseTrackTime);

            hero.gameObject.SetActive(false);
            var none = new List<string>();
            // An inactive unit does not play, so the handler does not even get start.
            hero.Act("jump", none.Add);
            Assert.Empty(none);
        }

        [Fact]
        public void UnitFactoryLoadsOnceFromResourcesAndAgainAfterUnLoad()
        {
            var folder = Path.Combine(Data, "Resources", "Units");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "hero.txt"), "hero");

            var loaded = UnitFactory.Load<TextAsset>("Units/hero");
            Assert.Equal("hero", TextOf(loaded));
            // Same instance while cached; after UnLoad the next Load reads the file again and
            // gives a new object.
            Assert.Same(loaded, UnitFactory.Load<TextAsset>("Units/hero"));
            UnitFactory.UnLoad("Units/hero");
            var reloaded = UnitFactory.Load<TextAsset>("Units/hero");
            Assert.NotSame(loaded, reloaded);
            // UnLoad again so the cache does not carry this asset into other tests.
            UnitFactory.UnLoad("Units/hero");
        }

        [Fact]
        public void MissingAssetIsNotCachedAndUnLoadOfAnUncachedOneWarns()
        {
            // A failed load caches nothing, so the UnLoad below finds no entry and warns.
            Assert.Null(UnitFactory.Load<TextAsset>("Units/ghost"));

            var log = CaptureConsole(() => UnitFactory.UnLoad("Units/ghost"));
            Assert.Contains("[UnitFactory] not cached asset:/Units/ghost", log);
        }

        [Fact]
        public void UnitFactoryPrefabsFromResourcesAndBundlesInstantiateIntoPlayingUnits()
        {
            Animator.DefaultClipLength = 0.5f;
            // The prefab is JSON listing component type names; '+' is the runtime name of the
            // nested HeroUnit, and Animator and ControllerBase sit on the Body child rather than
            // the root.
            const string prefab = "{\"name\": \"Hero\", \"components\": [\"FennoDor.Tests.UnitsTests+HeroUnit\"], "
                + "\"children\": [{\"name\": \"Body\", \"components\": [\"UnityEngine.Animator\", \"FennoDor.Core.Animation.ControllerBase\"]}]}";
            Directory.CreateDirectory(Path.Combine(Data, "Resources", "Hero"));
            File.WriteAllText(Path.Combine(Data, "Resources", "Hero", "hero01.prefab"), prefab);
            WriteBundle(Path.Combine(Streaming, "units"), ("hero01.prefab", Encoding.UTF8.GetBytes(prefab)));
            WriteDefinition(Path.Combine(Streaming, "master_definition.json"), 3, new DateTime(2026, 1, 1));
            LoadManager(out _);

            // The same prefab comes once by Resources path and once by name from the "units"
            // bundle; each instance must play through start and complete.
            foreach (var template in new[] { UnitFactory.Load<GameObject>("Hero/hero01"), UnitFactory.Load<GameObject>("hero01.prefab", "units") })
            {
                var hero = UnityEngine.Object.Instantiate(template).GetComponent<HeroUnit>();
                var events = new List<string>();
                hero.Act("attack", events.Add);
                EngineHost.RunFrames(35);
                Assert.Equal(new[] { "start", "complete" }, events);
            }

            // Unloading the Resources prefab is expected to log no error.
            var log = CaptureConsole(() => UnitFactory.UnLoad("Hero/hero01"));
            Assert.DoesNotContain("Error", log);
            UnitFactory.UnLoad("hero01.prefab", "units");
        }

        private static HeroUnit Hero()
        {
            var go = new GameObject("Hero");
            go.AddComponent<Animator>();
            go.AddComponent<ControllerBase>();
            return go.AddComponent<HeroUnit>();
        }

        /// <summary>A unit that plays its animations through the protected AnimationUnit calls.</summary>
        private sealed class HeroUnit : AnimationUnit
        {
            public void Act(string name, Action<string> handler) => Play(name, handler);

            public void Hold(string name, Action onComplete) => PlayAndPause(name, onComplete);
        }
    }
}
