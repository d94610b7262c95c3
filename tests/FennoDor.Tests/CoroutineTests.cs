using System.Collections;
using System.Collections.Generic;
using FennoDor.Core.Utils;
using UnityEngine;
using Xunit;

namespace FennoDor.Tests
{
    /// <summary>
    /// Job 20: Coroutines (CoroutineUtility on its Singleton).
    /// </summary>
    public class CoroutineTests : EngineTest
    {
        private readonly List<string> _steps = new List<string>();

        [Fact]
        public void RoutineRunsAcrossFramesUntilStopped()
        {
            var running = CoroutineUtility.UtilityStartCoroutine(Count("a", 100));
            var waiting = CoroutineUtility.UtilityStartCoroutine(Wait());
            EngineHost.RunFrames(2);
            CoroutineUtility.UtilityStopCoroutine(running);
            EngineHost.RunFrames(40);

            Assert.Equal(new[] { "a0", "wait", "a1", "a2", "waited" }, _steps);
        }

        [Fact]
        public void InstanceIsTheSceneOneAndIsRemadeAfterDestroy()
        {
            var scene = new GameObject("Host").AddComponent<CoroutineUtility>();
            Assert.Same(scene, CoroutineUtility.Instance);

            string console = CaptureConsole(() => Object.Destroy(scene.gameObject));
            Assert.Contains("Clean up Utility statics finished.", console);
            var made = CoroutineUtility.Instance;
            Assert.NotSame(scene, made);
            Assert.Equal("CoroutineUtility", made.gameObject.name);

            CoroutineUtility.UtilityStartCoroutine(Count("b", 2));
            EngineHost.RunFrames(3);
            Assert.Equal(new[] { "b0", "b1" }, _steps);
        }

        private IEnumerator Count(string name, int count)
        {
            for (int i = 0; i < count; i++)
            {
                _steps.Add(name + i);
                yield return null;
            }
        }

        private IEnumerator Wait()
        {
            _steps.Add("wait");
            yield return new WaitForSeconds(0.5f);
            _steps.Add("waited");
        }
    }
}
