/*
 * Checks whether a string has GUID shape, with optional braces and dash or colon separators, and
 * creates new GUID strings.
 */
using System;

namespace FennoDor.Core.Utils {
    using System.Text.RegularExpressions;

    public static class StringExtensions {
        private static readonly Regex GUIDPattern = new Regex("^\\{?[a-fA-F0-9]{8}(-|:)[a-fA-F0-9]{4}(-|:)[a-fA-F0-9]{4}(-|:)[a-fA-F0-9]{4}(-|:)[a-fA-F0-9]{12}\\}?$");

        public const string EmptyGUID = "00000000-0000-0000-0000-000000000000";

        public static bool IsGUID(this string guid) => GUIDPattern.IsMatch(guid);

        public static string GetGUID() => Guid.NewGuid().ToString();
    }
}
