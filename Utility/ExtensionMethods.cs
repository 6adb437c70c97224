using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

namespace Utility
{
	/// <summary>
	/// Provides extension methods for universally applicable conversion.  Whenever possible, the
	/// underlying implementation is supplied in the framework.  For those extenders that don't have
	/// a framework implementation to call, there is a TypeHelper class that should provide an
	/// implementation.
	/// </summary>
	static class ObjectExtensions
	{
		public static T IfNull<T>(this T o, T returnIfNull)
		{
			return o == null ? returnIfNull : o;
		}
		public static string ToStringSafe<T>(this T o)
		{
			return o == null ? string.Empty : o.ToString();
		}
		public static string ToStringSafe<T>(this T o, string valueIfNull)
		{
			return o == null ? valueIfNull : o.ToString();
		}
		public static string ToStringSafe<T>(this T o, T valueIfNull)
		{
			return o == null ? valueIfNull.ToString() : o.ToString();
		}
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

	/// <summary>
	/// Provides some basic extension methods for the base .NET string type.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
	static class StringExtensions
	{
		/// <summary>
		/// Equal ignoring case (ordinal); two nulls are equal.
		/// </summary>
		public static bool EqualsNC(this string s, string other)
		{
			return string.Equals(s, other, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Retrieve the trailing substring of a string
		/// </summary>
		/// <param name="s">The base string from which to find the substring</param>
		/// <param name="start">The zero-based index to start the substring and to the end of the string (unless length is supplied)</param>
		/// <returns></returns>
		public static string Mid(this string s, int start)
		{
			// A negative start counts from the end: "hello".Mid(-2) gives "lo"; starts too far
			// negative clamp to 0.
			if (start < 0)
				start = s.Length + start;
			if (start < 0)
				start = 0;
			if (start >= s.Length)
				return string.Empty;
			return s.Substring(start);
		}

		/// <summary>
		/// Retrieve a substring of a string
		/// </summary>
		/// <param name="s">The base string from which to find the substring</param>
		/// <param name="start">The zero-based index to start the substring and to the end of the string (unless length is supplied)</param>
		/// <param name="length">The length of the string to extract</param>
		/// <returns></returns>
		public static string Mid(this string s, int start, int length)
		{
			if (start < 0)
				start = s.Length + start;
			if (start < 0)
				start = 0;
			if (start >= s.Length)
				return string.Empty;

			// A negative length trims from the end: "hello".Mid(1, -1) gives "ell" (5 - 1 - 1 =
			// 3).
			if (length < 0)
				length = s.Length + length - start;
			// An overlong length is clipped rather than throwing, so Mid never goes past the
			// string.
			if (start + length > s.Length)
				length = s.Length - start;

			return s.Substring(start, length);
		}

		public static string Segment(this string s, int start, string findEnd, StringSegmentOptions options = StringSegmentOptions.None, StringComparison comparison = StringComparison.CurrentCulture)
		{
			int nEnd = s.IndexOf(findEnd, start, comparison);
			if (nEnd == -1)
			{
				if (options.IsSet(StringSegmentOptions.ReturnNullIfEndNotFound))
					return null;
				else if (options.IsSet(StringSegmentOptions.ContinueIfEndNotFound))
					return s.Mid(start);
				else
					return string.Empty;
			}

			// IncludeEnd extends the cut past the end marker: "a=b;c".Segment(0, ";", IncludeEnd)
			// gives "a=b;".
			if (options.IsSet(StringSegmentOptions.IncludeEnd))
				nEnd += findEnd.Length;

			return s.Mid(start, nEnd - start);
		}

		public static string Segment(this string s, string findStart, int length, StringSegmentOptions options = StringSegmentOptions.None, StringComparison comparison = StringComparison.CurrentCulture)
		{
			int nStart = s.IndexOf(findStart, comparison);
			if (nStart == -1)
			{
				if (options.IsSet(StringSegmentOptions.ReturnNullIfStartNotFound))
					return null;
				else if (options.IsSet(StringSegmentOptions.ContinueIfStartNotFound))
					return s.Mid(0, length);
				else
					return string.Empty;
			}

			// By default the start marker is skipped, so the result begins just after it.
			if (!options.IsSet(StringSegmentOptions.IncludeStart))
				nStart += findStart.Length;

			return s.Mid(nStart, length);
		}

		public static string Segment(this string s, string findStart, string findEnd, StringSegmentOptions options = StringSegmentOptions.None, StringComparison comparison = StringComparison.CurrentCulture)
		{
			int nStart = s.IndexOf(findStart, comparison);
			if (nStart == -1)
			{
				if (options.IsSet(StringSegmentOptions.ReturnNullIfStartNotFound))
					return null;
				else if (options.IsSet(StringSegmentOptions.ContinueIfStartNotFound))
					return s.Segment(0, findEnd, options, comparison);
				else
					return string.Empty;
			}
			// The end is searched only after the start marker, so a copy of findEnd inside
			// findStart is not matched.
			string inner = s.Segment(nStart + findStart.Length, findEnd, options, comparison);

			// A null inner (end missing with ReturnNullIfEndNotFound) stays null instead of
			// becoming just the start marker.
			if (options.IsSet(StringSegmentOptions.IncludeStart) && inner != null)
				return s.Substring(nStart, findStart.Length) + inner;
			else
				return inner;
		}

		public static string Replace(this string s, string oldValue, string newValue, StringComparison comparison)
		{
			return Replace(s, oldValue, newValue, comparison, -1);
		}
		/// <summary>
		/// Replaces all occurrences of a value in the given string with a new value, using the
		/// given StringComparison to find the occurrences.
		/// </summary>
		/// <param name="s">Base string.</param>
		/// <param name="oldValue">The value to find in the base string.</param>
		/// <param name="newValue">The value to replace in the base string.</param>
		/// <param name="comparison">A supported StringComparison, such as StringComparison.CurrentCultureIgnoreCase.</param>
		/// <param name="expectedFinalLength">Optional length hint to help optimize memory usage.</param>
		/// <returns></returns>
		public static string Replace(string s, string oldValue, string newValue, StringComparison comparison, int expectedFinalLength)
		{
			// An empty oldValue would match at every position and loop forever, so it returns the
			// input unchanged.
			if (s == null)
				return null;
			else if (string.IsNullOrEmpty(oldValue))
				return s;

			int tokenPos = 0;
			int oldLength = oldValue.Length;
			int nextIndex = s.IndexOf(oldValue, comparison);

			// Use the length hint as the initial capacity, or the original string length (at most 4K) without a hint.
			var sb = new System.Text.StringBuilder(expectedFinalLength < 0 ? Math.Min(4096, s.Length) : expectedFinalLength);
			while (nextIndex >= 0)
			{
				// Add the string remaining between the last token position and the found nextIndex
				// (may be empty string at beginning, or if two oldValues are found next to each other)
				sb.Append(s, tokenPos, nextIndex - tokenPos);
				// Next append the replacement removing the token
				sb.Append(newValue);
				// Find the next token after that removed
				tokenPos = nextIndex + oldLength;
				// The search resumes after the replaced text, so a newValue containing oldValue is
				// never replaced again.
				nextIndex = s.IndexOf(oldValue, tokenPos, comparison);
			}
			// Add the remainder of the string
			sb.Append(s, tokenPos, s.Length - tokenPos);
			return sb.ToString();
		}

		/// <summary>
		/// Allows using a "with parameters" syntax when calling: print("{0} comes before {1}", name1, name2);
		/// </summary>
		/// <param name="s"></param>
		/// <param name="args"></param>
		/// <returns></returns>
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
			return string.IsNullOrEmpty(s) ? useIfEmpty : s;
		}
		public static bool IsEmpty(this string s)
		{
			return string.IsNullOrEmpty(s);
		}

		public static string ICase(this string s)
		{
			return s == null ? null : s.ToUpperInvariant();
		}
		/// <summary>
		/// Splits at the first match only and drops the separator; when nothing is found, left is
		/// the whole string, right is empty, and the result is false.
		/// </summary>
		public static bool Divide(this string s, char[] findAny, out string left, out string right)
		{
			int i = s.IndexOfAny(findAny);
			if (i == -1)
			{
				left = s;
				right = string.Empty;
			}
			else
			{
				left = s.Substring(0, i);
				right = s.Substring(i + 1, s.Length - i - 1);
			}
			return i != -1;
		}
		public static bool Divide(this string s, char find, out string left, out string right)
		{
			int i = s.IndexOf(find);
			if (i == -1)
			{
				left = s;
				right = string.Empty;
			}
			else
			{
				left = s.Substring(0, i);
				right = s.Substring(i + 1, s.Length - i - 1);
			}
			return i != -1;
		}
		public static bool Divide(this string s, string find, out string left, out string right)
		{
			int i = s.IndexOf(find);
			if (i == -1)
			{
				left = s;
				right = string.Empty;
			}
			else
			{
				left = s.Substring(0, i);
				// The string overload skips the whole separator length: "key==v".Divide("==")
				// gives "key" and "v".
				right = s.Substring(i + find.Length, s.Length - i - find.Length);
			}
			return i != -1;
		}
		public static int IndexOfAny(this string input, params string[] find)
		{
			int length;
			return IndexOfAny(input, find, 0, out length, StringComparison.CurrentCultureIgnoreCase);
		}
		/// <summary>
		/// Returns the earliest index among all strings; on a tie the first string in find wins,
		/// since only a strictly smaller index replaces it. length gets the matched string's
		/// length.
		/// </summary>
		public static int IndexOfAny(this string input, string[] find, int start, out int length, StringComparison comparison)
		{
			// To search more than one string for the first position
			int first = input.Length;
			length = 0;
			foreach (var s in find)
			{
				int index = input.IndexOf(s, start, comparison);
				if (index != -1 && index < first)
				{
					first = index;
					length = s.Length;
				}
			}
			if (first == input.Length)
				return -1;
			return first;
		}

		/// <summary>
		/// Returns the text pieces and, separately, the delimiters between them, in order. A
		/// trailing delimiter adds no empty final piece, so pieces can equal the delimiter count.
		/// </summary>
		public static string[] SplitPreserve(this string input, string[] delimList, out string[] foundDelims)
		{
			var delims = new List<string>();
			var pieces = new List<string>();

			// Just loop forward getting the first delimeter in the string
			int start = 0;
			// An empty delimiter in delimList would give len 0 and never advance start, so
			// delimiters must be non-empty.
			while (start < input.Length)
			{
				int index, len;
				index = input.IndexOfAny(delimList, start, out len, StringComparison.CurrentCultureIgnoreCase);
				if (index == -1)
					break;

				delims.Add(input.Substring(index, len));
				pieces.Add(input.Substring(start, index - start));

				// Continue after the found delimiter (len chars)
				start = index + len;
			}
			if (start < input.Length)
				pieces.Add(input.Substring(start));

			foundDelims = delims.ToArray();
			return pieces.ToArray();
		}
		public static string[] SplitPreserve(this string input, params string[] delimList)
		{
			string[] found;
			return input.SplitPreserve(delimList, out found);
		}

		public static string DeQuote(this string s)
		{
			// Length > 1 stops a lone quote character from counting as both opening and closing
			// quote.
			if (s.Length > 1 && s.StartsWith(("\"")) && s.EndsWith(("\"")))
				return s.Substring(1, s.Length - 2);
			return s;
		}
		public static string DeQuote(this string s, bool inPairs, params char[] chars)
		{
			if (inPairs)
			{
				if (chars.Length % 2 != 0)
					throw new ArgumentException("The pointList array must have an even number of characters when they are passed in pairs.");
				// chars are read as (open, close) pairs, e.g. '(' ')' '[' ']'; the first pair that
				// wraps s is removed.
				for (int i = 0; i < chars.Length; i += 2)
				{
					if (s.Length > 1 && s.StartsWith(chars[i].ToString()) && s.EndsWith(chars[i + 1].ToString()))
						return s.Substring(1, s.Length - 2);
				}
			}
			else
			{
				foreach (char c in chars)
				{
					if (s.Length > 1 && s.StartsWith(c.ToString()) && s.EndsWith(c.ToString()))
						return s.Substring(1, s.Length - 2);
				}
			}
			return s;
		}

		public static string[] SplitLines(this string s)
		{
			return SplitLines(s, false);
		}
		public static string[] SplitLines(this string s, bool removeBlankLines)
		{
			var lines = new List<string>();
			var r = new StringReader(s);
			string line;
			// StringReader accepts "\r\n", "\r" and "\n", and a trailing line break adds no empty
			// final line.
			while ((line = r.ReadLine()) != null)
				if (!removeBlankLines || line.Length > 0)
					lines.Add(line);

			return lines.ToArray();
		}
		public static string[] Split(this string s, string separator)
		{
			return s.Split(new string[] { separator }, StringSplitOptions.None);
		}
		public static string[] Split(this string s, string separator, StringSplitOptions options)
		{
			return s.Split(new string[] { separator }, options);
		}
		public static string[] Split(this string s, char separator, StringSplitOptions options)
		{
			return s.Split(new char[] { separator }, options);
		}

		public static bool Contains(this string subject, string find, StringComparison comparison)
		{
			return subject.IndexOf(find, comparison) != -1;
		}
	}

	static class ExceptionExtensions
	{
		/// <summary>
		/// Find the actual error message from the bottom of the stack.  Useful if you need to know the
		/// exception that was thrown at the bottom of the stack because many Invoke classes wrap these exceptions.
		/// <param name="messageIfNull">Default message if there is no exception.</param>
		/// </summary>
		public static string GetInnerMostMessage(this Exception ex, string messageIfNull = "")
		{
			if (ex == null)
				return messageIfNull;
			// Walks to the deepest InnerException, the one first thrown before any wrapping.
			while (ex.InnerException != null)
				ex = ex.InnerException;
			return ex.Message;
		}

		public static string GetMessageSafe(this Exception ex, string messageIfNull)
		{
			return ex == null ? messageIfNull : ex.Message;
		}

		public static string GetMessageSafe(this Exception ex)
		{
			return GetMessageSafe(ex, string.Empty);
		}

		public static List<string> HierarchyList(this Exception ex, bool includeTypeName)
		{
			List<string> exceptions = new List<string>();
			// Assumes ex is not null; the first item is the outermost exception, followed by each
			// inner one.
			do
			{
				if (includeTypeName)
					exceptions.Add(ex.GetType().Name + ": " + ex.Message);
				else
					exceptions.Add(ex.Message);
				ex = ex.InnerException;
			}
			while (ex != null);
			return exceptions;
		}

		public static string FullHierarchy(this Exception ex)
		{
			return ex.FullHierarchy(false, true, true, true);
		}

		public static string FullHierarchy(this Exception ex, bool traceOnlyForParentException, bool includeTypes, bool includeMessages, bool includeStack)
		{
			// This appends the message and data of all inner exceptions too.
			System.Text.StringBuilder sb = new StringBuilder();
			if (ex == null)
				return string.Empty;

			// With traceOnlyForParentException the outermost exception shows only its stack trace,
			// while inner exceptions still get types and messages.
			AddHierarchy(ex, sb, includeTypes && !traceOnlyForParentException, includeMessages && !traceOnlyForParentException, includeStack);
			ex = ex.InnerException;
			while (ex != null)
			{
				// The line break before "Inner " follows the parent's AppendLine output, so each
				// inner entry starts on its own line.
				sb.Append("\r\nInner ");
				AddHierarchy(ex, sb, includeTypes, includeMessages, includeStack);
				ex = ex.InnerException;
			}
			return sb.ToString();
		}

		private static void AddHierarchy(Exception ex, StringBuilder sb, bool includeTypes, bool includeMessages, bool includeStack)
		{
			if (includeTypes)
				sb.Append(ex.GetType().Name + ": ");
			if (includeMessages)
				sb.AppendLine(ex.Message);
			if (includeStack)
				sb.AppendLine(ex.StackTrace);
		}

		public static string StackTraceHierarchy(this Exception ex)
		{
			return ex.FullHierarchy(true, true, false, true);
		}

		public static string Hierarchy(this Exception ex, bool includeTypeName, string joinStr)
		{
			List<string> exceptions = new List<string>();
			do
			{
				if (includeTypeName)
					exceptions.Add(ex.GetType().Name + ": " + ex.Message);
				else
					exceptions.Add(ex.Message);
				ex = ex.InnerException;
			}
			while (ex != null);
			return string.Join(joinStr, exceptions.ToArray());
		}
	}
}
