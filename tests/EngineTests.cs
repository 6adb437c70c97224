/*
 * Drives the script engine end to end: each test writes its lines to a script file, plays it with
 * ScriptParser.PlayFile and pumps the Windows Forms message loop until ScriptEnded or a timeout.
 * It then reads variables, ScriptLog, LastError and the Error count. The two Run helpers share
 * this path, and the plain overload also fails the test on any error and shows the log. Later
 * tests drive real windows: a form with a button for the window, mouse, overlay and magnifier
 * commands, and Xlib calls that read a form's urgency hint after flashtaskbar. The class sits in
 * the Program collection, so xUnit never runs it in parallel with that collection's other classes.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace WindowsTutorial.Tests
{
    /// <summary>
    /// The script language: statements, built-in functions and the tutorial commands,
    /// run through ScriptParser.PlayFile as the program runs a lesson.
    /// </summary>
    [Collection("Program")]
    public class EngineTests
    {
        /// <summary>Plays the lines to their end; errors counts the parser's Error events.</summary>
        static ScriptParser Run(out int errors, params string[] lines)
        {
            var parser = ScriptHost.NewParser();
            int errs = 0;
            bool ended = false;
            // Each Error event raised during the run adds one; the runtime-error tests below
            // expect exactly one.
            parser.Error += (s, e) => errs++;
            parser.ScriptEnded += (s, e) => ended = true;
            parser.PlayFile(ScriptHost.WriteScript(lines));
            // PlayFile returns while the script still runs; PumpUntil keeps messages flowing so
            // waits, timers and message boxes advance, and gives up after 5000 ms.
            ScriptHost.PumpUntil(() => ended, 5000);
            // A script still running at the timeout is stopped, so it cannot keep running into the
            // next test.
            if (!ended)
                parser.Stop();
            errors = errs;
            return parser;
        }

        static ScriptParser Run(params string[] lines)
        {
            int errors;
            var p = Run(out errors, lines);
            // LastError is checked first so that a failure message carries the error text and the
            // whole ScriptLog.
            Assert.True(p.LastError == null, p.LastError?.Message + "\n" + string.Join("\n", p.ScriptLog));
            Assert.Equal(0, errors);
            return p;
        }

        /// <summary>
        /// Variable names are given without the leading ? the scripts write.
        /// </summary>
        static object Var(ScriptParser p, string name) => p.GetVarSimple(name);

        [Fact]
        public void LessonScriptRuns()
        {
            bool clicked = false;
            // The callback clicks OK on the message box only until one click succeeds;
            // ?$DialogResult then yields the button's text, logged as "after OK".
            var p = ScriptHost.Run(new[] {
                "$script My Lesson",
                "set ?x = 2",
                "if ?x > 1",
                "    debug x is ?x",
                "message \"Hello ?x\"",
                "debug after ?$DialogResult",
            }, 5000, parser => { if (!clicked) clicked = ScriptHost.Click("OK"); });
            Assert.True(clicked);
            // Stopped is true once the script has run to its end, not only after Stop.
            Assert.True(p.Stopped);
            Assert.Null(p.LastError);
            Assert.Contains("x is 2", p.ScriptLog);
            Assert.Contains("after OK", p.ScriptLog);
            Assert.Contains("Script Exit: True", p.ScriptLog);
        }

        [Fact]
        public void ExpressionsAndOperators()
        {
            // Number literals read the same whatever the user's culture.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE writes 2,0 for 2.0, so this culture shows whether "2.0" and the other literals
            // still read the same.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            ScriptParser p;
            try
            {
                // Expected values: a = 2 + 12 = 14 by precedence; c stays an int, 7 % 3 = 1; d =
                // 1.5 because 6 / 4 is not truncated; e = (10 - 2) - 3 = 5, so minus groups left
                // to right.
                p = Run(
                    "?a = 2 + 3 * 4",
                    "?b = (2 + 3) * 4",
                    "?c = 7 % 3",
                    "?d = 6 / 4",
                    "?e = 10 - 2 - 3",
                    "?s = \"a\" + 3",
                    "?n = \"2\" + 3",
                    "?t = 3 > 2 && 2 <= 2",
                    "?f = !(1 == 1) || 2 != 2",
                    "?eq = 2 == 2.0",
                    "?sc = ?t || nosuchfunction()",
                    "?i = 5",
                    "?j = ?i++",
                    "?i += 10",
                    "?neg = -?i + 1",
                    "?len = \"hello\".Length",
                    "?up = \"abc\".ToUpper()",
                    "?blk = [x]",
                        "?nullplus = ?null + \"x\"");
            }
            finally
            {
                // Restored in finally, so even a Run that throws leaves the thread's culture as it
                // was.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
            // sc is true with no error: || stops at the true ?t, so nosuchfunction() is never
            // looked up; otherwise Run would have failed on its error count.
            Assert.Equal(14.0, Convert.ToDouble(Var(p, "a")));
            Assert.Equal(20.0, Convert.ToDouble(Var(p, "b")));
            Assert.Equal(1, Var(p, "c"));
            Assert.Equal(1.5, Var(p, "d"));
            Assert.Equal(5.0, Var(p, "e"));
            Assert.Equal("a3", Var(p, "s"));
            Assert.Equal(5.0, Var(p, "n"));
            Assert.Equal(true, Var(p, "t"));
            Assert.Equal(false, Var(p, "f"));
            Assert.Equal(true, Var(p, "eq"));
            Assert.Equal(true, Var(p, "sc"));
            // ?i++ yields the old value 5 and leaves 6; += 10 makes 16, and -16 + 1 gives neg =
            // -15.
            Assert.Equal(5, Var(p, "j"));
            Assert.Equal(16.0, Convert.ToDouble(Var(p, "i")));
            Assert.Equal(-15.0, Var(p, "neg"));
            Assert.Equal(5, Var(p, "len"));
            Assert.Equal("ABC", Var(p, "up"));
            // A bracketed word with no other meaning yields its text, and ?null + "x" gives just
            // "x".
            Assert.Equal("x", Var(p, "blk"));
            Assert.Equal("x", Var(p, "nullplus"));
        }
    
        [Fact]
        public void VariablesScopesAndSubstitution()
        {
            // Inside f, set reaches the existing global ?g, while local ?l and set ?tmp stay in
            // f's scope and global creates ?h outside it; ?inner records from within f that ?tmp
            // existed there.
            var p = Run(
                "set ?g = 1",
                "set ?name = \"Bob\"",
                "function f()",
                "    set ?g = 2",
                "    local ?l = 3",
                "    global ?h = 4",
                "    set ?tmp = 5",
                "    ?inner = isvar(\"tmp\")",
                "    global ?inner2 = ?inner",
                "f()",
                "?outer = isvar(\"tmp\") || isvar(\"l\")",
                "?text = \"Hi ?name, {?=1+2} items??\"",
                "debug ?name has ?name.Length letters",
                "set ?u",
                "?uset = isvar(\"u\")",
                "unset ?u",
                "?unset = isvar(\"u\")");
            Assert.Equal(2, Var(p, "g"));       // set inside a function writes the existing global
            Assert.Equal(4, Var(p, "h"));       // global declares in the global scope
            Assert.Equal(true, Var(p, "inner2"));
            Assert.Equal(false, Var(p, "outer")); // a function's own variables end with it
            // {?=expr} inserts the expression's value and ?? gives one literal ?, so "Hi ?name,
            // {?=1+2} items??" becomes "Hi Bob, 3 items?".
            Assert.Equal("Hi Bob, 3 items?", Var(p, "text"));
            Assert.Contains("Bob has 3 letters", p.ScriptLog);
            // set ?u with no value still defines u, and unset removes it again, as isvar shows.
            Assert.Equal(true, Var(p, "uset"));
            Assert.Equal(false, Var(p, "unset"));
        }

        [Fact]
        public void BlocksAndLoops()
        {
            // ?$LoopCount counts from zero, so loop 4 adds 0 + 1 + 2 + 3 = 6. The endless loop
            // raises ?k to 6 and breaks there; continue skips even k, so only 1, 3 and 5 count as
            // odd.
            var p = Run(
                "?n = 0",
                "while ?n < 3",
                "    ?n++",
                "if ?n == 1",
                "    ?r = \"one\"",
                "elseif ?n == 3",
                "    ?r = \"three\"",
                "else",
                "    ?r = \"other\"",
                "ifnot ?n == 3",
                "    ?r = \"wrong\"",
                "?sum = 0",
                "loop 4",
                "    ?sum += ?$LoopCount",
                "?k = 0",
                "?odd = 0",
                "loop",
                "    ?k++",
                "    if ?k > 5",
                "        break",
                "    if ?k % 2 == 0",
                "        continue",
                "    ?odd++",
                "?again = 0",
                "loop 2",
                "    ?again++",
                "?f = 0",
                "for ?i = 1 to 3",
                "    ?f += ?i",
                "?fe = \"\"",
                "?list = array(\"x\", \"y\")",
                "foreach ?c in ?list",
                "    ?fe += ?c");
            Assert.Equal(3, Var(p, "n"));
            // ?n ends at 3, so elseif picks "three", and ifnot, whose body runs only when its test
            // is false, leaves it.
            Assert.Equal("three", Var(p, "r"));
            Assert.Equal(6.0, Convert.ToDouble(Var(p, "sum")));
            Assert.Equal(6, Var(p, "k"));
            Assert.Equal(3, Var(p, "odd"));
            Assert.Equal(2, Var(p, "again"));  // a loop left by break does not spoil the next one
            // for takes ?i through 1, 2 and 3, both ends included: 1 + 2 + 3 = 6; foreach joins
            // the array's items in order.
            Assert.Equal(6.0, Convert.ToDouble(Var(p, "f")));
            Assert.Equal("xy", Var(p, "fe"));
        }

        [Fact]
        public void FunctionsArgumentsAndReturnValues()
        {
            // add(5) fills ?b from its default 10; pair returns two values that the bracketed list
            // unpacks; fact calls itself, fact(5) = 5 * 4 * 3 * 2 * 1 = 120; note has no return
            // and runs as a statement, both through call and through plain call syntax.
            var p = Run(
                "function add(?a, ?b = 10)",
                "    return ?a + ?b",
                "function pair(?x)",
                "    return ?x, ?x * 2",
                "function fact(?n)",
                "    if ?n <= 1",
                "        return 1",
                "    ?m = fact(?n - 1)",
                "    return ?n * ?m",
                "function note(?t)",
                "    debug called ?t",
                "?r1 = add(1, 2)",
                "?r2 = add(5)",
                "?r3 = call add 7 1",
                "[?p1, ?p2] = pair(3)",
                "?r4 = fact(5)",
                "call note hello",
                "note(\"again\")");
            Assert.Equal(3.0, Convert.ToDouble(Var(p, "r1")));
            Assert.Equal(15.0, Convert.ToDouble(Var(p, "r2")));
            Assert.Equal("71", Var(p, "r3").ToString());  // call passes its words as text
            Assert.Equal(3, Var(p, "p1"));
            Assert.Equal(6.0, Convert.ToDouble(Var(p, "p2")));
            Assert.Equal(120.0, Convert.ToDouble(Var(p, "r4")));
            Assert.Contains("called hello", p.ScriptLog);
            Assert.Contains("called again", p.ScriptLog);
        }

        [Fact]
        public void IncludedFileJoinsTheScript()
        {
            // WriteScript gives the file a name of its own; it is renamed with an Inc- prefix in
            // the same folder and then named by file name alone in $include.
            var inc = ScriptHost.WriteScript("function Twice(?v)", "    return ?v * 2");
            var named = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(inc), "Inc-" + System.IO.Path.GetFileName(inc));
            System.IO.File.Move(inc, named);
            // The call spells twice in lower case while the included file declares Twice, so the
            // name still resolves.
            var p = Run("$include " + System.IO.Path.GetFileName(named), "?r = twice(4)");
            Assert.Equal(8.0, Convert.ToDouble(Var(p, "r")));
        }

        [Fact]
        public void GotoLabelsAndSections()
        {
            // Plain labels end with a colon; :Name: marks a section, and ~next and ~prev jump to
            // the following or preceding one. Trace: skip drops "bad", ~next from Second drops
            // "bad2", and ~prev from Third replays Second and Third once more.
            var p = Run(
                "?trace = \"\"",
                "goto skip",
                "?trace += \"bad\"",
                "skip:",
                "?trace += \"a\"",
                ":Second:",
                "?trace += \"b\"",
                "goto ~next",
                "?trace += \"bad2\"",
                ":Third:",
                "?trace += \"c\"",
                "if ?trace == \"abc\"",
                "    goto ~prev",
                ":Fourth:",
                "?trace += \"d\"");
            Assert.Equal("abcbcd", Var(p, "trace"));  // ~prev goes back once; the test then fails
            // Each section entered is logged under its name.
            Assert.Contains("Entering Section \"Third\"", p.ScriptLog);
        }

        [Fact]
        public void WaitsDelaysAndTimeouts()
        {
            // The stopwatch spans delay 150, pause 50 and the 0.2 s timeout, about 400 ms at
            // least, which the lower bound of 350 allows for.
            var sw = System.Diagnostics.Stopwatch.StartNew();
            // delay 150 ?flag = 1 runs the assignment later, so wait holds until then. timeout 0.2
            // TimedOut limits the next wait; waituntil ?flag == 2 never comes true, so control
            // goes to TimedOut and skips the line between.
            var p = Run(
                "$waitinterval 20",
                "?flag = 0",
                "delay 150 ?flag = 1",
                "wait ?flag == 1",
                "pause 50",
                "?script.TimeoutShowMovies := ?false",
                "timeout 0.2 TimedOut",
                "waituntil ?flag == 2",
                "?r = \"not reached\"",
                "TimedOut:",
                "?r = \"timed out\"");
            Assert.Equal(1, Var(p, "flag"));
            Assert.Equal("timed out", Var(p, "r"));
            Assert.InRange(sw.ElapsedMilliseconds, 350, 3000);

            // A wait goto attaches its label to the next line's wait, also to a named one.
            p = Run(
                "$waitinterval 20",
                "waitgoto Done",
                "delay 100",
                "pause 400",
                "?r = \"not jumped\"",
                "exit",
                "Done:",
                "?r = \"jumped\"");
            // Reaching Done: shows the wait goto jumped past the assignment and the exit line.
            Assert.Equal("jumped", Var(p, "r"));
        }

        [Fact]
        public void StoppingAScriptClosesTheMessageItWaitsOn()
        {
            // The parser is driven directly, without Run, because the test must act while the
            // script still waits on its message box.
            var parser = ScriptHost.NewParser();
            parser.PlayFile(ScriptHost.WriteScript("message \"Wait here\""));
            Assert.True(ScriptHost.PumpUntil(() => Application.OpenForms.OfType<TutorialMessageBox>().Any(), 3000));
            // Stop alone closes the box the run was waiting on.
            parser.Stop();
            Assert.True(ScriptHost.PumpUntil(() => !Application.OpenForms.OfType<TutorialMessageBox>().Any(), 3000));

            // Playing while a run is paused stops that run first, so its message closes and the
            // new script runs to its end.
            parser.PlayFile(ScriptHost.WriteScript("message \"Wait here\""));
            Assert.True(ScriptHost.PumpUntil(() => Application.OpenForms.OfType<TutorialMessageBox>().Any(), 3000));
            int ended = 0;
            // Subscribed after the first run has ended, so ended counts the paused run's end and
            // the new run's end: 2.
            parser.ScriptEnded += (s, e) => ended++;
            parser.Pause();
            parser.Play("?r = 1");
            Assert.True(ScriptHost.PumpUntil(() => ended == 2, 3000));
            Assert.False(Application.OpenForms.OfType<TutorialMessageBox>().Any());
            Assert.Equal(1, Var(parser, "r"));
        }

        [Fact]
        public void OnErrorAndTrapErrors()
        {
            // ?missing is unset, so the assignment raises a runtime error and onerror sends
            // control to Handler, past the "not reached" line; traperrors ?e then keeps the script
            // running and stores the error raised by testerror in ?e.
            var p = Run(
                "onerror Handler",
                "?x = ?missing",
                "?r = \"not reached\"",
                "Handler:",
                "?r = \"handled\"",
                "traperrors ?e",
                "testerror",
                "?msg = ?e.Message",
                "onerror clear");
            Assert.Equal("handled", Var(p, "r"));
            Assert.Equal("Test Error", Var(p, "msg"));

            int errors;
            // nosuch(1) names an unknown built-in function; traperrors does not catch it, the run
            // stops and ?after is never set.
            p = Run(out errors, "traperrors", "?x = nosuch(1)", "?after = 1");
            Assert.Equal(1, errors);  // syntax errors are never trapped
            Assert.Contains("nosuch", p.LastError.Message);
            Assert.False(p.GetVarSimple("after", null) is int);
        }

        [Fact]
        public void ErrorsReportTheirLine()
        {
            int errors;
            // compile error: nothing runs, the message names both lines
            var p = Run(out errors, "?x = 1", "dup:", "dup:");
            Assert.Equal(1, errors);
            Assert.Equal(-1, p.LastError.InternalLineRef);
            Assert.Contains("dup", p.LastError.Message);
            Assert.Contains("line 3", p.LastError.Message);
            Assert.True(p.Stopped);

            p = Run(out errors, "/* open comment", "?x = 1");
            Assert.Equal(1, errors);
            Assert.Contains("Unclosed comment", p.LastError.Message);

            // runtime errors: Error event, LastError with the script line
            string[][] cases = {
                new[] { "?x = 1", "?y = ?missing", "?z = 1" },
                new[] { "?x = 1", "?y = nosuch(1)", "?z = 1" },
                new[] { "?x = 1", "?y = bool(1, 2)", "?z = 1" },
                new[] { "function f(?a)", "    return ?a", "?y = f(1, 2)" },
                new[] { "?x = 1", "frobnicate 1 2", "?z = 1" },
                new[] { "?x = 1", "?y = (1 + 2", "?z = 1" },
                new[] { "?x = 1", "waitwinclose 'NoSuchWin'", "?z = 1" },
            };
            // messages[i] is the expected text for cases[i], in the same order.
            string[] messages = { "has not yet been set", "Built-in-Function not found: nosuch",
                "Wrong number of arguments for function bool", "Too many arguments passed to function f",
                "Tutorial method not found: frobnicate", "Unmatched", "Window was not found" };
            for (int i = 0; i < cases.Length; i++)
            {
                p = Run(out errors, cases[i]);
                Assert.Equal(1, errors);
                Assert.NotNull(p.LastError);
                Assert.Contains(messages[i], p.LastError.Message);
                // GetSourceLineFromLineRef maps the internal line ref back to the 1-based script
                // line: 2 for each case's middle line, and 3 for case 3, whose failing call f(1,
                // 2) is on the third line.
                Assert.Equal(i == 3 ? 3 : 2, p.GetSourceLineFromLineRef(p.LastError.InternalLineRef));
                // z is never an int because the run stops at the error, and GetVarSimple returns
                // the null fallback given here.
                Assert.False(p.GetVarSimple("z", null) is int);
                Assert.True(p.Stopped && p.HadError);
            }
        }

        /// <summary>
        /// Xlib entry points in libX11, used only by Urgent.
        /// </summary>
        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr dpy);
        [DllImport("libX11.so.6")] static extern int XFree(IntPtr data);
        [DllImport("libX11.so.6")] static extern IntPtr XGetWMHints(IntPtr dpy, IntPtr w);
        [DllImport("libX11.so.6")] static extern int XQueryTree(IntPtr dpy, IntPtr w, out IntPtr root, out IntPtr parent, out IntPtr kids, out int n);

        /// <summary>
        /// The urgency hint of the form's WM_HINTS, as `xprop -id` shows it; they are on the
        /// top-level window around the form's Handle.
        /// </summary>
        static bool Urgent(Form form)
        {
            // IntPtr.Zero opens the display named by the DISPLAY environment variable.
            var dpy = XOpenDisplay(IntPtr.Zero);
            try
            {
                // The parent XQueryTree reports for the form's Handle is taken as the top-level
                // window that carries WM_HINTS; the children list is not needed and is freed at
                // once.
                XQueryTree(dpy, form.Handle, out var root, out var top, out var kids, out var n);
                XFree(kids);
                var hints = XGetWMHints(dpy, top);
                // flags is the first field of XWMHints, a C long, read here as 64 bits; 0x100 is
                // XUrgencyHint, bit 8.
                var urgent = (Marshal.ReadInt64(hints) & 0x100) != 0;
                XFree(hints);
                return urgent;
            }
            finally
            {
                XCloseDisplay(dpy);
            }
        }

        [Fact]
        public void FlashTaskbarFlagsTheWindowUntilStopped()
        {
            using (var form = new Form { Text = "FlashTestForm" })
            {
                form.Show();
                // Run returns once the script has ended, so the hint is read after the command has
                // set it; with the added 0 the second call clears it.
                Run("flashtaskbar 'FlashTestForm' 2");
                Assert.True(Urgent(form));
                Run("flashtaskbar 'FlashTestForm' 2 0");
                Assert.False(Urgent(form));
            }
        }

        [Fact]
        public void TutorialMethodsWorkOnTheProgramsWindows()
        {
            int clicks = 0;
            // Created but not shown yet: the script's waitwin has to wait for this window to
            // appear.
            var form = new Form { Text = "EngTestForm", StartPosition = FormStartPosition.Manual, Location = new Point(100, 100), Size = new Size(300, 200) };
            var button = new Button { Text = "Press", Location = new Point(40, 40), Size = new Size(100, 40) };
            button.Click += (s, e) => clicks++;
            form.Controls.Add(button);
            bool overlaySeen = false, magnifierSeen = false;
            var parser = ScriptHost.NewParser();
            bool ended = false;
            parser.ScriptEnded += (s, e) => ended = true;
            try
            {
                // Offsets after a ctl descriptor, such as 5,5, are relative to the control, as the
                // pos assert below checks against the button's screen rectangle.
                parser.PlayFile(ScriptHost.WriteScript(
                    "$waitinterval 20",
                    "waitwin 'EngTestForm' 3",
                    "?w = win(\"'EngTestForm'\", ?false)",
                    "waitwinclose 'NoSuchWin' 1 true",  // true: a missing window counts as closed
                    "waitexist [ctl 'EngTestForm' 'Press'] 3",
                    "magnify [ctl 'EngTestForm' 'Press'] d:0 c:Blue",
                    "pause 300",
                    "closemagnify",
                    "ov = overlay [ctl 'EngTestForm' 'Press'] Red",
                    "pause 200",
                    "mousemove [ctl 'EngTestForm' 'Press' 5,5]",
                    "?pos = mousepos()",
                    // the overlay lies over the button: the first click closes it, the second one
                    // reaches the button
                    "mouse left click [ctl 'EngTestForm' 'Press' 10,10]",
                    "waitfor ov",
                    "mouse left click [ctl 'EngTestForm' 'Press' 10,10]",
                    "pause 100"));
                // the window the script waits for appears after the script has started
                ScriptHost.PumpUntil(() => parser.Waiting, 2000);
                // Shown once parser.Waiting is true, or after 2 s, so waitwin sees the window
                // appear while it waits.
                form.Show();
                ScriptHost.PumpUntil(() =>
                {
                    // The overlay and magnifier close within the run, so each is sampled on every
                    // pump and the flags, once true, stay true.
                    overlaySeen |= Application.OpenForms.Cast<Form>().Any(f => f.Name == "WindowOverlayForm" && f.Visible);
                    magnifierSeen |= Application.OpenForms.OfType<ZoomOverlay>().Any(f => f.Visible);
                    return ended;
                }, 5000);
                if (!ended) parser.Stop();
                Assert.True(parser.LastError == null, parser.LastError?.Message + "\n" + string.Join("\n", parser.ScriptLog));
                Assert.True(overlaySeen, "overlay");
                Assert.True(magnifierSeen, "magnifier\n" + string.Join("\n", parser.ScriptLog));
                var screenBtn = button.RectangleToScreen(button.ClientRectangle);
                Assert.Equal(new Point(screenBtn.X + 5, screenBtn.Y + 5), parser.GetVarSimple("pos"));
                // One click only: the overlay took the first of the two.
                Assert.Equal(1, clicks);
                Assert.Equal("EngTestForm", ((ManagedWinapi.Windows.SystemWindow)parser.GetVarSimple("w")).Text);
                Assert.True(ended);

                // A path whose later step fails goes back to the earlier step's next match and
                // ends when there is none.
                var find = System.Threading.Tasks.Task.Run(() =>
                    Utility.Accessibility.AccessItem.FromHandle(form.Handle).Find("|>> 'Press' > 'NoSuch'"));
                // The path search runs on a pool thread while this thread keeps pumping messages
                // for the form; 5 s bounds it.
                Assert.True(ScriptHost.PumpUntil(() => find.IsCompleted, 5000), "the search ends");
                // Null: 'Press' is found but holds no 'NoSuch', and no other match of the earlier
                // step remains.
                Assert.Null(find.Result);
                // Without a window descriptor the window is a path from the desktop, and the
                // child path is searched beneath it.
                Assert.Equal("Press", new TutorialMethods().GetUi(false, "'EngTestForm'", "'Press'").Name);
            }
            finally
            {
                // Disposed in finally so the window does not outlive a failed assert.
                form.Dispose();
            }
        }
    }
}
