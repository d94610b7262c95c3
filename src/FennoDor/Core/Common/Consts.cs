using System;

namespace FennoDor.Core.Common
{
    /// <summary>
    /// Constants shared by the framework.
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// The Unix epoch, 1970-01-01 00:00:00 UTC.
        /// </summary>
        public static readonly DateTime UnixTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Number suffixes by thousands step: index 0 for thousands, 1 for millions, 2 for
        /// billions, 3 for trillions.
        /// </summary>
        public static readonly string[] KmbArray = { "K", "M", "B", "T" };
    }
}
