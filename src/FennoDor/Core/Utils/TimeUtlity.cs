/*
 * Converts between Unix-epoch values and DateTime, keeps an offset between the local clock and a
 * server clock, and formats durations, large numbers and strings for display. SetSeverTime records
 * the server time in milliseconds against the local clock at that moment. GetServerNow later adds
 * that difference to the current local time, so SetSeverTime must be called first for GetServerNow
 * to give a server-based time. The duration formatters split a second count with TimeSpan and pick
 * units starting from the largest non-zero part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Utils;

namespace FennoDor.Core.Utils {
    using Core.Common;

    public class TimeUtlity
    {
        static double _deltaTimeBetweenLocalAndServer;
        static double _clientTime;
        static long _serverTime;

        public static bool ServerTimeReady { get; protected set; }
        public static Action ServerTimeReadyEvent;

        public static 	 string DateTime(long utsecond, string format) {
            DateTime t = Consts.UnixTime.AddSeconds(utsecond);
            return t.ToString(format);
        }

        public static 	 string DateTimeFromMilliseconds(long utms, string format) {
            DateTime t = Consts.UnixTime.AddMilliseconds(utms);
            return t.ToString(format);
        }

        public static void SetSeverTime(long serverTime) {
            Debug.Log("==" + serverTime);
            _clientTime = GetUnixTotalMillisecondsFromDateTime(System.DateTime.Now);
            _serverTime = serverTime;
            // The offset is in milliseconds and is positive when the server is ahead; for example,
            // server 1,000,500 and local 1,000,000 give 500.
            _deltaTimeBetweenLocalAndServer = _serverTime - _clientTime;

            ServerTimeReady = true;
            ServerTimeReadyEvent.SafeInvoke();
            Debug.Log("SetSeverTime|deltaTime:" + _deltaTimeBetweenLocalAndServer + "ms");
        }

        public static double GetServerNow() {
            // This only logs an error; execution goes on and returns the local time plus whatever
            // offset is stored.
            if (!ServerTimeReady) {
                Debug.LogError("Server Time is not ready!");
            }

            double m = GetUnixTotalMillisecondsFromDateTime(System.DateTime.Now);
            return m + _deltaTimeBetweenLocalAndServer;
        }

        public static double GetUnixTotalSecondsFromDateTime(DateTime dateTime) {
            TimeSpan t = dateTime - Consts.UnixTime;
            return t.TotalSeconds;
        }

        public static double GetUnixTotalMillisecondsFromDateTime(DateTime dateTime) {
            TimeSpan t = dateTime - Consts.UnixTime;
            return t.TotalMilliseconds;
        }

        /// <summary>
        /// Shows at most maxDigit units, starting from the largest non-zero one; zero-valued parts
        /// after it come out empty. For example, 90061 seconds is 1d 1h 1min 1s, so maxDigit 2
        /// gives "1d 1h". A maxDigit outside 1 to 4 throws ArgumentOutOfRangeException, unless the
        /// value is under a minute, in which case only seconds are shown.
        /// </summary>
        public static string GetTimeStringFromSeconds(int seconds, int maxDigit = 2) {
            TimeSpan t = new TimeSpan(0, 0, seconds);
            int days = t.Days;
            int hours = t.Hours;
            int mins = t.Minutes;
            int s = t.Seconds;

            string resultStr;
            if (days != 0) {
                switch (maxDigit) {
                    case 1:
                        resultStr = days + "d";
                        break;
                    case 2:
                        resultStr = days + "d " + GetTimePartString(hours, "h");
                        break;
                    case 3:
                        resultStr = days + "d " + GetTimePartString(hours, "h") + " " + GetTimePartString(mins, "min");
                        break;
                    case 4:
                        resultStr = days + "d " + GetTimePartString(hours, "h") + " " + GetTimePartString(mins, "min") + " " + GetTimePartString(s, "s");
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            } else if (hours != 0) {
                switch (maxDigit) {
                    case 1:
                        resultStr = hours + "h";
                        break;
                    case 2:
                        resultStr = hours + "h " + GetTimePartString(mins, "min");
                        break;
                    case 3:
                    // When hours are the largest unit, only three parts exist, so 4 behaves like
                    // 3.
                    case 4:
                        resultStr = hours + "h " + GetTimePartString(mins, "min") + " " + GetTimePartString(s, "s");
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            } else if (mins != 0) {
                switch (maxDigit) {
                    case 1:
                        resultStr = mins + "min";
                        break;
                    case 2:
                    case 3:
                    case 4:
                        resultStr = mins + "min " + GetTimePartString(s, "s");
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            } else {
                resultStr = s + "s";
            }

            return resultStr;
        }

        /// <summary>
        /// argsNum says how many values go into formatStr. With 1 or 2, it passes the largest one
        /// or two units with a D, H, M or S suffix. With 3, it passes total hours (days folded in),
        /// minutes and seconds. With 4, it passes days, hours, minutes and seconds; any other count
        /// gives an empty string.
        /// </summary>
        public static string GetTimeFormatStringFromSeconds(int seconds, string formatStr = "{0:00}:{1:00}:{2:00}", int argsNum = 3) {
            TimeSpan t = new TimeSpan(0, 0, seconds);
            int days = t.Days;
            int hours = t.Hours;
            int mins = t.Minutes;
            int s = t.Seconds;

            switch (argsNum)
            {
                case 1:
                    if (days > 0)
                    {
                        return string.Format(formatStr, days + "D");
                    }
                    else if (hours > 0)
			{
                        return string.Format(formatStr, hours + "H");
                    }
                    else if (mins > 0)
                    {
                        return string.Format(formatStr, mins + "M");
                    }
                    else
                    {
                        return string.Format(formatStr, s + "S");
                    }
                case 2:
			if (days > 0)
			{
				return string.Format(formatStr, days + "D", hours + "H");
			}
			else if (hours > 0)
			{
				return string.Format(formatStr, hours + "H", mins + "M");
			}
                    else
                    {
                        return string.Format(formatStr, mins + "M", s + "S");
                    }
                    case 3:
                // For example, 90061 seconds gives 1*24+1 = 25 hours, so the default format prints
                // "25:01:01".
                return string.Format(formatStr, days*24 + hours, mins, s);
                    case 4:
                return string.Format(formatStr, new object[] {days, hours, mins, s});
                default:
                return string.Empty;
            }
        }	

        public static 	 IEnumerable<string> GetSubStrings(string input, string start, string end) {
            // The lazy match stops at the first end after each start, so "a[x]b[y]" with "[" and
            // "]" gives "x" and "y" rather than "x]b[y".
            Regex r = new Regex(Regex.Escape(start) + "(.*?)" + Regex.Escape(end));
            MatchCollection matches = r.Matches(input);
            return matches.Cast<Match>().Select(match => match.Groups[1].Value);
        }

        public static 	 string SmartNumberString(long number) {
            // For example, 999,999 prints as "999,999", while 1,000,000 goes to the shortened
            // form.
            if (number < 1000000) {
                return CommaNumberString(number);
            } else {
                return NumberSimlify(number);
            }
        }

        public static string CommaNumberString(long number) {
            // The custom "#,###" format prints nothing for zero, so zero is formatted plainly to
            // show "0".
            if (number == 0)
            {
                return number.ToString();
            }
            else
            {
                return number.ToString("#,###");
            }
        }

        public static 	 string NumberSimlify(long num, int decimalNumber = 1) {
            string result = string.Empty;

            if (num < 1000) {
                result = num.ToString("G");
            } else {
                int i = 0;

                double d = num;

                // The first division always happens, so i counts only the thousands beyond the
                // first; for example, 1,234,567 becomes 1234.567 and then 1.234567, with i at 1.
                while ((d /= 1000.0) >= 1000.0) {
                    i++;
                }

                double j = Math.Pow(10, decimalNumber);

                string f = "{0:F" + decimalNumber + "}" + Consts.KmbArray[i];
                // Flooring means the shown value never exceeds the real one: with one decimal,
                // 1.234567 becomes floor(12.34567)/10 = 1.2, followed by Consts.KmbArray[1].
                result = string.Format(f, Math.Floor(d * j) / j);
            }

            return result;
        }


        public static 	 string GetLimitMaxLengthString(string originalString, int maxLength, string postString) {
            string resultStr = originalString;
            if (resultStr.Length > maxLength) {
                // The result is exactly maxLength long; for example, "abcdefgh" with 6 and "..."
                // becomes "abc...". A postString longer than maxLength makes Substring throw.
                resultStr = resultStr.Substring(0, maxLength - postString.Length) + postString;
            }
            return resultStr;
        }

        protected static string GetTimePartString(int t, string tString) {
            // Zero or negative parts give an empty string, so they drop out of the joined text.
            return t > 0 ? t + tString : string.Empty;
        }

    }
}
