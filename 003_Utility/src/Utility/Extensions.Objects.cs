/*
 * Null-tolerant helpers for any value: IfNull and ToStringSafe substitute a fallback when the
 * value is null, while the ConvertToString and ConvertFromString extensions only forward to
 * TypeHelper.
 */
#region

using System;
using System.Windows.Forms;

#endregion

namespace Utility
{
    internal static class ObjectExtensions
    {
        public static T IfNull<T>(this T o, T returnIfNull)
        {
            // For a non-nullable value type o is never null, so o comes back unchanged.
            if (o == null) return returnIfNull;
            return o;
        }

        public static string ToStringSafe<T>(this T o)
        {
            if (o == null) return string.Empty;
            return o.ToString();
        }

        public static string ToStringSafe<T>(this T o, string valueIfNull)
        {
            if (o == null) return valueIfNull;
            return o.ToString();
        }

        public static string ToStringSafe<T>(this T o, T valueIfNull)
        {
            // If valueIfNull is also null, this call throws NullReferenceException.
            if (o == null) return valueIfNull.ToString();
            return o.ToString();
        }

        /// <summary>
        /// Forwards unchanged to TypeHelper, so its handling of nulls and of types without a
        /// converter applies here.
        /// </summary>
        public static string ConvertToString(this object obj, string valueIfNull, bool returnToStringIfNoConverter)
        {
            return TypeHelper.ConvertToString(obj, valueIfNull, returnToStringIfNoConverter);
        }

        public static string ConvertToString(this object obj)
        {
            return TypeHelper.ConvertToString(obj);
        }
        public static object ConvertFromString(this string s, Type typeConvertTo)
        {
            return TypeHelper.ConvertFromString(s, typeConvertTo);
        }

        public static T ConvertFromString<T>(this string s)
        {
            return TypeHelper.ConvertFromString<T>(s);
        }
    }
}
