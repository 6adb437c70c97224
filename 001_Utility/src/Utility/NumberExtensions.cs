/*
 * Numeric helpers that convert float and double to int under a selectable rounding rule, clamp
 * values of four numeric types into a range, and round a double to a number of significant digits.
 * The int conversions that take no method use Round, which resolves midpoints away from zero.
 * FixedPrecision builds on Exponent and Mantissa. It scales the value so the requested digits sit
 * left of the decimal point, converts to int and then scales back.
 */
using System;

namespace Utility
{
    public enum RoundMethod
    {
        Round,
        RoundEven,
        Floor,
        Ceiling,
        Truncate,
        /// <summary>
        /// Rounds away from zero for any fractional part: 2.1 gives 3 and -2.1 gives -3, whereas
        /// Truncate moves toward zero.
        /// </summary>
        Augment
    };

    internal static class NumberExtensions
    {
        public static int ToInt(this float value)
        {
            return ToInt((double) value, RoundMethod.Round);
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
            switch (method)
            {
                case RoundMethod.Round:
                    // Midpoints go away from zero, so 2.5 gives 3 and -2.5 gives -3; RoundEven
                    // below gives 2 and -2.
                    return (int)Math.Round(value, MidpointRounding.AwayFromZero);
                case RoundMethod.RoundEven:
                    return (int)Math.Round(value, MidpointRounding.ToEven);
                case RoundMethod.Floor:
                    return (int)Math.Floor(value);
                case RoundMethod.Ceiling:
                    return (int)Math.Ceiling(value);
                case RoundMethod.Truncate:
                    return (int)Math.Truncate(value);
                case RoundMethod.Augment:
                    return value >= 0 ? (int)Math.Ceiling(value) : (int)Math.Floor(value);
                default:
                    throw new ArgumentException("Invalid RoundMethod specified.", "method");
            }
        }

        /// <summary>
        /// The min check comes first, so when min exceeds max a value below min returns min and any
        /// other value returns max.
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

        public static int Exponent(this double value)
        {
            // Decimal exponent of the leading digit: 345 gives 2 and 0.045 gives -2; the
            // FixedPrecision methods return 0 before reaching this for a zero input.
            return (int) Math.Floor(Math.Log10(Math.Abs(value)));
        }

        public static double Mantissa(this double value)
        {
            // Scales the magnitude into [1, 10) and keeps the sign: -345 gives -3.45.
            return value / Math.Pow(10, value.Exponent());
        }

        public static double FixedPrecision(this double value, int precisionDigits)
        {
            if (value == 0) return 0;
            // For value 12345 and 3 digits, mantissa 1.2345 becomes 123.45, the default Round
            // gives 123, and scaling by 10^(4-3+1)=100 gives 12300.
            double mantissa = value.Mantissa()*Math.Pow(10, precisionDigits - 1);
            mantissa = mantissa.ToInt();
            mantissa *= Math.Pow(10, value.Exponent() - precisionDigits + 1);
            return mantissa;
        }

        public static double FixedPrecision(this double value, int precisionDigits, RoundMethod roundingMethod)
        {
            if (value == 0) return 0;
            double mantissa = value.Mantissa() * Math.Pow(10, precisionDigits - 1);
            // Same scaling as the overload above, with the rounding rule chosen by the caller;
            // Floor on 12345 at 2 digits gives 12 times 1000, that is 12000.
            mantissa = mantissa.ToInt(roundingMethod);
            mantissa *= Math.Pow(10, value.Exponent() - precisionDigits + 1);
            return mantissa;
        }
    }
}
