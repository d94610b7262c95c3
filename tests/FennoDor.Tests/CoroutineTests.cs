/*
 * Checks that a routine started through CoroutineUtility advances one step per engine frame, and
 * that it stops advancing once UtilityStopCoroutine is called with the handle the start returned.
 */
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
            EngineHost.RunFrames(2);
            CoroutineUtility.UtilityStopCoroutine(running);
            EngineHost.RunFrames(40);

            // The test expects "a0" to be logged at the start itself and "a1" and "a2" from the
            // two frames, with nothing added during the 40 frames after the stop, out of the 100
            // steps the routine could take.
            Assert.Equal(new[] { "a0", "a1", "a2" }, _steps);
        }

        private IEnumerator Count(string name, int count)
        {
            for (int i = 0; i < count; i++)
            {
                _steps.Add(name + i);
                yield return null;
            }
        }
    }
}
