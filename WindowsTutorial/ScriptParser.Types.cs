using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Utility;
using ManagedWinapi.Windows;
using WindowsTutorial.ScriptResources;

#pragma warning disable 67 // "Event never used" -- need these events for various things that are not always used

namespace WindowsTutorial
{
	public partial class ScriptParser
	{
		internal static readonly ExpressionParser ExprParser = CreateParser();
		public static readonly object DEFINE_VARS = new object();

		/// <summary>
		/// Evaluates a single line of code.
		/// Assumes that any blocks in scope on the spot that Eval was called are dead.
		/// Eg. If called from subscribing to an event, don't do a run while running a script  :p
		/// </summary>
		public void Eval(string singleCodeLine)
		{
			ParseLine(new ScriptLine { Code = singleCodeLine, Type = LineType.Code, Level = 0 });
		}

		void SetResumeLine(ScriptLine currentLine, string resumeAction, string label)
		{
			ScriptLine resumeLine = currentLine;
			ResumeAction raction;

			switch (resumeAction.ToLower())
			{
			case "play":        raction = ResumeAction.Play; break;
			case "here":        raction = ResumeAction.Here; break;
			case "next":        raction = ResumeAction.Next; break;
			case "at":        
				resumeLine = GetLabel(label, true, currentLine);
				raction = ResumeAction.Here;
				break;
			default:
				throw new TutorialException("Invalid \"Resume\" statement.", TutorialError.Syntax);
			}

			if (resumeLine != null && resumeLine.Level != 0)
				throw new TutorialException("Resume lines must be defined at the base script level, not in a function, loop, or condition block.", TutorialError.Syntax);

			_state.ResumeLine = resumeLine;
			_state.ResumeAction = raction;
		}

		void EvalWait(WaitInfo wi, out bool breakExecution)
		{
			var completionLine = new ScriptLine() { Code = wi.RunOnComplete, RefLine = wi.Line, Section = wi.Line.Section, Type = LineType.Code, Level = 0 };
			int line = _currentLine;
			var rlToken = _scriptRunLoopToken;

			var resultWait = ParseLine(completionLine);
			breakExecution = resultWait != null || line != _currentLine || rlToken != _scriptRunLoopToken;
		}

		void ResetAllWaits()
		{
			ResetWaitInfoInclusive(0, -1, true, false);
		}
		void ResetWaitInfo(ScriptLine startLine, ScriptLine endLine)
		{
			ResetWaitInfoInclusive(startLine.LineIndex, endLine.LineIndex, true, false);
		}
		void ResetWaitInfoInclusive(int startLine, int endLine, bool includeCurrentLine, bool clearPersistantWaits)
		{
			startLine--;
			endLine++;
			if (endLine == 0)
				endLine = _codeLines.Count;

			foreach (var wi in _state.WaitItems.ToArray())
			{
				int line = wi.Line.LineIndex;
				if ((clearPersistantWaits || !wi.Persist) && line > startLine && line < endLine)
					ClearWaitCondition(wi);
			}

			if (includeCurrentLine)
				ClearCurrentWait();
		}

		void ClearCurrentWait()
		{
			if (_state.ActiveLineWaitInfo != null)
			{
				_methods.CancelOperation(_state.ActiveLineWaitInfo);
				// Removal tells the wait's listeners, e.g. a message box closes with its wait.
				_state.ClearWait().Remove();
			}
		}

		/// <summary>
		/// Stops the operation behind the wait, tells its listeners (Removed) and drops it from the
		/// list of waits.
		/// </summary>
		void ClearWaitCondition(WaitInfo wi)
		{
			_methods.CancelOperation(wi);
			wi.Remove();
			_state.WaitItems.Remove(wi);
		}

		void ResetWaitInfoForBlock(ScriptLine blockLine)
		{
			if (blockLine.Type == LineType.BlockStart)
				blockLine = blockLine.RefLine;
			ResetWaitInfo(blockLine, blockLine.EndLine);
		}

		void ResetWaitInfoForJump(ScriptLine prevLine, ScriptLine gotoLine)
		{
			if (gotoLine.Type == LineType.Section)
				return; // no need to clear Waits: Return and End both clear all waits

			if (prevLine.Section.Type == LineType.Function && prevLine.Section != gotoLine.Section)
			{
				// Stack 1 - going somewhere else in the current frame level
				// Stack 2 - going to a lower frame level or otherwise doing a jump
				// This can't happen because functions can't be called in recursive macro/check waits or async watchers
				throw new InvalidOperationException("ResetWaitInfoForJump cannot resolve stack frames. PrevLine must either be Section-level code or both PrevLine and GotoLine must be in the same function.");
			}

			// The only legal jumps are to Label or Resume lines (and jumps to Resume should've been convered somewhere else already)
			Diagnostics.Assert(gotoLine.Type == LineType.Label || gotoLine == GetResumeLine());

			if (prevLine.Section != gotoLine.Section)
				ResetAllWaits(); // something else is wrong
			else if (gotoLine.LineIndex < prevLine.LineIndex)
			{
				ResetWaitInfo(gotoLine, prevLine); // clear waits between the begining of Section L0 and the goto to avoid thrashing
			}
		}

		void VerifyArgs(string[] args, int required)
		{
			required++; // first arg is action, name... not counted
			if (args.Length < required)
			{
				throw new TutorialException(string.Format("Invalid number of arguments for action \"{0}\". A minimum of {1} arguments are required.", args[0], required), TutorialError.Syntax);
			}
		}

		/// <summary>
		/// Creates a dictionary to map type names to System.Type objects.
		/// </summary>
		void AddKnownTypes()
		{
			_types.Add("int", typeof(int));
			_types.Add("dbl", typeof(double));
			_types.Add("double", typeof(double));
			_types.Add("str", typeof(string));
			_types.Add("string", typeof(string));
			_types.Add("rect", typeof(Rectangle));
			_types.Add("point", typeof(Point));
			_types.Add("combobox", typeof(SystemComboBox));
			_types.Add("listbox", typeof(SystemListBox));
			_types.Add("window", typeof(SystemWindow));
			_types.Add("treeview", typeof(SystemTreeView));
			_types.Add("listview", typeof(SystemListView));
			_types.Add("ptr", typeof(IntPtr));
			_types.Add("date", typeof(DateTime));
			_types.Add("set", typeof(HashSet<object>));
		}

		#region Syntax Search Lists
		static Dictionary<ScriptSyntaxStyles, string[]> __words = null;

		// These lists are in priority order! Earlier entries overrule latter entries (EG  MOVIESLIDE is highlighted as a _keywordAction even though it includes a MOVIE sub-string)
		public static Dictionary<ScriptSyntaxStyles, string[]> SpecialWords
		{
			get
			{
				if (__words == null)
				{
					__words = new Dictionary<ScriptSyntaxStyles, string[]>();
					__words.Add(ScriptSyntaxStyles.Directive, Resources.ScriptDirectives.Split(' '));
					__words.Add(ScriptSyntaxStyles.ControlWord, Resources.ScriptControlWords.Split(' '));
					__words.Add(ScriptSyntaxStyles.NativeMethod, StringExtensions.Split(Resources.AsyncLocalMethods + " " + Resources.AsyncTutorialMethods + " " + Resources.SyncLocalMethods + " " + Resources.SyncTutorialMethods, ' ', StringSplitOptions.RemoveEmptyEntries));
					__words.Add(ScriptSyntaxStyles.NativeFunction, Resources.ScriptFunctions.Split(' '));
					__words.Add(ScriptSyntaxStyles.AreaSpec, Resources.ScriptAreaSpecs.Split(' '));
					__words.Add(ScriptSyntaxStyles.Variable, Resources.ScriptSpecialVars.Split(' '));
				}
				return __words;
			}
		}


		class _syntaxLex
		{
			public Regex Rex;
			public ScriptSyntaxStyles Style;
			public bool SearchList;

			public _syntaxLex(string rex, ScriptSyntaxStyles style)
				: this(rex, style, false)
			{ }

			public _syntaxLex(string rex, ScriptSyntaxStyles style, bool searchList)
			{
				Rex = new Regex(rex, RegexOptions.IgnoreCase);
				Style = style;
				SearchList = searchList;

				if (Rex.GetGroupNumbers().Length != 2)
					throw new ArgumentException(StringExtensions.Fmt("The regex must have exactly one capturing group. \"{0}\" has {1} groups.", rex, Rex.GetGroupNumbers().Length - 1));
			}
		}
		#endregion

		public class Undefined
		{
			static Undefined _empty = new Undefined();

			private Undefined()
			{ }

			public static Undefined Default
			{
				get { return _empty; }
			}

			static bool ShowEqualsError()
			{
				throw new InvalidOperationException("Check for IS Undefined, not Equals Undefined");
			}

			public override bool Equals(object obj)
			{
				return ShowEqualsError();
			}
			public static bool operator ==(Undefined obj1, object obj2)
			{
				return ShowEqualsError();
			}
			public static bool operator !=(Undefined obj1, object obj2)
			{
				return ShowEqualsError();
			}
			public override int GetHashCode()
			{
				ShowEqualsError();
				return 0;
			}

			public static implicit operator bool(Undefined obj)
			{
				return false;
			}
			public static implicit operator string(Undefined obj)
			{
				return null;
			}

			public override string ToString()
			{
				return "{undefined}";
			}
		}

		public class Empty
		{
			static Empty _empty = new Empty();

			private Empty()
			{ }

			public static Empty Default
			{
				get { return _empty; }
			}

			static bool ShowEqualsError()
			{
				throw new InvalidOperationException("Check for IS Empty, not Equals Empty");
			}

			public override bool Equals(object obj)
			{
				return ShowEqualsError();
			}
			public static bool operator ==(Empty obj1, object obj2)
			{
				return ShowEqualsError();
			}
			public static bool operator !=(Empty obj1, object obj2)
			{
				return ShowEqualsError();
			}
			public override int GetHashCode()
			{
				ShowEqualsError();
				return 0;
			}

			public static implicit operator bool(Empty obj)
			{
				return false;
			}
			public static implicit operator string(Empty obj)
			{
				return null;
			}

			public override string ToString()
			{
				return "{Empty}";
			}
		}

		[TypeConverter(typeof(ExpandableObjectConverter))]
		internal class ScriptLine
		{
			public int FileIndex = -1;
			public int SourceLine = -1;
			public int Level = 0;         // Indentation level (or sometimes something else)
			public LineType Type = LineType.Code;
			public string Code = null;    // The code/string to display
			public int LineIndex = -1;    // Zero based index to the _codeLines list

			// These are matching lines that conceptually fit together
			public ScriptLine RefLine = null;
			public ScriptLine EndLine = null;
			public ScriptLine Section = null;

			public ScriptLine Clone()
			{
				return (ScriptLine)MemberwiseClone();
			}

			public const string FmtFull = "[{#}] File: {fn}  Line: {l}  Code: \"{v>}{c}\" ({t})";
			public const string FmtDesc = "File: {fn}  Line: {l}  Code: \"{c}\"";
			public const string FmtLocation = "File: {fn} Line: {l}";
			public const string FmtLine = "Line: {l}";

			public override string ToString()
			{
				return ToString((List<string>)null, "{{t} \"{c}\" Line: {l} File#: {f#}}");
			}
			public string ToString(List<string> fileList)
			{
				return ToString(fileList, null);
			}
			public string ToString(List<string> fileList, string format)
			{
				var line = this;
				if (format == null)
				{
					if (line.FileIndex == 0)
						format = FmtLine;
					else
						format = FmtLocation;
				}

				bool pastEnd = false;
				var actualLine = line;
				if (line.SourceLine == -1 || line.FileIndex == -1)
				{
					while (actualLine.RefLine != null)
						actualLine = actualLine.RefLine;
					pastEnd = actualLine != line;
				}

				var prefix = pastEnd ? "<ref>" : "";
				var placeholderRex = new Regex("\\{([^{}]*)\\}");
				var rex = placeholderRex.Match(format);
				while (rex.Success)
				{
					var expr = rex.Groups[1].Value.ToLower();
					string val;
					if (expr.Length == 2 && expr[0] == 'v')
						val = new string(expr[1], line.Level);
					else
						switch (expr)
						{
						case "fn": case "fd": case "fp":
							val = prefix + actualLine.GetFile(fileList, Char.ToLower(expr[1]));
							break;
						case "f#":
							val = prefix + actualLine.FileIndex;
							break;
						case "l": val = prefix + actualLine.SourceLine; break;
						case "v": val = line.Level.ToString(); break;
						case "c":
							val = line.Code + (pastEnd ? ": " + actualLine.Code : ""); break;
						case "t": val = line.Type.ToString(); break;
						case "#": val = line.LineIndex.ToString(); break;
						default:
							throw new ArgumentException("The format-indicator {" + expr + "} is invalid for a ScriptLine");
						}
					format = format.Replace("{" + expr + "}", val);
					rex = rex.NextMatch();
				}

				return format;
			}

			public string GetFile(IList<string> files)
			{
				return GetFile(files, 'p');
			}
			public string GetFile(IList<string> files, char pathPart)
			{
				if (FileIndex == -1)
					return "<auto-generated>";
				else if (files == null || FileIndex >= files.Count)
					return FileIndex == 0 ? "0 <root>" : FileIndex + " <included>";

				string path = files[FileIndex];
				try
				{
					if (pathPart == 'n')
						return System.IO.Path.GetFileName(path);
					if (pathPart == 'd')
						return System.IO.Path.GetDirectoryName(path);
				}
				catch (ArgumentException) { }
				return path;
			}
		}

		internal class FunctionDef : ScriptLine
		{
			public string Name;
			public string[] ParamNames;
			public string[] DefaultArgs;
		}

		internal class ScriptInternalState
		{
			#region Control Flow Options

			public WaitInfo ActiveLineWaitInfo { get; private set; } // async wait conditions attached to the current line (only one at each time)
			public WaitInfo PrevWait { get; private set; }    // WaitInfo from the last call to ClearWait 

			public ScriptLine ResumeLine = null;
			public ResumeAction ResumeAction = ResumeAction.Play;

			// Timeout Movie Control Options
			public ScriptLine OnErrorGotoLine = null;
			public ScriptLine RootCallingLine = null;
			public bool TimeoutShowMovies = true;
			public int TimeoutMovieIndex = 0;
			public bool IsJumpFromTimeout = false;

			public DateTime LastRedoMovieEnded = DateTime.MinValue;

			// Values passed to/from called lessons/calling lesson:
			public object LastReturnValue = null;

			// Settings:
			public string MovieSubFolder = string.Empty;
			public string ScriptTitle = AppInfo.Title;
			public string ScriptFilePath = string.Empty;
			public string ScriptVersion = "0.0";
			public bool FindWinVisMode = true;

			// Set of current wait conditions - macros (on-do & parallel actions) and async (on-watch)
			[TypeConverter(typeof(ListConverter<WaitInfo>))]
			public List<WaitInfo> WaitItems = new List<WaitInfo>();

			// Information about the actions to redo if the user redos a particular WaitStep
			public WaitInfo RedoStepInfo = null;

			public WaitInfo ActiveTimeoutInfo = null;

			// Timer storage
			[TypeConverter(typeof(DictionaryConverter<string, DateTime>))]
			public Dictionary<string, DateTime> Timers = new Dictionary<string, DateTime>();

			// Variable namespaces
			public string VarContext = string.Empty;
			public string ErrorTrapVarName = string.Empty;

			// Internal Stack Structures
			[TypeConverter(typeof(ListConverter<StackInfo>))]
			public List<StackInfo> StackFrames = new List<StackInfo>(10);
			public int CurrentStackIndex = 0;

			public StackInfo Frame
			{
				get
				{
					// create the frames if they don't exist
					while (CurrentStackIndex >= StackFrames.Count)
						StackFrames.Add(new StackInfo(StackFrames.Count, null));
					return StackFrames[CurrentStackIndex];
				}

			}

			public StackInfo FrameAbove
			{
				get
				{
					if (CurrentStackIndex + 2 > StackFrames.Count)
						return null;
					else
						return StackFrames[CurrentStackIndex + 1];
				}
			}
			public StackInfo FrameBelow
			{
				get
				{
					if (CurrentStackIndex < 1)
						return null;
					else
						return StackFrames[CurrentStackIndex - 1];
				}
			}
			#endregion

			[TypeConverter(typeof(DictionaryConverter<string, object>))]
			public Dictionary<string, object> Vars = new Dictionary<string, object>();
			[TypeConverter(typeof(DictionaryConverter<string, ScriptLine>))]
			public Dictionary<string, ScriptLine> Labels = new Dictionary<string, ScriptLine>(StringComparer.CurrentCultureIgnoreCase);
			public bool Finished = false;

			public string ToString(ScriptStateInfo info)
			{
				Diagnostics.DebugStackOverflow();

				var sb = new StringBuilder(ToString());
				if (EnumHelper.IsSet(info, ScriptStateInfo.StateFields))
				{
					sb.AppendFormat("\r\nState Info:\r\n");
					sb.AppendLine(TypeHelper.GetProperties(this, true).Join("\t=\t", "\r\n"));
				}
				if (EnumHelper.IsSet(info, ScriptStateInfo.Variables))
				{
					sb.AppendFormat("\r\nScript Variables:\r\n");
					foreach (var var in Vars)
						sb.AppendFormat("\t{0}=\t{1}\t[{2}]\r\n", var.Key, var.Value, var.Value == null ? "null" : var.Value.GetType().Name);
				}
				if (EnumHelper.IsSet(info, ScriptStateInfo.Stack))
				{
					sb.AppendLine("\r\nScript Stack:");
					sb.AppendLine("Current Frame: " + CurrentStackIndex);
					foreach (var frame in StackFrames)
					{
						sb.AppendLine("Frame " + frame.Level);
						sb.Append('\t');
						sb.AppendLine(TypeHelper.GetProperties(frame, true).Join("\t=\t", "\r\n\t"));
					}
				}
				if (EnumHelper.IsSet(info, ScriptStateInfo.WaitConditions))
				{
					sb.AppendFormat("\r\nScript Wait Conditions:\r\n");
					sb.Append("Current Line Wait: ");
					if (ActiveLineWaitInfo == null)
						sb.AppendLine("<empty>");
					else
						sb.AppendLine(ActiveLineWaitInfo.ToString().Mid(16));

					sb.AppendLine("Async Waits:");
					foreach (var wiObj in WaitItems)
						sb.AppendLine(wiObj.ToString().Mid(16));
				}

				return sb.ToString();
			}

			public ScriptInternalState Clone()
			{
				return (ScriptInternalState)MemberwiseClone();
			}

			public void SetWait(WaitInfo wait)
			{
				Diagnostics.Assert(ActiveLineWaitInfo == null);
				ActiveLineWaitInfo = wait;
			}

			public WaitInfo ClearWait()
			{
				var lwi = ActiveLineWaitInfo;
				if (ActiveLineWaitInfo != null)
					PrevWait = ActiveLineWaitInfo;
				ActiveLineWaitInfo = null;
				return lwi;
			}
		}

		[TypeConverter(typeof(ExpandableObjectConverter))]
		internal class WaitInfo
		{
			public event EventHandler Removed, MarkedComplete;

			// Control Flags:
			public WaitType WaitType { get; set; }
			public string Expression
			{
				get
				{
					return _expr;
				}
				set
				{
					_expr = value;
					RequiresTimer = _expr.NotEmpty();
				}
			}
			public Token ParsedExpression
			{
				get
				{
					if (!isExpParsed)
					{
						if (_expr != null)
							_pexp = ExprParser.Parse(_expr);
						isExpParsed = true;
					}
					return _pexp;
				}
			}
			public bool Invert { get; set; }

			public ScriptLine Line { get; set; }
			public ScriptLine Goto { get; set; }

			string _expr = null;
			Token _pexp = null;
			bool isExpParsed = false;

			// Generated:
			bool _expired = false;
			public bool Expired
			{
				get
				{
					if (_markedComplete)
						return _expired;
					else
					{
						_expired = DateTime.Now > _dateTimeOut;
						if (_expired)
							PendingCompletion = true;
						return _expired;
					}
				}
			}
			public bool KeepWaiting
			{
				get { return !(Completed || PendingRemoval); }
			}
			public bool Completed { get; private set; }
			public bool PendingCompletion { get; private set; }
			public bool Success { get; private set; }
			public bool PendingRemoval { get; private set; }
			public string RunOnComplete { get; set; }
			public bool Persist { get; set; }

			DateTime _dateTimeOut = DateTime.MaxValue;
			bool _markedComplete = false;
			bool _reqTimer = false;
			public bool RequiresTimer
			{
				get
				{
					return _reqTimer & !_markedComplete;
				}
				set
				{
					if (_markedComplete)
						throw new InvalidOperationException("The WaitInfo cannot be modified after the condition has completed.");
					_reqTimer = value;
				}
			}

			public bool HasTimeout { get { return _dateTimeOut != DateTime.MaxValue; } }

			// Methods:
			public void Remove() 
			{
				if (PendingRemoval)
					return;
				PendingRemoval = true;
				if (Removed != null)
					Removed(this, EventArgs.Empty);
			}
			public void MarkComplete(bool success)
			{
				if (_markedComplete)
					throw new InvalidOperationException("Cannot call MarkComplete on a WaitInfo that is already Complete or Pending Removal.");

				_markedComplete = true;
				PendingCompletion = true;
				Success = success;
				if (MarkedComplete != null)
					MarkedComplete(this, EventArgs.Empty);
			}
			public void MarkHandled()
			{
				if (!PendingCompletion)
					throw new InvalidOperationException("Cannot call MarkHandled on a WaitInfo that is not Pending Completion.");

				Completed = true;
				PendingCompletion = false;
			}
			public void SetTimeout(double milliseconds)
			{
				SetTimeout(TimeSpan.FromMilliseconds(milliseconds), false);
			}
			public void SetTimeout(TimeSpan ts, bool add)
			{
				DateTime start = add ? _dateTimeOut : DateTime.Now;
				_dateTimeOut = start + ts;
				RequiresTimer = HasTimeout;
			}

			public WaitInfo()
			{
				this.WaitType = WaitType.Expression;
			}

			public override string ToString()
			{
				try
				{
					var sb = new StringBuilder();
					sb.Append("{WaitInfo");
					sb.Append(" Type: " + WaitType);
					if (Expression.NotEmpty())
						sb.Append(" Expr: " + (Invert ? "(NOT) " : "") + Expression);
					if (HasTimeout)
						sb.AppendFormat(" Expire{0}: {1}", Expired ? "s" : "d", _dateTimeOut);
					if (_markedComplete)
						sb.AppendFormat(" Completed: {0}", Success ? "success" : "fail");
					if (PendingCompletion)
						sb.Append(" (PENDING)");
					if (PendingRemoval)
						sb.Append(" (REMOVED)");
					sb.Append(" Line: " + Line);
					sb.Append("}");

					return sb.ToString();
				}
				catch { return base.ToString(); }
			}
		}

		class LineParseInfo
		{
			public string WaitGotoLabel = null;   // For 'on'      - wait expression fail then jump to label
			public string BeginWaitName = null;   // For 'when'    - name of wait
			public string FunctionYieldVars = null;
			public object[] FunctionArgs = null;
		}

		internal partial class StackInfo
		{
			public readonly int Level;
			private ScriptLine _blockStartLine;
			private LineType _blockType;
			public ScriptLine CallingLine;
			public ScriptLine BlockStartLine
			{
				get { return _blockStartLine; }
				private set { _blockStartLine = value; }
			}
			public bool LastIfResult;
			public int LoopCounter;
			public IEnumerator LoopEnumerator;
			public string FunctionYieldVars = null;

			public StackInfo(int level, ScriptLine currentBlock)
			{
				this.Level = level;
				Reset(currentBlock);
			}

			public void Reset(ScriptLine newBlock)
			{
				BlockStartLine = newBlock;
				CallingLine = null;
				LastIfResult = false;
				LoopCounter = 0;
				LoopEnumerator = null;
				FunctionYieldVars = null;

				BlockType = GetBlockType();
			}

			public LineType BlockType
			{
				get { return _blockType; }
				private set { _blockType = value; }
			}
		}
	}
}
