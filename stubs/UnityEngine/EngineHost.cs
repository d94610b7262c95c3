// Stand-in for the Unity engine (UnityEngine): the player loop driven by the host (EngineHost),
// game Time, the main thread's synchronization context, and the by-name dispatch of lifecycle
// messages.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>Stand-in only: the host's handle on the engine's player loop.</summary>
    public static class EngineHost
    {
        private static readonly ConcurrentQueue<Action> Posted = new ConcurrentQueue<Action>();
        private static readonly SynchronizationContext MainThreadContext = new FrameContext();

        /// <summary>Game seconds per frame.</summary>
        public static float FrameDeltaTime = 1f / 60f;

        /// <summary>Raised once per frame after Update, for the host's own per-frame work.</summary>
        public static event Action FrameUpdate;

        /// <summary>
        /// The package stand-ins' own per-frame work (tweens, coroutine runners), run just before
        /// FrameUpdate and, unlike it, kept across Reset.
        /// </summary>
        internal static event Action PackageUpdate;

        /// <summary>Raised by Reset, so the package stand-ins drop what they were running.</summary>
        internal static event Action Resetting;

        /// <summary>
        /// One frame: advance Time, run posted actions, Start pending components, Update, raise
        /// the package stand-ins' update and FrameUpdate, resume coroutines. As in Unity, the frame
        /// runs under the main thread's context, so async completions that capture it (WebClient's)
        /// run on the main thread in a later frame.
        /// </summary>
        public static void RunFrame()
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(MainThreadContext);
            try
            {
                Time.Advance(FrameDeltaTime);
                while (Posted.TryDequeue(out var action))
                {
                    Guard(action);
                }

                var behaviours = LiveBehaviours();
                foreach (var behaviour in behaviours)
                {
                    if (behaviour is MonoBehaviour script && behaviour._live && !script._started)
                    {
                        script._started = true;
                        Messages.Send(script, "Start");
                    }
                }

                foreach (var behaviour in behaviours)
                {
                    if (!behaviour._live)
                    {
                        continue;
                    }

                    if (behaviour is MonoBehaviour script && script._started)
                    {
                        Messages.Send(script, "Update");
                    }

                    behaviour.EngineUpdate();
                }

                foreach (var handler in PackageUpdate?.GetInvocationList() ?? Array.Empty<Delegate>())
                {
                    Guard((Action)handler);
                }

                foreach (var handler in FrameUpdate?.GetInvocationList() ?? Array.Empty<Delegate>())
                {
                    Guard((Action)handler);
                }

                CoroutineScheduler.ResumeAll();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>Runs frames (about 2 ms of real time apart) until done() or the real-time timeout; returns done().</summary>
        public static bool RunUntil(Func<bool> done, float timeoutSeconds = 10f)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done() && clock.Elapsed.TotalSeconds < timeoutSeconds)
            {
                RunFrame();
                System.Threading.Thread.Sleep(2);
            }

            return done();
        }

        /// <summary>Runs that many frames.</summary>
        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                RunFrame();
            }
        }

        /// <summary>Thread-safe; the action runs on the main thread during the next frame.</summary>
        public static void Post(Action action) => Posted.Enqueue(action);

        /// <summary>Sends OnApplicationQuit to every live MonoBehaviour, then saves PlayerPrefs.</summary>
        public static void Quit()
        {
            foreach (var go in GameObject.Live.ToArray())
            {
                foreach (var component in go._components.ToArray())
                {
                    if (component is MonoBehaviour && !component._destroyed)
                    {
                        Messages.Send(component, "OnApplicationQuit");
                    }
                }
            }

            PlayerPrefs.Save();
        }

        /// <summary>Test isolation: destroys all GameObjects; clears posted actions, coroutines, FrameUpdate; resets Time.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.Live.ToArray())
            {
                if (!go._destroyed && go._transform._parent == null)
                {
                    Object.Destroy(go);
                }
            }

            GameObject.Live.Clear();
            while (Posted.TryDequeue(out _))
            {
            }

            CoroutineScheduler.Clear();
            FrameUpdate = null;
            Resetting?.Invoke();
            Time.Reset();
        }

        private static System.Collections.Generic.List<Behaviour> LiveBehaviours()
        {
            var result = new System.Collections.Generic.List<Behaviour>();
            foreach (var go in GameObject.Live.ToArray())
            {
                foreach (var component in go._components)
                {
                    if (component is Behaviour behaviour && behaviour._live)
                    {
                        result.Add(behaviour);
                    }
                }
            }

            return result;
        }

        /// <summary>The main thread's context: what is posted to it runs during the next frame.</summary>
        private sealed class FrameContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state) => EngineHost.Post(() => callback(state));
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    /// <summary>Game time, advanced by the frame loop.</summary>
    public static class Time
    {
        /// <summary>Exact game time in seconds.</summary>
        internal static double Now;

        /// <summary>Game seconds since the start.</summary>
        public static float time => (float)Now;

        /// <summary>Game seconds the current frame advanced.</summary>
        public static float deltaTime { get; private set; }

        /// <summary>Frames run since the start.</summary>
        public static int frameCount { get; private set; }

        internal static void Advance(float delta)
        {
            frameCount++;
            Now += delta;
            deltaTime = delta;
        }

        internal static void Reset()
        {
            frameCount = 0;
            Now = 0;
            deltaTime = 0f;
        }
    }

    /// <summary>Calls engine messages (Awake, Update, ...) by name whatever their access.</summary>
    internal static class Messages
    {
        private static readonly ConcurrentDictionary<(Type, string, bool), MethodInfo> Cache =
            new ConcurrentDictionary<(Type, string, bool), MethodInfo>();

        /// <summary>Calls the parameterless method of that name, searching the most derived class first.</summary>
        internal static void Send(object target, string methodName)
        {
            var method = Find(target.GetType(), methodName, false);
            if (method != null)
            {
                Invoke(method, target, null);
            }
        }

        /// <summary>Calls the method of that name with no parameter or with the value as its one parameter.</summary>
        internal static void SendWithValue(object target, string methodName, object value)
        {
            var method = Find(target.GetType(), methodName, true);
            if (method == null)
            {
                return;
            }

            var parameters = method.GetParameters();
            if (parameters.Length == 0)
            {
                Invoke(method, target, null);
            }
            else if (value == null || parameters[0].ParameterType.IsInstanceOfType(value))
            {
                Invoke(method, target, new[] { value });
            }
        }

        private static MethodInfo Find(Type type, string methodName, bool allowOneParameter)
        {
            return Cache.GetOrAdd((type, methodName, allowOneParameter), key =>
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (var t = key.Item1; t != null; t = t.BaseType)
                {
                    foreach (var method in t.GetMethods(flags))
                    {
                        int count = method.GetParameters().Length;
                        if (method.Name == key.Item2 && !method.IsGenericMethodDefinition
                            && (count == 0 || (key.Item3 && count == 1)))
                        {
                            return method;
                        }
                    }
                }

                return null;
            });
        }

        private static void Invoke(MethodInfo method, object target, object[] args)
        {
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }
}
