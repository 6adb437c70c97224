using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace WindowsTutorial.Tests
{
    /// <summary>
    /// The program's start: settings saved and loaded, the lesson list read and shown.
    /// </summary>
    [Collection("Program")]
    public class StartTests
    {
        static string WriteLessonFile(params string[] lines)
        {
            var dir = Path.Combine(Path.GetTempPath(), "wt-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, "Lessons.txt");
            File.WriteAllLines(path, lines);
            // The configured name keeps its own extension; LessonsDB reads the .txt beside it.
            Config.App.LessonDBFile = Path.ChangeExtension(path, "accdb");
            return path;
        }

        /// <summary>
        /// Runs the program's Main in an application domain of its own, as `mono WindowsTutorial.exe`
        /// would, with its settings folder under a temporary folder; once the main menu is idle, the
        /// given action runs in that domain and the menu is closed.
        /// </summary>
        /// The action's "result" data slot is returned.
        static object RunProgram(string configHome, CrossAppDomainDelegate whenIdle)
        {
            var dir = Path.GetDirectoryName(typeof(StartTests).Assembly.Location);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            var exe = typeof(Config).Assembly.Location;
            var domain = AppDomain.CreateDomain("program", null, new AppDomainSetup { ApplicationBase = dir, ConfigurationFile = exe + ".config" });
            try
            {
                domain.SetData("whenIdle", whenIdle);
                domain.DoCallBack(HookIdle);
                // The program's Main is [STAThread]: it runs on a thread of its own, as it would.
                var main = new System.Threading.Thread(() =>
                {
                    domain.ExecuteAssembly(exe);
                    domain.DoCallBack(RaiseProcessExit);
                });
                main.SetApartmentState(System.Threading.ApartmentState.STA);
                main.Start();
                main.Join();
                return domain.GetData("result");
            }
            finally
            {
                // The domain is not unloaded: Mono ends its X connection badly while other windows live.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            }
        }

        /// <summary>
        /// The process does not end with the domain, so its exit handlers are called as the exit
        /// would call them.
        /// </summary>
        static void RaiseProcessExit()
        {
            var handlers = (EventHandler)typeof(AppDomain).GetField("ProcessExit", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(AppDomain.CurrentDomain);
            handlers(AppDomain.CurrentDomain, EventArgs.Empty);
        }

        static void HookIdle()
        {
            // Mono applies the program's binding redirects only in the first domain: the resource
            // reader's assembly is bound here as the redirect in WindowsTutorial.exe.config says.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => e.Name.StartsWith("System.Resources.Extensions,")
                ? System.Reflection.Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "System.Resources.Extensions.dll")) : null;
            EventHandler idle = null;
            idle = (s, e) =>
            {
                Application.Idle -= idle;
                try
                {
                    ((CrossAppDomainDelegate)AppDomain.CurrentDomain.GetData("whenIdle"))();
                }
                catch (Exception ex)
                {
                    AppDomain.CurrentDomain.SetData("result", ex.ToString());
                }
                // A dialog the start left open closes first, then the main menu.
                for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
                    Application.OpenForms[i].Close();
            };
            Application.Idle += idle;
        }

        [Fact]
        public void SettingsAreSavedAtExitAndLoadedAtStart()
        {
            var home = Path.Combine(Path.GetTempPath(), "wt-cfg-" + Guid.NewGuid().ToString("N"));
            RunProgram(home, () => Config.App.MenuSizePercent = 42);
            var file = Directory.GetFiles(home, "*.cfg", SearchOption.AllDirectories).Single();
            Assert.Contains(">42</MenuSizePercent>", File.ReadAllText(file));
            Assert.Equal(42, RunProgram(home, () => AppDomain.CurrentDomain.SetData("result", Config.App.MenuSizePercent)));
        }

        [Fact]
        public void LessonListSkipsCommentsAndTakesTopicFromNumber()
        {
            WriteLessonFile("# comment", "", "1.1\tFirst\tmouse click", "2.3\tNo keywords");
            var lessons = LessonsDB.GetLessons();
            Assert.Equal(new[] { "1.1", "2.3" }, lessons.Select(l => l.Number));
            Assert.Equal(new[] { 1, 2 }, lessons.Select(l => l.Id));
            Assert.Equal("mouse click", lessons[0].Keywords);
            Assert.Equal(string.Empty, lessons[1].Keywords);
            Assert.Equal(2, lessons[1].TopicId);
            Assert.Equal(Properties.Resources.LessonTopics.Split(',')[2], lessons[1].Topic);
        }

        [Fact]
        public void LessonLineWithoutTopicNumberIsAFormatErrorAtItsFileLine()
        {
            WriteLessonFile("# comment", "1.1\tFirst", "x.2\tBad number");
            var ex = Assert.Throws<FormatException>(() => LessonsDB.GetLessons());
            Assert.Contains("at line 3.", ex.Message);
            Assert.Contains("Line: x.2\tBad number", ex.Message);
        }

        /// <summary>
        /// The settings editor's grid asks each setting's converter, as registered at the start.
        /// </summary>
        [Fact]
        public void SettingsEditorTakesTextSettingsAsTextAndListsItemByItem()
        {
            DebuggerHelper.RegisterTypes();
            var props = System.ComponentModel.TypeDescriptor.GetProperties(Config.App);
            var text = props["ScriptFolder"].Converter;
            Assert.False(text.GetPropertiesSupported());
            Assert.Equal("MyScripts", text.ConvertFromString("MyScripts"));
            Assert.True(props["CompletedLessons"].Converter.GetPropertiesSupported());
        }

        [Fact]
        public void MainMenuListsTheLessonsWithTheirTopics()
        {
            WriteLessonFile("1.1\tFirst", "1.2\tSecond", "3.1\tThird");
            using (var menu = new MainMenuForm())
            {
                menu.LoadLessons();
                var rows = menu.lstLessons.Items.Cast<ListViewItem>()
                    .Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
                var topics = Properties.Resources.LessonTopics.Split(',');
                Assert.Equal(new[] { "1.1|First|" + topics[1], "1.2|Second|" + topics[1], "3.1|Third|" + topics[3] }, rows);
            }
        }
    }
}
