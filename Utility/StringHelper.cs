using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Schema;
using System.Collections;

namespace Utility
{
    /// <summary>
    /// Static class providing general-use string helper methods.
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// Converts a byte array to a string representation of its member bytes, 
        /// separated by a comma.
        /// </summary>
        public static string BytesToStr(byte[] bytes)
        {
            StringBuilder arrStr = new StringBuilder();
            foreach (byte b in bytes)
                arrStr.Append(b + ",");
            // Drops the trailing comma; an empty array yields an empty string.
            if (arrStr.Length > 1)
                arrStr.Length = arrStr.Length - 1;
            return arrStr.ToString();
        }

        /// <summary>
        /// Determines whether the start of the string contains the specified character.
        /// </summary>
        public static bool StartsWith(this string s, char find)
        {
            return s.NotEmpty() && s[0] == find;
        }
        /// <summary>
        /// Determines whether the start of the string contains the specified character.
        /// </summary>
        public static bool StartsWith(this string s, char find, bool ignoreCase)
        {
            // With ignoreCase, both characters are uppercased with the invariant culture.
            if (!ignoreCase)
                return s.NotEmpty() && s[0] == find;
            return s.NotEmpty() && Char.ToUpperInvariant(s[0]) == Char.ToUpperInvariant(find);
        }

        /// <summary>
        /// Determines whether any of the specified characters are contained at the 
        /// beginning of the specified string.
        /// </summary>
        public static bool StartsWithAny(this string s, char[] find)
        {
            if (string.IsNullOrEmpty(s))
                return false;
            return -1 != Array.IndexOf<char>(find, s[0]);
        }
        /// <summary>
        /// Determines whether the an of the specified characters are contained at the 
        /// end of the specified string.
        /// </summary>
        public static bool EndsWithAny(this string s, char[] find)
        {
            if (string.IsNullOrEmpty(s))
                return false;
            return -1 != Array.IndexOf<char>(find, s[s.Length-1]);
        }

        /// <summary>
        /// Gets a string consisting of the specified number of occurrences 
        /// specified string.
        /// </summary>
        /// <param name="s">The string to multiply.</param>
        /// <param name="times">Tne number of times to multiply the string</param>
        public static string Multiply(this string s, int times)
        {
            // Only zero is special-cased; a negative count throws from the StringBuilder capacity.
            if (times == 0)
                return string.Empty;

            StringBuilder sb = new StringBuilder(s.Length * times);
            for (int i = 0; i < times; i++)
                sb.Append(s);
            return sb.ToString();
        }

        /// <summary>
        /// Counts the number of occurrences of the specified character in the 
        /// specified string.
        /// </summary>
        public static int Count(this string s, char find) 
        {
            int count = 0;
            int chrLen = s.Length;
            for (int i = 0; i < chrLen; i++)
            {
                if (s[i] == find)
                    count++;
            }
            return count;
        }
        /// <summary>
        /// Counts the number of occurrences of the specified string in the subject 
        /// string.
        /// </summary>
        public static int Count(this string s, string find) 
        {
            if (string.IsNullOrEmpty(find))
                throw new ArgumentException("The string to find must not be null or empty.", "find");
            // A single-character search goes to the faster per-character overload.
            if (find.Length == 1)
                return Count(s, find[0]);

            int count = 0;
            int index = 0;
            while (-1 != (index = s.IndexOf(find, index)))
            {
                // Jumps past the whole match, so occurrences do not overlap: "aaaa" contains "aa"
                // twice, not three times.
                index = index + find.Length;
                count++;
            }
            return count;
        }

        /// <summary>
        /// Similar to Array.ToString(), but instead of 'System.Array' returns a string 
        /// representation of the contents of the list. If the array itself is empty, then 
        /// an empty string is returned.
        /// </summary>
        /// <param name="separator">The string with which to separate each item 
        /// from its neighbor.</param>
        public static string ToStringList(IEnumerable list, string separator)
        {
            return ToStringList(list, separator, null, null);
        }
        /// <summary>
        /// Similar to Array.ToString(), but instead of 'System.Array' returns a string 
        /// representation of the contents of the list. If the array itself is empty, then 
        /// an empty string is returned.
        /// </summary>
        /// <param name="separator">The character or char code representing the separator 
        /// to use between each item.</param>
        public static string ToStringList(IEnumerable list, char separator)
        {
            return ToStringList(list, separator.ToString(), null, null);
        }
        /// <summary>
        /// Similar to Array.ToString(), but instead of 'System.Array' returns a string 
        /// representation of the contents of the list. If the array itself is empty, then 
        /// an empty string is returned.
        /// </summary>
        /// <param name="separator">The string with which to separate each item from its neighbor.</param>
        /// <param name="format">The format to use for any IFormattable types.</param>
        public static string ToStringList(IEnumerable list, string separator, string format)
        {
            return ToStringList(list, separator, format, null);
        }
        /// <summary>
        /// Similar to Array.ToString, but instead of 'System.Array' returns a string 
        /// representation of the contents of the list.
        /// </summary>
        /// <param name="separator">The string with which to separate each item from its neighbor.</param>
        /// <param name="format">The format to use for any IFormattable types.</param>
        /// <param name="formatProvider">The IFormatProvider to use for any IFormattable types.</param>
        public static string ToStringList(IEnumerable list, string separator, string format, IFormatProvider formatProvider)
        {
            // Each item is added with a leading separator, and the first separator is cut off at
            // the end, e.g. [1,2] with ", " gives ", 1, 2" then "1, 2".
            string rtn = string.Empty;
            bool useFormat = !string.IsNullOrEmpty(format);
            foreach (object o in list)
            {
                if (useFormat & (o is IFormattable))
                    rtn = rtn + separator + (o as IFormattable).ToString(format, formatProvider);
                else
                    rtn = rtn + separator + o.ToString();
            }
            // An empty list or only empty items skip the trim; a list made only of empty strings
            // can still leave separators behind.
            if (rtn.Length > 0)
                rtn = rtn.Substring(separator.Length);
            return rtn;
        }

        public static T[] StringToArr<T>(string list, string separator, bool ignoreBlanks, bool skipErrors) where T : IConvertible
        {
            // ignoreBlanks drops empty pieces before conversion, so "1,,2" gives two items instead
            // of failing on the empty one.
            string[] pieces = list.Split(new string[] { separator }, ignoreBlanks ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
            List<T> arr = new List<T>(pieces.Length);
            for (int i = 0; i < pieces.Length; i++)
            {
                try
                {
                    arr.Add((T)Convert.ChangeType(pieces[i], typeof(T)));
                }
                catch
                {
                    // With skipErrors set, pieces that fail to convert are left out, so the result
                    // can be shorter than the number of pieces.
                    if (false == skipErrors)
                        throw;
                }
            }
            return arr.ToArray();
        }
        
        /// <summary>
        /// Splits a list of items in a string into an array of floating point numbers.
        /// </summary>
        /// <param name="list">The list of items to convert.</param>
        /// <param name="separator">The character used to separate each item.</param>
        public static double[] StringListToDouble(string list, char separator)
        {
            string[] arrStr = list.Split(separator);
            double[] arrDbl = new double[arrStr.Length];
            for (int i = 0; i < arrDbl.Length; i++)
                double.TryParse(arrStr[i], out arrDbl[i]);
            return arrDbl;
        }
        /// <summary>
        /// Splits a list of items in a string into an array of floating point numbers.
        /// </summary>
        /// <param name="list">The list of items to convert.</param>
        /// <param name="separator">The string used to separate each item.</param>
        public static double[] StringListToDouble(string list, string separator)
        {
            string[] arrStr = list.Split(new string[] { separator }, StringSplitOptions.None);
            double[] arrDbl = new double[arrStr.Length];
            for (int i = 0; i < arrDbl.Length; i++)
                double.TryParse(arrStr[i], out arrDbl[i]);
            return arrDbl;
        }

        /// <summary>
        /// Determines whether the specified text represents a 'true' boolean. Null, 
        /// empty or white space text, "false", "no" and "0" are false; all other 
        /// text is true.
        /// </summary>
        public static bool AsBool(string boolString)
        {
            if (string.IsNullOrEmpty(boolString))
                return false;
            // Whitespace-only text counts as false; other text is not trimmed before the keyword
            // check, so " no" is true.
            if (boolString.Trim().Length == 0)
                return false;
            switch (boolString.ToLower())
            {
                case "false":
                case "no":
                case "0":
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Determines whether the specified object is true. If the type is a string or 
        /// other object that represents a boolean value then it evaluates the state of 
        /// that type.
        /// 
        /// Method descibes what evalautes to boolean false. All other values are considered 
        /// to be boolean true:
        /// 
        /// string: empty, white space, "false", "no", "0"
        /// byte: 0
        /// int: 0
        /// float: 0
        /// long: 0
        /// array: empty
        /// null: null
        /// </summary>
        public static bool AsBool(object obj)
        {
            // Checked before the null test; a null is not a string, so it falls through to the
            // null check.
            if (obj is string)
                return AsBool(obj as string);
            if (null == obj)
                return false;
            if (obj is bool)
                return (bool)obj;
            if (obj is byte)
                return 0 != (byte)obj;
            if (obj is int)
                return 0 != (int)obj;
            if (obj is float)
                return 0 != (float)obj;
            if (obj is long)
                return 0 != (long)obj;
            if (obj is char)
                return (char)obj != '\0';
            if (obj is Array)
                return 0 != (obj as Array).Length;
            // Any other type is judged by its text, so a double 0.0 is false via "0" but a decimal
            // 0.00 is true via "0.00".
            return AsBool(obj.ToString());
        }

        public static string Escape(this string s)
        {
            return Escape(s, '\\');
        }
        /// <summary>
        /// Escapes any special characters in the string that would not properly parse 
        /// in quoted strings. If 'escapeQuotes' is true, single and double quotes are 
        /// escaped as well.
        /// 
        /// This method escapes the following character sequences when found in the string:
        ///   0x00 => "\0" Null
        ///   0x07 => "\a" Bell
        ///   0x08 => "\b" Backspace
        ///   0x0C => "\f" Formfeed
        ///   0x0A => "\n" Newline
        ///   0x0D => "\r" Carriage return
        ///   0x09 => "\t" Horizontal tab
        ///   0x0B => "\v" Vertical tab
        ///   char > 255 => \u[HEXCODE] where HEXCODE is a 4-digit representation of the 
        ///                             char's numeric value.
        /// Other control characters are written as \x[HEXCODE] with a 2-digit code.
        /// </summary>
        /// <param name="s">The string to escape for embedding in quoted strings.</param>
        /// <returns>The escaped string.</returns>
        public static string Escape(this string s, bool escapeQuotes)
        {
            return Escape(s, '\\', escapeQuotes);
        }
        public static string Unescape(this string s)
        {
            return Unescape(s, '\\');
        }
        public static string Escape(this string s, char escapeChar)
        {
            return Escape(s, escapeChar, false);
        }
        public static string Escape(this string s, char escapeChar, bool escapeQuotes)
        {
                // Quotes are escaped only when asked; otherwise a quote passes through unchanged.
                string strSubjectUnescaped = escapeQuotes ? CHR_UNESCAPED_QUOTES : CHR_UNESCAPED;
                if (string.IsNullOrEmpty(s)) return s;
                StringBuilder sbOut = new StringBuilder(s.Length);
                int iChrIndex;
                int iChrCode;
                char c;
                for (int i = 0; i < s.Length; i++)
                {
                    c = s[i];
                    // The escape character is doubled so Unescape can tell a literal one from the
                    // start of a sequence.
                    if (c == escapeChar)
                    {
                        sbOut.Append(escapeChar, 2);
                        continue;
                    }
                    // A space is copied straight through before the control and table checks.
                    if (c == (char)32)
                    {
                        sbOut.Append(c);
                        continue;
                    }
                    // Positions in the unescaped tables line up with CHR_ESCAPED, so the same
                    // index gives the letter that follows the escape character.
                    iChrIndex = strSubjectUnescaped.IndexOf(c);
                    if (-1 != iChrIndex)
                    {
                        sbOut.Append(escapeChar);
                        sbOut.Append(CHR_ESCAPED[iChrIndex]);
                    }
                    else if (char.IsControl(c) | ((iChrCode = c) > 255))
                    {
                        sbOut.Append(escapeChar);
                        if (iChrCode > 255)
                        {
                            sbOut.Append('u');
                            sbOut.Append(iChrCode.ToString("X4"));
                        }
                        else
                        {
                            sbOut.Append('x');
                            sbOut.Append(iChrCode.ToString("X2"));
                        }
                    }
                    else
                        sbOut.Append(c);
                }
                return sbOut.ToString();
        }
        /// <summary>
        /// Replaces previously escaped characters with their unescaped values, using 
        /// the specified escape character. Sequences detected to be escaped sequences 
        /// are decoded as:
        /// 
        ///   "\0" => null
        ///   "\a" => Bell
        ///   "\b" => Backspace
        ///   "\f" => Formfeed
        ///   "\n" => Newline
        ///   "\r" => Carriage return
        ///   "\t" => Horizontal tab
        ///   "\v" => Vertical tab
        ///   "\'" => Single quote
        ///   "\"" => Double quote
        ///   "\xFF" => Any 2-digit hexadecimal number replacing "FF" here is 
        ///             used to represent a single byte character value.
        ///   "\uFFFF" => Any 4-digit hexadecimal number replacing "FFFF" here is 
        ///               used to represent a single unicode character value.
        /// </summary>
        public static string Unescape(this string s, char escapeChar)
        {
            if (string.IsNullOrEmpty(s))
                return s;
            StringBuilder sbOut = new StringBuilder();
            char c;
            int index;
            for (int i = 0; i < s.Length; i++)
            {
                c = s[i];
                // An escape character in the final position has nothing after it and is kept as a
                // literal.
                if ((c == escapeChar) && (i < (s.Length - 1)))
                {
                    c = s[++i];
                    // A doubled escape character falls through and appends one copy.
                    if (c != escapeChar)
                    {
                        index = CHR_ESCAPED.IndexOf(c);
                        if (-1 != index)
                        {
                            // Uses the table with quotes, so \' and \" decode even when the text
                            // was escaped without escapeQuotes.
                            c = CHR_UNESCAPED_QUOTES[index];
                        }
                        else if (c == 'x')
                        {
                            c = (char)HexEncoding.HexToInt(s.Substring(i+1, 2));
                            i = i + 2;
                        }
                        else if (c == 'u')
                        {
                            c = (char)HexEncoding.HexToInt(s.Substring(i + 1, 4));
                            i = i + 4;
                        }
                    }
                }
                sbOut.Append(c);
            }
            return sbOut.ToString();
        }

        private const string CHR_UNESCAPED = "\0\a\b\f\n\r\t\v";
        private const string CHR_UNESCAPED_QUOTES = "\0\a\b\f\n\r\t\v\'\"";
        /// <summary>
        /// Order must match CHR_UNESCAPED_QUOTES one for one; the first eight also line up with
        /// CHR_UNESCAPED.
        /// </summary>
        private const string CHR_ESCAPED = @"0abfnrtv'""";
        
        public static string ReplaceAll(this string subject, string replaceWith, params string[] find)
        {
            // Replacements run in the order given, so text produced by one replacement can be
            // matched by a later search string.
            StringBuilder sb = new StringBuilder(subject);
            foreach (string f in find)
                sb.Replace(f, replaceWith);
            return sb.ToString();
        }

        public static string ReplaceAll(this string subject, char replaceWith, params char[] find)
        {
            StringBuilder sb = new StringBuilder(subject);
            foreach (char f in find)
                sb.Replace(f, replaceWith);
            return sb.ToString();
        }
    }
}
