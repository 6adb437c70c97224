/*
 * Turns an expression string into a tree of Token objects. ExpressionParser.Parse lexes the text
 * with the regexes registered through AddLexer, trying them at the current position. It recurses
 * into function arguments and nested groups, and drops comments and whitespace. ComputeOrderedOps
 * then folds the flat token list by repeatedly attaching operands to the operator with the
 * smallest precedence value until one root remains, or hands a separated list to ReduceList.
 * Lexers must be added before Parse is called, since the parser holds no patterns of its own;
 * parse errors surface as ExpressionException.
 */
namespace WindowsTutorial
{
	using System;
	using Utility;

	/// <summary>
	/// A lexed element or, once operands are attached through Children, a subtree; leaf tokens keep
	/// Children null, which ComputeOrderedOps relies on to tell unreduced operators from reduced
	/// ones.
	/// </summary>
	public class Token
	{
		public override string ToString()
		{
			return ToString(false);
		}

		/// <summary>
		/// With fullTreeDisplay set, renders the whole subtree one token per line, indented one tab
		/// per depth level; otherwise gives a single line with the runtime type name, token type
		/// and value.
		/// </summary>
		public string ToString(bool fullTreeDisplay)
		{
			if (fullTreeDisplay)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				BuildDisplayString(0, sb);
				return sb.ToString();
			}
			else
				return "{2} {0} \"{1}\"".Fmt(this.Type, this.Value, base.ToString());
		}

		private void BuildDisplayString(int level, System.Text.StringBuilder sb)
		{
			sb.Append('\t', level);
			sb.AppendFormat("[{0}] \"{1}\"\r\n", Type, Value);
			if (this.Children != null)
			{
				foreach (Token t in Children)
					t.BuildDisplayString(level + 1, sb);
			}
		}

		public string Value = null;
		public TokenType Type = TokenType.Unknown;
		public System.Collections.Generic.IList<Token> Children = null;
		/// <summary>
		/// Offset into the original top-level string, not into the substring being parsed, because
		/// nested parses add their relative start; -1 means the lexer has not set it.
		/// </summary>
		public int Start = -1;
		public int Length = -1;
	}

	public class OperatorToken : WindowsTutorial.Token
	{
		public OperatorPrecedence Precedence;

		/// <summary>
		/// Copies the lexed fields and forces Type to Operator; Precedence keeps its default until
		/// ComputeOrderedOps picks this operator and records the level it was reduced at.
		/// </summary>
		public static OperatorToken FromToken(Token t)
		{
			return new OperatorToken()
			{
				Value = t.Value,
				Children = t.Children,
				Length = t.Length,
				Start = t.Start,
				Type = TokenType.Operator,
			};
		}
	}

	public class ExpressionParser
	{
		public const System.Text.RegularExpressions.RegexOptions REX_OPTS = System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace | System.Text.RegularExpressions.RegexOptions.IgnoreCase;

		public Token Parse(string expr) { return Parse(expr, 0); }

		/// <summary>
		/// relativeStartPos is where expr begins inside the top-level string, so positions from
		/// recursive calls still point into the original text; an empty expr yields an Empty token.
		/// </summary>
		private Token Parse(string expr, int relativeStartPos)
		{
			var tokens = new System.Collections.Generic.List<Token>();
			int pos = 0;
			while (pos < expr.Length)
			{
				int tokenLength;
				var token = GetNextToken(expr, pos, relativeStartPos, out tokenLength);
				pos += tokenLength;
				// Comments and whitespace come back as null but still advance pos by their matched
				// length.
				if (token != null)
					tokens.Add(token);
			}
			return ComputeOrderedOps(tokens);
		}

		private Token GetNextToken(string expr, int startPos, int relStart, out int length)
		{
			// Each regex is tried in the dictionary's enumeration order and the first match wins,
			// so a shorter pattern tried ahead of a longer one can take its input.
			foreach (var kvp in _lexerRexs)
			{
				var rex = kvp.Key;
				// AddLexer anchors every pattern with ^, and this overload treats startPos as the
				// start of input, so a match can only begin exactly at the current position.
				var m = rex.Match(expr, startPos, expr.Length - startPos);
				if (m.Success)
				{
					length = m.Length;
					var token = new Token
					{
						Type = kvp.Value,
						Value = m.Value,
						Start = m.Index + relStart,
						Length = m.Length
					};

					switch (token.Type)
					{
						case TokenType.String:
							token.Value = m.Groups["str"].Value;
							return token;
						case TokenType.LiteralString:
							token.Value = m.Groups["str"].Value;
							return token;
						case TokenType.Function:
							{
								var argsGroup = m.Groups["args"];
								token.Value = m.Groups["func"].Value;
								// Arguments are parsed recursively with their own offset: a List
								// result supplies one child per argument, an Empty result means no
								// arguments, and anything else is a single argument.
								var tree = Parse(argsGroup.Value, argsGroup.Index + relStart);
								// Empty args 
								if (tree.Type == TokenType.Empty)
									token.Children = new Token[] { };
								else if (tree.Type == TokenType.List)
									// A list was parsed as top node, children are the list of "args"
									token.Children = tree.Children;
								else
									// A function with 1 parameter
									token.Children = new Token[] { tree };
								return token;
							}
						case TokenType.Nested:
							{
								// A parenthesized group leaves no token of its own; its parsed
								// subtree takes its place in the outer list.
								return Parse(m.Groups["args"].Value, m.Groups["args"].Index + relStart);
							}
						case TokenType.Comment:
						case TokenType.Whitespace:
							return null;
						case TokenType.Operator:
							// Sadly, the order matters in the lexer REXs. The single-char operator must come last 
							// or the single character will match instead of the multi-character operator that we want.
							token = OperatorToken.FromToken(token);
							return token;
						case TokenType.Number:
						case TokenType.Variable:
						case TokenType.Assignment:
						case TokenType.Word:
						case TokenType.List:
							return token;
						case TokenType.Mismatched:
							throw new ExpressionException("Unmatched \"{0}\" in expression \"{1}\"".Fmt(token.Value[0], token.Value));
						default:
							System.Diagnostics.Debugger.Break();
							throw new ExpressionException("Unknown token type: " + token.Type);
					}
				}
			}
			// It should never get here since we ignore even the "Invalid" tokens in the group.
			// But, just in case our lexer rexs are off, this will catch if GetNextToken got out of sync.
			System.Diagnostics.Debugger.Break(); throw new ExpressionException("No regex matched expression: " + expr);
		}

		// This routine should find the "first" operators to perform by simply comparing each value<->operator<->value set, following a standard 
		// of operator precedence.  
		// For the expression "A * B + C / D - E" it will group in this order:  ((A * B) + (C / D)) - E
		private Token ComputeOrderedOps(System.Collections.Generic.IList<Token> list)
		{
			Token listSep = null;
			while (list.Count > 1)
			{
				int opIndex = -1;
				// Starts above every real level so the first operator found replaces it; smaller
				// precedence values are reduced first.
				var opPrec = (OperatorPrecedence)int.MaxValue;
				int opSize = 2;
				for (int i = 0; i < list.Count; i++)
				{
					Token t = list[i];
					var prevOp = i == 0 ? new Token() { Type = TokenType.Empty } : list[i - 1];
					// True when the token before has no operands and is the start, an unreduced
					// operator or a separator, which makes + or - unary and ++ or -- prefix; in
					// "-A" the minus sits at index 0, so it becomes unary.
					bool noChildren = prevOp.Children == null && (prevOp.Type == TokenType.Empty || prevOp.Type == TokenType.Operator || prevOp.Type == TokenType.List);
					if (t.Type == TokenType.List)
					{
						listSep = t;
					}
					else if (t.Type == TokenType.Operator && t.Children == null)
					{
						int tmpOpSize = 2;
						OperatorPrecedence tmpOpPrec;
						switch (t.Value)
						{
							case ".":
							case "->":
								tmpOpPrec = OperatorPrecedence.Primary;
								break;
							case "#":
								tmpOpPrec = OperatorPrecedence.Primary;
								break;
							case "++": case "--":
								// Prefix forms get Unary and take the operand to their right;
								// postfix forms get Primary with size 1 and take the operand to
								// their left.
								tmpOpPrec = noChildren ? OperatorPrecedence.Unary : OperatorPrecedence.Primary;
								tmpOpSize = 1;
								break;
							case "!":
								tmpOpPrec = OperatorPrecedence.Unary;
								break;
							case "+":
							case "-":
								tmpOpPrec = noChildren ? OperatorPrecedence.Unary : OperatorPrecedence.Additive;
								break;
							case "*":
							case "/":
							case "%":
								tmpOpPrec = OperatorPrecedence.Multiplicative;
								break;
							case "<":
							case ">":
							case "<=":
							case ">=":
								tmpOpPrec = OperatorPrecedence.Relational;
								break;
							case "=":
							case "==":
							case "!=":
								tmpOpPrec = OperatorPrecedence.Equality;
								break;
							case "&":
								tmpOpPrec = OperatorPrecedence.LogicalAnd;
								break;
							case "^":
								tmpOpPrec = OperatorPrecedence.LogicalXor;
								break;
							case "|":
								tmpOpPrec = OperatorPrecedence.LogicalOr;
								break;
							case "&&":
								tmpOpPrec = OperatorPrecedence.ConditionalAnd;
								break;
							case "||":
								tmpOpPrec = OperatorPrecedence.ConditionalOr;
								break;
							case ":=": case "*=": case "/=": case "%=": case "+=":
							case "-=": case "<<=": case ">>=": case "&=": case "^=": case "|=":
								tmpOpPrec = OperatorPrecedence.Assignment;
								break;
							default:
								throw new ExpressionException("Invalid operator in expression: " + t.Value);
						}
						// Strict less-than keeps the leftmost of equal operators, so "A - B - C"
						// first builds -(A, B); the next pass sees that node as a left operand
						// with children, reads the second - as Additive, and yields -(-(A, B), C).
						if (tmpOpPrec < opPrec)
						{
							opPrec = tmpOpPrec;
							opIndex = i;
							if (opPrec == OperatorPrecedence.Unary)
								opSize = 1;
							else
								opSize = tmpOpSize;
						}
					}
				}
				// No unreduced operator is left but several items are, so they must be separated
				// entries; otherwise the input has adjacent values with nothing joining them.
				if (opIndex == -1)
				{
					if (listSep != null)
						return ReduceList(listSep, list);

					throw new ExpressionException("Missing operator (or other expression error).");
				}
				bool consumeLeftTree = false, consumeRightTree = false;

				// Binary Primary operators such as "." take both neighbours, postfix ++ and --
				// only the left one, unary operators only the right one, and every other level
				// both.
				if (opPrec == OperatorPrecedence.Primary)
				{
					consumeLeftTree = true;
					if (opSize == 2)
						consumeRightTree = true;
				}
				else if (opPrec == OperatorPrecedence.Unary)
					consumeRightTree = true;
				else
					consumeRightTree = consumeLeftTree = true;

				var op = list[opIndex];
				var rtOp = list.Try(opIndex + 1);
				var lfOp = opIndex == 0 ? null : list.Try(opIndex - 1);
				(op as OperatorToken).Precedence = opPrec;
				op.Children = new System.Collections.Generic.List<Token>(2);
				if (consumeLeftTree)
				{
					if (lfOp == null)
						throw new ExpressionException("Missing value to the left of operator {0}".Fmt(op.Value));
					op.Children.Add(lfOp);
					// Removing the left operand shifts the operator and right operand down one
					// index, which is why the right operand is then removed by reference rather
					// than by position.
					list.RemoveAt(opIndex - 1);
				}
				if (consumeRightTree)
				{
					if (rtOp == null)
						throw new ExpressionException("Missing value to the right of operator {0}".Fmt(op.Value));
					op.Children.Add(rtOp);
					list.Remove(rtOp);
				}
			}
			// Only an empty token list reaches here with a count other than one, giving an Empty
			// token with an empty Value.
			if (list.Count == 1)
				return list[0];
			else
				return new Token() { Type = TokenType.Empty, Value = string.Empty };
		}

		/// <summary>
		/// Flattens the remaining items into one List token whose children are the entries between
		/// separators; its Value comes from the last separator seen in the final scan.
		/// </summary>
		private Token ReduceList(Token listSep, System.Collections.Generic.IList<Token> list)
		{
			var lastType = TokenType.Empty;
			// Tree of lists
			var listTree = new Token()
			{
				Type = TokenType.List,
				Children = new System.Collections.Generic.List<Token>(list.Count),
				Value = listSep.Value                     // Copy value in case more than one type of separator allowed
			};

			foreach (var e in list)
			{
				// Two separators in a row insert an Empty child, as in "a,,b", but a leading or
				// trailing separator adds nothing.
				if (e.Type == TokenType.List)
				{
					// Inject an empty item between adjacent separators: "a,,b"
					if (lastType == TokenType.List)
						listTree.Children.Add(new Token() { Type = TokenType.Empty });
					lastType = TokenType.List;
				}
				else if (e.Type == TokenType.Whitespace)
				{
					lastType = TokenType.Whitespace;
				}
				else
				{
					listTree.Children.Add(e);
					lastType = TokenType.Unknown;
				}
			}
			return listTree;
		}

		private System.Collections.Generic.Dictionary<System.Text.RegularExpressions.Regex, TokenType> _lexerRexs =
			new System.Collections.Generic.Dictionary<System.Text.RegularExpressions.Regex, TokenType>();

		private System.Collections.Generic.Dictionary<string, int> _opOrder = new System.Collections.Generic.Dictionary<string, int>();

		public ExpressionParser() { }

		public void ClearLexers() { _lexerRexs.Clear(); }
		public void AddLexer(TokenType type, string regex)
		{
			// Wrapping the pattern in a non-capturing group makes the ^ anchor apply to every
			// alternative in it, not just the first.
			string fullRex = "^(?:" + regex + ")";
			_lexerRexs.Add(new System.Text.RegularExpressions.Regex(fullRex, System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace | System.Text.RegularExpressions.RegexOptions.IgnoreCase), type);
		}
	}

	/// <summary>
	/// Derives from ArgumentException, so callers catching ArgumentException also receive the parse
	/// errors thrown by ExpressionParser.
	/// </summary>
	[global::System.Serializable()]
	public class ExpressionException : System.ArgumentException
	{
		public ExpressionException() : base() { }
		public ExpressionException(string message) : base(message) { }
		public ExpressionException(string message, System.Exception inner) : base(message, inner) { }
		protected ExpressionException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
	}
}
