/*
 * Wraps DateTime parsing so callers get either a fallback value or a bool instead of an exception,
 * and compares or clamps dates.
 */
using System;

namespace Utility
{
	public static class DateHelper
	{
		/// <summary>
		/// Parses with the current culture and default styles; null, empty or unparsable text all
		/// return the given default.
		/// </summary>
		public static DateTime TryParse(string dateText, DateTime defaultValueIfError)
		{
			if (DateTime.TryParse(dateText, out var result))
				return result;
			else
				return defaultValueIfError;
		}

        public static DateTime TryParseExact(string dateText, string expectedFormat, IFormatProvider formatProvider, DateTime defaultValueIfError)
        {
            if (TryParseExact(dateText, expectedFormat, formatProvider, out var result))
                return result;
            else
                return defaultValueIfError;
        }

        /// <summary>
        /// A null provider makes TryParseExact use the current culture, and DateTimeStyles.None
        /// means leading or trailing spaces the format doesn't allow make the text fail to match.
        /// </summary>
        public static bool TryParseExact(string dateText, string expectedFormat, out DateTime result)
        {
            return DateTime.TryParseExact(dateText, expectedFormat, null, System.Globalization.DateTimeStyles.None, out result);
        }

        public static bool TryParseExact(string dateText, string expectedFormat, IFormatProvider formatProvider, out DateTime result)
        {
            return DateTime.TryParseExact(dateText, expectedFormat, formatProvider, System.Globalization.DateTimeStyles.None, out result);
        }

        /// <summary>
        /// The comparison uses ticks only, so when both dates are equal, d2 is returned even if its
        /// Kind differs.
        /// </summary>
        public static DateTime Max(DateTime d1, DateTime d2)
        {
            if (d1 > d2)
                return d1;
            else
                return d2;
        }

        public static DateTime Min(DateTime d1, DateTime d2)
        {
            if (d1 < d2)
                return d1;
            else
                return d2;
        }

        public static DateTime Bounded(this DateTime value, DateTime min, DateTime max)
        {
            if (value < min)
                return min;
            else if (value > max)
                return max;
            else
                return value;
        }
	}
}
