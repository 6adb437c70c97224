/*
 * Drives whole lessons the way a user plays them. ShowMenu writes a lesson list and one script per
 * lesson into a new temp folder, points Config.App at it and shows MainMenuForm; Play selects a
 * lesson and presses Play, and the tests then pump messages until the menu is back. While a lesson
 * runs the main menu hides and a slide menu offers media buttons, which ClickSlide presses with
 * real mouse input. Error message boxes are modal, so AnswerMessageBoxes answers them from a timer
 * and collects their texts. WriteSwf and WriteFlv write minimal movie files whose headers give a
 * known length.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace WindowsTutorial.Tests
{
    /// <summary>
    /// Playing lessons from the main menu with the slide menu's media buttons and movies
    /// in lessons, through MainMenuForm as the program joins them.
    /// </summary>
    [Collection("Program")]
    public class LessonPlayTests
    {
        /// <summary>
        /// Writes the lesson list and a script for each lesson ("1.1" then its lines, ...) into a
        /// folder of their own, points the settings at it and shows the main menu.
        /// </summary>
        static MainMenuForm ShowMenu(params object[] lessons)
        {
            // A new folder on each call, so one test's lessons and movies never meet another's.
            var dir = Path.Combine(Path.GetTempPath(), "wt-play-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var list = new StringBuilder();
            // lessons alternates number and lines: index i holds the lesson number, i + 1 its
            // string array.
            for (int i = 0; i < lessons.Length; i += 2)
            {
                // Each list line is the number, a tab and a title, e.g. "1.1\tLesson 1.1"; the
                // script is saved as 1.1.c6s.
                list.AppendLine(lessons[i] + "\tLesson " + lessons[i]);
                File.WriteAllLines(Path.Combine(dir, lessons[i] + ".c6s"), (string[])lessons[i + 1]);
            }
            File.WriteAllText(Path.Combine(dir, "Lessons.txt"), list.ToString());
            // The lesson database, script and movie paths all point into the new folder.
            Config.App.LessonDBFile = Path.Combine(dir, "Lessons.accdb");
            Config.App.ScriptFolder = dir;
            Config.App.MovieFolder = dir;
            Config.App.MovieFadeDuration = 50;
            // The pointer rests away from the slide menu (a magnifier hides while it hovers).
            Cursor.Position = new System.Drawing.Point(Screen.PrimaryScreen.Bounds.Right - 1, Screen.PrimaryScreen.Bounds.Bottom - 1);
            var menu = new MainMenuForm();
            menu.Show();
            return menu;
        }

        /// <summary>Plays the lesson as a user does: select it, then Play.</summary>
        static void Play(MainMenuForm menu, int index)
        {
            menu.lstLessons.Items[index].Selected = true;
            ((Button)menu.Controls.Find("btnPlay", true)[0]).PerformClick();
        }

        /// <summary>Clicks one of the slide menu's media buttons where it sits on the screen.</summary>
        static void ClickSlide(MainMenuForm menu, string button)
        {
            var slide = menu.SlideMenu;
            // The slide menu slides into place; a click before it reaches LocationEnter could land
            // beside the button.
            Assert.True(ScriptHost.PumpUntil(() => slide.Location == slide.LocationEnter, 3000));
            var pic = slide.Controls[button];
            var p = pic.PointToScreen(new System.Drawing.Point(pic.Width / 2, pic.Height / 2));
            // A real mouse click at the button's centre, where a user's would land, rather than a
            // call on the control.
            ManagedWinapi.Mouse.Send(MouseButtons.Left, ManagedWinapi.MouseActions.Click, p, 0);
        }

        /// <summary>Pumps until the lesson has ended and the main menu is back.</summary>
        static bool WaitMenuBack(MainMenuForm menu, Action whileWaiting = null)
        {
            // Visible alone is not enough: the parser must also have stopped, or the lesson could
            // still be ending.
            return ScriptHost.PumpUntil(() => { whileWaiting?.Invoke(); return menu.Visible && menu.Parser.Stopped; }, 8000);
        }

        /// <summary>
        /// Static, so the next call can dispose a timer that an earlier test left running.
        /// </summary>
        static Timer _answering;

        /// <summary>
        /// Answers the main menu's (modal) message boxes with OK from a timer, which runs inside
        /// their modal loop, once a box has been open for afterMs; their texts go into the list.
        /// The timer of an earlier test stops.
        /// </summary>
        static Timer AnswerMessageBoxes(System.Collections.Generic.List<string> texts, int afterMs = 0)
        {
            _answering?.Dispose();
            // A Windows Forms timer raises Tick through the message loop, so it keeps firing
            // inside a message box's modal loop.
            var timer = _answering = new Timer { Interval = 20 };
            var seen = new System.Collections.Generic.Dictionary<Form, DateTime>();
            timer.Tick += (s, e) =>
            {
                // Boxes are matched by type name, and ToArray takes a copy because answering a box
                // changes OpenForms.
                foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                {
                    // The first sighting starts the box's afterMs delay; with 1500, a box first
                    // seen at t = 0 is answered on the first tick at or after 1.5 s.
                    if (!seen.ContainsKey(box))
                        seen[box] = DateTime.Now;
                    if ((DateTime.Now - seen[box]).TotalMilliseconds < afterMs)
                        continue;
                    // The text is read from the box's non-public msgbox_text field; setting
                    // DialogResult then closes the modal box with OK.
                    texts.Add((string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box));
                    box.DialogResult = DialogResult.OK;
                }
            };
            timer.Start();
            return timer;
        }

        [Fact]
        public void LessonPlaysToItsEndAndTheMenuReturns()
        {
            // The lesson adds 2 three times through a function (count 6), then shows an overlay
            // and a magnifier on the slide menu and waits on a message box.
            using (var menu = ShowMenu("1.1", new[] {
                "$waitinterval 20",
                "set ?count = 0",
                "function add(?n)",
                "    ?count += ?n",
                "loop 3",
                "    add(2)",
                "if ?count == 6",
                "    ?result = \"six\"",
                "else",
                "    ?result = \"other\"",
                "waitwin SlideMenuForm 3",
                "ov = overlay [win SlideMenuForm 2,122,36,36] Red",
                "magnify [win SlideMenuForm 2,122,36,36]",
                "message \"Count: ?count\"",
                "debug done ?result" }))
            {
                var boxes = new System.Collections.Generic.List<string>();
                AnswerMessageBoxes(boxes);
                Play(menu, 0);
                // No error box appeared as the lesson started.
                Assert.Empty(boxes);
                var slide = menu.SlideMenu;
                // The main menu hides while a lesson plays.
                Assert.False(menu.Visible);
                bool overlay = false, magnifier = false, ok = false;
                Assert.True(WaitMenuBack(menu, () =>
                {
                    overlay |= Application.OpenForms.Cast<Form>().Any(f => f.Name == "WindowOverlayForm" && f.Visible);
                    magnifier |= Application.OpenForms.OfType<ZoomOverlay>().Any(f => f.Visible);
                    // OK is clicked only after the magnifier has been seen, and only until one
                    // click succeeds.
                    ok = ok || magnifier && ScriptHost.Click("OK");
                }), string.Join("\n", menu.Parser.ScriptLog));
                Assert.Empty(boxes);
                Assert.Null(menu.Parser.LastError);
                Assert.True(overlay && magnifier && ok, overlay + " " + magnifier + " " + ok + string.Join("\n", menu.Parser.ScriptLog));
                Assert.Contains("done six", menu.Parser.ScriptLog);
                // The slide menu is disposed once the lesson is over.
                Assert.True(ScriptHost.PumpUntil(() => slide.IsDisposed, 3000));
            }
        }

        /// <summary>
        /// A SWF as its header lays it out: 'FWS', version, file length (UI32), the frame RECT
        /// (Nbits = 15, then Xmin, Xmax, Ymin, Ymax in twips), frame rate (8.8 fixed), frame count,
        /// then the End tag.
        /// </summary>
        static void WriteSwf(string path, double rate, int frames)
        {
            // The RECT packs Nbits in 5 bits and four 15-bit fields: 5 + 60 = 65 bits, padded to
            // 72, so 9 bytes; 11000 by 8000 twips is 550 by 400 pixels.
            var bits = new StringBuilder(Convert.ToString(15, 2).PadLeft(5, '0'));
            foreach (var v in new[] { 0, 11000, 0, 8000 })
                bits.Append(Convert.ToString(v, 2).PadLeft(15, '0'));
            while (bits.Length % 8 != 0) bits.Append('0');
            var body = new System.Collections.Generic.List<byte>();
            for (int i = 0; i < bits.Length; i += 8)
                body.Add(Convert.ToByte(bits.ToString(i, 8), 2));
            // 8.8 fixed point, low byte first: rate 10 gives 2560, written as 0x00 then 0x0A; the
            // frame count follows the same way, and the two zero bytes are the End tag.
            int fixedRate = (int)(rate * 256);
            body.AddRange(new[] { (byte)(fixedRate & 0xFF), (byte)(fixedRate >> 8), (byte)frames, (byte)(frames >> 8), (byte)0, (byte)0 });
            // Signature FWS, version 10, then a UI32 length counting the 8 header bytes and the
            // body: 8 + 15 = 23 for this body.
            var file = new System.Collections.Generic.List<byte>(Encoding.ASCII.GetBytes("FWS")) { 10 };
            file.AddRange(BitConverter.GetBytes(8 + body.Count));
            file.AddRange(body);
            File.WriteAllBytes(path, file.ToArray());
        }

        /// <summary>
        /// An FLV: header ('FLV', version 1, flags, header size 9), PreviousTagSize0, one script
        /// tag (type 18) holding "onMetaData" with an ECMA array { duration }, its PreviousTagSize.
        /// </summary>
        static void WriteFlv(string path, double seconds)
        {
            // AMF0 values: 2 marks a string whose 16-bit length 0, 10 precedes "onMetaData"; 8
            // marks an ECMA array of count 1, followed by key length 8, "duration", number marker
            // 0 and the double.
            var data = new System.Collections.Generic.List<byte> { 2, 0, 10 };
            data.AddRange(Encoding.ASCII.GetBytes("onMetaData"));
            data.AddRange(new byte[] { 8, 0, 0, 0, 1, 0, 8 });
            data.AddRange(Encoding.ASCII.GetBytes("duration"));
            data.Add(0);
            // AMF0 numbers are big-endian; BitConverter gives the low byte first on little-endian
            // machines, hence the reverse.
            data.AddRange(BitConverter.GetBytes(seconds).Reverse());
            // 0, 0, 9 ends the ECMA array.
            data.AddRange(new byte[] { 0, 0, 9 });
            // File header: FLV, version 1, flags 5, header size 9 as a big-endian UI32, then a
            // PreviousTagSize0 of zero.
            var file = new System.Collections.Generic.List<byte>(Encoding.ASCII.GetBytes("FLV")) { 1, 5, 0, 0, 0, 9, 0, 0, 0, 0 };
            // The 11-byte tag header: type 18, a 24-bit data size, then timestamp and stream ID,
            // all zero; data holds 3 + 10 + 7 + 8 + 1 + 8 + 3 = 40 bytes, so the size reads 0, 0,
            // 40.
            file.AddRange(new byte[] { 18, 0, (byte)(data.Count >> 8), (byte)data.Count, 0, 0, 0, 0, 0, 0, 0 });
            file.AddRange(data);
            // The PreviousTagSize after the tag counts its header and data: 11 + 40 = 51.
            int tagSize = 11 + data.Count;
            file.AddRange(new byte[] { 0, 0, (byte)(tagSize >> 8), (byte)tagSize });
            File.WriteAllBytes(path, file.ToArray());
        }

        [Fact]
        public void MoviesPlayToTheirEndOrEndEarly()
        {
            // Lesson 1.1 plays short movies to their end, stops long ones midway and plays mid.flv
            // hidden to its end; lesson 1.2 only plays a 30 s FLV for the Stop button.
            using (var menu = ShowMenu(
                "1.1", new[] { "$waitinterval 20", "play short.swf", "debug swf done", "playflash short.flv", "debug flv done",
                    "m = play long.flv", "pause 200", "stopflash", "debug stopped ?m.Success",
                    "h = play mid.flv", "hideflash", "waitfor h", "debug hidden ?h.Success",
                    "s = play long.swf", "pause 200", "stopflash", "waitfor s", "debug swf stopped ?s.Success" },
                "1.2", new[] { "play long.flv" }))
            {
                var dir = Config.App.MovieFolder;
                WriteSwf(Path.Combine(dir, "short.swf"), 10, 3);
                WriteFlv(Path.Combine(dir, "short.flv"), 0.3);
                WriteFlv(Path.Combine(dir, "mid.flv"), 0.5);
                WriteFlv(Path.Combine(dir, "long.flv"), 30);
                WriteSwf(Path.Combine(dir, "long.swf"), 10, 300);
                var boxes = new System.Collections.Generic.List<string>();
                AnswerMessageBoxes(boxes);
                var sw = System.Diagnostics.Stopwatch.StartNew();
                Play(menu, 0);
                bool hiddenPlaying = false;
                // hiddenPlaying records a moment when mid.flv plays while no FlashCanvas is
                // visible.
                Assert.True(WaitMenuBack(menu, () => hiddenPlaying |= menu.Parser.Movies.Flv.Path.EndsWith("mid.flv") && menu.Parser.Movies.Flv.IsPlaying
                    && !Application.OpenForms.OfType<FlashCanvas>().Any(f => f.Visible)), string.Join("\n", menu.Parser.ScriptLog));
                var log = menu.Parser.ScriptLog;
                Assert.True(menu.Parser.LastError == null && boxes.Count == 0, string.Join("\n", boxes.Concat(log)));
                // Lower bound: short.swf (3 frames at 10 fps, 0.3 s), short.flv 0.3 s, two 0.2 s
                // pauses and mid.flv 0.5 s add up to 1.5 s.
                Assert.True(sw.ElapsedMilliseconds >= 1300 && sw.ElapsedMilliseconds < 8000, sw.ElapsedMilliseconds + "\n" + string.Join("\n", log));
                Assert.Contains("Swf Movie Status: Movie complete: SWF", log);
                Assert.True(log.IndexOf("swf done") < log.IndexOf("Flv Movie Status: Movie complete: FLV"));
                Assert.True(log.IndexOf("Flv Movie Status: Movie complete: FLV") < log.IndexOf("flv done"));
                // A movie ended by stopflash reports Success False; the hidden one played out and
                // reports True.
                Assert.Contains("stopped False", log);
                Assert.True(hiddenPlaying);
                Assert.Contains("hidden True", log);
                Assert.Contains("swf stopped False", log);

                // The slide menu's Stop ends a movie that plays.
                Play(menu, 1);
                // The FLV must be playing before Stop is pressed.
                Assert.True(ScriptHost.PumpUntil(() => menu.Parser.Movies.Flv.IsPlaying, 3000));
                ClickSlide(menu, "picButtonStop");
                Assert.True(WaitMenuBack(menu));
                Assert.False(menu.Parser.Movies.AnyPlaying);
                Assert.Empty(boxes);
            }
        }

        static string[] Waiting(string number)
        {
            // Each lesson logs its number, then waits on ?x == 2 and after that on ?x == 3, so it
            // keeps running until the test moves on.
            return new[] { "$waitinterval 20", "?x = 1", "debug lesson " + number, "wait ?x == 2", "debug resumed " + number, "wait ?x == 3" };
        }

        [Fact]
        public void SlideMenuButtonsControlTheLesson()
        {
            using (var menu = ShowMenu("1.1", Waiting("1.1"), "1.2", Waiting("1.2"), "2.1", Waiting("2.1")))
            {
                var boxes = new System.Collections.Generic.List<string>();
                AnswerMessageBoxes(boxes);
                // Index 1 is the middle lesson, 1.2, so both Next and Prev are enabled.
                Play(menu, 1);
                var slide = menu.SlideMenu;
                var p = menu.Parser;
                int ended = 0;
                p.ScriptEnded += (s, e) => ended++;
                Func<string, bool> logged = text => ScriptHost.PumpUntil(() => p.Waiting && p.ScriptLog.Contains(text), 3000);
                Assert.True(logged("lesson 1.2"));
                Assert.Equal(LessonAction.Pause | LessonAction.Restart | LessonAction.Stop | LessonAction.Next | LessonAction.Prev, slide.ButtonsEnabled);

                ClickSlide(menu, "picButtonPause");
                Assert.True(p.Paused);
                Assert.Equal(LessonAction.Resume, slide.ButtonsEnabled & (LessonAction.Resume | LessonAction.Pause));
                // ?x becomes 2 while paused; after 200 ms of pumping the wait still has not
                // passed, and it passes only after Resume.
                p.Eval("?x = 2");
                ScriptHost.PumpUntil(() => false, 200);
                Assert.DoesNotContain("resumed 1.2", p.ScriptLog);
                ClickSlide(menu, "picButtonResume");
                Assert.True(logged("resumed 1.2"));
                Assert.Equal(LessonAction.Pause, slide.ButtonsEnabled & (LessonAction.Resume | LessonAction.Pause));

                ClickSlide(menu, "picButtonNext");
                Assert.True(logged("lesson 2.1"));
                // 2.1 is the last lesson, so Next is off.
                Assert.Equal(LessonAction.None, slide.ButtonsEnabled & LessonAction.Next);
                ClickSlide(menu, "picButtonPrev");
                Assert.True(logged("lesson 1.2"));

                // Restart replays 1.2 from its first line: ended grows by one for the run it ends,
                // and ?x is back to 1, not 5.
                p.Eval("?x = 5");
                int before = ended;
                ClickSlide(menu, "picButtonRestart");
                Assert.True(logged("lesson 1.2"));
                Assert.Equal(before + 1, ended);
                Assert.Equal(1, p.GetVarSimple("x"));
                Assert.False(menu.Visible);

                ClickSlide(menu, "picButtonStop");
                Assert.True(WaitMenuBack(menu));
                Assert.True(ScriptHost.PumpUntil(() => slide.IsDisposed, 3000));
                Assert.Empty(boxes);
            }
        }

        [Fact]
        public void NothingOfAFailedLessonIsLeftWhenItsErrorIsAnsweredLate()
        {
            using (var menu = ShowMenu("1.1", new[] { "pause 100", "play nosuchclip.swf" }))
            {
                var boxes = new System.Collections.Generic.List<string>();
                // Answered 1.5 s after the box opens, so the lesson's end waits on a late answer.
                AnswerMessageBoxes(boxes, 1500);
                Play(menu, 0);
                var slide = menu.SlideMenu;
                Assert.True(ScriptHost.PumpUntil(() => boxes.Count > 0, 5000));
                Assert.StartsWith("Line 2: Could not find SWF movie file", boxes[0]);
                // After the late answer the menu is back, the slide menu disposed and no
                // MovieBackgroundForm left.
                Assert.True(ScriptHost.PumpUntil(() => menu.Visible && slide.IsDisposed
                    && !Application.OpenForms.OfType<MovieBackgroundForm>().Any(), 3000));
            }
        }

        [Fact]
        public void ScriptErrorsAreReportedWithTheirLine()
        {
            using (var menu = ShowMenu(
                "1.1", new[] { "?x = 1", "if ?x == 1", "   function f()", "debug never" },
                "1.2", new[] { "?x = 1", "debug before", "?y = ?nosuch + 1", "debug after" },
                "2.1", new[] { "?x = 1", "if ?x ==", "    debug never" }))
            {
                var boxes = new System.Collections.Generic.List<string>();
                AnswerMessageBoxes(boxes);
                for (int i = 0; i < 3; i++)
                {
                    Play(menu, i);
                    var slide = menu.SlideMenu;
                    // boxes.Count > i means lesson i's box has been answered; the menu's return
                    // and the slide menu's disposal are awaited before the next lesson plays.
                    Assert.True(ScriptHost.PumpUntil(() => boxes.Count > i, 3000));
                    Assert.True(WaitMenuBack(menu));
                    Assert.True(ScriptHost.PumpUntil(() => slide.IsDisposed, 3000));
                }
                // A compile error's message names its line; the others get the line they stopped at.
                Assert.StartsWith("The Function f on line 3 ", boxes[0]);
                Assert.StartsWith("Line 3: The variable \"::nosuch\" has not yet been", boxes[1]);
                Assert.Equal("Line 2: Missing value to the right of operator ==", boxes[2]);
                // One box per lesson and no more.
                Assert.Equal(3, boxes.Count);
            }
        }
    }
}
