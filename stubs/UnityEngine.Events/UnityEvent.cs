// Stand-in for the Unity engine (UnityEngine.Events): UnityAction delegates and UnityEvent
// listener lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>A callback without arguments.</summary>
    public delegate void UnityAction();

    /// <summary>A callback with one argument.</summary>
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Base of the events: the list of listeners.</summary>
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> Calls = new List<Delegate>();
    }

    /// <summary>An event without arguments.</summary>
    public class UnityEvent : UnityEventBase
    {
        /// <summary>Adds a listener.</summary>
        public void AddListener(UnityAction call) => Calls.Add(call);

        /// <summary>Calls the listeners in the order they were added.</summary>
        public void Invoke()
        {
            foreach (UnityAction call in Calls.ToArray())
            {
                call();
            }
        }
    }

    /// <summary>An event with one argument.</summary>
    public class UnityEvent<T0> : UnityEventBase
    {
        /// <summary>Adds a listener.</summary>
        public void AddListener(UnityAction<T0> call) => Calls.Add(call);

        /// <summary>Calls the listeners in the order they were added.</summary>
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}
