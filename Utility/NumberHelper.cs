/*
 * Small numeric helpers: a bit test, parse-or-default overloads for string, and Min and Max over a
 * params array.
 */
using System;

namespace Utility
{
	public static class NumberHelper
	{
        public static bool IsBitSet(int value, int bit)
		{
            // Bit 0 is the lowest bit: value 5 (101) gives true for bit 2 and false for bit 1. C#
            // masks an int shift count to its low five bits, so bit 33 tests bit 1.
            return ((value & (1 << bit)) != 0);
		}

        /// <summary>
        /// Parses with the current culture; null, unparsable or out-of-range text returns the
        /// default. The default's type picks the overload, so the byte version needs a byte
        /// argument such as (byte)0.
        /// </summary>
        public static int ParseOrDefault(this string s, int defaultValue)
        {
            if (Int32.TryParse(s, out var result))
                return result;
            else
                return defaultValue;
        }

        public static float ParseOrDefault(this string s, float defaultValue)
        {
            if (float.TryParse(s, out var result))
                return result;
            else
                return defaultValue;
        }

        public static double ParseOrDefault(this string s, double defaultValue)
        {
            if (Double.TryParse(s, out var result))
                return result;
            else
                return defaultValue;
        }

        public static decimal ParseOrDefault(this string s, decimal defaultValue)
        {
            if (decimal.TryParse(s, out var result))
                return result;
            else
                return defaultValue;
        }

        public static byte ParseOrDefault(this string s, byte defaultValue)
        {
            if (byte.TryParse(s, out var result))
                return result;
            else
                return defaultValue;
        }

        public static int Min(params int[] values)
        {
            // An empty call such as Min() makes values[0] throw IndexOutOfRangeException.
            int min = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                if (values[i] < min)
                    min = values[i];
            }
            return min;
        }

        public static int Max(params int[] values)
        {
            int max = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                if (values[i] > max)
                    max = values[i];
            }
            return max;
        }

        public static double Min(params double[] values)
        {
            // Comparisons with NaN are false, so a NaN in the first slot is returned, while a NaN
            // later on is skipped.
            double min = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                if (values[i] < min)
                    min = values[i];
            }
            return min;
        }

        public static double Max(params double[] values)
        {
            double max = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                if (values[i] > max)
                    max = values[i];
            }
            return max;
        }
    }
}
