using System;
using System.Collections.Generic;


namespace Utility
{
	/// <summary>
	/// Splits a string into arguments on delimiter chars, while keeping quoted runs (which may be
	/// nested) whole.
	/// </summary>
	public class StringParser
	{
		// Quote chars need to be in pairs. Default is World-standard "Quotes" for relative ""Beginning and end""
		// that look right at least in the European fonts I found. Also included [] for pathnames most often, 
		// <> for .NET nested type parameters.
		// There must be an even matching number of quoter chars or an exception will result.
		// These chars when encountered, mean all delimiter chars will be ignored through the the close char.
		const string DEFAULT_QUOTE = "\"\"[]<>";
		// Space, tab, carriage-return and newline are default delimiter characters. Can pass your own set.
		const string DEFAULT_DELIM = " \t\r\n\f";
		/// <summary>
		/// Matches the value Array.IndexOf returns when nothing is found.
		/// </summary>
		const int NOT_FOUND = -1;

		public static char[] DefaultQuoteChars { get { return defaultQuote; } }
		public static char[] DefaultDelimChars { get { return defaultDelim; } }
		static char[] defaultQuote = DEFAULT_QUOTE.ToCharArray();
		static char[] defaultDelim = DEFAULT_DELIM.ToCharArray();

		[Flags]
		public enum SplitArgsOptions
		{
			None = 0,
			Default = None,
			/// <summary>
			/// With no flags set, text before an opening quote is split off as its own argument,
			/// e.g. "hello&lt;there&gt;" gives "hello" and "there". This option is never read by
			/// SplitArgs.
			/// </summary>
			NoImpliedDelimAtQuote = 1,
			/// <summary>
			/// Keeps the opening and closing quote chars in the returned argument.
			/// </summary>
			KeepQuoteChars = 2,
		}

		// Internal class to hold the test set between passings
		private class TestList
		{
			public List<KeyValuePair<string, string[]>> list = new List<KeyValuePair<string, string[]>>();
			/// <summary>
			/// Expected pieces are joined with '|'. A null result means no pieces at all, while ""
			/// means one empty piece.
			/// </summary>
			public void Add( string test, string result )
			{
				string[] n;
				if( result == null )
					n = new string[ 0 ];
				else
					n = result.Split( new char[] { '|' } );
				list.Add( new KeyValuePair<string, string[]>( test, n ) );
			}
		}
		// A bunch of tests to try to break things. Also instructions on how it should work. 
		public static void TestSplitArgs()
		{
			TestList t = new TestList();

			// These first ones ignore all kinds of quote chars. If there's a delimiter it'll split regardless.
			t.Add( "hello###there", "hello|there" );				// Test skipping multiple delimiters
			t.Add( "hello#there###", "hello|there" );				// Test multiple delimiters at the end
			t.Add( "###hello#there###", "hello|there" );			// Test multiple delimiters at both ends
			t.Add( "hello#there#", "hello|there" );					// Test one delimiter at the end
			t.Add( "#hello#there#", "hello|there" );				// Test one delimiter at both ends
			t.Add( "<hello#there>###you", "hello#there|you" );		// Test other quote-char handling after a delimiter
			t.Add( "<hello#there><you#nerd>", "hello#there|you#nerd" ); // Test multiple quote-char handling

			// These are ignoring the delimiters when chars are located between the <quotes>
			t.Add( "hello<there>you<nerd>", "hello|there|you|nerd" );	// Back-to-back quote handling
			t.Add( "I#think#2<3", "I|think|2<3" );					// Quote-char handling at end of line
			t.Add( "I#think>#2<3", "I|think>|2<3" );				// Quote int to end of string
			t.Add( "I#think>#banana<", "I|think>|banana<" );		// Two incomplete quote chars at end of line
			t.Add( "<I#like#bananas", "<I|like|bananas" );			// Quote-char in first item
			t.Add( "<I#like#<2 or 3 bananas>", "<I|like|2 or 3 bananas" ); // Quote Test
			t.Add( "I#think#2#<#3", "I|think|2|<|3" );				// Ignore delim right after quote-char
			t.Add( "Hi#<there<you>silly>", "Hi|there<you>silly" ); // Nested <> test
			t.Add( "Hi#<there#<you>#silly>", "Hi|there#<you>#silly" ); // Nested <> test delim handling
			t.Add( "Hi#<#there#<you>#silly#>##", "Hi|#there#<you>#silly#" ); // Nested <> test delim handling
			t.Add( "Hi#<there\"you\"silly>", "Hi|there\"you\"silly" );	// Non-typically nested quote char handling
			t.Add( "<Hi##there#you#silly>", "Hi##there#you#silly" );	// Test quote-chars before other quote-char handling

			// Test short strings (no delimiter & quote)
			t.Add( "H", "H" );
			// Empty input and delimiter-only input both give an empty array, never null.
			t.Add( "####", null );
			t.Add( "", null );
			t.Add( "<#>", "#" );
			t.Add( "<>", "" );

			string[] r;
			bool passed;
			int failedAt = 0;
			char[] delim = " #".ToCharArray();
			char[] quote = "\"\"<>".ToCharArray();

			List<KeyValuePair<string, string[]>> l = t.list;

			for( int i = 0; i < l.Count; i++ )
			{
				r = StringParser.SplitArgs( l[ i ].Key, quote, delim, SplitArgsOptions.None );
				failedAt = -1;
				passed = false;
				if( r.Length == l[ i ].Value.Length )
				{
					passed = true;
					for( int j = 0; j < r.Length; j++ )
					{
						if( r[ j ] != l[ i ].Value[ j ] )
						{
							passed = false;
							failedAt = j;
							break;
						}
					}
				}
				if( !passed )
				{
					Console.WriteLine( "Failed test #" + i.ToString() );
					Console.WriteLine( "String: " + l[ i ].Key );
					Console.WriteLine( "Result: " + r.Length );
					foreach( string s in r )
						Console.WriteLine( "[{0}]", s );
					Console.WriteLine( "Reference:" );
					foreach( string s in l[ i ].Value )
						Console.WriteLine( "[{0}]", s );
					if( failedAt == -1 )
						Console.WriteLine( "Unequal array lengths: Ref {0}, result {1}", l[ i ].Value.Length, r.Length );
					else
						Console.WriteLine( "Failed in element " + failedAt.ToString() );
					return;
				}
			}

			Console.WriteLine( "Passed all tests." );
		}

		public static string[] SplitArgs( string toParse )
		{
			return SplitArgs( toParse, defaultQuote, defaultDelim, SplitArgsOptions.None );
		}
		public static string[] SplitArgs( string toParse, string quoteChars, string delimChars )
		{
			return SplitArgs( toParse, quoteChars, delimChars, SplitArgsOptions.None );
		}
		public static string[] SplitArgs( string toParse, string quoteChars, string delimChars, SplitArgsOptions options )
		{
			return SplitArgs( toParse, quoteChars.ToCharArray(), delimChars.ToCharArray(), options );
		}

		/// <summary>
		/// Null quote or delimiter sets fall back to the defaults. Quote chars come in open/close
		/// pairs, so an odd count throws. A null toParse is not checked and fails on first use.
		/// </summary>
		public static string[] SplitArgs( string toParse, char[] quoteChars, char[] delimChars, SplitArgsOptions options )
		{
			bool bKeepQuoteChars = ( SplitArgsOptions.KeepQuoteChars == ( options & SplitArgsOptions.KeepQuoteChars ) );
			bool bNoImpliedDelimAtQuote = ( SplitArgsOptions.NoImpliedDelimAtQuote == ( options & SplitArgsOptions.NoImpliedDelimAtQuote ) );

			List<string> list = new List<string>();	// the results

			// Variables to hold state
			int cur = NOT_FOUND, strt = NOT_FOUND, siz = NOT_FOUND, e = NOT_FOUND, i;				// indexes
			int levelQuote = 0;
			char closeQuote = '\0';
			char openQuote = '\0';
			if( quoteChars == null )
				quoteChars = defaultQuote;
			if( delimChars == null )
				delimChars = defaultDelim;
			// Make sure the quote chars are balanced when you pass ones of your own.
			if( 1 == ( quoteChars.Length & 1 ) )
				throw new System.ArgumentException( "Quote-chars must have an even number of characters. Both start and end chars are required." );

			while( true )
			{
				// skip delimiters to find the start of the next argument
				e = NOT_FOUND;
				// e stays NOT_FOUND when only delimiters remain, which ends the parse.
				while( ++cur < toParse.Length )
				{
					if( NOT_FOUND == Array.IndexOf( delimChars, toParse[ cur ] ) )
					{
						e = cur;
						break;
					}
				}
				if( e == NOT_FOUND )
					return list.ToArray();	// array of string

				while( true )
				{
					char toParseCur = toParse[ cur ];
					if( ( strt == NOT_FOUND ) && ( NOT_FOUND != ( i = Array.IndexOf( delimChars, toParseCur ) ) ) )
					{	// delimiter outside of quotes ends the argument
						siz = cur - e;
						break;
					}
					if( strt == NOT_FOUND )
					{
						// Pairs are tested from last to first. This only matters if the same char
						// opens two different pairs.
						for( i = quoteChars.Length - 2; i >= 0; i -= 2 )
						{
							if( quoteChars[ i ] == toParseCur )
							{	// new quote char
								strt = cur; levelQuote = 1;
								openQuote = quoteChars[ i ];
								closeQuote = quoteChars[ i + 1 ];
								break;
							}
						}
					}
					else if( ( toParseCur == openQuote ) && ( openQuote != closeQuote ) )
						levelQuote++;	// nested quote
					else if( ( toParseCur == closeQuote ) && ( --levelQuote == 0 ) )
					{
						// Text right before the open quote becomes its own argument. The quoted
						// text then becomes the next one, e.g. "hello<there>" gives "hello" and
						// "there".
						if( e != strt )
							list.Add( toParse.Substring( e, strt - e ) );	// before last quote
						if( bKeepQuoteChars )
						{
							e = strt;				// keeping quotes start first quote char
							siz = cur - e + 1;
						}
						else
						{
							e = strt + 1;			// skipping quotes start at first char after quote
							siz = cur - e;
						}
						strt = NOT_FOUND;
						break;
					}

					if( ++cur == toParse.Length )
					{
						// An unclosed quote is treated as an ordinary char and the scan goes on
						// from just after it, so "<I#like#bananas" gives "<I", "like", "bananas".
						if( strt != NOT_FOUND )
						{	// unclosed quote: treat it as an ordinary char and continue right after it
							cur = strt + 1;
							strt = NOT_FOUND;
						}
						if( cur == toParse.Length )
						{
							list.Add( toParse.Substring( e, toParse.Length - e ) );	// last element
							return list.ToArray();	// array of string
						}
					}
				}

				// Reached from a delimiter or a closing quote. For "<>" siz is 0, so one empty
				// string is added.
				list.Add( toParse.Substring( e, siz ) );
				siz = NOT_FOUND;	// reset
			}
		}
	}
}
