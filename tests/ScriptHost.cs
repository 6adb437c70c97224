using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace WindowsTutorial.Tests
{
    /// <summary>
    /// Runs lesson scripts through a ScriptParser on this thread's message loop, as the program
    /// does from its main menu.
    /// </summary>
    static class ScriptHost
    {
        static Form _host;

        /// <summary>
        /// The parser needs the WinForms synchronisation context, which the first control sets up.
        /// </summary>
        public static ScriptParser NewParser()
        {
            if (_host == null)
            {
                _host = new Form();
                var handle = _host.Handle;
            }
            return new ScriptParser();
        }

        /// <summary>
        /// Pumps messages until the condition holds or the time is up; true if it held.
        /// </summary>
        public static bool PumpUntil(Func<bool> condition, int timeoutMs = 10000)
        {
            var sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.ElapsedMilliseconds > timeoutMs)
                    return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
            return true;
        }

        public static string WriteScript(params string[] lines)
        {
            var path = Path.Combine(Path.GetTempPath(), "wt-script-" + Guid.NewGuid().ToString("N") + ".c6s");
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>
        /// Plays the script to its end (or the timeout) and returns the parser; whileRunning is
        /// called on each pass of the loop, e.g. to answer a message box.
        /// </summary>
        public static ScriptParser Run(string[] lines, int timeoutMs = 10000, Action<ScriptParser> whileRunning = null)
        {
            var parser = NewParser();
            bool ended = false;
            parser.ScriptEnded += (s, e) => ended = true;
            parser.PlayFile(WriteScript(lines));
            PumpUntil(() =>
            {
                whileRunning?.Invoke(parser);
                return ended;
            }, timeoutMs);
            if (!ended)
                parser.Stop();
            return parser;
        }

        /// <summary>
        /// Clicks the button with the given text on the first open form that has one.
        /// </summary>
        public static bool Click(string buttonText)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                var button = AllControls(form).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == buttonText && b.Visible);
                if (button != null)
                {
                    button.PerformClick();
                    return true;
                }
            }
            return false;
        }

        static System.Collections.Generic.IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (var d in AllControls(c))
                    yield return d;
            }
        }
    }
}
