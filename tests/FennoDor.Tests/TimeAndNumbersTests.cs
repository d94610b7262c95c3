/*
 * Checks TimeUtlity's number shortening, duration and date formatting, server clock offset and
 * string slicing against fixed inputs with known outputs; the server-time hook is static, so it is
 * cleared again inside the test.
 */
using System;
using System.Linq;
using FennoDor.Core.Utils;
using Xunit;

namespace FennoDor.Tests
{
    /// <summary>
    /// Job 17: Time and numbers (TimeUtlity).
    /// </summary>
    public class TimeAndNumbersTests : EngineTest
    {
        [Fact]
        public void NumbersTimesAndServerTimeGiveTheirStrings()
        {
            Assert.Equal("0", TimeUtlity.SmartNumberString(0));
            Assert.Equal("999,999", TimeUtlity.SmartNumberString(999999));
            Assert.Equal("1.2M", TimeUtlity.SmartNumberString(1234567));
            // Shortened values are truncated, not rounded: 1999 is 1.999K and shows as 1.9K, and
            // 2345678901 with two decimals shows as 2.34B.
            Assert.Equal("1.9K", TimeUtlity.NumberSimlify(1999));
            Assert.Equal("2.34B", TimeUtlity.NumberSimlify(2345678901, 2));
            // 90061 seconds is 86400 + 3600 + 60 + 1, so one day and one hour with the minute and
            // second dropped; the clock format instead counts 25 hours without wrapping at a day.
            Assert.Equal("1d 1h", TimeUtlity.GetTimeStringFromSeconds(90061));
            Assert.Equal("25:01:01", TimeUtlity.GetTimeFormatStringFromSeconds(90061));

            var raised = 0;
            TimeUtlity.ServerTimeReadyEvent = () => raised++;
            long server = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 3600000;
            TimeUtlity.SetSeverTime(server);
            TimeUtlity.ServerTimeReadyEvent = null;

            Assert.True(TimeUtlity.ServerTimeReady);
            Assert.Equal(1, raised);
            Assert.InRange(TimeUtlity.GetServerNow() - server, 0, 1000);
        }

        [Fact]
        public void DatesSubStringsAndLimitedStrings()
        {
            Assert.Equal("1970-01-02 00:00", TimeUtlity.DateTime(86400, "yyyy-MM-dd HH:mm"));
            Assert.Equal("1970-01-01 00:00:01", TimeUtlity.DateTimeFromMilliseconds(1500, "yyyy-MM-dd HH:mm:ss"));
            Assert.Equal(86400.0, TimeUtlity.GetUnixTotalSecondsFromDateTime(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc)));
            // An empty pair still yields an empty string, and the trailing unclosed bracket yields
            // nothing.
            Assert.Equal(new[] { "a", "", "b c" }, TimeUtlity.GetSubStrings("x[a][]y[b c]z[", "[", "]").ToArray());
            Assert.Equal("abc..", TimeUtlity.GetLimitMaxLengthString("abcdefgh", 5, ".."));
            Assert.Equal("abcde", TimeUtlity.GetLimitMaxLengthString("abcde", 5, ".."));
        }
    }
}
