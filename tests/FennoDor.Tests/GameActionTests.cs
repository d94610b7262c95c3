/*
 * Tests the action classes by driving them by hand: Execute once, then OnUpdate on each frame
 * while EngineHost advances time. RunChain follows LinkNodeAction links the way the game loop
 * does, moving to GetNextAction whenever the current node reports complete. The cases cover branch
 * choice in ConditionMethodCheck, a SequenceAction waiting on a callback, a condition and a timer,
 * and ScreenShockAction restoring the camera.
 */
using System;
using System.Collections.Generic;
using Assets.FennoDor.GameAction;
using UnityEngine;
using Xunit;

namespace FennoDor.Tests
{
    /// <summary>
    /// Job 8: Game actions (LinkNodeAction chains, ConditionMethodCheck, SequenceAction and the
    /// action kinds, ScreenShockAction).
    /// </summary>
    public class GameActionTests : EngineTest
    {
        private readonly List<string> _log = new List<string>();

        [Fact]
        public void ChainRunsFrameByFrameIntoTheChosenBranch()
        {
            var ready = false;
            var head = new ShortAction(() => ready = true, "prepare");
            var condition = head.SetNextAction(new WaitForSecondsAction(0.5f)).SetNextAction(new ConditionMethodCheck(() => ready));
            condition.SetTrueAction(new ShortAction(() => _log.Add("yes"))).SetNextAction(new ShortAction(() => _log.Add("then")));
            condition.SetFalseAction(new ShortAction(() => _log.Add("no")));
            // The head sets ready, so the true branch runs. The expected log shows that a
            // NextAction assigned directly is never reached once a branch was set, and that the
            // branch's own chain ("then") follows it.
            condition.NextAction = new ShortAction(() => _log.Add("own next"));

            int frames = RunChain(head, 100);

            Assert.Equal(new[] { "yes", "then" }, _log);
            // The half-second wait sets the frame count; 30 to 33 frames fits about 1/60 s per
            // frame plus a few frames for the other nodes.
            Assert.InRange(frames, 30, 33);
        }

        [Fact]
        public void SequenceCompletesAfterItsActions()
        {
            var open = false;
            Action finish = null;
            var sequence = new SequenceAction();
            sequence.AddAction(new ShortAction(() => _log.Add("short")));
            // The callback gets the two bound arguments and a completion action; the sequence
            // cannot pass this step until finish is called.
            sequence.AddAction(new CallbackAction<string, int>("call", 2, (name, count, done) => { _log.Add(name + count); finish = done; }));
            sequence.AddAction(new WaitUntilAction(() => open));
            sequence.AddAction(new WaitForSecondsAction(0f));

            sequence.Execute();
            sequence.OnUpdate();
            sequence.OnUpdate();
            // Two updates run the short action and start the callback, but the sequence then waits
            // on the callback.
            Assert.Equal(new[] { "short", "call2" }, _log);
            Assert.False(sequence.IsComplete());

            finish();
            sequence.OnUpdate();
            sequence.OnUpdate();
            // After finish is called, the sequence still blocks on WaitUntilAction because open is
            // false.
            Assert.False(sequence.IsComplete());

            open = true;
            // Each pass advances a frame before updating, so both the now-open wait and the
            // zero-second wait can finish.
            for (int i = 0; i < 3; i++)
            {
                EngineHost.RunFrame();
                sequence.OnUpdate();
            }
            Assert.True(sequence.IsComplete());
        }

        [Fact]
        public void ConditionChoosesOnceAtExecute()
        {
            var flag = false;
            var condition = new ConditionMethodCheck(() => flag);
            condition.SetTrueAction(new ShortAction(() => _log.Add("yes")));
            condition.SetFalseAction(new WaitForSecondsAction(0.1f)).SetNextAction(new ShortAction(() => _log.Add("after")));
            Assert.False(condition.IsComplete());
            // Before Execute no branch has been chosen, so there is no next action.
            Assert.Null(condition.GetNextAction());

            condition.Execute();
            // The flag turns true only after Execute, yet the false branch runs, so the condition
            // is read once at Execute and not on later updates.
            flag = true;
            for (int i = 0; i < 10; i++)
            {
                EngineHost.RunFrame();
                condition.OnUpdate();
            }

            // The false branch's 0.1 s wait completes within ten frames; "after" is not run by the
            // condition but is handed out as its next action, the tail of the chosen branch.
            Assert.True(condition.IsComplete());
            Assert.Empty(_log);
            condition.GetNextAction().Execute();
            Assert.Equal(new[] { "after" }, _log);
        }

        [Fact]
        public void ScreenShockCompletesAndPutsTheCameraBack()
        {
            var camera = new GameObject("Camera").AddComponent<Camera>();
            var start = new Vector3(1f, 2f, -10f);
            camera.transform.localPosition = start;
            // The test only needs the shake to be still running after 5 frames and to end within 5
            // seconds.
            var shock = new ScreenShockAction(camera, 0.25f, 0.5f);

            shock.Execute();
            EngineHost.RunFrames(5);
            Assert.False(shock.IsComplete());
            Assert.NotEqual(start, camera.transform.localPosition);

            Assert.True(EngineHost.RunUntil(shock.IsComplete, 5f));
            // Exact equality: the camera must return to its start position exactly, not merely
            // close to it.
            Assert.Equal(start, camera.transform.localPosition);
        }

        /// <summary>
        /// Runs a chain as the game does: one update per frame, the next node started once the
        /// current one is complete. Gives the frames it took.
        /// </summary>
        private static int RunChain(LinkNodeAction current, int maxFrames)
        {
            // Only the head is executed here; each later node is executed when it is reached.
            current.Execute();
            for (int frame = 0; frame < maxFrames; frame++)
            {
                // A loop rather than a single check lets nodes that are already complete right
                // after Execute pass in the same frame, without spending a frame each.
                while (current.IsComplete())
                {
                    current = current.GetNextAction();
                    if (current == null)
                        return frame;
                    current.Execute();
                }

                EngineHost.RunFrame();
                current.OnUpdate();
            }

            return maxFrames;
        }
    }
}
