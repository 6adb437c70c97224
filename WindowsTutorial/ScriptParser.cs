/*
 * Runs a tutorial script one line at a time and resumes it when timers, input hooks, tutorial
 * methods or movie playback report progress. Completion events from TutorialMethods and
 * MovieManager mark a WaitInfo complete and call TestWaitConditions. That method checks the
 * background waits first and then the active line's wait, and the check can set $LastWaitResult,
 * continue the run, play a redo movie or jump to a label. _tmrWait polls every 200 ms while any
 * wait needs a timer, and _tmrContinue restarts the run loop. Async errors go to the OnError
 * label, then to the TrapErrors variable, and otherwise abort the script.
 */
using ManagedWinapi.Windows;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using Utility;
using System.Windows.Forms;
using Utility.Forms;
using System.Security.AccessControl;

namespace WindowsTutorial
{
    public partial class ScriptParser
    {
        private const int MAX_LEVELS = 50;  // the maximum nested loops allowed
        /// <summary>
        /// Prefix for directive variables; PlayMovies reads "$PlayMovies" to decide whether movies
        /// run at all.
        /// </summary>
        public const string DirectiveStartChar = "$";
        /// <summary>
        /// Prefix for special variables; TestWaitConditions writes "$LastWaitResult" with it.
        /// </summary>
        public const string SpecialVarStartChar = "$";
        /// <summary>
        /// The alternatives match "??" as qm; a bare reference such as "?::$user.name#2" (word
        /// chars, '#' and '.'); "{?=expr}" capturing the text up to the first '}' as expr; and a
        /// braced reference "{?any text}" as var.
        /// </summary>
        const string REGEX_VARS = "(?<qm>\\?\\?)|(?<var>\\?(::)?\\$?[\\w#.]+)|\\{\\?=(?<expr>[^}]*)\\}|\\{(?<var>\\?[^}]+)\\}";
        #region Public Properties

        public event EventHandler<SuccessEventArgs> ScriptEnded;
        public event EventHandler Error;
        public event EventHandler LogUpdate;
        public event EventHandler Update;
        /// <summary>
        /// The add and remove accessors on these three events pass subscribers straight to
        /// _methods' events, so handlers attach to TutorialMethods itself.
        /// </summary>
        public event EventHandler<MouseHookEventArgs> GlobalMouseEvent { add { _methods.MouseEvent += value; } remove { _methods.MouseEvent -= value; } }
        public event EventHandler<KeyHookEventArgs> GlobalKeyEvent { add { _methods.KeyEvent += value; } remove { _methods.KeyEvent -= value; } }
        public event EventHandler<InputHookEventArgs> InputBlocked { add { _methods.InputBlocked += value; } remove { _methods.InputBlocked -= value; } }
        /// <summary>
        /// Seconds. 0 sets no timeout, a negative value skips every Play, and a positive value is
        /// multiplied by 1000 before WaitInfo.SetTimeout.
        /// </summary>
        public int MovieTimeout { get; set; } = 0;

        /// <summary>
        /// Builds the expression tokenizer. Strings can be "quoted" or in balanced [brackets], and
        /// an '@' prefix makes either form literal.
        /// </summary>
        internal static ExpressionParser CreateParser()
        {
            string nestedStr = RegexHelper.GetNestedExpr('[', ']', "str");
            string nestedArgs = RegexHelper.GetNestedExpr('(', ')', "args");
            ExpressionParser p = new ExpressionParser();
            p.AddLexer(TokenType.Number, "\\d+(\\.\\d+)?([eE][-+]?\\d+)?");
            p.AddLexer(TokenType.String, "\"(?<str>[^\"]*)\"");
            p.AddLexer(TokenType.String, nestedStr);
            p.AddLexer(TokenType.LiteralString, '@' + nestedStr);
            p.AddLexer(TokenType.LiteralString, '@' + "\"(?<str>[^\"]*)\"");
            // Narrower than REGEX_VARS: inside expressions a variable name stops at '.' or '#', so
            // those characters reach the operator lexer.
            p.AddLexer(TokenType.Variable, "\\?(::)?\\$?[\\w]+");
            // A name starting with a letter or underscore, followed by a balanced parenthesised
            // group, is a function call whose arguments are captured as args.
            p.AddLexer(TokenType.Function, $@"(?<func>[a-z_][\w]*)\s*{nestedArgs}");
            p.AddLexer(TokenType.Nested, nestedArgs);
            // '#' starts a comment only after whitespace, because a bare '#' is also an operator;
            // '//' starts one anywhere.
            p.AddLexer(TokenType.Comment, @"(?:\s+\#|//)(.*)");
            // Matches '#', '->', two-character pairs drawn from - + < > | & (such as "&&", "||",
            // "<<"), and single operators optionally followed by '=' (such as "<=", "!=", ":=").
            p.AddLexer(TokenType.Operator, @"\# | -> | [-+<>|&]{2} | [-<>+*/^%|&!.:=]=?");
            p.AddLexer(TokenType.Whitespace, @"\s+");
            p.AddLexer(TokenType.List, @"[,;]");
            // An unmatched quote, parenthesis or bracket swallows the rest of the line as one
            // Mismatched token.
            p.AddLexer(TokenType.Mismatched, "[\"()[\\]].*");
            p.AddLexer(TokenType.Word, @"\w+");
            return p;
        }

        #endregion

        #region Private Fields

        TutorialMethods _methods = new TutorialMethods();

        MovieManager _movies = new MovieManager();
        /// <summary>
        /// Run state, separate from the per-run details held in _state.
        /// </summary>
        ScriptState _runstate = ScriptState.Stopped;
        Timer _tmrWait = new Timer();
        Timer _tmrContinue = new Timer();
        /// <summary>
        /// Index into _codeLines; ActiveLine reads it directly, so it must stay within the list's
        /// range while a script is active.
        /// </summary>
        int _currentLine = 0;
        string[] _rootScript = { string.Empty };
        /// <summary>
        /// Maps each ScriptLine.FileIndex to a file name; entry 0 is the root script (see
        /// IsCurrentLineInRootFile).
        /// </summary>
        List<string> _includeFiles = new List<string>();
        List<ScriptLine> _codeLines = new List<ScriptLine>();
        List<string> _scriptLog = new List<string>();
        /// <summary>
        /// Registered type names are looked up without regard to case.
        /// </summary>
        Dictionary<string, Type> _types = new Dictionary<string, Type>(StringComparer.InvariantCultureIgnoreCase);
        int _currentProcId = Process.GetCurrentProcess().Id;
        /// <summary>
        /// Per-run state (waits, variables, redo counters, error routing); most handlers
        /// dereference it without a null check.
        /// </summary>
        ScriptInternalState _state = null;
        public string DefaultMovieSubFolder = string.Empty;
        public string DefaultScriptTitle = AppInfo.Title;
        public string DefaultIncludeFolder = AppInfo.Folder;
        public string DefaultScriptFilePath = "<generated>";
        public string DefaultScriptVersion = "0.0";
        /// <summary>
        /// Single-step debugging flags: one is set while paused at a step, the other when the next
        /// step is requested.
        /// </summary>
        bool _waitingForSingleStep = false;
        bool _doNextSingleStep = false;
        Stopwatch _swTime = new Stopwatch();
        int _dbgLevel = 0;
        object _scriptRunLoopToken = null;
        
#pragma warning disable 219

        /// <summary>
        /// Matches "name = value" with a bare word name and captures both sides.
        /// </summary>
        Regex _parseLineRexBeginWait = new Regex(@"^\s*(\w+)\s*=\s*(.*)$", RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches an assignment whose right side starts with "call", such as "?r = call Sub", with
        /// an optional leading '(' or '[' for list targets.
        /// </summary>
        Regex _parseLineRexCallYield = new Regex(@"^\s*(?<var>[([]?\s*\?.+)=\s*(?<method>call\s+.+)(\r|$)",
                                RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
        /// <summary>
        /// IgnorePatternWhitespace drops the literal spaces around '=', so "?x=Func(1)" and "?x =
        /// Func(1)" both match; args captures from '(' to the end of the line.
        /// </summary>
        Regex _parseLineRexFuncCall = new Regex(@"^\s*((?<var>[([]?\s*\?.+) = \s*)?(?<func>\w+)\s*(?<args>\(.*)"
                                            , RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture
                                            | RegexOptions.IgnorePatternWhitespace);
#pragma warning restore 219

        LineParseInfo _parseInfo = new LineParseInfo();

        private Regex _rexScriptVar = new Regex(REGEX_VARS);

        /// <summary>
        /// Anchored form: "?x" or "{?=a+b}" matches as a whole, but "?x + 1" does not.
        /// </summary>
        private Regex _rexSingleScriptVar = new Regex("^(?:" + REGEX_VARS + ")$");

        /// <summary>
        /// The same separators REGEX_VARS allows inside a variable name.
        /// </summary>
        private char[] varSeps = { '.', '#' };

        #endregion

        #region Constructor

        public ScriptParser()
        {
            // ScriptLog wraps _scriptLog without copying it, so entries appended later show
            // through.
            ScriptLog = _scriptLog.AsReadOnly();
            AddKnownTypes();
            BreakPoints = new HashSet<int>();
            PreserveMovieWindows = true;
            IndentSpacesPerTab = 4;
            FlashMovPath = AppInfo.Folder;
            DocsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // Runs before the event subscriptions below, which lead into handlers that read
            // _state.
            ResetScriptState();
            
            // subscribe to our method events:
            _methods.Completed += Methods_Completed;
            _methods.StatusUpdate += Methods_Status;
            _methods.AsyncError += Methods_AsyncError;
            // Taken from configuration.
            _methods.AllowAllCurrentProcessInput = Config.App.AllowAllInputToProcess;
            _methods.AllowMouseMoves = true;
            _methods.InputBlocked += Methods_InputBlocked;

            // subscribe to our movie events:
            _movies.Status += Movies_Status;
            _movies.AsyncError += Movies_AsyncError;
            _movies.MoviesComplete += Movies_MoviesComplete;

            // Setup the test timer interval:
            _tmrWait.Enabled = false;
            // Both timers start disabled and their tick handlers stop them at once, so each enable
            // produces one tick. Wait conditions are polled every 200 ms, and a continuation fires
            // 10 ms after it is scheduled.
            _tmrWait.Interval = 200;
            _tmrWait.Tick += WaitTimer_Tick;
            _tmrContinue.Enabled = false;
            _tmrContinue.Interval = 10;
            _tmrContinue.Tick += TimerContinue_Tick;

            Mode = TutorialMode.Standalone;

        }

        #endregion

        #region Public event handlers

        /// <summary>
        /// Called when the input hook blocks an event. If the input targets any open
        /// TutorialMessageBox, Handled is cleared so the message boxes stay usable while other
        /// input stays blocked.
        /// </summary>
        private void Methods_InputBlocked(object sender, InputHookEventArgs e)
        {
            var forms = FormHelper.FindAllWindows<TutorialMessageBox>();

            foreach (var form in forms)
            {
                if (IsInputDirectedAtWindow(new SystemWindow(form), e))
                {
                    e.Handled = false;
                    return;
                }
            }
        }

        public static bool IsInputDirectedAtWindow(Form subject, InputHookEventArgs e)
        {
            return IsInputDirectedAtWindow(new SystemWindow(subject), e);
        }
        /// <summary>
        /// Keyboard input is judged by the foreground window. Mouse input is judged by the window
        /// under the cursor, hit-tested only when the point lies inside the subject's screen
        /// rectangle. Any other event type, or a click outside the rectangle, returns false.
        /// </summary>
        public static bool IsInputDirectedAtWindow(SystemWindow subject, InputHookEventArgs e)
        {
            SystemWindow w = null;
            if (e is KeyHookEventArgs)
                w = SystemWindow.ForegroundWindow;
            else if (e is MouseHookEventArgs m && subject.ScreenRectangle.Contains(m.Location))
                w = SystemWindow.FromPoint(m.Location);

            if (w != null && w.IsDescendantOf(subject, true, true))
                return true;

            return false;
        }
        /// <summary>
        /// The Tag holds a bool array set by whoever scheduled the continuation; its first element
        /// goes to ContinueRunLoop. The tick does nothing while a line is still being processed.
        /// </summary>
        void TimerContinue_Tick(object sender, EventArgs e)
        {
            _tmrContinue.Stop();
            bool[] ba = (bool[])_tmrContinue.Tag;
            if (!Processing)
                ContinueRunLoop(ba[0]);   // restart execution
        }

        void WaitTimer_Tick(object sender, EventArgs e)
        {
            // StartWaitTimerIfRequired, reached through TestWaitConditions, re-enables the timer
            // if timed waits remain.
            _tmrWait.Stop();
            TestWaitConditions();
        }

        private void Movies_MoviesComplete(object sender, MovieStatusArgs e)
        {
            // The WaitInfo given to _movies.Play comes back as e.State; null means no wait was
            // tied to the movie.
            WaitInfo wi = e.State as WaitInfo;
            if (wi != null)
                WriteLog("Movie completed event: " + FmtLine(wi.Line, true));
            else
                WriteLog("Movie completed event. (Null Wait Token)");
            MarkMoviesComplete(wi, true);
        }

        private void MarkMoviesComplete(WaitInfo movieWait, bool success)
        {
            // A pending Play resume is turned into Next once movies finish, so the script moves on
            // instead of replaying.
            if (_state.ResumeAction == ResumeAction.Play && _state.ResumeLine != null)
                _state.ResumeAction = ResumeAction.Next;
            if (movieWait == null)
                return;

            if (success)
            {
                // The end time of the redo movie drives the two-second window in PlayRedoMovie.
                if (movieWait == _state.RedoStepInfo)
                    _state.LastRedoMovieEnded = DateTime.Now;
            }
            // A wait already cancelled or aborted is not completed again.
            if (movieWait.KeepWaiting) // could already be canceled / aborted
                LineCompletedAsync(movieWait, success);
        }

        private void Movies_AsyncError(object sender, MovieErrorEventArgs e)
        {
            WriteLog("Script aborted due to movie async error: {0}", e.Ex.Message);
            WaitInfo wi = e.State as WaitInfo;
            ScriptLine s = null;
            if (wi != null)
                s = wi.Line;
            OnError(e.Ex, s, true);
        }

        private void Movies_Status(object sender, MovieStatusArgs e)
        {
            WriteLog("{0} Movie Status: {1}", e.Mode, e.Message);
        }

        /// <summary>
        /// With TimeoutShowMovies set, it returns the redo movie's wait, which EvalWaitCondition
        /// makes the current line's wait. Otherwise it jumps to the timeout label and returns null.
        /// </summary>
        private WaitInfo OnTimeout(WaitInfo wi)
        {
            WriteLog("Timeout occured. Current active line:  {0} Timeout Statement Line: {1}",
                FmtLine(ActiveLine, true), FmtLine(wi.Line, true));
            if (_state.TimeoutShowMovies)
                return PlayRedoMovie(wi.Line, wi.Goto);
            else
            {
                WriteLog("Resuming after Timeout at label {0} ({1}).", wi.Goto.Code, FmtLine(wi.Goto));
                GoToLabel(ActiveLine, wi.Goto);
            }
            return null;
        }

        /// <summary>
        /// If a redo movie ended less than 2 seconds ago, nothing plays: wi stays null and control
        /// jumps straight to the label. Otherwise the attempt counter rises while the same
        /// statement and target keep timing out, and resets for a new one.
        /// </summary>
        private WaitInfo PlayRedoMovie(ScriptLine statement, ScriptLine gotoWhenComplete)
        {
            WaitInfo wi = null;
            bool sameStmt = false;
            if ((DateTime.Now - _state.LastRedoMovieEnded).TotalSeconds < 2)
            {
            }
            else
            {
                WaitInfo lastWi = _state.RedoStepInfo;
                _state.RedoStepInfo = null;
                if (lastWi != null)
                    sameStmt = lastWi.Line == statement && lastWi.Goto == gotoWhenComplete;
                if (sameStmt)
                    _state.TimeoutMovieIndex++;
                else
                    _state.TimeoutMovieIndex = 0;

                int index = _state.TimeoutMovieIndex + 1;
                // Comma-separated list in configuration. With "a,b" the first timeout plays a, a
                // repeat plays b, and the third repeat gives index 3 > 2, which asks whether to
                // quit.
                string[] redoMovies = Config.App.RedoStepMovies.Split(',');

                if (index > redoMovies.Length)
                {
                    if (TutorialMessageBox.Show("You have not yet completed this step after {0} attempts. Would you like to quit the lesson and try again later?"
                        .Fmt(index), "Quit Lesson?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // Returning here leaves RedoStepInfo null (cleared above), so a later redo
                        // starts counting from zero.
                        WriteLog("User aborted lesson after {0} redo attempts.", _state.TimeoutMovieIndex);
                        Stop(false, false);
                        return null;
                    }
                    // Declining the quit prompt plays nothing and falls through to the label jump.
                    wi = null;
                }
                else
                {
                    string movieName = redoMovies[index - 1].Trim();
                    WriteLog("Playing Redo-Movie {0}, initiated at {1}", movieName, FmtLine(statement));
                    try
                    {
                        // Each list entry is split on spaces into Play arguments, so an entry such
                        // as "redo1 *" works like a script Play line.
                        wi = PlayMovies(false, movieName.Split(' '), statement);
                    }
                    catch (Exception ex)
                    {
                        OnError(ex, statement, false);
                        return null;
                    }
                }
            }
            // With no movie, the jump happens now. Otherwise the target is stored on the wait, and
            // EvalWaitCondition jumps there when the movie completes.
            if (wi == null)
                GoToLabel(statement, gotoWhenComplete);
            else
                wi.Goto = gotoWhenComplete;
            _state.RedoStepInfo = wi;
            return wi;

        }

        /// <summary>
        /// Parses Play arguments: "x.flv" plays only an FLV, "x *" plays x.swf and x.flv as a pair,
        /// and "a.swf and b.flv nofade" gives both files without fading. A "nofade" in the second
        /// slot turns fading off and leaves no second file.
        /// </summary>
        private WaitInfo PlayMovies(bool helpMode, string[] args, ScriptLine movieLine)
        {
            if (!AsBool(_state.Vars.GetOrDefault(DirectiveStartChar + "PlayMovies", true)))
                return null;

            bool fade = true;
            args = ReplaceScriptVarsArr(args);
            String s1 = args[0];
            string s2 = args.Try(1, string.Empty);
            string s3 = null;
            if (s2.ToLower() == "and")
            {
                s2 = args.Try(2, string.Empty);
                s3 = args.Try(3);
            }
            else
                s3 = args.Try(2);
            if (s2.ToLower() == "nofade")
            {
                fade = false;
                s2 = string.Empty;
            }

            if (s3 != null && s3.ToLower() == "nofade")
                fade = false;

            bool isOrdered = false;
            String swfFile, flvFile;
            // The extension check compares the text exactly as written, so ".FLV" takes the
            // swf/flv branch.
            if (Path.GetExtension(s1) == ".flv")
            {
                flvFile = s1;
                swfFile = s2;
            }
            else if (s2 == "*")
            {
                swfFile = s1 + ".swf";
                flvFile = s1 + ".flv";
                isOrdered = true;
            }
            else
            {
                swfFile = s1;
                flvFile = s2;
            }

            swfFile = FullMoviePath(swfFile);
            flvFile = FullMoviePath(flvFile);

            bool noMovie = false;
            string missingFileMsg = string.Empty;
            if (MovieTimeout < 0)
            {
                noMovie = true;
                WriteLog("Skipping 'Play' because MovieTimeout < 0 ({0}).\r\n", MovieTimeout);
            }
            else if (Config.App.DebugMode | (isOrdered))
            {
                if (StringExtensions.NotEmpty(swfFile) && !File.Exists(swfFile))
                { missingFileMsg += "Ignoring missing SWF: {0}\r\n".Fmt(swfFile); swfFile = string.Empty; }
                if (StringExtensions.NotEmpty(flvFile) && !File.Exists(flvFile))
                { missingFileMsg += "Ignoring missing FLV: {0}\r\n".Fmt(flvFile); flvFile = string.Empty; }
                if (StringExtensions.IsEmpty(flvFile) & StringExtensions.IsEmpty(swfFile))
                {
                    noMovie = true;
                    missingFileMsg += "Skipping 'Play' because both swf and flv are empty.\r\n";
                }
                if (missingFileMsg.Length > 0)
                    WriteLog(missingFileMsg);

            }
            // Runs even when playback is skipped, so a Play line that skips still ends any movie
            // already running.
            StopMovies(false, false);
            WaitInfo wi = new WaitInfo()
                {
                    Line = movieLine,
                    WaitType = WaitType.Callback
                };

            if (noMovie)
            {
                // A skip caused by missing files shows the collected message non-modally and
                // returns that message's wait. Any other skip returns null, so the line does not
                // wait.
                if (StringExtensions.NotEmpty(missingFileMsg))
                    return ShowMessageNonModal(new[] { missingFileMsg, "Information" });
                return null;
            }
            if (MovieTimeout != 0)
                wi.SetTimeout((double)MovieTimeout * 1000);

            // Pending window messages are handled before playback starts.
            Application.DoEvents();
            WriteLog("Initiating movie play: {0}, {1} from line {2}", flvFile, swfFile, FmtLine(movieLine, true));
            // Fading is never used in help mode, whatever the arguments say.
            _movies.Play(swfFile, flvFile, helpMode, wi, fade && (!helpMode));
            return wi;
        }

        /// <summary>
        /// Routes an async method error. Non-syntax errors go to the OnError label if one is set,
        /// otherwise into the TrapErrors variable, and in both cases the pending operation is
        /// cancelled. Syntax errors, or errors with neither route, abort the script.
        /// </summary>
        private void Methods_AsyncError(object sender, TutorialErrorArgs e)
        {
            WaitInfo wi = e.Token as WaitInfo;
            TutorialError et = GetTutorialErrorType(e.Error);
            ScriptLine s = null;
            if (wi != null)
                s = wi.Line;
            Exception ex = GetRealError(e.Error);
            if (et != TutorialError.Syntax && _state.OnErrorGotoLine != null)
            {
                ScriptLine gl = _state.OnErrorGotoLine;
                WriteLog("Error at {0} deferred to OnError label {1} ({2}). Ignored Error: {3}", FmtLine(ActiveLine, true), gl.Code, FmtLine(gl), ex.Message);
                if (wi != null)
                    _methods.CancelOperation(wi);
                GoToLabel(ActiveLine, gl);
                return;
            }
            if (et != TutorialError.Syntax && StringExtensions.NotEmpty(_state.ErrorTrapVarName))
            {
                // Stores the exception object itself, not its message, so the script can inspect
                // it.
                SetVar(_state.ErrorTrapVarName, ex, true, false, false, false);
                WriteLog("Error at {0} stored to TrapErrors variable {1}. Ignored Error: {2}", FmtLine(ActiveLine, true),
                    _state.ErrorTrapVarName, ex.Message);
                if (wi != null)
                    _methods.CancelOperation(wi);
                return;
            }
            else
            {
                if (s == null)
                    WriteLog("Script aborted due to async error initiated at unknown line: {0}",
                                ex.FullHierarchy());
                else
                    WriteLog("Script aborted due to async error initiated at {1}: {0}",
                                ex.FullHierarchy(), FmtLine(s));

                OnError(ex, s, true);
            }
        }

        void Methods_Status(object sender, TutorialStatusArgs e)
        {
            WriteLog("{0}: ".Fmt(e.Level) + e.Status);
        }

        #endregion

        #region Wait handling

        /// <summary>
        /// For timer ticks and completion events, where the break flag is not needed.
        /// </summary>
        private void TestWaitConditions()
        {
            bool breakExecution;
            TestWaitConditions(out breakExecution);
        }

        private void TestWaitConditions(out bool breakExecution)
        {
            breakExecution = false;
            // Pending messages are processed first, because they can stop the script, and the
            // check below must see that.
            Application.DoEvents();
            if (Stopped)
            {
                breakExecution = true;
                return;
            }

            List<WaitInfo> waitItems = _state.WaitItems;
            WaitInfo wi = null;
            try
            {
                for (int i = 0; i < waitItems.Count; i++)
                {
                    wi = waitItems[i];
                    if (wi.PendingRemoval)
                    {
                        // A wait marked for removal is cleared, and the index steps back so the
                        // slot is examined again.
                        ClearWaitCondition(wi);
                        i--;
                    }
                    else if (wi.KeepWaiting)
                    {
                        EvalWaitCondition(wi, out breakExecution);
                        if (breakExecution)
                            break;
                    }
                }

                if (!breakExecution)
                {
                    // The active line's wait is checked only after every background wait, so a
                    // background Goto or timeout that breaks execution takes precedence.
                    wi = _state.ActiveLineWaitInfo;
                    if (wi != null)
                    {
                        Utility.Diagnostics.Assert(wi.KeepWaiting);
                        EvalWaitCondition(wi, out breakExecution);
                        if (wi.Completed)
                        {
                            // Success is stored before the wait is cleared so the next line can
                            // read $LastWaitResult. The run then continues unless a line is
                            // already being processed.
                            SetVar(SpecialVarStartChar + "LastWaitResult", wi.Success);
                            ClearCurrentWait();
                            if (!breakExecution && !Processing)
                                ContinueRun(true);
                        }
                        else if (breakExecution)
                            return;
                    }
                }
                // Skipped when the active wait broke execution without completing, because that
                // path has already scheduled its own continuation.
                StartWaitTimerIfRequired();
            }
            catch (Exception ex)
            {
                breakExecution = true;
                Exception wrapped = new Exception("Error occured while testing script wait conditions: " + ex.Message, ex);
                if (wi != null)
                    OnError(wrapped, wi.Line, true);
                else
                    OnError(wrapped, null, true);
            }
        }

        /// <summary>
        /// Enables the poll timer only while at least one background or active wait needs it. For
        /// example, a single expression wait keeps it running, and none leaves it off.
        /// </summary>
        private void StartWaitTimerIfRequired()
        {
            if (_state.Finished)
            {
                _tmrWait.Enabled = false;
                return;
            }

            Utility.Diagnostics.Assert(Active);
            int timedWaits = 0;
            foreach (WaitInfo wi in _state.WaitItems)
                if (wi.RequiresTimer)
                    timedWaits++;
            WaitInfo activeWait = _state.ActiveLineWaitInfo;
            if (activeWait != null && activeWait.RequiresTimer)
                timedWaits++;
            _tmrWait.Enabled = timedWaits != 0;
        }

        private void AsyncSetCurrentLineWait(WaitInfo wi)
        {
            ClearCurrentWait();
            _state.SetWait(wi);
        }

        private void EvalWaitCondition(WaitInfo wi, out bool breakExecution)
        {
            breakExecution = false;
            if (!wi.KeepWaiting)
                return;

            try
            {
                // The expression is re-evaluated on every poll, and Invert flips the test: with
                // Invert set, a false expression counts as success. Expiry is checked only when
                // the expression does not complete the wait, and it marks the wait failed.
                if (StringExtensions.NotEmpty(wi.Expression) && AsBool(EvalExp(wi.ParsedExpression)) ^ wi.Invert)
                    wi.MarkComplete(true);
                else if (wi.Expired)
                    wi.MarkComplete(false);

                if (wi.PendingCompletion && !wi.PendingRemoval)
                {
                    // Marking the wait handled keeps the completion steps below from running twice
                    // for the same wait.
                    wi.MarkHandled();
                    // A plain Delay on the active line with no goto, run-on-complete or expression
                    // is left out of the log.
                    if (wi.WaitType != WaitType.Delay || wi != _state.ActiveLineWaitInfo
                        || wi.Goto != null || wi.RunOnComplete != null || wi.Expression != null)
                        WriteLog("Wait Condition Completed. {0} Success: {1}", wi, wi.Success);

                    // A failed wait that belongs to a playing movie also stops that movie.
                    if (!wi.Success && (_movies.Flv.State == wi || _movies.Swf.State == wi))
                        StopMovies(false, false);

                    if (wi.WaitType == WaitType.TimeOut)
                    {
                        breakExecution = true;
                        // A timeout always breaks the current evaluation, and the current line's
                        // wait is replaced by whatever OnTimeout returns.
                        AsyncSetCurrentLineWait(OnTimeout(wi));
                        return;
                    }
                    if (StringExtensions.NotEmpty(wi.RunOnComplete))
                    {
                        EvalWait(wi, out breakExecution);
                        if (breakExecution)
                            return;
                    }
                    if (wi.Goto != null)
                    {
                        breakExecution = true;
                        // The jump has no source line because the wait may finish while another
                        // line is active.
                        GoToLabel(null, wi.Goto);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                breakExecution = true;
                string msg = "Error while evaluating wait condition {0}: {1}".Fmt(wi, ex.Message);
                OnError(new Exception(msg, ex), wi.Line, true);
            }
        }

        private void LineCompletedAsync(WaitInfo wi, bool success)
        {
            // Marks the wait and tests all conditions at once instead of waiting for the next 200
            // ms tick.
            wi.MarkComplete(success);
            TestWaitConditions();
        }

        private void Methods_Completed(object sender, TutorialCompleteArgs e)
        {
            // Only WaitInfo tokens complete waits; null or other tokens are just logged.
            if (e.Token == null)
                WriteLog("Method completed with null token");
            else if (e.Token is WaitInfo)
                LineCompletedAsync(e.Token as WaitInfo, e.Success);
            else
                WriteLog("Method completed with {0} token {1}.", e.Token.GetType().Name, e.Token.ToString());
        }

        #endregion

        #region Public Methods

                
        private string FmtLine(ScriptLine line, bool includeCode)
        {
            return FmtLine(line, "File: {fn}  Line: {l}  Code: \"{c}\"");
        }
        private string FmtLine(ScriptLine line)
        {
            return FmtLine(line, null);
        }
        /// <summary>
        /// A null line returns a placeholder. Otherwise ScriptLine.ToString receives _includeFiles
        /// to turn FileIndex into a file name, with {fn}, {l} and {c} in the format standing for
        /// file, line and code.
        /// </summary>
        private string FmtLine(ScriptLine line, string format)
        {
            if (line == null)
                return "<line information unavailable>";
            return line.ToString(_includeFiles, format);
        }
        
        #endregion

        #region Public properties

        public MovieManager Movies { get { return _movies; } }
        public TutorialMode Mode { get; set; }

        #endregion

        #region Private properties

        /// <summary>
        /// Throws ArgumentOutOfRangeException if _currentLine is outside _codeLines.
        /// </summary>
        ScriptLine ActiveLine { get { return _codeLines[_currentLine]; } }
        int ActiveLineIndex { get { return _currentLine; } }
        public bool IsCurrentLineInRootFile { get { return ActiveLine.FileIndex == 0; } }
        /// <summary>
        /// Looks up ActiveLine.FileIndex in _includeFiles to get the name of the current file.
        /// </summary>
        public string CurrentLineFile { get { return _includeFiles[ActiveLine.FileIndex]; } }
        #endregion
    }
}
