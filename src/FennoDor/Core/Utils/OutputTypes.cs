/*
 * Defines the log output categories and a combinable bit-flag set of message severities.
 */
using System;

namespace FennoDor.Core.Utils
{
    public enum OutputCategory
    {
        Default,
        UISystem,
        AssetManagement,
        GameplaySystem,
        DebugInfo,
        DraggableControl,
        Profiling,
        Battle,
        PlayerInput,
        Dialog,
        /// <summary>
        /// This is the last member, so its value, 10, equals the number of categories.
        /// </summary>
        NumOutputCategories
    }

    [Flags]
    public enum OutputTypes : uint
    {
        None = 0,
        Log = 1,
        Warning = 1 << 1,
        Error = 1 << 2,
        /// <summary>
        /// 1 | 2 | 4 = 7, which selects all three severities.
        /// </summary>
        All = Log | Warning | Error
    }
}
