using System;

namespace Utils
{
    /// <summary>
    /// Calls delegates only when they are set, so callers need no null check.
    /// </summary>
    public static class SafeInvokeExtensions
    {
        /// <summary>
        /// Calls the action when it is not null.
        /// </summary>
        public static void SafeInvoke(this Action action)
        {
            if (action != null)
            {
                action();
            }
        }

        /// <summary>
        /// Calls the action with its argument when it is not null.
        /// </summary>
        public static void SafeInvoke<T>(this Action<T> action, T arg)
        {
            if (action != null)
            {
                action(arg);
            }
        }

        /// <summary>
        /// Calls the action with its two arguments when it is not null.
        /// </summary>
        public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            if (action != null)
            {
                action(arg1, arg2);
            }
        }

        /// <summary>
        /// Calls the action with its three arguments when it is not null.
        /// </summary>
        public static void SafeInvoke<T1, T2, T3>(this Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
        {
            if (action != null)
            {
                action(arg1, arg2, arg3);
            }
        }

        /// <summary>
        /// Calls the function and gives its result, or default(T) when it is null.
        /// </summary>
        public static T SafeInvoke<T>(this Func<T> func)
        {
            return func != null ? func() : default(T);
        }
    }
}
