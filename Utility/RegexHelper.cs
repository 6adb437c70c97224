using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Utility
{
    public static class RegexHelper
    {
        /// <summary>
        /// Format template: {0} start char, {1} end char, {2} capture name. DEPTH is a balancing
        /// group; pushes on start, pops on end, and (?(DEPTH)(?!)) fails if opens remain.
        /// </summary>
        private const string NESTED_PARENS = @"
				\{0}			#match the start-char
					(?<{2}>						#begin named capture
						(?>						#use atomic group for each inner expression
							  \{0}(?<DEPTH>)	#Find start char and increase depth
							| ""[^""]*""		#skip over any quoted strings (whether or not they contain start/end chars.)
							| [^{1}{0}""]+		#skip over any chars other than start, end or quote
							| ""				#skip over any UNMATCHED quote chars.
							| \{1}(?<-DEPTH>)   #Find end char and decrease depth
						)*						#Find 0 or more matches of the inner-expression
					)							#end of named capture
				(?(DEPTH)(?!))					#if we reach the end and still have 'depth', then fail.
				\{1}							#match the end-char
			";

        public static string DebugReplace(this Regex rex, string input, MatchEvaluator evaluator)
        {
            MatchCollection matches = rex.Matches(input);
            if (matches.Count == 0) return input;
            StringBuilder sb = new StringBuilder();
            int lastIndex = 0;
            foreach (Match m in matches)
            {
                // Copies the text between the previous match and this one, then the evaluator's
                // output, the same result as Regex.Replace with each call easy to step through.
                sb.Append(input, lastIndex, m.Index - lastIndex);
                string replacement = evaluator.Invoke(m);
                sb.Append(replacement);
                lastIndex = m.Index + m.Length;
            }
            if (lastIndex < input.Length)
                sb.Append(input, lastIndex, input.Length - lastIndex);
            return sb.ToString();
        }

        public static string DebugReplace(string input, string pattern, MatchEvaluator evaluator, RegexOptions options)
        {
            Regex rex = new Regex(pattern, options);
            MatchCollection matches = rex.Matches(input);
            if (matches.Count == 0) return input;
            StringBuilder sb = new StringBuilder();
            int lastIndex = 0;
            foreach (Match m in matches)
            {
                sb.Append(input, lastIndex, m.Index - lastIndex);
                string replacement = evaluator.Invoke(m);
                sb.Append(replacement);
                lastIndex = m.Index + m.Length;
            }
            if (lastIndex < input.Length)
                sb.Append(input, lastIndex, input.Length - lastIndex);
            return sb.ToString();
        }

        /// <summary>
        /// Gets a list of all of the group names only for the specified Regex instance. The 
        /// group names are returned in the same order as they appear in the evaluated string. 
        /// Only named matches are supplied in the return value, unnamed group names are left out.
        /// </summary>
        public static IList<string> GetNamedGroupsOnly(this Regex r)
        {
            string[] names = r.GetGroupNames();
            List<string> namedOnly = new List<string>(names.Length);
            for (int i = 0; i < names.Length; i++)
            {
                // Unnamed groups are reported by their number as text, so a name equal to its own
                // index is treated as unnamed.
                if (names[i] != i.ToString())
                    namedOnly.Add(names[i]);
            }
            return namedOnly;
        }
        /// <summary>
        /// Gets a list of all of the groups only for the specified Regex instance and matching 
        /// Match instance. The  groups are returned in the same order as they appear in the 
        /// evaluated string. Only named matches are supplied in the return value, unnamed 
        /// groups are left out.
        /// </summary>
        public static IList<Group> GetNamedGroupsOnly(this Regex r, Match m)
        {
            string[] names = r.GetGroupNames();
            List<Group> namedOnly = new List<Group>(names.Length);
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] != i.ToString())
                    namedOnly.Add(m.Groups[i]);
            }
            return namedOnly;
        }

        private static string _VarNamePrefix = "$";
        private static Regex _VarRegex = null;
        /// <summary>
        /// Get or set the value for the string prefixing variable names. 
        /// Defaults to '$'.
        /// </summary>
        public static string VarNamePrefix
        {
            get { return _VarNamePrefix; }
            // Clears the cached expression so the next ReplaceVars rebuilds it with the new
            // prefix.
            set { _VarNamePrefix = value; _VarRegex = null; }
        }
        /// <summary>
        /// Replaces variable names embedded in a string with the their values.
        /// </summary>
        /// <param name="input">The string within which to replace variables.</param>
        public static string ReplaceVars<TVal>(this string input, IDictionary<string, TVal> vars)
        {
            if (_VarRegex == null)
            {
                string escapedPrefix = Regex.Escape(_VarNamePrefix);
                // Both $name and ${name} are matched; the braces are left literal because a { not
                // followed by digits is not a quantifier.
                string regex = @"{prefix}(?<varname>\w+)|{prefix}{(?<varname>\w+)}".Replace("{prefix}", escapedPrefix);
                _VarRegex = new Regex(regex);
            }
            return _VarRegex.Replace(input, CreateEvaluator(vars));
        }

        // Creates a closure around the specified dictionary, since the MatchEvalutor delegate has a fixed signature.
        private static MatchEvaluator CreateEvaluator<TVal>(IDictionary<string, TVal> vars)
        {
            return delegate(Match m)
            {
                string name = m.Groups["varname"].Value;
                // Unknown or empty names are left in place as the original text rather than
                // removed.
                if (name.IsEmpty() || !vars.ContainsKey(name))
                    return m.Value;
                return vars[name].ToString();
            };
        }

        public static string sRexNested = null;

        /// <summary>
        /// Gets an expression that can be utilized in a Regex constructor that will scan 
        /// an arbitrary length of text, until the matching endChar is found. If nested 
        /// instances of 'startChar' exist, then the effect will be to scan until the number 
        /// of 'endChar's matches the number of 'startChar's. The extended 'capturename' is 
        /// passed through to the expression as the capture name.
        /// 
        /// WARNING: The startChar and endChar must not be equal (ie, do not use this to 
        /// scan to the closing character in a quoted string), as the regular expression 
        /// construct makes use of a named group with the same name as the capture name. 
        /// Thus, a startChar and an endChar must exist; and furthermore they must create 
        /// a string of more than zero characters, otherwise an exception will be thrown.
        /// </summary>
        public static string GetNestedExpr(char startChar, char endChar, string captureName)
        {
            if (sRexNested == null)
                sRexNested = RemoveFreeWhiteSpace(NESTED_PARENS);
            return sRexNested.Fmt(startChar, endChar, captureName);
        }

        private static Regex _rexRemoveFreeSpace= null;
        private static Regex _rexProtectSpace = null;
        /// <summary>
        /// Returns the provided Regular Expression with all free-spacing removed.
        /// </summary>
        /// <param name="expr">The regular expression who's free-spacing is to be removed.</param>
        /// <returns>The provided regular expression without any free-space characters.</returns>
        /// <remarks>
        /// The following summarizes the substitutions made by this method:
        /// 
        /// '^\s+'                                          Removes any white space at start of string.
        /// '\s+$'                                          Removes any white space at end of string.
        /// '(?&lt;!\\)[ \n\r\t]'                           Removes any white space not escaped by a 
        ///                                                 backslash (eg '\' + ' ').
        /// '\s*\#.*$'                                      Removes any comments from end of lines.
        /// </remarks>
        public static string RemoveFreeWhiteSpace(string expr)
        {
            if (_rexProtectSpace == null)
                _rexProtectSpace = new Regex(
                    @"(\[[^ \]]*)\s+([^]]*\])",
                    RegexOptions.Multiline);
            // Whitespace inside a character class is first turned into an escaped space, so the
            // next pass does not delete it.
            expr = _rexProtectSpace.Replace(expr, @"$1\ $2");

            if (_rexRemoveFreeSpace == null)
                _rexRemoveFreeSpace = new Regex(
                    @"^\s+|\s+$|\s*\#.*$|[\r\n\t]|(?<!\\)\s",
                    RegexOptions.Multiline);
            return _rexRemoveFreeSpace.Replace(expr, string.Empty);
        }

    }
}
