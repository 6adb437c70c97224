/*
 * Extension helpers that find month boundaries from a DateTime and render a TimeSpan through a
 * custom placeholder format. The last-date method builds on the first-date method: it moves one
 * month ahead and steps back one second. The TimeSpan formatter rewrites each recognised
 * placeholder prefix into a positional index for string.Format. Indexes are numbered in the fixed
 * order d, t, h, m, s, f, wherever the placeholders appear in the format.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utility
{
    internal static class DateTimeExtensions
    {
        /// <summary>
        /// Gets the first date of the specified month.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns>System.DateTime.</returns>
        public static DateTime GetFirstDateOfMonth(this DateTime date)
        {
            // Subtracting Day-1 days from the date truncated to midnight lands on day 1; from day
            // 15 at 14:30 it steps back 14 days to day 1 at 00:00.
            return date.Date.AddDays(1 - date.Day);
        }

        /// <summary>
        /// Gets the last date of the specified month.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns>System.DateTime.</returns>
        public static DateTime GetLastDateOfMonth(this DateTime date)
        {
            DateTime ret = date.GetFirstDateOfMonth();
            ret = ret.AddMonths(1);
            // The result is the month's last second, not midnight; for any day of a 30-day month
            // this is day 30 at 23:59:59.
            return ret.AddSeconds(-1);
        }

        public static string ToCustomString(this TimeSpan ts, string format)
        {
            List<object> itemToFormat = new List<object>();
            int argCount = 0;

            // Every occurrence of the prefix is replaced, so repeated placeholders share one
            // argument; "{h}:{m:00}" becomes "{0}:{1:00}" with Hours and Minutes as the arguments.
            if (format.Contains("{d"))
            {
                format = format.Replace("{d", "{" + argCount++);
                itemToFormat.Add(ts.Days);
            }

            if (format.Contains("{t"))
            {
                format = format.Replace("{t", "{" + argCount++);
                // Drops fractional seconds and whole days, leaving an hh:mm:ss string; 1 day
                // 2:03:04.5 yields "02:03:04".
                var td = TimeSpan.FromSeconds(Math.Floor(ts.TotalSeconds)) - TimeSpan.FromDays(ts.Days);
                itemToFormat.Add(td.ToString());
            }

            if (format.Contains("{h"))
            {
                format = format.Replace("{h", "{" + argCount++);
                itemToFormat.Add(ts.Hours);
            }

            if (format.Contains("{m"))
            {
                format = format.Replace("{m", "{" + argCount++);
                itemToFormat.Add(ts.Minutes);
            }

            if (format.Contains("{s"))
            {
                format = format.Replace("{s", "{" + argCount++);
                itemToFormat.Add(ts.Seconds);
            }

            if (format.Contains("{f"))
            {
                format = format.Replace("{f", "{" + argCount++);
                itemToFormat.Add(ts.Milliseconds);
            }

            return string.Format(format, itemToFormat.ToArray());
        }

    }
}
