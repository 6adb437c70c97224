using System;
using System.Collections.Generic;
using System.Linq;

namespace Utility
{
    /// <summary>
    /// An argument parser for command lines. Parses argument lists into flag-value 
    /// pairs. A flag is any argument beginning with a parser-defined 'flag start' 
    /// character (FlagStart, or '/' be default). Flags may be separated from values 
    /// with the specified flag-value separator (default is '='), or a space. All other 
    /// characters in the command line are grouped with the preceding flag without any 
    /// separator or whitespace required. Flags do not require a value. Values without 
    /// a preceding flag and multiple arguments with the same flag are allowed. 
    /// Comparison operations can be defined to be case insensitive by default.
    /// </summary>
    public class CommandLineParser
    {
        /// <summary>
        /// Represents a command line argument as a flag-value pair.
        /// </summary>
        public class Argument
        {
            /// <summary>
            /// The flag portion of the command line argument.
            /// </summary>
            public string Flag
            {
                get { return flag; }
                set { flag = value; }
            }

            /// <summary>
            /// The value portion of the command line argument.
            /// </summary>
            public string Value
            {
                get { return value; }
                set { this.value = value; }
            }

            private string flag = string.Empty;
            private string value = string.Empty;

            /// <summary>
            /// Initializes a new instance of the Argument class with the specified 
            /// flag and value.
            /// </summary>
            public Argument(string flag, string value)
            {
                this.flag = flag;
                this.value = value;
            }
        }

        /// <summary>
        /// Represents a list of command line arguments.
        /// </summary>
        public class ArgList : List<Argument>
        {
            #region constructors

            public ArgList(IEnumerable<Argument> collection) : base(collection) { }
            public ArgList(int capacity) : base(capacity) { }
            public ArgList() : base() { }

            #endregion

            /// <summary>
            /// Simplifies creation and addition of an Argument instance by asking for 
            /// the flag and value strings.
            /// </summary>
            public void Add(string flag, string value)
            {
                base.Add(new Argument(flag, value));
            }

            /// <summary>
            /// Linear scan; true on the first flag that compares equal, honoring ignoreCase.
            /// </summary>
            public bool ContainsFlag(string flagName, bool ignoreCase)
            {
                foreach (Argument arg in this)
                    if (0 == string.Compare(arg.Flag, flagName, ignoreCase))
                        return true;
                return false;
            }

            /// <summary>
            /// Ordinal, case-sensitive comparison through the string equality operator.
            /// </summary>
            public bool ContainsFlag(string flagName)
            {
                foreach (Argument arg in this)
                    if (arg.Flag == flagName)
                        return true;
                return false;
            }

            public bool ContainsValue(string value, bool ignoreCase)
            {
                foreach (Argument arg in this)
                    if (0 == string.Compare(arg.Value, value, ignoreCase))
                        return true;
                return false;
            }

            /// <summary>
            /// Checks the names in the order given and returns the index for the first name that is
            /// present, not the earliest position in the list.
            /// </summary>
            public int FindAny(string[] flagNames, bool ignoreCase)
            {
                int index;
                for (int i = 0; i < flagNames.Length; i++)
                {
                    index = Find(flagNames[i], ignoreCase);
                    if (-1 != index)
                        return index;
                }
                return -1;
            }

            /// <summary>
            /// Returns the index of the first match, so with duplicate flags only the earliest one
            /// is found; -1 when absent.
            /// </summary>
            public int Find(string flagName, bool ignoreCase)
            {
                for (int i = 0; i < this.Count; i++)
                    if (0 == string.Compare(this[i].Flag, flagName, ignoreCase))
                        return i;
                return -1;
            }

            public int Find(string flagName)
            {
                for (int i = 0; i < this.Count; i++)
                    if (this[i].Flag == flagName)
                        return i;
                return -1;
            }
        }


        #region constructors, members etc.

        public CommandLineParser() { }
        public CommandLineParser(string cmd)
        {
            this.cmd = cmd;
        }
        public CommandLineParser(string cmd, char flagStart, char flagSeparator)
        {
            this.cmd = cmd;
            chrStart = flagStart;
            chrSep = flagSeparator;
        }

        /// <summary>
        /// Gets or sets the string returned when a requested flag does not exist.
        /// </summary>
        public string NotFoundString
        {
            get { return sNotFound; }
            set { sNotFound = value; }
        }
        private string sNotFound = null;

        /// <summary>
        /// Gets or sets whether flag comparisons ignore case by default.
        /// </summary>
        public bool DefaultIgnoreCase
        {
            get { return bDefaultIgnoreCase; }
            set { bDefaultIgnoreCase = value; }
        }
        private bool bDefaultIgnoreCase;

        /// <summary>
        /// Gets or sets the character separating flag-value pairs in command lines.
        /// </summary>
        /// <remarks>Change triggers a reparse if Args have been accessed.</remarks>
        public char FlagSeparator
        {
            get { return chrSep; }
            // Changing the separator reparses only if arguments were already parsed; before that,
            // parsing waits until first access.
            set
            {
                chrSep = value;
                if (args != null)
                    ReParse();
            }
        }

        /// <summary>
        /// Gets or sets the character immediately before the flag that tells the 
        /// parser where a new argument begins. The default is '/'.
        /// </summary>
        /// <remarks>Change triggers a reparse if Args have been accessed.</remarks>
        public char FlagStart
        {
            get { return chrStart; }
            set
            {
                chrStart = value;
                if (args != null)
                    ReParse();
            }
        }
        private char chrSep = '=';
        private char chrStart = '/';

        /// <summary>
        /// Gets or sets the text of the command line being parsed.
        /// </summary>
        /// <remarks>Change triggers a reparse if Args have been accessed.</remarks>
        public string Command
        {
            get { return cmd; }
            set
            {
                cmd = value;
                if (args != null)
                    ReParse();
            }
        }
        private string cmd = "";

        /// <summary>
        /// Gets the number of parsed command line arguments.
        /// </summary>
        public int Count
        {
            get
            {
                // Parsing is lazy: the first member that needs arguments runs ReParse.
                if (args == null)
                    ReParse();
                return args.Count;
            }
        }

        /// <summary>
        /// Gets the file name portion of the specified command line.
        /// </summary>
        public static string GetFileName(string commandLine)
        {
            // Returns the leading quoted path without its quotes, or everything up to the first
            // space or tab.
            int startIndex = 0;
            int endIndex = 0;
            commandLine = commandLine.Trim();
            if (commandLine.StartsWith("\""))
            {
                startIndex = 1;
                endIndex = commandLine.IndexOf('"', 1);
            }
            else
            {
                endIndex = commandLine.IndexOfAny(" \t".ToCharArray());
            }
            // When no end marker is found, the length makes Substring run to the end of the
            // string in both the quoted and the unquoted case.
            if (endIndex == -1) endIndex = commandLine.Length;
            return commandLine.Substring(startIndex, endIndex - startIndex);
        }

        /// <summary>
        /// Gets the arguments following the file name in the specified command line.
        /// </summary>
        public static string GetArguments(string commandLine)
        {
            int position = 0;
            commandLine = commandLine.Trim();
            if (commandLine.StartsWith("\""))
                position = commandLine.IndexOf('"', 1);
            else
                position = commandLine.IndexOfAny(" \t".ToCharArray());
            if (position == -1)
                return string.Empty;
            else
                return commandLine.Substring(position + 1, commandLine.Length - position - 1);
        }

        /// <summary>
        /// Gets the value of the specified flag if it exists, otherwise 'NotFoundString'.
        /// </summary>
        public string this[string flagName]
        {
            get { return GetValue(flagName); }
        }

        /// <summary>
        /// Gets the argument with the specified index.
        /// </summary>
        public Argument this[int argIndex]
        {
            get
            {
                if (args == null)
                    ReParse();
                // Out-of-range indexes return null instead of throwing.
                if ((argIndex > -1) & (argIndex < args.Count))
                    return args[argIndex];
                return null;
            }
        }

        /// <summary>
        /// Gets the parsed command-line arguments.
        /// </summary>
        public ArgList Args
        {
            get
            {
                if (args == null)
                    ReParse();
                return args;
            }
        }
        private ArgList args = null;

        /// <summary>
        /// Gets the value of flag 'flagName' if such a flag-value pair exists in the 
        /// command line, otherwise 'NotFoundString'.
        /// </summary>
        public string GetValue(string flagName)
        {
            if (args == null)
                ReParse();
            int index = args.Find(flagName, bDefaultIgnoreCase);
            // A missing flag returns NotFoundString, which is null unless it has been set; a flag
            // present with no value returns an empty string.
            if (index == -1)
                return sNotFound;
            return args[index].Value;
        }

        /// <summary>
        /// Returns the matching flag text as it appears in the command line, which may differ in
        /// case from the requested name.
        /// </summary>
        public string FlagMatch(string[] flagNames, bool ignoreCase)
        {
            if (args == null)
                ReParse();
            int index = args.FindAny(flagNames, ignoreCase);
            if (-1 == index)
                return null;
            return args[index].Flag;
        }

        public string FlagMatchValue(string[] flagNames, bool ignoreCase)
        {
            if (args == null)
                ReParse();
            int index = args.FindAny(flagNames, ignoreCase);
            if (-1 == index)
                return null;
            return args[index].Value;
        }

        /// <summary>
        /// Determines whether all specified flags exist in the command line.
        /// </summary>
        public bool AllExist(params string[] flagNames)
        {
            if (args == null)
                ReParse();
            foreach (string flagName in flagNames)
                if (!args.ContainsFlag(flagName, bDefaultIgnoreCase))
                    return false;
            return true;
        }

        /// <summary>
        /// Determines whether any specified flag exists in the command line.
        /// </summary>
        public bool AnyExist(params string[] flagNames)
        {
            if (args == null)
                ReParse();
            foreach (string flagName in flagNames)
                if (args.ContainsFlag(flagName, bDefaultIgnoreCase))
                    return true;
            return false;
        }

        /// <summary>
        /// Determines whether the flag exists in the command line.
        /// </summary>
        public bool Exists(string flagName)
        {
            if (args == null)
                ReParse();
            return args.ContainsFlag(flagName, bDefaultIgnoreCase);
        }

        /// <summary>
        /// Parses the command line, storing the results in the Args property as flag-value pairs.
        /// </summary>
        private void ReParse()
        {
            int len;
            string[] argStrs;
            string param, key, value;
            int split;
            // Quote characters used as both the opening and the closing delimiter when splitting
            // the command line, so a quoted span with spaces stays one cell.
            char[] quoteChars = new char[2] { '"', '"' };
            char[] delimChars = new char[1] { ' ' };
            // Quote characters are kept in each cell so that a value like "a b" survives as one
            // piece; UnQuote strips them later, only when a value is stored.
            argStrs = StringParser.SplitArgs(cmd, quoteChars, delimChars, StringParser.SplitArgsOptions.KeepQuoteChars);
            len = argStrs.Length;
            // Every parse starts from a new list, so a reparse after Command, FlagStart or
            // FlagSeparator changes drops all earlier results.
            args = new ArgList();
            for (int i = 0; i < len; i++)
            {
                param = argStrs[i];
                // Both start empty for each cell, so a bare value is stored with an empty flag and
                // a bare flag is stored with an empty value.
                value = key = String.Empty;
                if (param.Length == 0)
                    continue;
                // Only the first character decides whether a cell is a flag; a value that happens
                // to begin with the flag-start character is read as a flag.
                if (param[0] == chrStart) /*it is a command*/
                {
                    // A flag cell ending in the separator, e.g. "/out=" followed by "file", takes
                    // the next cell as its value; if it is the last cell, the value stays empty.
                    if (param[param.Length - 1] == chrSep)
                    {
                        // Type '/CMD=' => This is a command with a value in the next
                        // cell. The key is the commnd without '='
                        key = param.Substring(1, param.Length - 2);
                        // Guard against reading past the last cell; "/out=" at the end gives flag
                        // "out" with an empty value.
                        if (i < argStrs.Length - 1)
                        {
                            // Read the value from the next cell.
                            value = UnQuote(argStrs[++i]);
                        }
                    }
                    else
                    {
                        // Check if the next cell is '='
                        if ((i + 1 < argStrs.Length) && argStrs[i + 1][0] == chrSep)
                        {
                            // Type '/CMD = VALUE' => This is a command with a value in the 
                            // next cell. The key is the command 
                            key = param.Substring(1);
                            // A separator cell of exactly one character means the value is two
                            // cells ahead ("/a = b"); otherwise the value follows the separator in
                            // the same cell ("/a =b").
                            if (argStrs[i + 1].Length == 1)
                            {
                                // Type '/CMD = VALUE'
                                if (i < argStrs.Length - 2)
                                {
                                    // Read the value from the next cell.
                                    value = UnQuote(argStrs[i += 2]);
                                }
                            }
                            else
                            {
                                // Type '/CMD =VALUE'
                                value = UnQuote(argStrs[++i].Substring(1));
                            }
                        }
                        else
                        {
                            // It is of form '/CMD=value' or '/CMD'
                            split = param.IndexOf(chrSep);
                            // Splits at the first separator only, so "/k=a=b" gives flag "k" and
                            // value "a=b".
                            if (-1 != split)
                            {
                                // It is of form '/CMD=value'
                                key = param.Substring(1, split - 1);
                                value = UnQuote(param.Substring(split + 1));
                            }
                            else
                            {
                                // It is of form '/CMD'
                                key = param.Substring(1);
                            }
                        }
                    }
                }
                else
                {
                    // Probably a value
                    value = UnQuote(param);
                }
                // Each cell, or group of cells consumed together, adds exactly one entry; repeated
                // flags are kept as separate entries in order.
                args.Add(key, value);
            }
        }

        public static string UnQuote(string s)
        {
            // Trims whitespace first, then every leading and trailing double quote, so "\"\"x\""
            // becomes "x"; inner quotes are left alone.
            return s.Trim().Trim(new char[] { '\"' });
        }

        #endregion
    }
    /// <summary>
    ///This exception is thrown by methods and procedures when attempting to decode 
    ///an invalid or corrupt data encoding, including text-only encodings.
    /// </summary>
    [global::System.Serializable]
    public class DecodingException : System.ApplicationException
    {

        public DecodingException()
        { }
        public DecodingException(string message)
            : base(message)
        { }
        public DecodingException(string message, System.Exception inner)
            : base(message, inner)
        { }
        protected DecodingException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }
}
