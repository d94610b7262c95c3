// Stand-in for the Unity engine (UnityEngine): coroutines, the yield instructions they wait on,
// and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of the objects a coroutine can yield to wait.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>Handle of a running coroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Routines = new Stack<IEnumerator>();
        internal bool Done;
        internal object Waiting;
        internal int WaitFrame;

        internal Coroutine(MonoBehaviour owner) => Owner = owner;
    }

    /// <summary>A yield instruction that waits while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction
    {
        /// <summary>True while the coroutine must keep waiting.</summary>
        public abstract bool keepWaiting { get; }
    }

    /// <summary>An operation that finishes over time; yielding it waits until isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>Whether the operation has finished.</summary>
        public virtual bool isDone => true;

        /// <summary>Progress from 0 to 1.</summary>
        public virtual float progress => isDone ? 1f : 0f;
    }

    /// <summary>Runs the coroutines of all MonoBehaviours.</summary>
    internal static class CoroutineScheduler
    {
        private static readonly List<Coroutine> Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner);
            coroutine.Routines.Push(routine);
            Running.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void Stop(Coroutine coroutine)
        {
            if (coroutine != null)
            {
                coroutine.Done = true;
            }
        }

        internal static void StopAll(Component owner)
        {
            foreach (var coroutine in Running)
            {
                if (ReferenceEquals(coroutine.Owner, owner))
                {
                    coroutine.Done = true;
                }
            }
        }

        internal static void Clear()
        {
            foreach (var coroutine in Running)
            {
                coroutine.Done = true;
            }

            Running.Clear();
        }

        /// <summary>Resumes every coroutine whose wait is over; drops finished ones.</summary>
        internal static void ResumeAll()
        {
            foreach (var coroutine in Running.ToArray())
            {
                if (!coroutine.Done && IsReady(coroutine))
                {
                    Step(coroutine);
                }
            }

            Running.RemoveAll(c => c.Done);
        }

        /// <summary>Advances the routine (nested routines first) to its next wait or its end.</summary>
        private static void Step(Coroutine coroutine)
        {
            while (!coroutine.Done && coroutine.Routines.Count > 0)
            {
                var routine = coroutine.Routines.Peek();
                bool more;
                try
                {
                    more = routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    coroutine.Done = true;
                    return;
                }

                if (coroutine.Done)
                {
                    return;
                }

                if (!more)
                {
                    coroutine.Routines.Pop();
                    continue;
                }

                if (routine.Current is IEnumerator nested)
                {
                    coroutine.Routines.Push(nested);
                    continue;
                }

                coroutine.Waiting = routine.Current;
                coroutine.WaitFrame = Time.frameCount;
                return;
            }

            coroutine.Done = true;
        }

        private static bool IsReady(Coroutine coroutine)
        {
            bool laterFrame = Time.frameCount > coroutine.WaitFrame;
            switch (coroutine.Waiting)
            {
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                case AsyncOperation operation:
                    return operation.isDone;
                case Coroutine other:
                    return other.Done;
                default:
                    return laterFrame;
            }
        }
    }
}
