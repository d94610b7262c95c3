// Stand-in for More Effective Coroutines (MEC): routines of IEnumerator<float> stepped once per
// engine frame (EngineHost's package update).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
    /// <summary>
    /// Identifies a routine started by Timing.RunCoroutine. A default handle is not running.
    /// </summary>
    public struct CoroutineHandle
    {
        internal readonly int Id;

        internal CoroutineHandle(int id)
        {
            Id = id;
        }

        /// <summary>Whether the routine is still running.</summary>
        public bool IsRunning => Id != 0 && Timing.IsRunning(Id);
    }

    /// <summary>
    /// Runs and kills routines.
    /// </summary>
    public static class Timing
    {
        private class Routine
        {
            public int Id;
            public IEnumerator<float> Body;
            public AsyncOperation WaitFor;
            public int SteppedFrame;
        }

        private static readonly List<Routine> _running = new List<Routine>();
        private static AsyncOperation _pendingWait;
        private static int _lastId;

        static Timing()
        {
            EngineHost.PackageUpdate += OnFrame;
            EngineHost.Resetting += _running.Clear;
        }

        /// <summary>Starts a routine, running its first step at once.</summary>
        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            var routine = new Routine { Id = ++_lastId, Body = coroutine };
            if (Step(routine))
            {
                _running.Add(routine);
            }
            return new CoroutineHandle(routine.Id);
        }

        /// <summary>Stops the routine; it runs no further step.</summary>
        public static void KillCoroutines(CoroutineHandle handle)
        {
            _running.RemoveAll(r => r.Id == handle.Id);
        }

        /// <summary>When yielded, holds the routine until the operation is done.</summary>
        public static float WaitUntilDone(AsyncOperation operation)
        {
            _pendingWait = operation;
            return float.NaN;
        }

        internal static bool IsRunning(int id)
        {
            return _running.Exists(r => r.Id == id);
        }

        /// <summary>Runs one step; false when the routine has ended.</summary>
        private static bool Step(Routine routine)
        {
            routine.SteppedFrame = Time.frameCount;
            _pendingWait = null;
            bool more;
            try
            {
                more = routine.Body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            routine.WaitFor = more && float.IsNaN(routine.Body.Current) ? _pendingWait : null;
            _pendingWait = null;
            return more;
        }

        private static void OnFrame()
        {
            foreach (Routine routine in _running.ToArray())
            {
                if (!_running.Contains(routine) || routine.SteppedFrame >= Time.frameCount
                    || (routine.WaitFor != null && !routine.WaitFor.isDone))
                {
                    continue;
                }
                if (!Step(routine))
                {
                    _running.Remove(routine);
                }
            }
        }
    }
}
