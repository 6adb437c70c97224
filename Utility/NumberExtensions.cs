using System;

namespace Utility
{
    /// <summary>
    /// Conversions from floating point to int; casting values outside the int range gives an
    /// unspecified result rather than an exception.
    /// </summary>
    internal static class NumberExtensions
    {
        #region Rounding

        public static int ToInt(this float value)
        {
            return ToInt((double)value, RoundMethod.Round);
        }

        public static int ToInt(this float value, RoundMethod method)
        {
            return ToInt((double)value, method);
        }

        public static int ToInt(this double value)
        {
            return ToInt(value, RoundMethod.Round);
        }

        public static int ToInt(this double value, RoundMethod method)
        {
            switch (method) {
                // Symmetrically round a value to the nearest whole number, rounding away from zero
                // in cases where the value is equally close to two whole numbers.
                case RoundMethod.Round:
                    // Math.Round(2.5, MidpointRounding.AwayFromZero) = 3
                    // Math.Round(3.5, MidpointRounding.AwayFromZero) = 4
                    return (int)Math.Round(value, MidpointRounding.AwayFromZero);

                // Symmetrically round a value to the nearest whole number, rounding
                // to the nearest even integer to  in cases where the value is equally
                // close to two whole numbers.
                case RoundMethod.RoundEven:
                    // Math.Round(2.5, MidpointRounding.ToEven) = 2
                    // Math.Round(3.5, MidpointRounding.ToEven) = 4
                    return (int)Math.Round(value, MidpointRounding.ToEven);

                // Round the given value down to the nearest whole number that is not
                // greater than the given value.
                case RoundMethod.Floor:
                    // 123.765 floors to 123
                    // 0.1 floors to 0
                    // -23.11241 floors to -24
                    return (int)Math.Floor(value);

                // Round the given value up to the nearest whole number that is not less
                // than the given value.
                case RoundMethod.Ceiling:
                    // 123.765 ceils to 124
                    // 0.1 ceils to 1
                    // -23.11241 ceils to -23
                    return (int)Math.Ceiling(value);

                // Round the given value towards zero by discarding any fractional digit.
                case RoundMethod.Truncate:
                    // 123.765 truncates to 123
                    // 0.1 truncates to 0
                    // -23.11241 truncates to -23
                    return (int)Math.Truncate(value);

                // Rounds away from zero to the next whole number: 2.1 gives 3 and -2.1 gives -3.
                case RoundMethod.Augment:
                    if (value >= 0d)
                        return (int)Math.Ceiling(value);
                    else
                        return (int)Math.Floor(value);

                // Also reached for enum values cast from integers that match no named member.
                default:
                    throw new ArgumentException("Invalid RoundMethod specified.", "method");
            }
        }

        #endregion

        #region Bounding

        /// <summary>
        /// min is tested first, so when min &gt; max every input returns min.
        /// </summary>
        public static int Bounded(this int value, int min, int max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        public static double Bounded(this double value, double min, double max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        public static decimal Bounded(this decimal value, decimal min, decimal max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        public static float Bounded(this float value, float min, float max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        #endregion

        /// <summary>
        /// Power of ten of the leading digit, e.g. 1234.5 gives 3 and 0.05 gives -2; 0 gives Log10
        /// = -infinity, whose int cast is unspecified.
        /// </summary>
        public static int Exponent(this double value)
        {
            return (int)Math.Floor(Math.Log10(Math.Abs(value)));
        }

        /// <summary>
        /// Scales into [1, 10) keeping the sign, e.g. 1234.5 gives 1.2345.
        /// </summary>
        public static double Mantissa(this double value)
        {
            return value / Math.Pow(10, value.Exponent());
        }

        public static double FixedPrecision(this double value, int precisionDigits)
        {
            // 1234.5 with 3 digits: mantissa 1.2345 * 100 = 123.45, rounds to 123, times
            // 10^(3-3+1) gives 1230.
            if (value == 0) return 0;
            double newValue = value.Mantissa() * Math.Pow(10, precisionDigits - 1);
            newValue = newValue.ToInt();
            newValue *= Math.Pow(10, value.Exponent() - precisionDigits + 1);
            return newValue;
        }

        /// <summary>
        /// Same as the overload above, but uses the given rounding for the kept digits instead of
        /// midpoint away from zero.
        /// </summary>
        public static double FixedPrecision(this double value, int precisionDigits, RoundMethod roundingMethod)
        {
            if (value == 0) return 0;
            double newValue = value.Mantissa() * Math.Pow(10, precisionDigits - 1);
            newValue = newValue.ToInt(roundingMethod);
            newValue *= Math.Pow(10, value.Exponent() - precisionDigits + 1);
            return newValue;
        }
    }
}
