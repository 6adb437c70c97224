/*
 * Parses enum text with fallbacks and treats enum values as bit flags by converting them to int,
 * testing or combining bits, and converting back with Enum.ToObject. Parse and the default-value
 * TryParse both build on the bool TryParse.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utility
{
    public static class EnumHelper
    {
        public static EnumType Parse<EnumType>(string value) where EnumType : struct
        {
            if (TryParse(value, out EnumType enumValue))
                return enumValue;
            else
                throw new InvalidOperationException(string.Format("The value \"{0}\" is not a valid member of the {1} enumeration", value, typeof(EnumType).Name));
        }

        public static bool TryParse<EnumType>(string value, out EnumType enumValue) where EnumType : struct
        {
            try
            {
                // Replacing '|' with ',' lets "Read|Write" parse as combined flags, and matching
                // ignores case. A null value throws inside the try and ends up as false.
                enumValue = (EnumType)Enum.Parse(typeof(EnumType), value.Replace('|', ','), true);

                return true;
            }
            catch
            {
                enumValue = default(EnumType);
                return false;
            }
        }

        public static EnumType TryParse<EnumType>(string value, EnumType defaultValueIfError) where EnumType : struct
        {
            if (TryParse<EnumType>(value, out EnumType enumValue))
                return enumValue;
            else
                return defaultValueIfError;
        }

        public static bool IsSet<EnumType>(this EnumType subject, EnumType testFlag) where EnumType : struct, IConvertible
        {
            // True only when every bit of testFlag is present. Subject 6 (110) with testFlag 2
            // gives 6&2=2, so true; with testFlag 3 it gives 2, not 3, so false. A testFlag of
            // zero is always true.
            return ((subject.ToInt32(null) & testFlag.ToInt32(null)) == testFlag.ToInt32(null));
        }

        public static bool IsAnySet<EnumType>(this EnumType subject, EnumType testFor) where EnumType : struct, IConvertible
        {
            // True when at least one bit overlaps: 6 & 3 = 2, which is nonzero.
            return ((subject.ToInt32(null) & testFor.ToInt32(null)) != 0);
        }

        /// <summary>
        /// Enum values outside the int range make ToInt32 throw OverflowException. Turning flag 2
        /// off in 6 computes 6 &amp; ~2 = 4.
        /// </summary>
        public static EnumType Set<EnumType>(this EnumType subject, EnumType flag, bool turnFlagOn) where EnumType : struct, IConvertible
        {
            int value;
            if (turnFlagOn)
                value = subject.ToInt32(null) | flag.ToInt32(null);
            else
                value = subject.ToInt32(null) & (~flag.ToInt32(null));

            return (EnumType)(Enum.ToObject(typeof(EnumType), value));
        }

        public static EnumType Set<EnumType>(this EnumType subject, EnumType flag) where EnumType : struct, IConvertible
        {
            return Set<EnumType>(subject, flag, true);
        }

        public static EnumType Unset<EnumType>(this EnumType subject, EnumType flag) where EnumType : struct, IConvertible
        {
            return Set<EnumType>(subject, flag, false);
        }

        public static EnumType AsFlag<EnumType>(this EnumType flag, bool enabled) where EnumType : struct, IConvertible
        {
            if (enabled)
                return flag;
            else
                return (EnumType)Enum.ToObject(typeof(EnumType), 0);
        }

        public static IEnumerable<EnumType> GetValues<EnumType>() where EnumType : struct
        {
            Type type = typeof(EnumType);
            // The struct constraint admits any value type, so non-enums are rejected here at run
            // time.
            if (type.IsEnum == false)
                throw new ArgumentException("The generic parameter type EnumType must be an enum.");

            var items = Enum.GetValues(type);
            return items.Cast<EnumType>();
        }

        public static IDictionary<string, EnumType> ToDictionary<EnumType>()
        {
            Type type = typeof(EnumType);
            if (type.IsEnum == false)
                throw new ArgumentException("The generic parameter type EnumType must be an enum.");

            var items = Enum.GetValues(type);
            var names = Enum.GetNames(type);

            var dict = new Dictionary<string, EnumType>(items.Length);
            // GetValues and GetNames return entries in the same order, so index i pairs a name
            // with its value. Two names that share one value become two keys with equal values.
            for (int i = 0; i < items.Length; i++)
                dict.Add(names[i], (EnumType)items.GetValue(i));

            return dict;
        }
    }
}
