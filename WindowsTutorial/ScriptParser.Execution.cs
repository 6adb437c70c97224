/*
 * Runs a parsed tutorial script one line at a time. ContinueRunLoop walks _codeLines from
 * _currentLine and dispatches on each line's type. Code, Loop and Condition lines go to ParseLine,
 * which rewrites the text through DoLineChanges, splits it into a command and arguments, and runs
 * it. A command that must block returns a WaitInfo, which the loop hands to _state.SetWait before
 * it stops advancing; a wait given a name through BeginWaitName is instead stored in a variable
 * and added to the background wait list. Errors are sent to an OnError label or a trap variable
 * when one is set, and otherwise stop the script.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using Utility;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections;
using System.Web;

namespace WindowsTutorial
{
    public partial class ScriptParser
    {
        //Creates the next script execution routine that will call itself multiple times until a wait occurs or the script stops.
        private void ContinueRunLoop(bool nextLine)
        {             
            // A new token object marks this run; if ContinueRunLoop is entered again while this
            // loop is still going, _scriptRunLoopToken is replaced and the checks below end the
            // older loop.
            RunState = ScriptState.Processing;
            _scriptRunLoopToken = new object();
            object token = _scriptRunLoopToken;  //save the token to check if it changed
            
            // Checked before _currentLine is advanced, so a pending wait leaves the line pointer
            // where it was.
            if (CheckAsyncWaitAdded()) return; //this is the case when a section ends and starts waiting for a movie
            //continue processing script, next line.
            if (nextLine) _currentLine++;
            OnUpdate();
            // Checked again after OnUpdate, so a wait that is present at this point stops the run
            // before any line executes.
            if (CheckAsyncWaitAdded()) return;

            // Holds the blocking wait returned by ParseLine, from the switch below to the wait
            // check at the end of the same pass.
            WaitInfo waitItem = null;
            while (_runstate == ScriptState.Processing && token == _scriptRunLoopToken)
            {
                Utility.Diagnostics.Assert(!CheckAsyncWaitAdded(),"Why are we running when we should be waiting?");

                // Running past the last line is the normal way a script ends: Stop(false, true) is
                // called and the loop exits.
                if (_currentLine >= _codeLines.Count)
                {
                    //means loop has exited at the end of the script.
                    WriteLog("Script Finished");
                    Stop(false, true);
                    break;
                }

                if (_currentLine < 0)
                {
                    // This throw is outside the try below, so it never reaches the OnError or
                    // TrapErrors handling and propagates out of ContinueRunLoop.
                    throw new TutorialException("Line index out of bounds: " + _currentLine, TutorialError.Runtime);
                    
                }
                
                // Runs exactly once per outer pass, except for Debug lines, which advance
                // _currentLine and use continue to read the next line straight away.
                while(true) //repeats when a debug line is skipped.
                {
                    var currentLine = _codeLines[_currentLine]; //get script instruction to parse now.
                    if (currentLine.FileIndex == 0) OnUpdate();
                    //Don't execute sub-function code blocks in Normal processing to skip over them.
                    try
                    {
                        switch (currentLine.Type)
                        {
                            case LineType.BlockEnd:
                                // A block end's RefLine is its block start, and the block start's
                                // RefLine is the statement that owns the block, as the Loop check
                                // in the BlockStart case also relies on; it is read before
                                // ExitBlock pops the frame.
                                var blockStart = currentLine.RefLine.RefLine;
                                ExitBlock(false, false, false);
                                if (blockStart.Type == LineType.Loop)
                                {
                                    // After ExitBlock, _state.Frame is the frame that holds the
                                    // loop statement, so the counter lives there; SetNextLine
                                    // sends control back to re-run the loop statement, where for,
                                    // loop and foreach test the counter. Example: "loop 3" passes
                                    // with counters 0, 1 and 2, then fails at 3.
                                    _state.Frame.LoopCounter++; //inc loop counter on block end and if loop, set then next line.
                                    SetNextLine(blockStart); //Then loop back to beginning and don't increment line again.
                                }
                                break;
                            case LineType.BlockStart:
                                // A block owned by a loop gets its waits reset on every pass
                                // before PushStack opens a new frame for the block.
                                if (currentLine.RefLine.Type == LineType.Loop) ResetWaitInfoForBlock(currentLine); //reinitialize any waits for new clone                                
                                PushStack(currentLine);
                                break;
                            case LineType.Function: //lands on function start if script run straight through                            
                                // A function body runs only when the current frame was started at
                                // this line, which is the case on entry through a call;
                                // straight-through processing jumps to the function's EndLine
                                // instead, so the body is not run inline.
                                if (_state.Frame.BlockStartLine == currentLine)
                                {
                                    if (ShouldEnterBreakMode()) return;
                                }
                                else SetCurrentLine(currentLine.EndLine); //skip to function end
                                break;
                            case LineType.Code:                            
                            case LineType.Loop:                            
                            case LineType.Condition:
                                //Parse a statement (that affects flow of processing)
                                if (ShouldEnterBreakMode()) return;
                                // The only case that can produce a blocking wait; any value set
                                // here is dealt with after the try/catch.
                                waitItem = ParseLine(currentLine);                                
                                break;
                            case LineType.Label:                            
                                //do nothing with labels when processing the script linearly (jump happen elsewhere)
                                if (ShouldEnterBreakMode()) return;
                                break;
                            case LineType.Section:
                                //a section is a group of instructions without a new stack frame.
                                if (ShouldEnterBreakMode()) return;
                                // Each section boundary logs its name, moves a negative
                                // MovieTimeout up by one toward zero, clears waits and error
                                // handling through EndSection, and records the section as the
                                // resume point.
                                Application.DoEvents();
                                WriteLog("Entering Section \"{0}\"",currentLine.Code);
                                if (MovieTimeout < 0) MovieTimeout+=1;
                                EndSection();
                                _state.ResumeLine = currentLine;
                                break;
                            case LineType.Debug:                                
                                // The pointer moves past the Debug line before printing, so the
                                // printed line and the state belong to the line that follows;
                                // Debugger.Break only has an effect when a debugger is attached.
                                _currentLine++;
                                Debug.Print("Line {0} State:\r\n{1}", FmtLine(_codeLines[_currentLine]),_state.ToString(ScriptStateInfo.All));
                                Debugger.Break();                                
                                continue;
                            case LineType.Return:
                                if (ShouldEnterBreakMode()) return;
                                ReturnFromCall(currentLine);
                                break;
                            default:
                                Debugger.Break();
                                break;
                        }                        
                    }
                    catch (Exception rawEx)
                    {
                        // Reflection-invoked methods wrap their exceptions in
                        // TargetInvocationException, so the error is unwrapped before its type and
                        // message are used.
                        var ex = GetRealError(rawEx); //this part attempts to get a real error not a reflection error
                        var type = GetTutorialErrorType(ex);
                        // Syntax errors always abort the script. For other errors, including
                        // non-TutorialException ones classed as Unknown, an OnError label takes
                        // priority over a TrapErrors variable.
                        if (type != TutorialError.Syntax && _state.OnErrorGotoLine != null)
                        {
                            //handled exception                        
                            var errLine = _state.OnErrorGotoLine;
                            WriteLog("Error at {0} deferred to OnError label {1} ({2}). Ignored Error: {3}", FmtLine(ActiveLine), errLine.Code, FmtLine(errLine), ex.Message);
                            GoToLabel(currentLine, errLine);
                        }
                        else if (type != TutorialError.Syntax && _state.ErrorTrapVarName.NotEmpty())
                        {
                            var errLine = _state.OnErrorGotoLine;
                            // The exception object itself is stored in the trap variable, and
                            // execution carries on through the normal end of the pass.
                            SetVar(_state.ErrorTrapVarName, ex, true, false, false);
                            WriteLog("Error at {0} stored to TrapErrors variable {1}. Ignored Error: {2}", FmtLine(ActiveLine,true), _state.ErrorTrapVarName, ex.Message);
                        }
                        else
                        {
                            //normal error causes complete stop                                                                                 
                            WriteLog("Script aborted due to {2} error at {1}: {0}", ex.Message, FmtLine(currentLine),type);
                            // With no handler, OnError is raised and this run ends without
                            // advancing the line pointer.
                            OnError(ex, ActiveLine, false);
                            return;                            
                        }
                    }
                    break;
                }

                //single-step mode.
                if (SingleStepMode) _waitingForSingleStep = true;                
                // The token can change during the line just executed or during DoEvents below, so
                // it is compared both before and after DoEvents.
                if (token != _scriptRunLoopToken) break; //prevent multi-threaded concurrency issues (only setup to prevent multi-run)
                Application.DoEvents(); //may be single stepping
                if (CheckAsyncWaitAdded()) break;
                
                //break loop for wait conditions.
                //Note: statements that do not block do not add wait conditions (they need to operate on a group of waits)
                if (token != _scriptRunLoopToken) break;  //prevent multi-threaded concurrency issues (only setup to prevent multi-run)
                // A blocking wait is registered only after the line has fully run; if registering
                // it makes an async wait active, the loop breaks before the pointer advances.
                if (waitItem != null)
                {
                    _state.SetWait(waitItem);
                    waitItem = null;
                    if (CheckAsyncWaitAdded()) break;
                }
                // Reached only when none of the breaks above fired, so a run that stops always
                // leaves _currentLine on the line that caused the stop.
                _currentLine++; //go to next line only if not waiting.

            }
        }

        /// <summary>
        /// Resets per-section state: all waits, the OnError label, the TrapErrors variable, and the
        /// method input allowances and mouse-move blocks. It is called at every Section line and by
        /// the endsection command.
        /// </summary>
        private void EndSection()
        {
            ResetAllWaits();
            _state.OnErrorGotoLine = null;
            _state.ErrorTrapVarName = null;
            _methods.AllowedInput.Clear();
            _methods.BlockMouseMoves.Clear();
        }

        /// <summary>
        /// Any exception that, once unwrapped, is not a TutorialException is reported as Unknown;
        /// the type is not Syntax, so OnError and TrapErrors can still catch it.
        /// </summary>
        private TutorialError GetTutorialErrorType(Exception ex)
        {
            var result = TutorialError.Unknown;
            ex = GetRealError(ex);
            if (ex is TutorialException) result = (ex as TutorialException).ErrorType;
            return result;
        }
        /// <summary>
        /// The loop removes every nested TargetInvocationException layer, not just the outermost
        /// one.
        /// </summary>
        private Exception GetRealError(Exception ex)
        {
            while (ex is TargetInvocationException) ex = ex.InnerException;
            return ex;
        }

        /// <summary>
        /// Rewrites the line in a fixed order before execution, and each step sees the output of
        /// the one before. A leading "?=" gets variable substitution; the begin-wait pattern pulls
        /// out a wait name and keeps the rest of the statement; the call-yield pattern pulls out
        /// the yield variable list; and the function-call pattern turns calls to user functions
        /// into "call name", with parsed arguments stored in info. Other call-shaped text that is
        /// not a control word gets an "eval " prefix.
        /// </summary>
        private void DoLineChanges(ref string line, ref LineParseInfo info)
        {                                                            
            //Prescan code to handle high-level keywords and syntax
            if (line.StartsWith("?=")) line = ReplaceScriptVars(line); //handle known special "?=" case (faster than finding by regex)            
            var match = _parseLineRexBeginWait.Match(line);
            if (match.Success)
            {
                info.BeginWaitName = match.Groups[1].Value;
                line = match.Groups[2].Value;                                                                        
            }
            match = _parseLineRexCallYield.Match(line);
            if (match.Success)
            {
                info.FunctionYieldVars = match.Groups["var"].Value.Trim();
                line = match.Groups["method"].Value;
            }
            match = _parseLineRexFuncCall.Match(line);
            if (match.Success)
            {
                // User functions are found by looking up the lower-cased name in _state.Labels, so
                // the match ignores case.
                if (_state.Labels.ContainsKey(match.Groups["func"].Value.ToLower())) //is this a user defined function?
                {
                    if (match.Groups["var"].Success) info.FunctionYieldVars = match.Groups["var"].Value.Trim();
                    line = "call " + match.Groups["func"].Value;
                    var argExpr = ParseExpr(match.Groups["args"].Value);
                    // The arguments are normalised to an object array: Empty becomes a zero-length
                    // array, and a single value such as 5 from "foo(5)" becomes a one-element
                    // array holding 5.
                    if (argExpr is Empty) argExpr = new object[0];
                    if (!(argExpr is object[])) argExpr = new object[] { argExpr };
                    info.FunctionArgs = (object[])argExpr;
                }
                else if (!SpecialWords[ScriptSyntaxStyles.ControlWord].Contains(match.Groups["func"].Value, StringComparer.CurrentCultureIgnoreCase)) //conflicting with other keyword use.
                    line = "eval " + line; //treat like a method call
                
            }
        }

        /// <summary>
        /// Executes one statement and returns a wait only when the script must block on it.
        /// _parseInfo is a field, not a local, so a wait name, WaitGoto label, yield variables or
        /// function arguments set while handling one line stay there until a later step uses and
        /// clears them.
        /// </summary>
        private WaitInfo ParseLine(ScriptLine currentLine)
        {
            //break stuff into command name and args
            Func<string, string> replaceVars = ReplaceScriptVars;
            Func<string[], string[]> replaceVarsArr = ReplaceScriptVarsArr;            
            bool cond = false;
            string line = currentLine.Code; //line to process
            int depth = currentLine.Level;

            string cmd, args;

            // FunctionArgs and FunctionYieldVars set here are used by the "call" case below, which
            // clears them.
            DoLineChanges(ref line, ref _parseInfo);
            WaitInfo waitResult = null;

            //------------------------------------------------------------------------------------
            //Execute other internal commands that need to be handled by the parser manually.

            if (line.StartsWith("?"))
            {
                // Lines starting with "?" are evaluated as expressions in assignment mode, so
                // "?name = value" becomes an assignment rather than a comparison.
                ParseExpr(line, true); //handles ?varassignment    
            }
            else
            {
                // The command is the text before the first space and the rest is the argument
                // string; case labels below compare against the lower-cased command.
                line.Divide(new[] { ' ' }, out cmd, out args);
                args = args.Trim();
                if (args.StartsWith("?=")) args = replaceVars(args.Substring(2).Trim());
                var argsA = SplitArgs(args);
                bool checkCond = false; //true when a false condition skips to the end of the block
                switch (cmd.ToLower())
                {
                    case "local":
                    case "global":
                    case "set":                        
                        var isGlobal = cmd.ToLower() == "global"; //global?
                        var isLocal = cmd.ToLower() == "local"; //local of substack only                
                        // local and global only assign names that are still undefined, while set
                        // always assigns. The value is the expression after the first '=' in the
                        // raw argument text and is Undefined when there is none; every name in the
                        // first argument, split on spaces and commas, gets that same value.
                        var onlySetIfUndefined = isGlobal | isLocal;
                        object setVal = Undefined.Default;
                        if (argsA.Length > 1 && args.IndexOf('=') != -1)
                        {
                            setVal = ParseExpr(args.Substring(args.IndexOf('=') + 1));
                        }
                        SetVarList(argsA[0].Split(" ,".ToCharArray(), StringSplitOptions.RemoveEmptyEntries), setVal, isGlobal, isLocal, onlySetIfUndefined);
                        break;
                    case "unset":                        
                        UnsetVars(argsA[0].Split(" ,".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));
                        break;
                    case "eval":
                        ParseExpr(args, true); //a more flexible ?function call/eval syntax.
                        break;
                    case "beginwait":
                        _parseInfo.BeginWaitName = argsA[0]; //begin wait gives a name to a complex function/waitslist
                        break;
                    case "$script":
                        _state.ScriptTitle = replaceVars(args);
                        break;
                    case "$file":
                        _state.ScriptFilePath = replaceVars(args);
                        break;
                    case "$version":
                        _state.ScriptVersion = replaceVars(args);
                        break;
                    case "$verify":
                        VerifyScriptState(replaceVars(argsA[0]), replaceVars(argsA[1]));
                        break;
                    case "$info":
                        WriteLog(ScriptInfo + "\r\n" + _state.ToString(ScriptStateInfo.StateFields | ScriptStateInfo.Variables));
                        break;
                    case "$clear": //clear the log
                        ClearLog();
                        break;
                    case "$break": //enter break mode at this line
                        WriteLog("Breakpoint encountered. Waiting Indefinitely.");
                        SingleStepMode = true;
                        break;
                    case "$waitinterval":
                        // int.Parse throws on non-integer text; that exception is not a
                        // TutorialException, so it is classed as Unknown and can be caught by
                        // OnError.
                        _tmrWait.Interval = int.Parse(replaceVars(argsA[0]));
                        break;
                    case "$flashfolder":
                        _state.MovieSubFolder = replaceVars(args).DeQuote();
                        break;
                    case "$debug":
                        Debug.Print(replaceVars(args)); //used for debugging script
                        break;
                    case "onerror":
                        // An empty first argument or "clear" drops the OnError label and leaves
                        // any TrapErrors variable as it is; setting a label clears the trap
                        // variable, so only one of the two handlers is active at a time.
                        if (argsA.Try(0).IsEmpty() || argsA.Try(0).ToLower() == "clear") _state.OnErrorGotoLine = null;
                        else
                        {
                            _state.OnErrorGotoLine = GetLabel(replaceVars(argsA[0]), true, currentLine);
                            _state.ErrorTrapVarName = null; //clear out var setting if this is used.
                        }
                        break;
                    case "minimizeallwindows":
                        MinimizeUserWindows();
                        break;
                    case "traperrors":                    
                        // The trap variable defaults to "$err" and starts as null, and any OnError
                        // label is dropped, which is the mirror of the onerror case.
                        _state.ErrorTrapVarName = argsA.Try(0, "$err");
                        SetVar(_state.ErrorTrapVarName, null, true, false, false);
                        _state.OnErrorGotoLine = null;                    
                        break;
                    case "debug":
                        WriteLog(replaceVars(args));
                        break;
                    case "resume":
                        // With no arguments the resume point is given as "here" and the second
                        // value is empty.
                        SetResumeLine(currentLine, replaceVars(argsA.Try(0,"here")), replaceVars(argsA.Try(1,string.Empty)));
                        break;
                    case "testerror":
                        throw new TutorialException("Test Error",TutorialError.Runtime);
                    case "cleartimeout":
                        RemoveWaitConditions(WaitType.TimeOut);
                        break;
                    case "hideflash":
                        var movie = replaceVars(args);
                        // With no argument every movie is hidden; otherwise the argument is parsed
                        // as a FlashMode name and only that movie is hidden.
                        if (movie.IsEmpty()) _movies.ShowAll(false);
                        else
                        {
                            var mode = EnumHelper.Parse<FlashMode>(movie);
                            _movies.GetMovie(mode).Hide();
                        }
                        break;
                    case "starttimer":
                        StartUserTimer(argsA.Try(0));
                        break;
                    case "call":
                        // A call made from a line whose Section has type Section is recorded as
                        // the root calling line.
                        if (currentLine.Section.Type == LineType.Section) _state.RootCallingLine = currentLine;
                        // Arguments prepared by DoLineChanges take priority; otherwise the
                        // remaining split arguments after the function name are filled in. Both
                        // parse-info fields are cleared before the call so they cannot carry over
                        // to a later call.
                        object[] funcArgs = _parseInfo.FunctionArgs ?? FillInVarsArr(argsA.SubArray(1));
                        var yieldVar = _parseInfo.FunctionYieldVars;
                        _parseInfo.FunctionYieldVars = null;
                        _parseInfo.FunctionArgs = null;
                        CallUserFunction(currentLine, replaceVars(argsA[0]), funcArgs,yieldVar);                        
                        break;
                    case "if":
                        cond = ParseScriptTest(args);
                        // The result is kept on the current frame so that later else and elseif
                        // lines at the same level can read it.
                        _state.Frame.LastIfResult = cond;
                        checkCond = true;
                        break;
                    case "ifnot":
                        cond = !ParseScriptTest(args);
                        _state.Frame.LastIfResult = cond;
                        checkCond = true;
                        break;
                    case "#IF":
                        _state.Frame.LastIfResult = cond;
                        checkCond = true;
                        break;
                    case "else":
                        // else only inverts the stored result and does not update it.
                        cond =  !_state.Frame.LastIfResult;
                        checkCond = true;
                        break;
                    case "elseif":
                        // The test runs only when no earlier branch succeeded; otherwise cond
                        // stays false and the block is skipped. Example: after "if" succeeds,
                        // LastIfResult is true, so an elseif skips its block without evaluating
                        // its test.
                        if (!_state.Frame.LastIfResult)
                        {
                            cond = ParseScriptTest(args);
                            _state.Frame.LastIfResult = cond;
                        }
                        checkCond = true;
                        break;
                    case "elseifnot":
                        if (!_state.Frame.LastIfResult)
                        {
                            cond = !ParseScriptTest(args);
                            _state.Frame.LastIfResult = cond;
                        }
                        checkCond = true;
                        break;
                    case "while":
                        cond = ParseScriptTest(args);
                        checkCond = true;
                        break;
                    case "until":
                        cond = !ParseScriptTest(args);
                        checkCond = true;
                        break;
                    case "for":
                        // Arguments are read at positions 0 (variable), 2 (start), 4 (end) and 6
                        // (step, default 1). With start 1, end 3 and step 1, passes with counters
                        // 0, 1 and 2 set the variable to 1, 2 and 3; on the next pass it becomes
                        // 4, the test 4 <= 3 fails, and the block is exited.
                        if (_state.Frame.LoopCounter == 0) SetVar(argsA[0], ParseExpr<int>(argsA[2]));
                        else SetVar(argsA[0], ParseExpr<int>(argsA[0]) + ParseExpr<int>(argsA.Try(6, "1")));
                        cond = ParseExpr<int>(argsA[0]) <= ParseExpr<int>(argsA[4]);
                        checkCond = true;
                        break;
                    case "foreach":
                        //setup iteration object
                        var enumerator = _state.Frame.LoopEnumerator;
                        // The enumerator is created on the first pass and kept on the frame, and
                        // each pass calls MoveNext once; a non-IEnumerable collection is a Syntax
                        // error, so OnError cannot catch it.
                        if (enumerator == null)
                        {
                            var collObj = ParseExpr(argsA[2]);
                            var iterable = collObj as IEnumerable;
                            if (iterable == null) throw new TutorialException("The second argument in a ForEach statement must implement IEnumerable. Specified object Type: " + (collObj == null ? "null" : collObj.GetType().Name), TutorialError.Syntax);
                            _state.Frame.LoopEnumerator = enumerator = iterable.GetEnumerator();
                        }
                        else enumerator = _state.Frame.LoopEnumerator; //warning: enumerator will reset if the batch ends prematurely - disallow waiting within a foreach loop
                        cond = enumerator.MoveNext();
                        if (cond) SetVar(argsA[0], enumerator.Current);                        
                        checkCond = true;
                        break;
                    case "loop": //decide to redo or exit the loop
                        // With no argument the limit is int.MaxValue, so the loop in practice only
                        // ends through break, goto or an error.
                        cond = _state.Frame.LoopCounter < ParseExpr<int>(argsA.Try(0, int.MaxValue.ToString()));
                        checkCond = true;
                        break;
                    case "#BLOCK":
                        checkCond = true;
                        break;
                    case "endsection":
                        EndSection();
                        break;
                    case "goto":
                        GoToNamedLabel(currentLine, replaceVars(argsA[0]));
                        break;
                    case "redo": //find label at beginning of redo to start over.                                            
                        waitResult = PlayRedoMovie(currentLine, GetLabel(replaceVars(argsA[0]), true, currentLine));                        
                        break;                        
                    case "break":
                        // Outside an indented block, or when the helper reports that no block was
                        // exited, break and continue raise Syntax errors.
                        if (depth == 0 || !ExitLoopBlock()) throw new TutorialException("Break statement encountered outside of loop or indented block.", TutorialError.Syntax);
                        break;
                    case "continue":
                        if (depth == 0 || !ContinueLoopBlock()) throw new TutorialException("Continue statement encountered outside of loop or indented block.", TutorialError.Syntax);
                        break;
                    case "error":
                        // Both handlers are cleared before the throw, so a script error always
                        // reaches the abort branch of the catch in ContinueRunLoop.
                        _state.OnErrorGotoLine = null;
                        _state.ErrorTrapVarName = null;
                        throw new TutorialException(replaceVars(argsA[0]),TutorialError.Runtime);
                    case "exit":                        
                        // The one boolean, which defaults to true, is passed as both Stop
                        // arguments, while abort always passes false for both.
                        var keepSettings = AsBool(replaceVars(argsA.Try(0, "true")));
                        WriteLog("Script Exit: "+keepSettings);
                        Stop(keepSettings, keepSettings);
                        break;
                    case "abort":
                        WriteLog("Script Aborted");
                        Stop(false,false);
                        break;
                    case "stopflash":
                        StopMovies( AsBool(argsA.Try(0)),AsBool(argsA.Try(1)));
                        break;
                    case "magnify":
                    case "blockmouseover":
                        // When no wait name was given, these commands get "$magnify" or
                        // "$blockmouseover", so their wait is stored and tracked in the background
                        // instead of blocking the script.
                        if (_parseInfo.BeginWaitName.IsEmpty()) _parseInfo.BeginWaitName = "$" + cmd.ToLower(); //so we can do mouse overs in the background.
                        waitResult = CallTutorialMethod(cmd, args, argsA, currentLine);
                        break;
                    case "pause":
                        // pause has no default name, so its Delay wait is returned and blocks the
                        // script; the number is parsed with the invariant culture, so "1.5" works
                        // whatever the machine's locale.
                        waitResult = new WaitInfo() { WaitType = WaitType.Delay };
                        waitResult.SetTimeout(double.Parse(replaceVars(argsA[0]), CultureInfo.InvariantCulture));                        
                        break;
                    case "delay":                                    
                        // delay defaults to the name "$delay", so it runs in the background; any
                        // text after the first space is stored as RunOnComplete.
                        if (_parseInfo.BeginWaitName.IsEmpty()) _parseInfo.BeginWaitName = "$delay";
                        waitResult = new WaitInfo() { WaitType = WaitType.Delay };
                        string ts1, ts2;
                        args.Divide(" ", out ts1, out ts2);
                        waitResult.SetTimeout(double.Parse(replaceVars(ts1), CultureInfo.InvariantCulture));
                        waitResult.RunOnComplete = ts2.Trim();
                        break;
                    case "timeout":
                        if (_parseInfo.BeginWaitName.IsEmpty()) _parseInfo.BeginWaitName = "$timeout";
                        waitResult = new WaitInfo() { WaitType = WaitType.TimeOut };
                        // Unlike pause and delay, the timeout number is multiplied by 1000 before
                        // SetTimeout, so "timeout 2 label" passes 2000; when the wait expires it
                        // goes to the label in the second argument.
                        waitResult.SetTimeout(1000*double.Parse(replaceVars(argsA[0]), CultureInfo.InvariantCulture));                        
                        waitResult.Goto = GetLabel(replaceVars(argsA[1]), true, currentLine);
                        break;
                    case "waitwhile":
                    case "waituntil":
                    case "wait":
                        // Only waitwhile sets Invert; wait and waituntil use the expression as it
                        // is.
                        cond = cmd.ToLower() == "waitwhile";
                        waitResult = new WaitInfo() { Expression = args, Invert = cond, WaitType = WaitType.Expression };
                        break;
                    case "waitgoto":
                        // With exactly two arguments the wait and its label are built here;
                        // otherwise only the label name is stored, to be attached to the wait
                        // produced further down.
                        if (argsA.Length == 2) waitResult = new WaitInfo() { WaitType = WaitType.Expression, Expression = args, Goto = GetLabel(replaceVars(argsA[0]), true, currentLine) };
                        else _parseInfo.WaitGotoLabel = replaceVars(argsA[0]);
                        break;
                    case "message":
                        waitResult = ShowMessageNonModal(replaceVarsArr(argsA));
                        break;
                    case "clearwaitlist":
                        _state.WaitItems.Clear(); //remove multiple waits for thing like eye tracking.
                        break;
                    case "clearwait":
                        // Each argument names a variable holding a WaitInfo, and that wait is
                        // removed.
                        foreach (var wName in argsA)  (GetVarSimple(wName) as WaitInfo).Remove();                        
                        break;
                    case "waitfor":
                    case "waitforany":
                        var type = cmd.ToLower() == "waitforany" ? "any" : "all"; 
                        // Builds a wait expression from the argument list; for example "waitfor
                        // $w1, $w2" becomes AreWaitsComplete([$w1, $w2], all).
                        waitResult = new WaitInfo() { WaitType = WaitType.Expression, Expression = "AreWaitsComplete([{0}], {1})".Fmt(args,type) };
                        break;
                    case "testerrorasync":
                        break;
                    case "playflash":
                    case "play":
                    case "playhelp":
                        if (cmd.ToLower() == "playflash") WriteLog("PlayFlash is deprecated. Use 'Play' instead.");
                        var isHelp = cmd.ToLower() == "playhelp";
                        waitResult = PlayMovies(isHelp, argsA,currentLine);
                        // The resume line is set only when a wait was returned, no wait name is
                        // pending, and the stack is at its base frame.
                        if (waitResult != null & (_parseInfo.BeginWaitName.IsEmpty() & _state.CurrentStackIndex == 0)) SetResumeLine(currentLine,"play",null); //only set the resume line if it's not part of an async function.
                        break;
                    default: //Not a command, is it a variable or something else.
                        // "$name = expr" stores the value straight into _state.Vars. With "$x = 3"
                        // the command is "$x" and the text after '=' is " 3"; when there is no
                        // '=', IndexOf returns -1 and the whole argument string is used.
                        if (cmd.StartsWith("$")) //def var to expression
                        {
                            var vPos = args.IndexOf('=');
                            _state.Vars.AddOrReplace(cmd, ParseExpr(args.Substring(vPos + 1)));
                        }
                        else
                        {

                            // Any other command is passed on to CallTutorialMethod, which may also
                            // return a wait.
                            waitResult = CallTutorialMethod(cmd, args, argsA, currentLine);
                        }

                        break;
                }
                // A false condition jumps to the block's EndLine; for Loop lines the counter and
                // enumerator are also reset, so the next entry to the loop starts fresh.
                if (checkCond && !cond)
                {
                    //exit block if false
                    SetCurrentLine(currentLine.EndLine);                            
                    if (currentLine.Type == LineType.Loop) //then cleanup if exiting a loop.
                    {
                        _state.Frame.LoopCounter = 0;
                        _state.Frame.LoopEnumerator = null;
                    }
                }
            }
            // A wait name with no wait result, or a wait result, leads to registration here; named
            // waits never block.
            if (waitResult != null ||  _parseInfo.BeginWaitName.NotEmpty())
            {
                var wName = _parseInfo.BeginWaitName;
                if (waitResult == null)
                {//This only happens if an async wait requirement is not followed by an async method
                    WriteLog("Warning: Adding pre-completed wait for token {0} which is null after the line {1}".Fmt(wName,FmtLine(currentLine,true)));
                    // A wait name with no async result still gets a variable, holding a Callback
                    // wait that is already marked complete, so code waiting on that name does not
                    // hang.
                    waitResult = CreatePreCompletedWait(currentLine,true);

                }
                else if (waitResult.Line == null) waitResult.Line = currentLine;
                var gotoWait = waitResult;
                if (wName.NotEmpty()) //else simply let the wait expire completely.
                {
                    // Only used for the warning: GetVarSimple returns the null default when the
                    // variable cannot be read.
                    if (GetVarSimple(wName,null) is WaitInfo)
                    {
                        WriteLog("Warning: Clearing previous wait variable {0}".Fmt(wName));
                    }
                    ClearWaitVar(wName);
                    // The named wait is stored in its variable and added to the background list,
                    // then nulled so ParseLine does not return it and the script goes on without
                    // blocking.
                    SetVar(wName, waitResult);
                    AddWaitCondition(waitResult);
                    waitResult = null;
                    _parseInfo.BeginWaitName = null;

                }
                if (_parseInfo.WaitGotoLabel.NotEmpty())
                {
                    // gotoWait still refers to the wait after waitResult is nulled, so the label
                    // can be attached even to a named wait; a wait that already has its own Goto
                    // is a Syntax error.
                    if (gotoWait.Goto != null) throw new TutorialException("Cannot use WaitGoto for a wait condition that already uses GoTo internally.", TutorialError.Syntax);
                    gotoWait.Goto = GetLabel(_parseInfo.WaitGotoLabel, true, currentLine);
                    // An unnamed wait is also moved to the background list here, so a WaitGoto
                    // always makes the wait non-blocking.
                    if (waitResult != null) AddWaitCondition(waitResult);
                    waitResult = null;
                    _parseInfo.WaitGotoLabel = null;
                }
            }

            return waitResult; //exiting will setup the next run from here.
        }

        private WaitInfo CreatePreCompletedWait(ScriptLine line, bool success)
        {
            // A Callback-type wait that is marked finished with the given success value as soon as
            // it is built.
            var wait = new WaitInfo() { Line = line, WaitType = WaitType.Callback };
            wait.MarkComplete(success);
            return wait;
        }

        private void MinimizeUserWindows()
        {
            // Minimises every visible top-level window that belongs to another process and has the
            // system-menu style; windows of the current process are left alone.
            var flags = ManagedWinapi.Windows.WindowStyleFlags.SYSMENU;
            foreach (var sWindow in ManagedWinapi.Windows.SystemWindow.AllToplevelWindows)
            {
                if (sWindow.Visible && sWindow.Process.Id != _currentProcId && (sWindow.Style & flags) == flags)
                    sWindow.WindowState = FormWindowState.Minimized;
            }
        }


        internal object GetVarSimple(string varName,object defaultIfNotExist)
        {
            try
            {
                // Any exception from the lookup is swallowed and defaultIfNotExist is returned, so
                // a failed lookup cannot be told apart from a variable that holds the default
                // value.
                return GetVarSimple(varName);
            }
            catch
            {
                return defaultIfNotExist;
            }

        }

        private bool IsVar(string varName, out object value)
        {
            try
            {
                // Treats any failure of GetVarSimple as "not a variable", with value set to null.
                value = GetVarSimple(varName);
                return true;
            }
            catch
            {
                value = null;
                return false;
            }
        }

        private void StartUserTimer(string timerName)
        {
            // A null name is stored under the empty string, and restarting a timer overwrites its
            // start time.
            _state.Timers.AddOrReplace(timerName ?? string.Empty, DateTime.Now);
        }
        private int GetUserTimerTicks(string timerName,bool showErrorIfMissing=true)
        {
            DateTime startTime;
            // Returns the milliseconds elapsed since StartUserTimer, as an int; a timer started
            // 1500 ms ago gives 1500. An unknown timer raises a Syntax error, or returns 0 when
            // showErrorIfMissing is false.
            if (_state.Timers.TryGetValue(timerName ?? string.Empty, out startTime))
                return (DateTime.Now - startTime).TotalMilliseconds.ToInt();
            else
            {
                if (showErrorIfMissing) throw new TutorialException("The specified timer \"{0}\" has not yet been started.".Fmt(timerName), TutorialError.Syntax);
                return 0;
            }
        }


        private void RemoveWaitConditions(WaitType waitType)
        {
            foreach (var wait in _state.WaitItems)
            {
                // Matching waits are marked through Remove instead of being taken out of the list
                // here; the wait timer is then checked again.
                if (wait.WaitType == waitType) wait.Remove();
            }
            StartWaitTimerIfRequired();
        }
        private void AddWaitCondition(WaitInfo wait)
        {
            // Every addition goes through StartWaitTimerIfRequired, so background waits get polled
            // without a separate start call.
            _state.WaitItems.Add(wait);
            StartWaitTimerIfRequired();
        }
        private void SetFunctionYieldValues(string[] varNames, object[] returnedVals)
        {
            // Names and values are matched by position, so the counts must be equal; two names
            // with three returned values is a Syntax error.
            if (varNames.Length == 0) throw new TutorialException("The yield statement must be followed by a list of variable names.", TutorialError.Syntax);
            if (returnedVals == null) throw new TutorialException("The function yield variables are invalid because the function did not return any values.", TutorialError.Syntax);
            if (varNames.Length != returnedVals.Length) throw new TutorialException("The number of yield variables ({0}) does not match the number of returned values ({1})".Fmt(varNames.Length, returnedVals.Length), TutorialError.Syntax);
            for (int i = 0; i < returnedVals.Length; i++)
                SetVar(varNames[i].Trim(), returnedVals[i]);
        }
        

        private ExpectType ParseExpr<ExpectType>(string expr)
        {
            // Evaluates without assignment rewriting, then converts the result with Cast to the
            // requested type.
            return Cast<ExpectType>(ParseExpr(expr,false));
        }

        object ParseExpr(string expr)
        {
            return ParseExpr(expr, false);
        }
         
        object ParseExpr(string expr, bool isAssignment)
        {            
            // In assignment mode a single "=" after a "?" variable is rewritten to ":=", and "=="
            // is left alone by the lookahead; for example "?$x = 5" becomes "?$x := 5", while "?$x
            // == 5" is unchanged.
            if (isAssignment) expr = Regex.Replace(expr, @"(\?(::)?\$?([\w.#]|\([^)]\))+\s*)=(?![=])", "$1:="); //multi-assignment to ? variables not support, otherwise array assingment is fine.
            var token = ExprParser.Parse(expr);
            return EvalExp(token);
        }

        private string FullMoviePath(string path)
        {
            // An empty or rooted path is returned as it is. "~\" is relative to FlashMovPath, "?\"
            // is relative to a default folder chosen from the rest of the path, and any other path
            // is relative to the current MovieSubFolder; with MovieSubFolder "a", "clip1" resolves
            // to FlashMovPath\a\clip1.
            if (path.IsEmpty() || Path.IsPathRooted(path)) return path;
            else
            {
                string dir;                
                if (path.StartsWith(@"~\"))
                {
                    dir = FlashMovPath;
                    path = path.Substring(2);

                }
                else if (path.StartsWith(@"?\"))
                {
                    dir = Path.Combine(FlashMovPath, TutorialShared.GetDefaultMovieFolder(path.Substring(1)));
                    path = path.Substring(2);
                }
                else dir = Path.Combine(FlashMovPath, _state.MovieSubFolder);
                return Path.Combine(dir, path);
            }
        }
            
        private ScriptVar EvalExpAsVar(Token e, bool requireExistingVar)
        {
            var result = EvalExpToken(e);
            // When an existing variable is required, any result that is not a ScriptVar comes back
            // as null; otherwise the result is wrapped through Var.
            if (requireExistingVar) return result as ScriptVar;
            else return Var(result);
        }

        private object EvalExp(Token e)
        {
            // Val turns a ScriptVar result into its value, so callers receive plain values.
            return Val(EvalExpToken(e));
        }
        private object EvalExp(Token e,bool preserveScriptVar)
        {
            // Passing true returns the raw token result, so a caller can still reach a ScriptVar
            // itself.
            if (preserveScriptVar) return EvalExpToken(e);
            else return Val(EvalExpToken(e));
        }

        
        
    }
    




}
