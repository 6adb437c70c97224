#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

#endregion

namespace Utility
{
    internal static class StringExtensions
    {
        /// <summary>
        ///     Returns the rest of the string from start. A negative start counts from the end of the string.
        /// </summary>
        public static string Mid(this string s, int start)
        {
            // Negative starts count back from the end, so -3 on "abcdef" gives "def". If start is
            // still before the beginning, it is clamped to 0.
            if (start < 0) start = s.Length + start;
            if (start < 0) start = 0;
            if (start >= s.Length) return string.Empty;
            return s.Substring(start);
        }

        /// <summary>
        ///     Returns length characters from start. A negative start counts from the end of the string,
        ///     a negative length leaves that many characters off the end.
        /// </summary>
        public static string Mid(this string s, int start, int length)
        {
            if (start < 0) start = s.Length + start;
            if (start < 0) start = 0;
            if (start >= s.Length) return string.Empty;
            // A negative length trims that many characters from the end. For "abcdef", Mid(1, -2)
            // gives "bcd". Length is then capped at the end of the string.
            if (length < 0) length = s.Length + length - start;
            if (start + length > s.Length) length = s.Length - start;
            return s.Substring(start, length);
        }

        public static string Segment(this string s, int start, string findEnd, StringSegmentOptions options = StringSegmentOptions.None, StringComparison comparison = StringComparison.CurrentCulture)
        {
            // Returns the text from start up to findEnd. When findEnd is missing, the options
            // decide: null, the rest of the string, or empty. Null takes priority when both are
            // set.
            var idx = s.IndexOf(findEnd, start, comparison);
            if (idx == -1)
            {
                if (EnumHelper.IsSet(options, StringSegmentOptions.ReturnNullIfEndNotFound)) return null;
                if (EnumHelper.IsSet(options, StringSegmentOptions.ContinueIfEndNotFound)) return Mid(s, start);
                return string.Empty;
            }
            if (EnumHelper.IsSet(options, StringSegmentOptions.IncludeEnd)) idx += findEnd.Length;
            return Mid(s, start, idx - start);
        }

        public static string Segment(this string s, string findStart, int length, StringSegmentOptions options = StringSegmentOptions.None, StringComparison comparison = StringComparison.CurrentCulture)
        {
            var idx = s.IndexOf(findStart, comparison);
            if (idx == -1)
            {
                if (EnumHelper.IsSet(options, StringSegmentOptions.ReturnNullIfStartNotFound)) return null;
                if (EnumHelper.IsSet(options, StringSegmentOptions.ContinueIfStartNotFound)) return Mid(s, 0, length);
                return string.Empty;
            }
            // By default the match itself is skipped, so the segment starts right after findStart.
            if (!EnumHelper.IsSet(options, StringSegmentOptions.IncludeStart)) idx += findStart.Length;
            return Mid(s, idx, length);
        }

        public static string Segment(this string s, string findStart, string findEnd, StringSegmentOptions options = StringSegmentOptions.None, StringComparison comparison = StringComparison.CurrentCulture)
        {
            var idx = s.IndexOf(findStart, comparison);
            if (idx == -1)
            {
                if (EnumHelper.IsSet(options, StringSegmentOptions.ReturnNullIfStartNotFound)) return null;
                if (EnumHelper.IsSet(options, StringSegmentOptions.ContinueIfStartNotFound)) return Segment(s, 0, findEnd, options, comparison);
                return string.Empty;
            }
            // The end is searched only after the start marker, with the same options applied. A
            // null rest (end not found with ReturnNull set) is passed through without the start
            // text.
            var rest = Segment(s, idx + findStart.Length, findEnd, options, comparison);
            if (EnumHelper.IsSet(options, StringSegmentOptions.IncludeStart) && rest != null)
                return s.Substring(idx, findStart.Length) + rest;
            return rest;
        }

        public static string Replace(this string s, string oldValue, string newValue, StringComparison comparison)
        {
            return Replace(s, oldValue, newValue, comparison, -1);
        }

        /// <summary>
        /// This is a Replace with a chosen StringComparison, which string.Replace lacks here. A
        /// null or empty oldValue returns s unchanged, which avoids an endless loop on an empty
        /// match. Without an expected length, the initial capacity is capped at 4096.
        /// </summary>
        public static string Replace(string s, string oldValue, string newValue, StringComparison comparison, int expectedFinalLength)
        {
            if (s == null) return null;
            if (string.IsNullOrEmpty(oldValue)) return s;

            var lastEnd = 0;
            var oldLength = oldValue.Length;
            var idx = s.IndexOf(oldValue, comparison);
            var sb = new StringBuilder(expectedFinalLength < 0 ? Math.Min(4096, s.Length) : expectedFinalLength);
            while (idx >= 0)
            {
                sb.Append(s, lastEnd, idx - lastEnd);
                sb.Append(newValue);
                // The search resumes after the replaced text, so matches don't overlap and the
                // inserted newValue is never searched again.
                lastEnd = idx + oldLength;
                idx = s.IndexOf(oldValue, lastEnd, comparison);
            }
            sb.Append(s, lastEnd, s.Length - lastEnd);
            return sb.ToString();
        }

        /// <summary>
        ///     Allows the calling of string.Format as a string instance extension method.
        /// </summary>
        /// <param name="s">String upon which Format will be called.</param>
        /// <param name="args">Objects to be formatted into the string.</param>
        /// <returns>Formatted string.</returns>
        public static string Fmt(this string s, params object[] args)
        {
            return string.Format(s, args);
        }

        public static bool NotEmpty(this string s)
        {
            return !string.IsNullOrEmpty(s);
        }

        public static string IfEmpty(this string s, string useIfEmpty)
        {
            if (string.IsNullOrEmpty(s)) return useIfEmpty;
            return s;
        }

        public static bool IsEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }

        /// <summary>
        /// Upper-cases invariantly to give a case-insensitive key, and passes null through.
        /// </summary>
        public static string ICase(this string s)
        {
            if ( s == null ) return null;
            return s.ToUpperInvariant();
        }

        /// <summary>
        /// Splits the string on the first occurrance of the value passed
        /// and returns a bool indicating whether the string was split on the
        /// given finder string or char. The right variable will be populated
        /// with the value after the finder or an empty string if the finder 
        /// was not found. The left variable will either have the whole string
        /// if the finder was not found, or the string up to the finder string or 
        /// char if it was found.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="findAny"></param>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool Divide(this string s, char[] findAny, out string left, out string right)
        {
            // Only the first match counts. The delimiter itself is in neither part.
            var idx = s.IndexOfAny(findAny);
            if (idx == -1)
            {
                left = s;
                right = string.Empty;
            }
            else
            {
                left = s.Substring(0, idx);
                right = s.Substring(idx + 1, s.Length - idx - 1);
            }
            return (idx != -1);
        }
        public static bool Divide(this string s, char find, out string left, out string right)
        {
            var idx = s.IndexOf(find);
            if (idx == -1)
            {
                left = s;
                right = string.Empty;
            }
            else
            {
                left = s.Substring(0, idx);
                right = s.Substring(idx + 1, s.Length - idx - 1);
            }
            return (idx != -1);
        }

        public static bool Divide(this string s, string find, out string left, out string right)
        {
            var idx = s.IndexOf(find);
            if (idx == -1)
            {
                left = s;
                right = string.Empty;
            }
            else
            {
                left = s.Substring(0, idx);
                right = s.Substring(idx + find.Length, s.Length - idx - find.Length);
            }
            return (idx != -1);
        }

        /// <summary>
        ///  Returns the index of the first of the given find strings. If none found, returns -1.
        ///  This is not case sensitive.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="find"></param>
        /// <returns></returns>
        public static int IndexOfAny(this string input, params string[] find)
        {
            int length;
            return IndexOfAny(input, find, 0, out length, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Finds the earliest match among several strings and reports its length in length. When
        /// two match at the same index, the one listed first wins. An empty delimiter matches at
        /// start.
        /// </summary>
        public static int IndexOfAny(this string input, string[] find, int start, out int length, StringComparison comparison)
        {
            var minIndex = input.Length;
            length = 0;
            // find the first occurance, so we can backtrack on our delim list and compare the index of the row breaks
            int idx;
            foreach (var delim in find)
            {
                idx = input.IndexOf(delim, start, comparison);
                if (idx != -1 && idx < minIndex)
                {
                    minIndex = idx;
                    length = delim.Length;
                }
            }
            // none found, return
            if (minIndex == input.Length ) return -1;
            return minIndex;
        }

        /// <summary>
        /// Splits the string into components like the inherited Split, except
        /// the delimiter is passed back in an out array - the two passed-back arrays
        /// are of differenc lengths - the first array is the "split components" and 
        /// the second array is a corresponding array containing the delimiters where
        /// the last component in the first array has no corresponding delimiter.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="delimList"></param>
        /// <param name="foundDelims">An array matching up </param>
        /// <returns></returns>
        public static string[] SplitPreserve(this string input, string[] delimList, out string[] foundDelims)
        {
            var delims = new List<string>();
            var list = new List<string>();
            var lastStart = 0;
            // If an empty delimiter is in the list and matches, length is 0 and lastStart never
            // moves, so this loop doesn't end.
            while (lastStart < input.Length)
            {
                // find the first occurance, so we can backtrack on our delim list and compare the index of the row breaks
                int length;
                var firstMatch = input.IndexOfAny(delimList, lastStart, out length, StringComparison.CurrentCultureIgnoreCase);
                if (firstMatch == -1)
                {
                    break;
                }
                delims.Add(input.Substring(firstMatch, length));
                // found the component starting at lastStart and ending at the delimiter
                list.Add(input.Substring(lastStart, firstMatch - lastStart));
                lastStart = firstMatch + length; // shift to just past the end of the delim
            }

            // grab the rest of the string (either up to the begining of the rest of the string
            // or which will be the whole string if we didn't find any delimiters)
            if ( lastStart < input.Length )
                list.Add(input.Substring(lastStart));

            foundDelims = delims.ToArray();
            return list.ToArray();
        }

        public static string[] SplitPreserve(this string input, params string[] delimList)
        {
            string[] delims;
            return SplitPreserve(input, delimList, out delims);
        }

        /// <summary>
        /// Takes the passed string and if it starts and ends with a quote,
        /// it will return the de-quoted string, otherwise, the passed back string
        /// is returned as is.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string DeQuote(this string s)
        {
            // Length > 1 stops a lone quote character from counting as both opening and closing
            // quote. An empty s is returned as it is.
            if (s.Length > 1 && s.StartsWith('"'.ToString()) && s.EndsWith('"'.ToString()))
                return s.Substring(1, s.Length - 2);
            return s;
        }

        /// <summary>
        /// Checks to see if the given string starts and ends with any of the
        /// delimiting characters. 
        /// </summary>
        /// <param name="s"></param>
        /// <param name="inPairs"></param>
        /// <param name="chars"></param>
        /// <returns></returns>
        public static string DeQuote(this string s, bool inPairs, params char[] chars)
        {
            // In pairs mode, chars alternate opening and closing, as in '(' then ')'. The first
            // pair that matches wins.
            if (inPairs)
            {
                if (chars.Length % 2 != 0) throw new ArgumentException("The pointList array must have an even number of characters when they are passed in pairs.");
                for (int i = 0; i < chars.Length; i += 2)
                    if (s.Length > 1 && s.StartsWith(chars[i].ToString()) && s.EndsWith(chars[i + 1].ToString()))
                        return s.Substring(1, s.Length - 2);
            }
            else
            {
                foreach (var c in chars)
                    if (s.Length > 1 && s.StartsWith(c.ToString()) && s.EndsWith(c.ToString()))
                        return s.Substring(1, s.Length - 2);
            }
            return s;
        }

        /// <summary>
        /// Returns the given string split by carriage returns into an array.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string[] SplitLines(this string s)
        {
            return SplitLines(s, false);
        }

        public static string[] SplitLines(this string s, bool removeBlankLines)
        {
            var list = new List<string>();
            // StringReader.ReadLine splits on \r, \n and \r\n and never yields a final empty line
            // for a trailing newline.
            var rs = new StringReader(s);
            string r;
            while (null != (r = rs.ReadLine()))
                if (!removeBlankLines || r.Length != 0)
                    list.Add(r);
            return list.ToArray();
        }

        public static string[] Split(this string s, string separator)
        {
            return s.Split(new[] {separator}, StringSplitOptions.None);
        }

        public static string[] Split(this string s, string separator, StringSplitOptions options)
        {
            return s.Split(new[] {separator}, options);
        }

        public static string[] Split(this string s, char separator, StringSplitOptions options)
        {
            return s.Split(new[] {separator}, options);
        }

        // Contains with a selectable comparison, e.g. case-insensitive

        public static bool Contains(this string subject, string find, StringComparison comparison)
        {
            return (subject.IndexOf(find, comparison) != -1);
        }
    }
}
