using System.Web.UI;
using ManagedWinapi;
using ManagedWinapi.Windows;
using Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Policy;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Tutorial = WindowsTutorial;

namespace WindowsTutorial
{
	public partial class ScriptParser
	{
		public string CurrentLineCode
		{
			get { return ActiveLine.Code; }
		}

		public int CurrentLineIndex
		{
			get { return ActiveLine.SourceLine; }
		}

		//this is the zero-based line in the generated (compiled) lines
		public int CurrentCompiledLineIndex
		{
			get { return ActiveLineIndex; }
		}

		#region Utility Functions - these are also used by the utility commands ($*)

		public string GetFileFromLineRef(int internalLineRef)
		{
			// The FileIndex on a line is an index into the include list, where 0 is the root
			// script.
			return _includeFiles[ _codeLines[ internalLineRef ].FileIndex ];
		}

		public int GetSourceLineFromLineRef(int internalLineRef)
		{
			return _codeLines[ internalLineRef ].SourceLine;
		}

		public string GetSourceCodeFromLineRef(int internalLineRef)
		{
			return _codeLines[ internalLineRef ].Code;
		}

		#endregion

		#region State Management Properties

		//Derived Properties
		public bool Running { get { return (_runstate & (ScriptState.Processing | ScriptState.Waiting | ScriptState.Break)) != 0; } }
		/// <summary>
		/// Paused counts as active but not as running, which is why Stop is still needed to end a
		/// paused script.
		/// </summary>
		public bool Active { get { return (_runstate & (ScriptState.Processing | ScriptState.Waiting | ScriptState.Break | ScriptState.Paused)) != 0; } }
		public bool Stopped { get { return !Active; } }
		public bool HadError { get { return _runstate == ScriptState.Error; } }
		public bool Processing { get { return _runstate == ScriptState.Processing; } }
		public bool Waiting { get { return _runstate == ScriptState.Waiting; } }
		/// <summary>
		/// Also true while running with a single step pending, which is the state in which Step is
		/// allowed.
		/// </summary>
		public bool BreakMode { get { return _runstate == ScriptState.Break | Running & _waitingForSingleStep; } }
		public bool Paused { get { return _runstate == ScriptState.Paused; } set { if (value) Pause(); else Resume(); } }


		//Actual State Properties

		public ScriptState RunState
		{
			get { return _runstate; }
			private set
			{
				if (_runstate != value)
				{
					_runstate = value;
					OnUpdate();
				}
			}
		}


		#endregion

		public IList<string> ScriptLog
		{
			get;
			private set;
		}

		public HashSet<int> BreakPoints { get; set; }

		public bool SingleStepMode { get; set; }

		public string FlashMovPath { get; set; }

		public string DocsPath { get; set; }


		public bool MoviesPlaying { get { return _movies.AnyPlaying; } }
		public bool WaitingForMovies { get { return Waiting & !IsMovieComplete(); } }

		private bool IsMovieComplete()
		{
			// A movie counts as complete when it has no wait info or its wait no longer wants to
			// keep waiting.
			var wi = _movies.Flv.State as WaitInfo;
			return wi == null || !wi.KeepWaiting;
		}

		//called for flow control method and any code that needs to skip wait conditions other than dialog
		public void SkipMovies()
		{
			if (WaitingForMovies)
				SkipToNext();
		}

		//if an error occured, this will hold the original exception
		public ScriptException LastError { get; private set; }

		#region Debug & Test Info

		public string GetFullErrorInfo()
		{
			//not designed for release version use
			int index = LastError.InternalLineRef;
			bool async = LastError.Async;
			Exception ex = LastError.InnerException;
			ScriptLine scriptLine = GetLineAt(index);
			return ScriptInfo + "\r\n" + "Async: {0}   {1}\r\n\r\n".Fmt(async, FmtLine(scriptLine, "File: {fn}  Line: {l}  Code: \"{c}\"")) + ex.FullHierarchy();
		}

		private ScriptLine GetLineAt( int line )
		{
			if (line < 0 || _codeLines == null || line >= _codeLines.Count)
				return null;

			return _codeLines[line];
		}

		#endregion

		public string ScriptInfo
		{
			get
			{
				string a = "{0} version {1}\r\n".Fmt(Application.ProductName, AppInfo.Version);
				string b = "OS: {0}\r\nArchitecture: {1}".Fmt(Environment.OSVersion.VersionString, Wow64.Wow64Status());
				string c = "Script: \"{0}\" version {1}\r\nPath: {2}".Fmt(_state.ScriptTitle, _state.ScriptVersion, _state.ScriptFilePath);

				return a + b + c;
			}
		}

		//script state info include
		public string GetScriptStateInfo(ScriptStateInfo info)
		{
			if (_state == null)
				return string.Empty;

			return _state.ToString(info);
		}

		#region Compiled Script

		internal ScriptInternalState State { get { return _state; } }

		/// <summary>
		/// Returned as read-only, so callers cannot change the compiled program.
		/// </summary>
		[TypeConverter(typeof(ListConverter<ScriptLine>))]
		internal IList<ScriptLine> CodeLines { get { return _codeLines.AsReadOnly(); } }

		public string[] ScriptLines { get { return _rootScript; } }

		public string[] CompiledLines { get { return FormatCompiled(_codeLines); } }

		#endregion

		//this allows the windows with loaded movies to keep playing after the script has stopped or crashed
		public bool PreserveMovieWindows { get; set; }

		public int IndentSpacesPerTab { get; set; }

		#region State and Task Control

		private void BreakRunLoop()
		{
			_scriptRunLoopToken = null;
		}
		#endregion

		#region Misc Debug Support

		private void DbgT(int levelChange)
		{
			_dbgLevel += levelChange;
		}

		private void DbgT(string s, params object[] args)
		{
			if (s == null)
			{
				Debug.Print("Debug Timer Started.");
				_swTime.Reset();
				_swTime.Start();
			}
			else
			{
				string tabstr = new string('\t', _dbgLevel);

				if (!_swTime.IsRunning)
					_swTime.Start();

				if (args == null || args.Length == 0)
					Debug.Print(tabstr + s + "\t" + _swTime.ElapsedMilliseconds);
				else
					Debug.Print(tabstr + s + "\t" + _swTime.ElapsedMilliseconds, args);
			}
		}
		#endregion

		public void PlayFile( string scriptPath )
		{
			Play( File.ReadAllLines( scriptPath ), scriptPath );
		}

		public void Play( string scriptText )
		{
			Play( scriptText.Replace( "\r", "" ).Split( '\n' ) );
		}

		//top-level only 
		public void Play( string[] scriptLines )
		{
			Play( scriptLines, DefaultScriptFilePath );
		}

		//top-level only 
		private void Play( string[] scriptLines, string scriptPath )
		{
			// Playing while paused first stops the old run; playing while actively running is
			// treated as a programming error and triggers the debugger break.
			if ( Active )
			{
				if ( Paused )
					Stop();
				else
					Diagnostics.Break(); //programming error
			}

			_rootScript = scriptLines;
			_currentLine = 0;

			BreakRunLoop();

			ResetScriptState();
			ResetCompiled();

			bool compiled = false;

			//Compile the script
			try
			{
				// ResetScriptState has just created a new state, so Finished must still be false
				// here.
				Diagnostics.Assert(!_state.Finished);
				//we use a helper function - the same function is called recursively to expand $include commands
				CompileScript( scriptPath, _rootScript, null);
				compiled = true;
			}
			catch (Exception ex)
			{
				OnError( ex, null, false );
			}

			//Run the script
			if ( compiled )
			{
				try
				{
					// The log list is created per run and exposed only as a read-only view.
					_scriptLog = new List<string>( _codeLines.Count );
					ScriptLog = _scriptLog.AsReadOnly();

					// Single-step mode makes the script break before the first real line.
					if ( SingleStepMode )
						_waitingForSingleStep = true;

					_methods.Init();
					
					ContinueRun(false);
				}
				catch (Exception ex)
				{
					OnError( ex, null, false );
				}
			}
		}

		public void Pause()
		{
			if ( Paused ) 
				return;

			_methods.PauseActions( true );
			PauseWaitConditions( true );
			RunState = ScriptState.Paused;
			PrepareForResume();
			// This comes last so that, if PrepareForResume throws, the movies are left running and
			// are not stuck paused.
			_movies.Paused = true; //do after we've prepared for resume so it's re-enabled if the call fails
		}

		private void PauseWaitConditions(bool paused)
		{
			//support for suspending / resuming countdown until timeout

			if (paused)
			{
				_tmrWait.Enabled = false;

				//we override tmrWait's Tag value to store the time the timer was paused
				_tmrWait.Tag = DateTime.Now;
			}
			else
			{
				// If no pause time was recorded, the start falls back to now, giving a zero
				// extension.
				var start = (DateTime)(_tmrWait.Tag ?? DateTime.Now);
				var diffTime = DateTime.Now - start;

				foreach (var wi in _state.WaitItems)
					if (wi.HasTimeout)
						wi.SetTimeout(diffTime, true);

				if (_state.ActiveLineWaitInfo != null && _state.ActiveLineWaitInfo.HasTimeout)
					_state.ActiveLineWaitInfo.SetTimeout(diffTime, true);

				StartWaitTimerIfRequired();
			}
		}

		//If called from the UI thread, we can safely resume and run immediately
		public void Resume()
		{
			if(!Paused)
				throw new InvalidOperationException("The script is not currently paused, so it cannot be resumed.");

			_methods.PauseActions(false);
			PauseWaitConditions(false);

			var resLine = GetResumeLine();

			// A resume line other than the first compiled line means jumping there. Otherwise the
			// run continues where it was.
			if (resLine != null && resLine != _codeLines[0])
			{
				SetNextLine(resLine);
			}
			else
			{
				//if movies are playing, set to waiting while they play - so Stop will function
				//otherwise, this is the best time to resume
				if(!_movies.AnyPlaying | _state.ResumeAction == ResumeAction.Current)
					ContinueRun(false);
				else
					RunState = ScriptState.Waiting;

				if(_movies.AnyPlaying)
					_movies.Paused = false;
			}
		}

		public void Stop(bool keepMovies, bool success)
		{
			_currentLine = 0;
			// An error's state is kept, so HadError still tells after the stop that ends it.
			RunState = HadError ? ScriptState.Error : ScriptState.Stopped;

			BreakRunLoop();

			// Movies are kept only when the caller asks and PreserveMovieWindows is also set.
			Deactivate(keepMovies & PreserveMovieWindows);

			// Single-step mode is turned off after every stop.
			SingleStepMode = false; //just a one-shot effective for the next run only

			OnScriptEnded(success);
		}

		public void Stop(bool keepMovies)
		{
			Stop(keepMovies, false);
		}

		public void Stop()
		{
			Stop(false, false);
		}

		private void Deactivate(bool keepMovies)
		{
			//so we don't pick it up after we stop
			_tmrWait.Stop();

			//sync
			_methods.Abort();
			_tmrContinue.Stop();

			//cleanup async
			ResetAllWaits();
			// The arguments 0 and -1 are passed to clear wait info across the whole compiled
			// range.
			ResetWaitInfoInclusive(0, -1, true, true);

			//clean up the rest
			if (!keepMovies)
				_movies.StopAll(true);
		}

		#region Log Maintenance

		public void WriteLog(string s, params object[] args)
		{
			WriteLog(string.Format(s, args));
		}

		public void WriteLog(string s)
		{
			_scriptLog.Add(s );
			OnLogUpdated();
		}

		public void ClearLog()
		{
			_scriptLog.Clear();
			OnLogUpdated();
		}

		#endregion

		#region Event Execution
		private void OnLogUpdated()
		{
			if (LogUpdate != null)
				LogUpdate(this, EventArgs.Empty);
		}

		private void OnUpdate()
		{
			if (Update != null)
				Update(this, EventArgs.Empty);
		}

		private void OnScriptEnded(bool success)
		{
			if (_state != null)
				_state.Finished = true;

			if (ScriptEnded != null)
				ScriptEnded(this, new SuccessEventArgs(success));
		}

		#endregion
		private string[] FormatCompiled(List<ScriptLine> codeLines)
		{
			string[] lines = new string[codeLines.Count];
			
			for (int i = 0; i < lines.Length; i++)
			{
				lines[i] = FmtLine(codeLines[i], "{#}\t{t}\t{v>}{c}\t(Line {l}, File {fn})");
			}

			return lines;
		}

		private void ResetScriptState()
		{
			//internals
			_state = new ScriptInternalState();

			_state.MovieSubFolder = DefaultMovieSubFolder;
			_state.ScriptFilePath = DefaultScriptFilePath;
			_state.ScriptTitle = DefaultScriptTitle;
			_state.ScriptVersion = DefaultScriptVersion;

			//system accessible / predefined
			SetVar("this", this);
			SetVar("script", _state);
			SetVar("appconfig", Config.App);
			SetVar("null", null);
			SetVar("?true", true);
			SetVar("?false", false);

			_parseInfo = new LineParseInfo();
		}

		private void ResetCompiled()
		{
			_includeFiles.Clear();
			_codeLines.Clear();
		}

		private void OnError(Exception ex, ScriptLine line, bool async)
		{
			int lineIndex = (line == null ? -1 : line.LineIndex);

			// The line index is -1 for compile errors, or when no line is known, and the error is
			// marked as not async.
			LastError = new ScriptException(ex.Message, ex) { InternalLineRef = lineIndex, Async = async };
			RunState = ScriptState.Error;
			_scriptRunLoopToken = null;

			Deactivate(false);

			if (Error != null)
				Error( this, EventArgs.Empty );

			// Errors always end with Stop, which raises the script-ended event with success false
			// after the error event.
			Stop();
		}

		public void SkipToNext()
		{
			//we do this literally instantly
			StopMovies( false, false );

			//do it LineCompletedAsync so that early exit or set timeout can take place on a wait item
			if (_state.ActiveLineWaitInfo != null && _state.ActiveLineWaitInfo.KeepWaiting)
				LineCompletedAsync(_state.ActiveLineWaitInfo, true);
		}

		private void StopMovies(bool closeWindow, bool movieSuccess)
		{
			if (_movies.AnyPlaying)
			{
				// The wait is on the set's FLV, or on a SWF played alone; it is taken before
				// closing a movie clears its State.
				var movieWait = (_movies.Swf.IsPlaying && !_movies.Flv.IsPlaying ? _movies.Swf.State : _movies.Flv.State) as WaitInfo;
				_movies.StopAll(closeWindow);
				WriteLog("Stopping current movies...");

				MarkMoviesComplete(movieWait, movieSuccess);
			}
		}

		public void Step(bool resumePlay)
		{
			// Step(true) turns single-step mode off, so execution runs freely after this step;
			// Step(false) keeps stepping.
			SingleStepMode = !resumePlay;

			if (!BreakMode) 
				throw new InvalidOperationException("Single step is only allowed when the script is in Break mode.");

			_doNextSingleStep = true;

			ContinueRun(false);
		}

		private int CountLineLevel(string line)
		{
			int i = -1;
			int level = 0;

			while (++i < line.Length)
			{
				// Each tab counts as IndentSpacesPerTab spaces. With 4 per tab, "\t  x" is level
				// 6, so tabs and spaces can be mixed consistently.
				if (line[i] == '\t')
					level += IndentSpacesPerTab;
				else if (line[i] == ' ')
					level++;
				else
				{
					break;
				}
			}

			return level;
		}

		public static IList<ScriptSyntaxStyles[]> GetStyledBytes(IEnumerable<string> lines)
		{
			List<ScriptSyntaxStyles[]> outLines = new List<ScriptSyntaxStyles[]>();

			bool blockComment = false;

			List<_syntaxLex> lexSet = new List<_syntaxLex>();

			//First we do everything from back to front, and those items on the 'right' should mask similar matches on the left

			//labels first - everything else is wrong if it's a label
			lexSet.Add(new _syntaxLex(@"^(\w+:)(?:\s|$)", ScriptSyntaxStyles.Label));
			lexSet.Add(new _syntaxLex(@"^(:\w+:)(?:\s|$)", ScriptSyntaxStyles.Section));

			//comments next
			lexSet.Add(new _syntaxLex(@"^:?\w+:\s+(.+)", ScriptSyntaxStyles.Comment));

			//function defs next
			lexSet.Add(new _syntaxLex(@"^function\s+(\w+)\s*\([^)]*\)", ScriptSyntaxStyles.UserFunction));

			//numbers, if they are standalone without being part of a name, we'll call them constant
			lexSet.Add(new _syntaxLex(@"(?<![\w\.+-])([+-]?[0-9]+(?:\.[0-9]+)?)(?![\w\.+-])", ScriptSyntaxStyles.Number));

			//variable-esque names (begin with ? or $) and variable substitution
			lexSet.Add(new _syntaxLex(@"(\?\?|\?(?:::)?\$?[\w.#]+|\{\?[^}]+\}|\{\?=[^}]*\})", ScriptSyntaxStyles.Variable));

			//the remaining commands that use parsed variable names
			lexSet.Add(new _syntaxLex(@"^set\s+([\w.#]+)", ScriptSyntaxStyles.Variable));
			lexSet.Add(new _syntaxLex(@"^beginwait\s+(\w+)", ScriptSyntaxStyles.Variable));

			//low priority declarations
			lexSet.Add(new _syntaxLex(@"^(\w+)\s*=", ScriptSyntaxStyles.Variable));
			lexSet.Add(new _syntaxLex(@"(?<=(?:waitfor|waitforany).+)\b(\w+)", ScriptSyntaxStyles.Variable));
			lexSet.Add(new _syntaxLex(@"(?<=^set\s+\[.*)([\w.]+)(?=.*\])", ScriptSyntaxStyles.Variable));

			//strings - always go last so anything matching within them is bad and gets auto-replaced
			lexSet.Add(new _syntaxLex(@"(""[^""]*"")", ScriptSyntaxStyles.String));
			lexSet.Add(new _syntaxLex(@"('[^']*')", ScriptSyntaxStyles.String));

			//=== Matches for keywords and commands ===
			
			//$commands or 'keywords' that can be followed by keywords or any names
			lexSet.Add(new _syntaxLex(@"^(\$\w+)", ScriptSyntaxStyles.Directive, true));

			lexSet.Add(new _syntaxLex(@"(?:^|=|\?:)\s*(\w+)", ScriptSyntaxStyles.NativeMethod, true));
			lexSet.Add(new _syntaxLex(@"(?:^|=|\?:)\s*(\w+)", ScriptSyntaxStyles.ControlWord, true));
			lexSet.Add(new _syntaxLex(@"(?:^|=|\?:)\s*(\w+)", ScriptSyntaxStyles.NativeMethod, true));

			//commands where only keywords follow
			lexSet.Add(new _syntaxLex(@"^(?:if|ifnot|elseif|elseifnot|while|until|waitwhile|waituntil|calc)\s+(\w+)",
			                          ScriptSyntaxStyles.ControlWord, true));

			lexSet.Add(new _syntaxLex(@"\?[\w.]+\s*[-+*/]?=\s*(\w+)", ScriptSyntaxStyles.ControlWord, true));

			//special cases (for $magnify, $exists, $area)
			lexSet.Add(new _syntaxLex(@"\b(?:magnify|exists|area)\s+\[?(\w+)", ScriptSyntaxStyles.AreaSpec, true));

			//"words" blindly last - will match anything and for words that are relevant it takes precedence
			//(words already found could have been part of a string or variable name)
			lexSet.Add(new _syntaxLex(@"\b(\w+)\b", ScriptSyntaxStyles.ControlWord, true));
			lexSet.Add(new _syntaxLex(@"\b(\w+)\b", ScriptSyntaxStyles.NativeFunction, true));

			// The list is built in priority order, then reversed so that higher-priority patterns
			// are applied last. Because later fills overwrite earlier ones, strings and labels
			// mask any matches inside them.
			lexSet.Reverse();

			foreach (string line in lines)
			{
				string lt = line.Trim();

				var synArray = new ScriptSyntaxStyles[lt.Length];

				//blank/empty lines (possibly weird invisible unicode)
				if (lt.Length == 0)
				{

				}
				//block comment start
				else if (lt.StartsWith("/*"))
				{
					blockComment = true;
					synArray.Fill(ScriptSyntaxStyles.Comment);
				}
				//block comment end
				else if (blockComment && lt.StartsWith("*/"))
				{
					blockComment = false;
					synArray.Fill(ScriptSyntaxStyles.Comment);
				}
				//comments
				//typical or forced comments
				else if (blockComment || lt.StartsWith("#") || lt.StartsWith("*") || lt.StartsWith("//"))
				{
					synArray.Fill(ScriptSyntaxStyles.Comment);
				}
				else
				{
					int space = lt.IndexOf(' ');
					string word = lt.ToLower();

					if (space != -1)
					{
						word = lt.Substring(0, space).ToLower();
					}

					foreach (var syn in lexSet)
					{
						var matches = syn.Rex.Matches(lt);

						foreach (Match m in matches)
							if (!syn.SearchList || SpecialWords[syn.Style].Contains(m.Groups[1].Value, StringComparer.CurrentCultureIgnoreCase))
								synArray.Fill(syn.Style, m.Groups[1].Index, m.Groups[1].Length);
					}
				}

				// The styles were computed on the trimmed text, so they are shifted right by the
				// leading whitespace to line up with the raw line.
				int offset = lt.Length == 0 ? 0 : line.IndexOf(lt[0]);
				var wholeSyn = new ScriptSyntaxStyles[line.Length];
				Array.Copy(synArray, 0, wholeSyn, offset, synArray.Length);

				outLines.Add(wholeSyn);
			}

			return outLines;
		}

		private void CompileScript(string path, string[] codeLines, ScriptLine defaultSection)
		{
			int include = _includeFiles.IndexOf(path);

			if (include == -1)
			{
				_includeFiles.Add(path);
				include = _includeFiles.Count - 1;
			}
			else
				return; //don't allow recursive includes (or multiple inclusions)

			//we only have a default section if it's an included file - otherwise we need one added at the top
			bool rootScript = include == 0;

			if (codeLines == null)
				codeLines = File.ReadAllLines(path);

			// A trailing "nop" is appended to every file so the loop sees one final level-0 line.
			// That forces the dedent handling to close any blocks or functions still open at end
			// of file; the nop itself is then dropped and never compiled.
			codeLines = codeLines.Push("nop");

			//level -> was-block
			ScriptLine[] blockStack = new ScriptLine[MAX_LEVELS];
			bool comment = false;
			int sourceLine = 0;
			int _prevLev = 0;

			ScriptLine defaultScriptSection = defaultSection;
			ScriptLine secLine = null;

			//This special code is only relevant to the top script (not included scripts - so the inclusion dependency must add the label)
			if (rootScript)
			{
				// The synthetic section has no FileIndex or SourceLine set, so it keeps the
				// default 0 for both. It is registered under its own code text as a label.
				defaultScriptSection = new ScriptLine { Type = LineType.Section, Code = "DEFAULT_SECTION" };
				defaultScriptSection.Section = defaultScriptSection;

				AddCompiled(defaultScriptSection);

				_state.Labels.Add(defaultScriptSection.Code, defaultScriptSection);
			}

			foreach (string sCodeLine in codeLines)
			{
				string sl = sCodeLine.Trim();
				int lev = CountLineLevel(sCodeLine);

				sourceLine++;

				ScriptLine code = new ScriptLine()
				{
					Code = sl,
					Type = LineType.Code,
					Level = lev,
					FileIndex = include,
					SourceLine = sourceLine,
					Section = secLine ?? defaultScriptSection
				};

				try
				{
					//line block comment
					if (sl.StartsWith("/*"))
						comment = true;
					else
					//block uncomment
						if (comment && sl.StartsWith("*/"))
							comment = false;
						else
						//comments
							if (sl.Length == 0 ||
							    comment ||
							    sl.StartsWith("#") ||
							    sl.StartsWith("*") ||
							    sl.StartsWith("//"))
							{
								code = null;
							}
							else
							{
								//to support indent levels we deindent first (end of previous block)
								if (lev < _prevLev)
								{
									ScriptLine endLine = null;

									//move backwards and add on whatever blocks have ended
									for (int i = _prevLev; i >= lev; i--)
										if (blockStack[i] != null)
										{
											var s = blockStack[i];
											endLine = s.Clone();
											endLine.RefLine = s;
											s.EndLine = endLine;

											if (s.Type == LineType.Function)
											{
												// A function's end becomes a Return line one level
												// deeper than the definition. Leaving the function
												// also clears the current function section, so the
												// lines that follow fall back to the default
												// section.
												endLine.Level++;

												endLine.Type = LineType.Return;
												endLine.Code = "*Return from: " + endLine.Code;
												secLine = null;
												code.Section = defaultScriptSection;
											}
											else
											{
												endLine.Type = LineType.BlockEnd;
												endLine.Code = "*EndBlock: " + s.RefLine.Code;

												s.RefLine.EndLine = endLine;
											}

											// Generated end lines get SourceLine -1.
											// ShouldEnterBreakMode uses this to skip them, so
											// breakpoints and single-step never stop on lines the
											// user did not write.
											endLine.SourceLine = -1;
											AddCompiled(endLine);

											blockStack[i] = null;
										}
								}

								// Clears any stale block at this level before the line is handled,
								// so a new statement at the same indent does not inherit a
								// previous block's end handling.
								blockStack[lev] = null;
								_prevLev = lev;

								//-if is a label, we use the label as the key, with all lowercaseified (case insensitive)
								if (System.Text.RegularExpressions.Regex.IsMatch(sl, @"^:?\w+:"))
								{
									string labelname = ParseLabelName(sl);
									string labellower = labelname.ToLower();

									// Label, section and function names share one case-insensitive
									// namespace. A duplicate anywhere, including across included
									// files, fails compilation and reports both locations.
									if ( _state.Labels.ContainsKey( labellower ) )
										throw new TutorialException( "The Label/Section/Function {0} was used more than once. Found on line {1} and {2}.".Fmt( labelname, sourceLine, FmtLine( _state.Labels[labellower] ) ), TutorialError.Syntax );
									
									code.Code = labelname;

									if (sl.StartsWith(":"))
									{
										code.Type = LineType.Section;

										// A new section closes the previous one at the last
										// compiled line. Later lines are then assigned to the new
										// section.
										if( defaultScriptSection != null )
											defaultScriptSection.EndLine = _codeLines[_codeLines.Count - 1];

										defaultScriptSection = code;
										code.Section = code;
									}
									else
									{
										code.Type = LineType.Label;

										//labels defined in a function are registered with the function name as prefix
										if (code.Section.Type == LineType.Function)
											labellower = ((code.Section as Tutorial.ScriptParser.FunctionDef).Name + ":" + labellower);
									}

									_state.Labels.Add( labellower, code );
								}
								else
								{
									string[] args = SplitArgs(sl);
									string command = args[0].ToLower();
									string argument = args.Try(1, "");

									switch (command)
									{
										case "$include":
											CompileScript(GetFullPath(argument, Path.GetDirectoryName(path)), null,
														  defaultScriptSection);
											code = null;
											break;
										case "return":
											code.Type = LineType.Return;
											break;
										case "nop":
											//for internal use only
											code = null;
											break;
										case "$breakcompile":
											//Allows you to break into the scripting engine code at the right time
											Debugger.Break();
											code = null;
											break;
										case "$breakdevrun":
											code.Type = LineType.Debug;
											break;
										case "for":
										case "loop":
										case "until":
										case "while":
										case "foreach":
											code.Type = LineType.Loop;
											goto case "#BLOCK";
										case "if":
										case "ifnot":
										case "elseif":
										case "elseifnot":
										case "else":
											code.Type = LineType.Condition;
											goto case "#BLOCK";
										case "#BLOCK":
											AddCompiled(code);
											// Conditions and loops become two compiled lines: the
											// header and a BeginBlock marker. The marker sits on
											// the block stack, and its matching BlockEnd points
											// back to the header through RefLine.
											code = new ScriptLine()
											{
												Type = LineType.BlockStart,
												Code = "BeginBlock",
												Level = lev + 1,
												RefLine = code,
												Section = secLine ?? defaultScriptSection,
											};
											blockStack[lev] = code;

											//actually, we're changing levels so that block contents are 'in' the block despite not making them all appear indented
											_prevLev = code.Level;
											break;
										case "function":
											var fdef = ParseFuncDef(code);
											code = fdef;

											code.Type = LineType.Function;

											secLine = code;
											code.Section = code;

											blockStack[lev] = code;
											_prevLev = lev + 1;

											string labelname = fdef.Name;
											string labellower = labelname.ToLower();
											if (_state.Labels.ContainsKey(labellower))
												throw new TutorialException("The Label/Section/Function name {0} was used more than once. Found on line {1} and {2}.".Fmt(labelname, sourceLine, FmtLine(_state.Labels[labellower])), TutorialError.Syntax);

											// The duplicate-name check runs before the level
											// check, so a duplicated, indented function reports
											// the duplicate name first.
											if (lev != 0)
												throw new TutorialException("The Function {0} on line {1} is at indent level {2}. Functions must be placed on level 0 (no indent).".Fmt(labelname, sourceLine, lev), TutorialError.Syntax);

											_state.Labels.Add(labellower, code);

											break;
										default:
											break;
									}
								}

								if (code != null)
									AddCompiled(code);
							}
				}
				catch (Exception ex)
				{
					// TutorialExceptions pass through unchanged. Any other failure is wrapped as a
					// syntax error that names the offending line.
					if (ex is TutorialException)
						throw;
					else
					    throw new TutorialException("Compile error at {0}: {1}".Fmt(FmtLine(code, true),ex.Message), TutorialError.Syntax);
				}

				//extend section code as we go to allow asking the section of the current code
				if (defaultScriptSection != null)
					defaultScriptSection.EndLine = _codeLines[_codeLines.Count - 1];
			}

			if (include == 0)
				AddCompiled(new ScriptLine() {Code = "exit true", FileIndex = 0, Section = secLine ?? defaultScriptSection});

			// The unclosed-comment check runs only after the whole file, including its includes,
			// has compiled.
			if (comment)
				throw new TutorialException("Compile error: Unclosed comment block at end of file: {0}".Fmt(_includeFiles[include]), TutorialError.Syntax);
		}

		public static string[] SplitArgs( string line )
		{
			return TutorialMethods.SplitArgs( line );
		}

		public static bool AsBool(object value)
		{
			// Undefined values are false, and a WaitInfo is true only once completed.
			if (value is Undefined)
				return false;
			else if (value is WaitInfo)
				return (value as WaitInfo).Completed;
			else
				return TutorialMethods.AsBool(value);
		}
		
		private void AddCompiled(ScriptLine line)
		{
			// Every compiled line must belong to a section; LineIndex is its position in the
			// compiled list.
			Diagnostics.Assert(line.Section != null);

			line.LineIndex = _codeLines.Count;
			_codeLines.Add(line);
		}

		private string GetFullPath(string path, string baseFolder)
		{
			if (Path.IsPathRooted(path))
				return path;

			// Relative include paths resolve first against the including file's folder, then the
			// default include folder, otherwise they are used as given.
			if (baseFolder.NotEmpty() && Directory.Exists(baseFolder))
				return Path.Combine(baseFolder, path);

			if (DefaultIncludeFolder.NotEmpty() && Directory.Exists(DefaultIncludeFolder))
				return Path.Combine(DefaultIncludeFolder, path);

			return path;
		}

		private bool ShouldEnterBreakMode()
		{
			ScriptLine line = ActiveLine;

			//dynamically added lines
			if (line.SourceLine == -1)
				return false;

			// A pending single step suppresses the breakpoint check for the line being stepped
			// onto, so stepping does not stop twice on a breakpoint line.
			if (!_doNextSingleStep)
				if (line.FileIndex == 0 && BreakPoints.Contains(line.SourceLine))
				{
					WriteLog("Breakpoint encountered. Waiting Indefinitely.");

					_waitingForSingleStep = true;
				}

			_doNextSingleStep = false;

			if (_waitingForSingleStep)
			{
				_waitingForSingleStep = false;

				// Only a line that is processing switches to Break. A waiting state is left as it
				// is, but the method still reports break.
				if (Processing)
					RunState = ScriptState.Break;

				return true;
			}

			return false;
		}

		#region Continuation and Waiting

		private bool CheckAsyncWaitAdded()
		{
			if (_state.ActiveLineWaitInfo != null && _state.ActiveLineWaitInfo.KeepWaiting)
			{
				// Wait conditions are tested once before switching to Waiting, so a condition that
				// is already met continues without a wait.
				TestWaitConditions();

				//don't wait if we don't have to - just go straight ahead
				if (_state.ActiveLineWaitInfo != null && _state.ActiveLineWaitInfo.KeepWaiting)
				{
					if (Processing)
						RunState = ScriptState.Waiting;

					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Starts the continuation timer instead of running lines directly, so the script always
		/// advances from the timer. The reentrancy check refuses a second start while the timer is
		/// enabled or a line is processing; the next-line flag is passed to the tick through the
		/// timer Tag as a one-element array.
		/// </summary>
		private void ContinueRun(bool nextLine)
		{
			//reentrant check so that ActiveLineWaitInfo handling with tmrContinue doesn't get into a bad state
			bool alreadyRunning = _tmrContinue.Enabled | Processing;
			Diagnostics.Assert( ! alreadyRunning );
			if (alreadyRunning)
				return;

			_tmrContinue.Tag = new bool[] { nextLine };
			_tmrContinue.Start();
		}
		#endregion


	}
}
