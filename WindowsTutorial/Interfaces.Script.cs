/*
 * Enums used by the script and lesson engine: token kinds, precedence ranks, highlight styles,
 * playback commands and run state.
 */
using System;

namespace WindowsTutorial {
	internal enum StatusLevel { MouseEvent, KeyboardEvent, Debug, Info, Warning, Error }
	/// <summary>
	/// Values run from Primary = 0 to Assignment = 11 in declaration order, so integer comparison
	/// ranks operators.
	/// </summary>
	public enum OperatorPrecedence {
		Primary,
		Unary,
		Multiplicative,
		Additive,
		Relational,
		Equality,
		LogicalAnd,
		LogicalXor,
		LogicalOr,
		ConditionalAnd,
		ConditionalOr,
		Assignment
	}
	public enum TokenType {
		Unknown,
		Number,
		String, LiteralString,
		Variable, Function,
		Operator, Comment, Assignment,
		Nested, Whitespace,
		Word, List, Empty, Mismatched
	}
	public enum ScriptSyntaxStyles:byte {
		Default,
		Comment, Variable, SpecialVar,
		Number, String, Label,
		Section, Header, Directive, ControlWord,
		NativeFunction, NativeMethod, UserFunction,
		AreaSpec
	}
	[Flags()]
	public enum LessonAction {
	  None = 0,
	  Play=1,
	  Resume=2,
	  Pause=4,
	  Next = 256,
	  Prev = 512,
	  Restart=1024,
	  Stop=4096,
	  SkipWait=65536,
	  SkipMov=131072
	}
	[Flags()]
	public enum ScriptState {
		Stopped = 0, Processing = 2, Waiting = 4,
		Break = 8, Paused = 16, Error = 32,
		/// <summary>
		/// AnyRunning is 2 | 4 | 8 = 14 and AnyActive adds Paused for 30; test with a bitwise AND,
		/// since Stopped is 0.
		/// </summary>
		AnyRunning = Processing | Waiting | Break,
		AnyActive = Processing | Waiting | Break | Paused
	}
}
