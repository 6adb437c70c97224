/*
 * Turns tokenized script expressions into values and runs the stack and variable bookkeeping
 * around them. EvalExpToken dispatches on token type: numbers are parsed, strings have script
 * variables substituted, functions and operators are evaluated recursively through EvalExp, and
 * operator tokens go to EvalExpOperation. There, assignment, indexing, member access and
 * short-circuit logic are handled first, and every other operator reduces both operands with Cast
 * before optionally writing the result back to the left-hand variable. PushStack and PopStack move
 * _state.CurrentStackIndex and keep the $LoopCount variable and _state.VarContext in step with the
 * frames. Tutorial methods are found by reflection on TutorialMethods and may hand back a WaitInfo
 * for the caller to wait on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Globalization;
using Utility;

namespace WindowsTutorial
{
    // ------------------------------------------------------------------------
    //  Expression Evaluation - uses tokenizer to parse and convert expressions
    // ------------------------------------------------------------------------

    partial class ScriptParser
    {
        /// <summary>
        /// This function takes a single expression token and
        /// evaluates it interpreting its value.
        /// </summary>
        private object EvalExpToken(Token e)
        {
            // Each token type maps to exactly one way of producing a value; unrecognized or
            // unparsable tokens become syntax errors instead of silently yielding null.
            switch (e.Type)
            {
                case TokenType.Unknown:
                    throw new TutorialException("Invalid expression syntax: {0}".Fmt(e.Value), TutorialError.Syntax);

                // Integers are tried first so whole numbers stay int. For example, "42" gives int
                // 42, while "3.5", "1e3" or "3000000000" fail int parsing and become doubles. The
                // invariant culture keeps "." as the decimal separator on any locale.
                case TokenType.Number:
                    int i;
                    if (int.TryParse(e.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                        return i;
                    else
                        return double.Parse(e.Value, CultureInfo.InvariantCulture);

                // A String token has script variables substituted, while a LiteralString token
                // below is returned exactly as written.
                case TokenType.String:
                    return ReplaceScriptVars(e.Value);

                case TokenType.LiteralString:
                    return e.Value;

                case TokenType.Variable:
                    return GetVarSimple(e.Value);

                case TokenType.Function:
                    // Arguments are evaluated in order before the call, so a function always
                    // receives values rather than tokens.
                    var args = e.Children.Select(EvalExp).ToArray();
                    return CallBuiltInFunction(e.Value, args);
                    
                case TokenType.Operator:
                    return EvalExpOperation((OperatorToken)e);

                case TokenType.Word:
                    return ReplaceScriptVars(e.Value);

                // A list token is either a ";"-separated block, whose value is its last line or an
                // explicit return, or a plain list that evaluates to an object array.
                case TokenType.List:
                    if (e.Value == ";") // multi-line expression block
                        return EvalExpBlock(e.Children);
                    return e.Children.Select(EvalExp).ToArray();
                case TokenType.Empty:
                    return Empty.Default;
                default:
                    throw new ArgumentException("Token type {0} is not valid for parsing.".Fmt(e.Type));
            }
        }     

        private object EvalExpBlock(IList<Token> lines)
        {
            // Stays null for an empty block. Otherwise it holds the value of the last line
            // evaluated, which becomes the block's result when no return is reached.
            object v = null;
            foreach (var tok in lines)
            {
                if (tok.Type == TokenType.Function && tok.Value.ToLower() == "return")
                {
                    if (tok.Children.Count == 0) // empty return statement
                        return null;

                    if (tok.Children.Count == 1) // has one return arg
                        return EvalExp(tok.Children[0]);

                    throw new TutorialException("Error in multiline expression: the Return function takes one or 0 arguments.", TutorialError.Syntax);
                }

                v = EvalExp(tok);
            }
            return v;
        }

        /// <summary>
        /// Unwraps a ScriptVar to its held value and passes any other object through unchanged.
        /// </summary>
        private object Val(object var) => var is ScriptVar ? (var as ScriptVar).Value : var;

        /// <summary>
        /// Wraps a plain value in a fresh ScriptVar that is not bound to any named variable, so
        /// writing to it changes nothing in the script's variable store.
        /// </summary>
        private ScriptVar Var(object var) => var is ScriptVar ? (var as ScriptVar) : new ScriptVar(var);

        private object EvalExpOperation(OperatorToken e)
        {
            if (e.Children == null)
                throw new TutorialException("Operands missing from operator {0}".Fmt(e.Value), TutorialError.Syntax);

            // Either operand may be absent, as with unary operators, so later steps check op1 and
            // op2 for null before relying on them.
            var op1 = e.Children.Try(0);
            var op2 = e.Children.Try(1);

            object rhs = null; // used for assignment expressions

            // Handle and return the few operator types of expressions that are not reducible to one pure C# operator.
            switch (e.Value)
            {
                // The right side is evaluated before the left is resolved. A plain variable name
                // is set by name, and any other target must evaluate to a ScriptVar whose Value is
                // overwritten. The assigned value becomes the expression's result.
                case ":=":
                    if (op1 == null)
                        throw new TutorialException("Invalid assignment expression. The left-hand side must be a variable.", TutorialError.Syntax);

                    if (op2 == null)
                        throw new TutorialException("Invalid assignment expression. The right-hand side must be a valid expression.", TutorialError.Syntax);

                    rhs = EvalExp(op2); // evaluate right-hand expression

                    if (op1.Type == TokenType.Variable)
                        SetVar(op1.Value, rhs);
                    else
                    {
                        var var = EvalExpAsVar(op1, true);
                        if (var == null)
                            throw new TutorialException("Invalid assignment expression. The left-hand side must be a variable.", TutorialError.Syntax);

                        var.Value = rhs;
                    }
                    break;
                // The indexer resolves the left side as a ScriptVar and looks up the evaluated key
                // through GetIndexedProperty, returning the resulting ScriptVar.
                case "#":
                    var v1 = EvalExpAsVar(op1, false);
                    if (v1.Value == null)
                        throw new TutorialException("Invalid indexer expression. The object reference is null.", TutorialError.Syntax);

                    var key = EvalExp(op2);
                    rhs = v1.GetIndexedProperty(key);
                    break;
                case "." :
                case "->":
                    var v2 = EvalExpAsVar(op1, false);
                    if (v2.Value == null)
                        throw new TutorialException("Invalid variable member expression. The object reference is null.", TutorialError.Syntax);
                    
                    // A function token on the right is called as a method of the left-hand object
                    // with its evaluated arguments. Otherwise the right token is evaluated and its
                    // text is used as the property name.
                    if (op2.Type == TokenType.Function)
                        rhs = v2.Invoke(op2.Value, op2.Children.Select(EvalExp).ToArray()); 
                    else
                        rhs = v2.GetProperty(EvalExp(op2).ToString());
                    break;
                // Both logical operators return a real bool and skip evaluating the right side
                // once the left decides the result.
                case "||":
                    if (AsBool(EvalExp(op1))) // if lhs is true don't bother evaluating right expression
                        return true;
                    return AsBool(EvalExp(op2));
                case "&&":
                    if (!AsBool(EvalExp(op1))) // if lhs is false don't bother evaluating right expression
                        return false;
                    return AsBool(EvalExp(op2));
                default: // evaluate both operands to their values                    
                    object v = EvalExp(op1, true); // evaluate in loose mode, because types can be objects or scriptvars
                    var intermedVar = v as ScriptVar;
                    // Keeping the ScriptVar wrapper lets ++, -- and compound assignments write
                    // back to non-variable targets such as members or indexed items.
                    if (intermedVar != null) // is lhs a variable? we need scriptvar intermediary to handle cases such as ++
                        v = intermedVar.Value;
                    else if (op1.Type == TokenType.Variable) // handle case of nonexisting variable on lhs... make it a new one
                        intermedVar = new ScriptVar(v);
                    // Unary operators such as !, unary - and ++ have no op2, so rhs stays null
                    // here and the cases below treat null as meaning unary.
                    rhs = op2 == null ? null : EvalExp(op2); // right may be null in unary cases

                    bool assignExpr = e.Precedence == OperatorPrecedence.Assignment; // assignment expressions like x *= 2;

                    // Best case scenario - use default operator
                    switch (e.Value)
                    {
                        // Multiplication and division always work in doubles, so 2 * 3 yields 6.0
                        // and 7 / 2 yields 3.5, not 3.
                        case "*":
                        case "*=":
                            rhs = Cast<double>(v) * Cast<double>(rhs);
                            break;
                        case "/":
                        case "/=":
                            rhs = Cast<double>(v) / Cast<double>(rhs);
                            break;
                        // Modulo converts both sides to int, so 7 % 3 yields 1.
                        case "%":
                        case "%=":
                            rhs = Cast<int>(v) % Cast<int>(rhs);
                            break;
                        case "+":
                        case "+=":
                            if (rhs == null) // unary mode
                                rhs = Cast<double>(v);
                            else
                                rhs = AddNumbersOrStrings(v, rhs);
                            break;
                        case "++":
                        case "--":
                            // For example, with x = 5, "x++" stores 6 and returns 5, while "++x"
                            // stores 6 and returns 6. Prefix is recognized by the operator
                            // carrying Unary precedence.
                            int x = Cast<int>(v);
                            bool pre = e.Precedence == OperatorPrecedence.Unary;
                            int newX = (e.Value == "++") ? x + 1 : x - 1;
                            rhs = newX;

                            if (op1.Type == TokenType.Variable) // if it's a variable, first we set
                                SetVar(op1.Value, rhs);
                            else if (intermedVar != null) // else we set the value in the wrapper, if possible
                                intermedVar.Value = rhs;
                            else // for the moment, unary assignment only works with variables / func return values
                                throw new TutorialException("Invalid ({0}) expression. The {1}-hand side must be a variable.".Fmt(e.Value, pre ? "right" : "left"), TutorialError.Syntax);
                            if (!pre)
                                rhs = x;
                            // The new value has already been written back, so the generic
                            // assignment step below must not write it again.
                            assignExpr = false; // above function handled it
                            break;

                        case "-":
                        case "-=":
                            // With no right operand the minus is a negation, so "-x" with x = 4
                            // yields -4.0.
                            if (rhs == null) // unary mode
                                rhs = -Cast<double>(v);
                            else
                                rhs = Cast<double>(v) - Cast<double>(rhs);
                            break;

                        // Comparisons convert both sides to double, so an int and a double compare
                        // numerically.
                        case "<":
                            rhs = Cast<double>(v) < Cast<double>(rhs);
                            break;
                        case ">":
                            rhs = Cast<double>(v) > Cast<double>(rhs);
                            break;
                        case "<=":
                            rhs = Cast<double>(v) <= Cast<double>(rhs);
                            break;
                        case ">=":
                            rhs = Cast<double>(v) >= Cast<double>(rhs);
                            break;
                        case "=":
                        // Both "=" and "==" test equality, and clearing assignExpr ensures neither
                        // writes back, whatever precedence the operator carries.
                        case "==":
                            rhs = TestObjEqual(v, rhs);
                            assignExpr = false;
                            break;
                        case "!=":
                            rhs = !TestObjEqual(v, rhs);
                            assignExpr = false;
                            break;
                        case "!":
                            rhs = !AsBool(v);
                            break;
                        // These operators act on booleans, not bits, and both sides have already
                        // been evaluated, so there is no short-circuit here.
                        case "&":
                        case "&=":
                            rhs = AsBool(v) & AsBool(rhs);
                            break;
                        case "|":
                        case "|=":
                            rhs = AsBool(v) | AsBool(rhs);
                            break;
                        case "^":
                        case "^=":
                            rhs = AsBool(v) ^ AsBool(rhs);
                            break;
                        default:
                            throw new TutorialException("Invalid operator in expression: {0}".Fmt(e.Value), TutorialError.Syntax);
                    }

                    // Compound assignment writes the computed value back. For example, with x = 3,
                    // "x += 2" computes 5.0 through AddNumbersOrStrings and stores it in x, which
                    // is also the expression's value.
                    if (assignExpr) // assign expressions (i.e. +=)
                    {
                        if (op1 == null)
                            throw new TutorialException("Invalid assignment expression {0}. The left-hand side must be a variable.".Fmt(e.Value), TutorialError.Syntax);

                        if (op1.Type == TokenType.Variable)
                            SetVar(op1.Value, rhs);
                        else
                        {
                            if (intermedVar == null)
                                throw new TutorialException("Invalid assignment expression {0}. The left-hand side must be a variable.".Fmt(e.Value), TutorialError.Syntax);

                            intermedVar.Value = rhs;
                        }
                    }
                    break;
            }
            return rhs;
        }

        private object AddNumbersOrStrings(object lhs, object rhs)
        {
            try
            {
                // If either side is a number, the sum is tried in doubles, so 1 + 2 gives 3.0. If
                // a conversion throws, as in "abc" + 1, the exception is swallowed and the values
                // are concatenated instead, giving "abc1".
                if (lhs is int || lhs is float || lhs is double || rhs is int || rhs is float || rhs is double)
                    return Cast<double>(lhs) + Cast<double>(rhs);
            }
            catch { }
            // Two strings are always concatenated, so "2" + "3" yields "23". string.Concat treats
            // a null side as empty.
            return string.Concat(lhs, rhs);
        }


        /// <summary>
        /// Returns the text of each capture in match order.
        /// </summary>
        private string[] GetCaptureValues(CaptureCollection c) => c.Cast<Capture>().Select(cap => cap.Value).ToArray();

        private bool TestObjEqual(object obj1, object obj2)
        {
            // Two nulls are equal, and null never equals a non-null value.
            if (obj1 == null || obj2 == null)
                return obj1 == null && obj2 == null; // technically true, but not condoned!
            
            var t1 = obj1.GetType();
            var t2 = obj2.GetType();

            if (t1 == t2)
                return obj1.Equals(obj2);

            // Mixed int and double compare as doubles, so 2 and 2.0 are equal.
            if ((obj1 is int || obj2 is int) && (obj1 is double || obj2 is double))
                return Cast<double>(obj1) == Cast<double>(obj2);
            // A number compared with a string converts both to double, so 5 and "5" are equal. A
            // conversion failure here propagates directly and is not wrapped by the catch below.
            if ((obj1 is int || obj2 is int || obj1 is double || obj2 is double) &&
                 (obj1 is string || obj2 is string))
                return Cast<double>(obj1) == Cast<double>(obj2);
            try
            {
                // In all other cases, obj2 is converted to obj1's type and compared. Any
                // conversion failure is rethrown as a syntax error naming both types.
                return obj1.Equals(Cast(t1, obj2));
            }
            catch (Exception e)
            {
                throw new TutorialException("Could not compare objects. No valid cast exists from {0} to {1}. Error: {2}"
                    .Fmt(t1.Name, t2.Name, e.Message), TutorialError.Syntax, e);
            }
        }

        private object InvokeVar(object var, string name, object[] args)
        {
            // The method is looked up on the held value, not on the ScriptVar wrapper.
            if (var is ScriptVar) // if calling the method of a variable, call method of the underlying type
                var = (var as ScriptVar).Value;
            return VarTools.InvokeObjMethod(var, name, args);
        }

        private ScriptVar GetPropVar(object var, string propName, object index)
        {
            ScriptVar scrVar;
            if(var is ScriptVar)
                scrVar=var as ScriptVar;
            else
                scrVar = new ScriptVar(var);
            // An index is used only when no property name is given. In every other case, including
            // when both are null, a named property lookup is done.
            if (propName == null && index != null)
                return scrVar.GetIndexedProperty(index);
            else
                return scrVar.GetProperty(propName);
        }
        /// <summary>
        /// Verifies state of script internal flags and variables, for testing
        /// </summary>
        private void VerifyScriptState(string name, string value)
        {
            // Matches a public field of the state object by case-insensitive name and compares its
            // ToString text with the expected value, also case-insensitively. The result is only
            // logged, and a name matching no field throws.
            var fields = _state.GetType().GetFields();

            foreach (FieldInfo finfo in fields)
            {
                if (finfo.Name.ToLower() == name.ToLower())
                {
                    var actualValue = finfo.GetValue(_state).ToString();
                    if (actualValue.ToLower() == value.ToLower())
                        WriteLog("Verify OK at " + FmtLine(ActiveLine));
                    else
                        WriteLog("Verify FAILED at {0}. {1} = {2} (not {3})",
                            FmtLine(ActiveLine), finfo.Name, actualValue, value);
                    return;
                }
            }
            throw new TutorialException("Invalid state property " + name, TutorialError.Syntax);
        }

        // --------------
        // Stack Handling
        // --------------

        private void PushStack(ScriptLine enteringBlock)
        {
            // The previous frame is captured before the index moves so its loop counter can seed
            // $LoopCount in the new frame.
            var prev = _state.Frame;
            _state.CurrentStackIndex++;

            // Bounds nesting depth so runaway recursion in a script fails with a clear runtime
            // error.
            if (_state.CurrentStackIndex > 1000)
                throw new TutorialException("Script stack limit has been reached in '{0}'. Make sure a function is not being called recursively with no limit."
                    .Fmt(_state.VarContext), TutorialError.Runtime);

            var newFrame = _state.Frame;
            newFrame.Reset(enteringBlock);

            if (enteringBlock.Type == LineType.Function)
            {
                // Entering a function changes the variable context, so locals declared inside it
                // are scoped to this frame.
                SetVarContext();
            }

            if (newFrame.BlockType == LineType.Loop)
                SetVar("$LoopCount", prev.LoopCounter); // bring over to new one
        }

        private void PopStack()
        {
            // Frame zero is the base frame and can never be popped.
            if (_state.CurrentStackIndex == 0)
                throw new TutorialException("Script stack cannot be popped. Already at first frame.", TutorialError.Syntax);
            _state.CurrentStackIndex--;

            // After the decrement, prev is the frame below the now-current one. At the base frame
            // there is none, so $LoopCount is removed. Otherwise, if the current frame is a loop,
            // it is restored from the outer counter.
            var prev = _state.CurrentStackIndex > 0 ? _state.StackFrames[_state.CurrentStackIndex - 1] :  null;
            if (prev == null)
                UnsetVar("$LoopCount");
            else if(_state.Frame.BlockType == LineType.Loop)
                SetVar("$LoopCount", prev.LoopCounter); // bring over to previous

            // Recomputed on every pop, since leaving a function frame must bring back the caller's
            // context.
            SetVarContext();
        }

        /// <summary>
        /// Based on current stack index, assigns a context value to _state.VarContext to
        /// ensure that local vars are preserved only for the scope of the context.
        /// </summary>
        private void SetVarContext()
        {
            // If the stack index is at X, the context context we need is the
            // concatenated numbers from X->0 of the first function we come across.
            // An empty context is fine.
            var frames = _state.StackFrames;
            // Scans from the current frame down to frame 1 for the nearest function frame. For
            // example, with index 3 and frame 2 a function named Foo, the context becomes "2.Foo".
            // Frame 0 is never checked.
            for (int i = _state.CurrentStackIndex; i > 0; i--)
                if (frames[i].BlockType == LineType.Function)
                {
                    _state.VarContext = i + "." + (frames[i].BlockStartLine as FunctionDef).Name;
                    return;
                }
            _state.VarContext = string.Empty;
        }

        /// <summary>
        /// Transfer execution to the end of the current non-leaf loop or conditional block
        /// </summary>
        private bool ExitBlock(bool setExecLine, bool includeFunctions, bool resetWaitInfoOnFunctionExit)
        {
            // Block types are flags combined with bitwise OR, so functions are exited only when
            // includeFunctions is true.
            var blockTypes = LineType.Loop | LineType.Condition;
            if (includeFunctions)
                blockTypes |= LineType.Function;
            if (0 == (_state.Frame.BlockType & blockTypes))
                return false; // nothing to exit from
            // The start line must be read before PopStack, because popping changes which frame is
            // current.
            var oldLine = _state.Frame.BlockStartLine;

            if (resetWaitInfoOnFunctionExit && _state.Frame.BlockType == LineType.Function)
                ResetWaitInfoForBlock(_state.Frame.BlockStartLine);

            PopStack();

            if (setExecLine)
                SetCurrentLine(oldLine.EndLine);
 
            return true;
        }
        
        private bool ExitLoopBlock()
        {
            // Walks outward frame by frame until the current frame's referenced line is a loop.
            // Frames that are not loops are popped without moving execution. The walk stops when a
            // frame cannot be exited, and then it returns false.
            while (_state.Frame.BlockStartLine != null && _state.Frame.BlockStartLine.RefLine != null)
            {
                var block = _state.Frame.BlockStartLine.RefLine;
                if (block.Type == LineType.Loop) // is it a loop block?
                {
                    ExitBlock(true, false, false);
                    // As when its test fails, the counter and enumerator are reset so the next
                    // loop in this frame starts fresh.
                    _state.Frame.LoopCounter = 0;
                    _state.Frame.LoopEnumerator = null;
                    return true;
                }
                if (!ExitBlock(false, false, false))
                    break;
            }
            return false;
        }

        private bool ContinueLoopBlock()
        {
            // Unlike ExitLoopBlock, this pops only the frames inside the loop and then jumps to
            // the loop's end line, where the loop test runs again.
            while (_state.Frame.BlockStartLine != null && _state.Frame.BlockStartLine.RefLine != null)
            {
                var block = _state.Frame.BlockStartLine.RefLine;
                if (block.Type == LineType.Loop) // is it a loop block? then transfer execution to the end
                {
                    SetNextLine(block.EndLine); // loop block line, not loop instruction start
                    return true;
                }
                if (!ExitBlock(false, false, false))
                    break;
            }
            return false;
        }

        private string[] ReplaceScriptVarsArr(string[] args)
        {
            var replaced = new string[args.Length];
            for (int i = 0; i < args.Length; i++)
                replaced[i] = ReplaceScriptVars(args[i]);
            return replaced;
        }

        private string ReplaceScriptVars(string line)
        {
            // Each regex match is replaced with the text from VarMatchEvaluator, so variables and
            // embedded expressions are substituted in a single pass.
            return _rexScriptVar.Replace(line, VarMatchEvaluator);
        }

        private object VarMatchEvaluatorObj(Match m)
        {
            // Exactly one named group is expected to succeed. A variable is looked up, an embedded
            // expression is parsed and evaluated, and a question mark is kept literally.
            if (m.Groups["var"].Success)
                return GetVar(m.Groups["var"].Value); // local var
            else if (m.Groups["expr"].Success)
                return ParseExpr(m.Groups["expr"].Value); // expression
            else if (m.Groups["qm"].Success)
                return "?"; // question mark next to variable name
            else
                throw new NotImplementedException("Uknown regex match group");
        }

        private string VarMatchEvaluator(Match m)
        {
            var value = VarMatchEvaluatorObj(m);
            // A null value is substituted as empty text, not as the word null.
            if (value == null)
                return string.Empty;
            return value.ToString();
        }

        private bool AreWaitsComplete(string[] tokens, bool any)
        {
            // Counts the tokens whose wait has finished. A token that does not resolve to a
            // WaitInfo makes the property access throw, which is reported as a missing wait token.
            int count = 0;
            foreach (var token in tokens)
            {
                try
                {
                    var wait = GetVarSimple(token) as WaitInfo;
                    if (!wait.KeepWaiting)
                        count++;
                }
                catch
                {
                    throw new TutorialException("The Wait Token {0} was not found.".Fmt(token), TutorialError.Syntax);
                }
            }
            // With "any", at least one finished wait is enough. Otherwise all must be finished.
            // For an empty token array, "any" gives false and "all" gives true, since 0 equals 0.
            return any ? count != 0 : count == tokens.Length;
        }

        /// <summary>
        /// Calls a set of preset methods via reflection.
        /// </summary>
        private WaitInfo CallTutorialMethod(string func, string arg, string[] args, ScriptLine line)
        {
            // Public methods of TutorialMethods are matched by case-insensitive name. Only those
            // carrying TutorialMethodAttribute count, and the first one found is invoked.
            var methods = typeof(TutorialMethods).GetMethods();

            bool found = false;
            WaitInfo wait = null;
            string thisFunc = func.ToLower();
            foreach (var method in methods)
            {
                if (!method.IsPublic || method.Name.ToLower() != thisFunc)
                    continue;
                var attr = (TutorialMethodAttribute) method.GetCustomAttributes(typeof(TutorialMethodAttribute), false).FirstOrDefault();
                if (attr != null)
                {
                    // Non-immediate methods get a callback WaitInfo so the caller can wait for
                    // completion. Immediate methods get null and this method also returns null.
                    if(!attr.Immediate)
                        wait = new WaitInfo() { WaitType = WaitType.Callback, Line = line };
                    var parameters = method.GetParameters();
                    found = true;

                    object arg0;
                    // The type of the first parameter decides how the script arguments are
                    // prepared: one substituted string, an array of substituted strings, or an
                    // array of values from FillInVarsArr.
                    var p0Type = parameters[0].ParameterType;
                    if(p0Type == typeof(string))
                        arg0 = ReplaceScriptVars(arg);
                    else if(p0Type == typeof(string[]))
                        arg0 = ReplaceScriptVarsArr(args);
                    else if(p0Type == typeof(object[]))
                        arg0 = FillInVarsArr(args);
                    else
                        throw new TutorialException("Invalid Tutorial Method Call", TutorialError.Syntax); 
                    // Every tutorial method is called on the _methods instance with exactly two
                    // arguments: the prepared argument and the WaitInfo, which may be null.
                    method.Invoke(_methods, new object[] { arg0, wait });
                    break;
                }
            }
            if (!found)
                throw new TutorialException("Tutorial method not found: " + func, TutorialError.Syntax);
            return wait;
        }

        /// <summary>
        /// Method to call arbitrary code-declared methods. May be an instance [member] method
        /// of an existing variable in the script (i.e. for automation
        /// variables no native wrapper is provided) or else a static helper method.
        /// </summary>
        private object CallBuiltInFunction(string func, string strArgExpr)
        {
            // The raw argument text is split on commas by StringParser.SplitArgs, given the quote,
            // bracket and parenthesis pairs. Each piece is parsed as its own expression before the
            // call is delegated to the object-array overload.
            var argExpr = StringParser.SplitArgs(strArgExpr, "\"\"[]()", ",");
            var args = new object[argExpr.Length];
            for (int i = 0; i < argExpr.Length; i++)
            {
                args[i] = ParseExpr(argExpr[i]);
            }
            return CallBuiltInFunction(func, args);
        }

    }
}
