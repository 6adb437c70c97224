using System;
using System.Collections.Generic;

namespace Utility
{
    internal static class DateTimeExtensions
    {
        public static DateTime GetFirstDateOfMonth(this DateTime date)
        {
            // Subtracting Day - 1 days lands on day 1 and drops the time, e.g. 17 March 14:30
            // becomes 1 March 00:00.
            return date.Date.AddDays(1 - date.Day);
        }

        public static DateTime GetLastDateOfMonth(this DateTime date)
        {
            // Returns the last second of the month rather than midnight, e.g. 1 March + 1 month -
            // 1 s = 31 March 23:59:59.
            return GetFirstDateOfMonth(date).AddMonths(1).AddSeconds(-1);
        }

        /// <summary>
        /// <para>Formats the value of the current TimeSpan instance using
        /// the specified format and enables super-user (custom) format
        /// specifiers such as:</para>
        /// <para>{d} Total Number of days in TimeSpan</para>
        /// <para>{t} HH:mm:ss format of TimeSpan remainders after an integer number days</para>
        /// <para>{h} Number of hours</para>
        /// <para>{m} Number of minutes</para>
        /// <para>{s} Number of seconds </para>
        /// <para>{f} Number of milliseconds</para>
        /// </summary>
        public static string ToCustomString(this TimeSpan ts, string format)
        {
            // TimeSpan.ToString(format) doesn't support relative date, time or constituent TimeSpan format specifications
            List<object> args = new List<object>();
            // Next positional index for string.Format; each specifier found takes the next slot in
            // the order d, t, h, m, s, f, which matches the order of args.
            int cf = 0;

            // days
            if (format.Contains("{d")) {
                // Replacing only "{d" keeps any alignment or format suffix, so "{d:00}" becomes
                // "{0:00}".
                format = format.Replace("{d", "{" + cf++); // {0
                args.Add(ts.Days);
            }

            // time of day
            if (format.Contains("{t")) {
                format = format.Replace("{t", "{" + cf++);
                // Fractional seconds are dropped before the whole days are removed, e.g.
                // 1.02:03:04.5 gives 02:03:04.
                TimeSpan tstod = TimeSpan.FromSeconds(Math.Floor(ts.TotalSeconds)) - TimeSpan.FromDays(ts.Days);
                args.Add(tstod.ToString());
            }

            // hours
            if (format.Contains("{h")) {
                format = format.Replace("{h", "{" + cf++);
                args.Add(ts.Hours);
            }
            // minutes
            if (format.Contains("{m")) {
                format = format.Replace("{m", "{" + cf++);
                args.Add(ts.Minutes);
            }
            // seconds
            if (format.Contains("{s")) {
                format = format.Replace("{s", "{" + cf++);
                args.Add(ts.Seconds);
            }
            // milliseconds
            if (format.Contains("{f")) {
                format = format.Replace("{f", "{" + cf++);
                args.Add(ts.Milliseconds);
            }
            // Braces that do not start one of these specifiers reach string.Format unchanged and
            // must already be valid there.
            return string.Format(format, args.ToArray());
        }
    }
}
