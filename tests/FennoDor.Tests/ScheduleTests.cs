/*
 * Drives a ScheduleManager through engine frames and records each task's callback in _runs, so the
 * tests can check both order and count. Tasks fire on whole seconds counted from the manager's
 * start, or from their own start time. A task can be one-shot or repeating, and removal works both
 * before a task runs and from inside its own callback.
 */
using System;
using System.Collections.Generic;
using FennoDor.Core.Schedule;
using UnityEngine;
using Xunit;

namespace FennoDor.Tests
{
    /// <summary>
    /// Job 16: Schedule (ScheduleManager with TimeSpanTask, StartTimeSpanTask, NotifyTimeSpanTask).
    /// </summary>
    public class ScheduleTests : EngineTest
    {
        private readonly List<string> _runs = new List<string>();

        [Fact]
        public void OneShotTaskRunsOnceAndRepeatingTaskKeepsRunning()
        {
            var manager = new GameObject("Schedule").AddComponent<ScheduleManager>();
            // The false argument makes this task run only once. The notify task passes "player" to
            // its callback on every run.
            manager.AddTask(new TimeSpanTask(TimeSpan.FromSeconds(1), () => _runs.Add("once"), false));
            manager.AddTask(new NotifyTimeSpanTask<string>("player", DateTime.Now, TimeSpan.FromSeconds(1), who => _runs.Add(who)));

            // Fifty-nine frames at the default frame time stay short of the first whole second.
            EngineHost.RunFrames(59);
            Assert.Empty(_runs);

            Assert.True(EngineHost.RunUntil(() => _runs.Count >= 4, 10f));
            // On the shared first second, tasks run in the order they were added.
            Assert.Equal(new[] { "once", "player", "player", "player" }, _runs);
        }

        [Fact]
        public void TasksRunWhenTheirSpanDividesTheSecondsFromTheirStart()
        {
            var manager = new GameObject("Schedule").AddComponent<ScheduleManager>();
            var now = DateTime.Now;
            // The manager's start lies 6.5 seconds back, so the frames below pass its seconds 6
            // and 7. 1 and 3 divide 6, while 4 divides neither. The own-start tasks count from 4.5
            // seconds back, passing 4 and 5, so 2 divides 4 and 3 divides neither.
            manager.Init(now.AddSeconds(-6.5));
            TimeSpanTask leaving = null;
            leaving = new TimeSpanTask(TimeSpan.FromSeconds(1), () =>
            {
                _runs.Add("leaves");
                // The task removes itself on its first run, so "leaves" is recorded once.
                manager.RemoveTask(leaving.TaskId);
            });
            manager.AddTask(leaving);
            manager.AddTask(new TimeSpanTask(TimeSpan.FromSeconds(3), () => _runs.Add("3s")));
            manager.AddTask(new TimeSpanTask(TimeSpan.FromSeconds(4), () => _runs.Add("4s")));
            manager.AddTask(new StartTimeSpanTask(now.AddSeconds(-4.5), TimeSpan.FromSeconds(3), () => _runs.Add("own 3s")));
            manager.AddTask(new StartTimeSpanTask(now.AddSeconds(-4.5), TimeSpan.FromSeconds(2), () => _runs.Add("own 2s")));
            var removed = new TimeSpanTask(TimeSpan.FromSeconds(1), () => _runs.Add("removed"));
            manager.AddTask(removed);
            manager.RemoveTask(removed.TaskId);

            EngineHost.RunFrames(60);

            Assert.Equal(new[] { "leaves", "3s", "own 2s" }, _runs);
        }

        [Fact]
        public void PassesKeepToTheWholeSecondsOfGameTimeAtAnyFrameRate()
        {
            var manager = new GameObject("Schedule").AddComponent<ScheduleManager>();
            manager.AddTask(new TimeSpanTask(TimeSpan.FromSeconds(1), () => _runs.Add("tick")));
            var frameTime = EngineHost.FrameDeltaTime;
            // At 0.03 s a frame, 1010 frames are 30.3 seconds, which gives exactly 30 whole-second
            // ticks. The static frame time is restored in finally.
            EngineHost.FrameDeltaTime = 0.03f;
            try
            {
                EngineHost.RunFrames(1010);
            }
            finally
            {
                EngineHost.FrameDeltaTime = frameTime;
            }

            Assert.Equal(30, _runs.Count);
        }
    }
}
