using System;

namespace FennoDor.Core.Utils
{
    /// <summary>
    /// Helpers for enum types.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Calls the action once for every value of the enum T, in the order of their values.
        /// </summary>
        public static void ProcessEnums<T>(Action<T> action)
        {
            foreach (T value in Enum.GetValues(typeof(T)))
            {
                action(value);
            }
        }
    }
}
