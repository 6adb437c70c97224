/*
 * Tests the script debugger and the window spy through their real forms: they run menu and button
 * handlers with PerformClick and reach private fields by name through reflection. A WinForms timer
 * answers the modal dialogs those handlers open, so a test can go on after the dialog closes. Each
 * test opens a debugger with a new host parser and closes it in a finally block, first clearing
 * its unsaved flag and stopping its parser. Some tests change the shared static Config and put the
 * old values back in finally, and the "Program" collection keeps these tests from running in
 * parallel with others in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Utility.Forms;
using Utility.Printing;
using Xunit;

namespace WindowsTutorial.Tests
{
    /// <summary>
    /// The script debugger (ScriptDebugForm) and the window spy (WindowSpyForm), opened and used
    /// as the program joins them.
    /// </summary>
    [Collection("Program")]
    public class DebuggerTests
    {
        /// <summary>
        /// Looks the field up on the object's runtime type only, so a private field declared in a
        /// base class is not found. A wrong name makes GetField return null and GetValue throw, and
        /// a field of another type fails the cast.
        /// </summary>
        static T Get<T>(object obj, string field)
        {
            return (T)obj.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(obj);
        }

        /// <summary>
        /// Uses the same lookup as Get, so the same rule holds: the field must be declared on the
        /// runtime type itself.
        /// </summary>
        static void Set(object obj, string field, object value)
        {
            obj.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(obj, value);
        }

        /// <summary>
        /// PerformClick runs the item's handler as a user click would, including any modal dialog
        /// it shows, which is why callers wrap such clicks in WithDialog.
        /// </summary>
        static void Click(object form, string item)
        {
            Get<ToolStripItem>(form, item).PerformClick();
        }

        static ScintillaNet.Scintilla Editor(ScriptDebugForm dbg)
        {
            return Get<ScintillaNet.Scintilla>(dbg, "txtScript");
        }

        /// <summary>
        /// Runs the action while a timer answers the modal dialog it opens; answer returns true
        /// once it has dealt with the dialog.
        /// </summary>
        static void WithDialog(Func<bool> answer, Action action)
        {
            // Once answer returns true, later ticks skip it, so one dialog is never answered
            // twice.
            bool answered = false;
            // A Forms timer ticks on the UI thread through whatever message loop is running,
            // including the nested loop of a modal dialog. That lets answer run while action is
            // still blocked inside ShowDialog. Leaving the using block disposes the timer, which
            // stops it.
            using (var timer = new Timer { Interval = 30 })
            {
                timer.Tick += (s, e) => { if (!answered) answered = answer(); };
                timer.Start();
                action();
            }
            // Fails the test if the action returned before any tick dealt with a dialog.
            Assert.True(answered, "no dialog was answered");
        }

        static T OpenForm<T>() where T : Form
        {
            // Takes the most recently opened form of that type, or null. The answer callbacks
            // return false on null, so the next tick tries again 30 ms later.
            return Application.OpenForms.OfType<T>().LastOrDefault();
        }

        static ScriptDebugForm OpenDebugger()
        {
            ScriptHost.NewParser();
            // With both recent-load options off, the new form starts without a previous file or
            // text, and each test sees only the text it loads.
            Config.Debugger.LoadRecentFile = false;
            Config.Debugger.LoadRecentText = false;
            var dbg = new ScriptDebugForm();
            dbg.Show();
            // Processes the messages that Show queued, such as load and layout, before the test
            // drives the form.
            Application.DoEvents();
            return dbg;
        }

        static void Close(Form form)
        {
            // Clearing _modified lets Close go ahead without unsaved edits in the way. Stopping
            // the parser ends a script the test left running.
            if (form is ScriptDebugForm)
            {
                Set(form, "_modified", false);
                ((ScriptDebugForm)form).Parser.Stop();
            }
            form.Close();
            form.Dispose();
        }

        static string NewFolder()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call makes a folder no
            // other test shares.
            var dir = Path.Combine(Path.GetTempPath(), "wt-dbg-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static bool HasMarker(ScriptDebugForm dbg, int line, string marker)
        {
            // Line indexes are zero-based. The marker is the one held in the form's private field
            // with the given name, so the check is by that marker object.
            return Editor(dbg).Lines[line].GetMarkers().Contains(Get<ScintillaNet.Marker>(dbg, marker));
        }

        static void Caret(ScriptDebugForm dbg, int line)
        {
            // Puts the caret on the line. Toggle Breakpoint acts on the caret's line.
            Editor(dbg).Lines[line].Goto();
        }

        [Fact]
        public void NewOpenSaveAsReloadAndRecentFiles()
        {
            var dir = NewFolder();
            var one = Path.Combine(dir, "one.c6s");
            var two = Path.Combine(dir, "two.c6s");
            File.WriteAllText(one, "set ?x = 1\r\ndebug one");
            var dbg = OpenDebugger();
            try
            {
                // LoadFile reports success as a bool, and the text is expected back byte for byte,
                // CRLF included.
                Assert.True(dbg.LoadFile(one));
                Assert.Equal("set ?x = 1\r\ndebug one", dbg.ScriptText);
                Assert.Equal(one, dbg.LoadedFile);

                dbg.ScriptText = "debug two";
                // Saving under a new name also makes that name the loaded file.
                Assert.True(dbg.SaveScript(two));
                Assert.Equal("debug two", File.ReadAllText(two));
                Assert.Equal(two, dbg.LoadedFile);

                // Recent files: newest first, each once; a recent file's menu entry opens it.
                var recent = Get<MruMenuInline>(dbg, "_mnuRecent");
                dbg.LoadFile(one);
                // After two and then one were opened, one is newest. Take(2) checks only the two
                // newest entries.
                Assert.Equal(new[] { one, two }, recent.GetFiles().Take(2));
                var menu = Get<ToolStripMenuItem>(dbg, "fileToolStripMenuItem");
                // The recent entries are MruMenuItems in the File menu. Clicking two's entry moves
                // it to the top without adding it a second time.
                menu.DropDownItems.OfType<MruMenuItem>().First(i => i.Filename == two).PerformClick();
                Assert.Equal(two, dbg.LoadedFile);
                Assert.Equal(new[] { two, one }, recent.GetFiles().Take(2));

                // Reload (after its question) brings back the file's text over unsaved edits.
                dbg.ScriptText = "changed";
                // Reload asks first, and answering OK reads "debug two" from disk over the unsaved
                // "changed".
                WithDialog(() => ScriptHost.Click("OK"), () => Click(dbg, "reloadToolStripMenuItem"));
                Assert.Equal("debug two", dbg.ScriptText);

                // New (nothing unsaved) empties the editor and forgets the file.
                Set(dbg, "_modified", false);
                Click(dbg, "newToolStripMenuItem");
                Assert.Equal("", dbg.ScriptText);
                // A new document has an empty LoadedFile, not null.
                Assert.Equal("", dbg.LoadedFile);
            }
            finally { Close(dbg); }
        }

        [Fact]
        public void TextIsStyledByTheParsersStylesLineByLine()
        {
            var dbg = OpenDebugger();
            try
            {
                // Covers a comment line, an empty line, a whitespace-only line and two statements,
                // so styling must keep its line index across lines with no tokens.
                var lines = new[] { "# note", "", "set ?x = 1", "   ", "pause 10" };
                dbg.LoadText(string.Join("\r\n", lines));
                // One style array per line is expected, in the same order as the lines.
                var expected = ScriptParser.GetStyledBytes(lines);
                Assert.Equal(lines.Length, expected.Count);
                var editor = Editor(dbg);
                for (int i = 0; i < lines.Length; i++)
                {
                    var styled = editor.Lines[i].Range.StyledText;
                    // StyledText interleaves each character byte with its style byte, so the style
                    // of character j is at 2j+1. "# note" has 6 characters and 12 bytes, with
                    // styles at 1, 3, …, 11.
                    var styles = Enumerable.Range(0, styled.Length / 2).Select(j => (ScriptSyntaxStyles)styled[2 * j + 1]).ToArray();
                    Assert.Equal(expected[i], styles);
                }
                // Line 3 (after the empty line) has its variable styled, not the empty line's nothing.
                Assert.Equal(ScriptSyntaxStyles.Variable, (ScriptSyntaxStyles)editor.Lines[2].Range.StyledText[2 * 4 + 1]);
                // "set " is four characters, so index 4 is the '?' of ?x and its style byte is at
                // 2*4+1 = 9. Byte 1 in the next assertion is the first character's style.
                Assert.Equal(ScriptSyntaxStyles.Comment, (ScriptSyntaxStyles)editor.Lines[0].Range.StyledText[1]);
                Assert.Equal(System.Drawing.Color.Green, editor.Styles[(int)ScriptSyntaxStyles.Comment].ForeColor);
            }
            finally { Close(dbg); }
        }

        [Fact]
        public void PlayPauseSkipBreakpointStepAndStop()
        {
            var dbg = OpenDebugger();
            try
            {
                dbg.LoadText("set ?x = 1\r\npause 5000\r\nset ?x = 2\r\nset ?y = 3\r\ndebug end ?y");
                var p = dbg.Parser;
                Caret(dbg, 3);
                Click(dbg, "mnuDebugToggleBreak");
                Assert.True(HasMarker(dbg, 3, "_markBreaks"));

                Click(dbg, "btnPlay");
                Assert.True(ScriptHost.PumpUntil(() => p.Waiting && HasMarker(dbg, 1, "_markActive"), 3000));
                Assert.Equal(new HashSet<int> { 4 }, p.BreakPoints);

                // Pause and then Play during the wait must bring the parser back to Waiting, not
                // leave it Paused.
                Click(dbg, "btnPause");
                Assert.True(ScriptHost.PumpUntil(() => p.Paused, 2000));
                Click(dbg, "btnPlay");
                Assert.True(ScriptHost.PumpUntil(() => p.Waiting, 2000));

                // Skip ends the pause; the breakpoint stops the script on line 4, marked.
                Click(dbg, "btnSkip");
                Assert.True(ScriptHost.PumpUntil(() => p.BreakMode && HasMarker(dbg, 3, "_markActive"), 3000));
                Assert.Equal(4, p.CurrentLineIndex);
                Assert.Equal(2, Convert.ToInt32(p.GetVarSimple("x", null)));
                Assert.Null(p.GetVarSimple("y", null));

                Click(dbg, "mnuDebugStep");
                Assert.True(ScriptHost.PumpUntil(() => p.BreakMode && p.CurrentLineIndex == 5, 3000));
                Assert.Equal(3, Convert.ToInt32(p.GetVarSimple("y", null)));

                Click(dbg, "btnStop");
                // Stop removes the active marker. The last line never ran, so its "end 3" output
                // is not in the log.
                Assert.True(ScriptHost.PumpUntil(() => p.Stopped && !HasMarker(dbg, 4, "_markActive"), 3000));
                Assert.DoesNotContain("end 3", p.ScriptLog);
            }
            finally { Close(dbg); }
        }

        [Fact]
        public void AnErrorIsShownWithItsLine()
        {
            var dbg = OpenDebugger();
            try
            {
                dbg.LoadText("set ?z = 1\r\nset ?w = nosuchfunc(1)\r\ndebug never");
                string shown = null;
                // The error appears in a TextDisplayForm. Its title and text are saved before it
                // is closed.
                WithDialog(() =>
                {
                    var form = OpenForm<TextDisplayForm>();
                    if (form == null) return false;
                    shown = form.Text + "\n" + form.DisplayText;
                    form.Close();
                    return true;
                }, () =>
                {
                    Click(dbg, "btnPlay");
                    // The action pumps messages itself, for up to 3 seconds, until the answer has
                    // caught the error form.
                    ScriptHost.PumpUntil(() => shown != null, 3000);
                });
                Assert.Contains("Script Error", shown);
                Assert.Contains("line 2", shown);
                Assert.Contains("nosuchfunc", shown);
                Assert.True(dbg.Parser.HadError || dbg.Parser.Stopped);
            }
            finally { Close(dbg); }
        }

        [Fact]
        public void InspectShowsTheParsersStateAndVariables()
        {
            var dbg = OpenDebugger();
            try
            {
                dbg.LoadText("set ?count = 41\r\npause 5000\r\ndebug ?count");
                Click(dbg, "btnPlay");
                Assert.True(ScriptHost.PumpUntil(() => dbg.Parser.Waiting, 3000));

                // Each View menu item carries its DebugInfoType in Tag, and that Tag picks which
                // inspector opens.
                var inspect = Get<ToolStripMenuItem>(dbg, "viewToolStripMenuItem").DropDownItems.Cast<ToolStripItem>().ToList();
                inspect.First(i => (DebugInfoType)i.Tag == DebugInfoType.Variables).PerformClick();
                var vars = Application.OpenForms.OfType<DebugInfoForm>().Single(f => f.InfoType == DebugInfoType.Variables);
                var grid = vars.Controls.OfType<DataGridView>().Single();
                // Matches the row whose name ends with "count", so the test does not depend on how
                // the name is written. The value is compared as the text "41".
                var row = grid.Rows.Cast<DataGridViewRow>().Single(r => ((string)r.Cells[0].Value).EndsWith("count"));
                Assert.Equal("41", row.Cells[1].Value);

                // The state, as text, follows the parser.
                inspect.First(i => (DebugInfoType)i.Tag == DebugInfoType.StateFields).PerformClick();
                var state = Application.OpenForms.OfType<DebugInfoForm>().Single(f => f.InfoType == DebugInfoType.StateFields);
                state.ShowAsGrid = false;
                // Switches the window to text view and refreshes it, so the TextBox holds the
                // state dump.
                state.UpdateInfo();
                Assert.Contains("Waiting", state.Controls.OfType<TextBox>().Single().Text);

                // Inspect Object shows the variable under the caret.
                Editor(dbg).Selection.Start = "set ?co".Length;
                inspect.First(i => (DebugInfoType)i.Tag == DebugInfoType.InspectObject).PerformClick();
                var obj = Application.OpenForms.OfType<DebugInfoForm>().Single(f => f.InfoType == DebugInfoType.InspectObject);
                Assert.Equal(41, Convert.ToInt32(obj.InspectObject));
                Assert.Equal("41", obj.Controls.OfType<TextBox>().Single().Text);
            }
            finally
            {
                // Closes every inspector window before the debugger, so none is left open for
                // later tests.
                foreach (var f in Application.OpenForms.OfType<DebugInfoForm>().ToList()) f.Close();
                Close(dbg);
            }
        }

        [Fact]
        public void FindInFilesListsTheScriptsOfTheFolderThatHaveTheWord()
        {
            var dir = NewFolder();
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            // b.c6s is in a subfolder and spells NEEDLE in capitals. c has no match. d_old2 and
            // e.txt contain the word but are expected to be left out.
            File.WriteAllText(Path.Combine(dir, "a.c6s"), "debug the needle");
            File.WriteAllText(Path.Combine(dir, "sub", "b.c6s"), "NEEDLE here");
            File.WriteAllText(Path.Combine(dir, "c.c6s"), "debug nothing");
            File.WriteAllText(Path.Combine(dir, "d_old2.c6s"), "needle in an old copy");
            File.WriteAllText(Path.Combine(dir, "e.txt"), "needle in another kind of file");
            var folder = Config.App.ScriptFolder;
            // The search covers the configured script folder, whose old value is put back in
            // finally.
            Config.App.ScriptFolder = dir;
            var dbg = OpenDebugger();
            try
            {
                // Presets the last search term, so clicking OK on the input box searches for
                // "needle".
                Set(dbg, "_lastFindInFiles", "needle");
                WithDialog(() => OpenForm<InputBoxForm>() != null && ScriptHost.Click("OK"),
                    () => Click(dbg, "findInFilesToolStripMenuItem"));
                // Items after the first five in the recent strip are the opened files, each named
                // by its full path. They are sorted because the order of the search is not
                // asserted.
                var tabs = Get<ToolStrip>(dbg, "tlsRecent").Items.Cast<ToolStripItem>().Skip(5).Select(i => i.Name).OrderBy(n => n);
                Assert.Equal(new[] { Path.Combine(dir, "a.c6s"), Path.Combine(dir, "sub", "b.c6s") }, tabs);
            }
            finally
            {
                Config.App.ScriptFolder = folder;
                Close(dbg);
            }
        }

        [Fact]
        public void PrintLaysTheTextOutIntoPages()
        {
            var dbg = OpenDebugger();
            try
            {
                // The debugger prints its text through the printer (no printer here: to page images).
                dbg.LoadText("debug one\r\ndebug two");
                // Printing runs here only through the debugger's menu. The page counts are checked
                // on a separate SimpleReportPrinter below.
                Click(dbg, "mnuFilePrint");
            }
            finally { Close(dbg); }

            var font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 10);
            var printer = new SimpleReportPrinter { Font = font, Text = string.Join("\r\n", Enumerable.Repeat("short line", 40)) };
            printer.Print();
            // Forty short lines in a 10-point monospace font fit on one page.
            Assert.Equal(1, printer.PageCount);
            // The same number of lines, each wrapping to several rows, runs onto more pages.
            printer.Text = string.Join("\r\n", Enumerable.Repeat(string.Join(" ", Enumerable.Repeat("word", 60)), 40));
            printer.Print();
            Assert.True(printer.PageCount > 1, "pages: " + printer.PageCount);
            // These lines are split by bare "\n", which still counts as a line break: 200
            // single-character lines are expected to fill between 3 and 5 pages.
            printer.Text = string.Join("\n", Enumerable.Repeat("x", 200));
            printer.Print();
            Assert.InRange(printer.PageCount, 3, 5);
        }

        [Fact]
        public void MainConfigurationOpensTheSettingsEditor()
        {
            var dbg = OpenDebugger();
            try
            {
                object edited = null;
                WithDialog(() =>
                {
                    var editor = OpenForm<ObjectPropertyEditorForm>();
                    if (editor == null) return false;
                    edited = editor.SelectedObject;
                    editor.Close();
                    return true;
                }, () => Click(dbg, "mnuOptMainConfig"));
                // Assert.Same shows that the editor is given the live Config.App object itself.
                Assert.Same(Config.App, edited);
            }
            finally { Close(dbg); }
        }

        [Fact]
        public void MainMenuOpensTheDebuggerAndTheHotkeyAttachesItToThePlayingLesson()
        {
            var dir = NewFolder();
            File.WriteAllText(Path.Combine(dir, "Lessons.txt"), "1.1\tFirst");
            // Saves the three settings this test changes and restores them in finally, since
            // Config is shared by every test.
            var saved = new object[] { Config.App.LessonDBFile, Config.App.MuteMenuSounds, Config.App.LessonHotkeyShowDebugger };
            Config.App.LessonDBFile = Path.Combine(dir, "Lessons.accdb");
            Config.App.MuteMenuSounds = true;
            Config.App.LessonHotkeyShowDebugger = "F12";
            ScriptHost.NewParser();
            var menu = new MainMenuForm();
            try
            {
                menu.Show();
                Application.DoEvents();
                // btnDebugger lives in the menu's FlowLayoutPanel. It is selected and then
                // clicked.
                menu.Controls.OfType<FlowLayoutPanel>().Single().Controls["btnDebugger"].Select();
                ((Button)menu.Controls.OfType<FlowLayoutPanel>().Single().Controls["btnDebugger"]).PerformClick();
                var first = OpenForm<ScriptDebugForm>();
                Assert.NotNull(first);
                Close(first);

                // Plays a written three-line script. Its five-second pause keeps it running while
                // the hotkey is sent.
                menu.PlayScript(ScriptHost.WriteScript("set ?x = 1", "pause 5000", "debug end"), -1);
                Assert.True(ScriptHost.PumpUntil(() => menu.Parser.Waiting, 3000));
                // Builds an F12 WM_KEYDOWN for the menu's handle and passes it to
                // Application.FilterMessage, which runs only the registered message filters, so
                // the hotkey must be caught by a filter.
                var key = Message.Create(menu.Handle, ManagedWinapi.KeyState.WM_KEYDOWN, (IntPtr)(int)Keys.F12, IntPtr.Zero);
                Application.FilterMessage(ref key);
                var dbg = OpenForm<ScriptDebugForm>();
                Assert.NotNull(dbg);
                // The hotkey attaches the debugger to the lesson's parser instead of making a new
                // one, and it shows the script with CRLF line breaks.
                Assert.Same(menu.Parser, dbg.Parser);
                Assert.Equal("set ?x = 1\r\npause 5000\r\ndebug end", dbg.ScriptText);
                Assert.True(ScriptHost.PumpUntil(() => HasMarker(dbg, 1, "_markActive"), 2000));
                Close(dbg);
            }
            finally
            {
                menu.Parser?.Stop();
                // After the stop, pumps messages for up to 2 seconds until the menu is visible
                // again, and only then closes the slide menus and the menu.
                ScriptHost.PumpUntil(() => menu.Visible, 2000);
                foreach (var f in Application.OpenForms.OfType<SlideMenuForm>().ToList()) f.Close();
                menu.Close();
                menu.Dispose();
                Config.App.LessonDBFile = (string)saved[0];
                Config.App.MuteMenuSounds = (bool)saved[1];
                Config.App.LessonHotkeyShowDebugger = (string)saved[2];
            }
        }

        static WindowSpyForm OpenSpy(ScriptDebugForm dbg)
        {
            Click(dbg, "windowInformationToolStripMenuItem");
            return OpenForm<WindowSpyForm>();
        }

        static IEnumerable<string> Nodes(WindowSpyForm spy)
        {
            // Returns only the top-level node texts, each in the form "title [Class]".
            return Get<TreeView>(spy, "tvwWindows").Nodes.Cast<TreeNode>().Select(n => n.Text);
        }

        [Fact]
        public void SpyListsFindsFiltersAndRefreshesTheProgramsWindows()
        {
            var dbg = OpenDebugger();
            WindowSpyForm spy = null;
            Form late = null;
            try
            {
                spy = OpenSpy(dbg);
                Assert.NotNull(spy);
                var tree = Get<TreeView>(spy, "tvwWindows");
                var node = tree.Nodes.Cast<TreeNode>().Single(n => n.Text.EndsWith("[ScriptDebugForm]"));
                Assert.StartsWith(dbg.Text, node.Text);

                // A window's children come in when its node opens; selecting shows its bounds.
                node.Expand();
                Assert.Contains(node.Nodes.Cast<TreeNode>(), n => n.Text.Contains("[MenuStrip]"));
                tree.SelectedNode = node;
                var info = Get<TextBox>(spy, "txtInfo").Text;
                Assert.Contains("ClassName:\tScriptDebugForm", info);
                // Location and Size are compared by their Point and Size ToString text after a
                // tab.
                Assert.Contains("Location:\t" + dbg.Location, info);
                Assert.Contains("Size:\t" + dbg.Size, info);

                // Find selects the window whose title, class or process matches.
                Set(spy, "_findWindow", "menuStrip1");
                WithDialog(() => ScriptHost.Click("OK"), () => Click(spy, "mnuActionFind"));
                // The match is the MenuStrip node, whose title is its control name.
                Assert.Equal("menuStrip1 [MenuStrip]", tree.SelectedNode.Text);

                // The filter keeps the top-level windows that match, by class here.
                Set(spy, "_filterWindows", "windowspy");
                WithDialog(() => ScriptHost.Click("OK"), () => Click(spy, "mnuActionFilterWindows"));
                Assert.Equal(new[] { "Window Information [WindowSpyForm]" }, Nodes(spy));

                // Refresh shows a window opened since.
                Set(spy, "_filterWindows", "");
                late = new Form { Text = "Opened later" };
                late.Show();
                // The tree does not change by itself when a window opens. Only Refresh adds the
                // new window.
                Assert.DoesNotContain("Opened later [Form]", Nodes(spy));
                Click(spy, "btnRefresh");
                Assert.Contains("Opened later [Form]", Nodes(spy));
            }
            finally
            {
                late?.Close();
                spy?.Close();
                Close(dbg);
            }
        }

        [Fact]
        public void SpySettingsAreKeptInTheConfiguration()
        {
            var saved = new object[] { Config.WinInfo.IncludeHiddenWindows, Config.WinInfo.ExcludeClasses };
            var dbg = OpenDebugger();
            try
            {
                // Classes are separated by '|'. "Nothing" matches no window here.
                Config.WinInfo.ExcludeClasses = "ToolStrip|Nothing";
                Config.WinInfo.IncludeHiddenWindows = false;
                var spy = OpenSpy(dbg);
                // Excluded classes leave their windows out of the tree.
                var node = Get<TreeView>(spy, "tvwWindows").Nodes.Cast<TreeNode>().Single(n => n.Text.EndsWith("[ScriptDebugForm]"));
                node.Expand();
                // MenuStrip derives from ToolStrip, yet it stays in the tree, so exclusion
                // compares class names exactly, not by inheritance.
                Assert.DoesNotContain(node.Nodes.Cast<TreeNode>(), n => n.Text.EndsWith("[ToolStrip]"));
                Assert.Contains(node.Nodes.Cast<TreeNode>(), n => n.Text.EndsWith("[MenuStrip]"));

                // Options > Exclude Window Classes lays its dialog out with a class a line; the
                // edited list is kept (a line typed under Mono ends with "\n").
                string shown = null;
                WithDialog(() =>
                {
                    var dlg = OpenForm<TextInputForm>();
                    // The form can be found before it is shown, so the answer waits until it is
                    // visible.
                    if (dlg == null || !dlg.Visible)
                        return false;
                    shown = dlg.DisplayText;
                    // Mixes CRLF and a bare LF. Setting DialogResult on the modal form closes it
                    // with OK.
                    dlg.DisplayText = "MenuStrip\r\nNothing\nTyped";
                    dlg.DialogResult = DialogResult.OK;
                    return true;
                }, () => Click(spy, "mnuOptsExcludeWindowClasses"));
                Assert.Equal("ToolStrip\r\nNothing", shown);

                Get<ToolStripMenuItem>(spy, "chkIncludeHiddenWindows").Checked = true;
                spy.Close();
                Assert.True(Config.WinInfo.IncludeHiddenWindows);
                // Both line-break styles split into entries, and the entries are joined back with
                // '|'.
                Assert.Equal("MenuStrip|Nothing|Typed", Config.WinInfo.ExcludeClasses);

                spy = OpenSpy(dbg);
                // A new spy reads the saved setting, so the menu check comes back set.
                Assert.True(Get<ToolStripMenuItem>(spy, "chkIncludeHiddenWindows").Checked);
                spy.Close();
            }
            finally
            {
                Config.WinInfo.IncludeHiddenWindows = (bool)saved[0];
                Config.WinInfo.ExcludeClasses = (string)saved[1];
                Close(dbg);
            }
        }
    }
}
