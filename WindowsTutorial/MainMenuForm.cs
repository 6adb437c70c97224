using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Utility.Forms;

namespace WindowsTutorial
{
    /// <summary>
    /// The main menu: lists the lessons of the lesson list, plays a lesson with the slide menu
    /// beside it, and opens the settings editor.
    /// </summary>
    internal class MainMenuForm : Form
    {
        internal readonly ListView lstLessons = new ListView();
        readonly FlowLayoutPanel pnlButtons = new FlowLayoutPanel();
        internal ScriptParser Parser { get; private set; }
        internal SlideMenuForm SlideMenu { get; private set; }
        /// <summary>
        /// The list index of the lesson playing, or -1 for a script picked with Browse.
        /// </summary>
        int _lessonIndex = -1;
        string _scriptPath;
        /// <summary>
        /// A script to start once the one playing has ended (Restart, Next, Prev).
        /// </summary>
        string _playNext;
        int _playNextIndex;
        /// <summary>
        /// The error that ended the script playing, with its line.
        /// </summary>
        string _error;
        KeyCombination _hkSkip, _hkPause, _hkStop, _hkDebugger;
        internal MCI.Media MenuSound { get; private set; }

        public MainMenuForm()
        {
            Text = "Windows Tutorial";
            ClientSize = new Size(560, 400);
            StartPosition = FormStartPosition.CenterScreen;
            lstLessons.Dock = DockStyle.Fill;
            lstLessons.View = View.Details;
            lstLessons.FullRowSelect = true;
            lstLessons.HideSelection = false;
            lstLessons.MultiSelect = false;
            lstLessons.Columns.Add("Number", 70);
            lstLessons.Columns.Add("Lesson", 300);
            lstLessons.Columns.Add("Topic", 160);
            pnlButtons.Dock = DockStyle.Bottom;
            pnlButtons.AutoSize = true;
            pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            AddButton("Exit", (s, e) => Close());
            AddButton("Settings", (s, e) => EditSettings());
            AddButton("Debugger", (s, e) => new ScriptDebugForm().Show());
            AddButton("Browse", (s, e) => BrowseScript());
            AddButton("Play", (s, e) => PlaySelected());
            lstLessons.ItemActivate += (s, e) => PlaySelected();
            Controls.Add(lstLessons);
            Controls.Add(pnlButtons);
        }

        Button AddButton(string text, EventHandler click)
        {
            var btn = new Button { Text = text, AutoSize = true, Name = "btn" + text };
            btn.Click += click;
            pnlButtons.Controls.Add(btn);
            return btn;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LoadLessons();
            PlayMenuSound();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            MenuSound?.Dispose();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Plays the menu's sound file, unless the settings mute it; a file that can't be played
        /// leaves the menu silent.
        /// </summary>
        void PlayMenuSound()
        {
            if (Config.App.MuteMenuSounds)
                return;
            try
            {
                if (MenuSound == null)
                    MenuSound = new MCI.Media();
                MenuSound.Open(Config.App.MenuSoundFile);
                MenuSound.Play();
            }
            catch (MCI.MediaException ex)
            {
                System.Diagnostics.Debug.Print("Menu sound: " + ex.Message);
            }
        }

        /// <summary>
        /// Fills the list from the lesson list file; a file that can't be read is reported and
        /// leaves the list empty.
        /// </summary>
        internal void LoadLessons()
        {
            lstLessons.Items.Clear();
            try
            {
                foreach (var lesson in LessonsDB.GetLessons())
                    lstLessons.Items.Add(new ListViewItem(new[] { lesson.Number, lesson.Name, lesson.Topic }) { Tag = lesson });
            }
            catch (Exception ex) when (ex is FormatException || ex is IOException)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Plays the selected lesson: its script is the file named after its number in the
        /// script folder.
        /// </summary>
        internal void PlaySelected()
        {
            if (lstLessons.SelectedIndices.Count == 1)
                PlayLesson(lstLessons.SelectedIndices[0]);
        }

        internal void PlayLesson(int index)
        {
            var lesson = (Lesson)lstLessons.Items[index].Tag;
            lesson.Path = ScriptPathOf(lesson);
            lesson.IsMediaFound = File.Exists(lesson.Path);
            if (!lesson.IsMediaFound)
                MessageBox.Show(this, "The lesson's script was not found: " + lesson.Path, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            else
                PlayScript(lesson.Path, index);
        }

        static string ScriptPathOf(Lesson lesson)
        {
            return Path.Combine(Config.App.ScriptFolder, lesson.Number + ".c6s");
        }

        void BrowseScript()
        {
            using (var dlg = new OpenFileDialog { Filter = "Lesson scripts (*.c6s)|*.c6s|All files (*.*)|*.*", InitialDirectory = Config.App.ScriptFolder })
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    PlayScript(dlg.FileName, -1);
        }

        /// <summary>
        /// Hides the menu, slides the media buttons in and plays the script; when it ends the
        /// menu returns.
        /// </summary>
        internal void PlayScript(string path, int lessonIndex)
        {
            if (Parser == null)
            {
                Parser = new ScriptParser();
                Parser.ScriptEnded += (s, e) => BeginInvoke((Action)(() => Parser_ScriptEnded(e.Success)));
                Parser.Update += (s, e) => BeginInvoke((Action)UpdateButtons);
                // A compile error has no line of its own (-1); its message names the line.
                Parser.Error += (s, e) => _error = Parser.LastError.InternalLineRef < 0 ? Parser.LastError.Message
                    : "Line " + Parser.GetSourceLineFromLineRef(Parser.LastError.InternalLineRef) + ": " + Parser.LastError.Message;
                Parser.GlobalKeyEvent += Parser_GlobalKeyEvent;
            }
            // The parser is set up as the debugger sets it up (ScriptDebugForm.UpdateParserConfig).
            Parser.FlashMovPath = Config.App.MovieFolder;
            Parser.DocsPath = Config.App.DocsFolder;
            Parser.DefaultIncludeFolder = Config.App.ScriptFolder;
            Parser.Movies.MultiThreaded = Config.App.MultiThreadFlash;
            Parser.Movies.FadeFlv = true;
            _hkSkip = ParseHotkey(Config.App.LessonHotkeySkipWait);
            _hkPause = ParseHotkey(Config.App.LessonHotkeyPause);
            _hkStop = ParseHotkey(Config.App.LessonHotkeyStop);
            _hkDebugger = ParseHotkey(Config.App.LessonHotkeyShowDebugger);
            _lessonIndex = lessonIndex;
            _scriptPath = path;
            _error = null;
            if (SlideMenu == null || SlideMenu.IsDisposed)
            {
                SlideMenu = new SlideMenuForm { ExitOnEscape = false };
                SlideMenu.ActionButtonClick += SlideMenu_ActionButtonClick;
                SlideMenu.StartEnter();
            }
            Hide();
            MenuSound?.Close();
            try
            {
                Parser.PlayFile(path);
            }
            catch (Exception ex)
            {
                // A script that can't be read or compiled never starts.
                LessonEnded(ex.Message);
                return;
            }
            UpdateButtons();
        }

        static KeyCombination ParseHotkey(string keys)
        {
            try
            {
                return KeyCombination.Parse(keys);
            }
            catch
            {
                return KeyCombination.Empty;
            }
        }

        void UpdateButtons()
        {
            if (SlideMenu == null || SlideMenu.IsDisposed || Parser == null || !Parser.Active)
                return;
            var actions = LessonAction.Restart | LessonAction.Stop | (Parser.Paused ? LessonAction.Resume : LessonAction.Pause);
            if (_lessonIndex > 0)
                actions |= LessonAction.Prev;
            if (_lessonIndex >= 0 && _lessonIndex < lstLessons.Items.Count - 1)
                actions |= LessonAction.Next;
            SlideMenu.ButtonsEnabled = actions;
        }

        internal void SlideMenu_ActionButtonClick(object sender, MediaButtonEventArgs e)
        {
            switch (e.Action)
            {
                case LessonAction.Pause:
                    Parser.Pause();
                    break;
                case LessonAction.Resume:
                    Parser.Resume();
                    break;
                case LessonAction.Restart:
                    PlayAfterStop(_scriptPath, _lessonIndex);
                    break;
                case LessonAction.Next:
                case LessonAction.Prev:
                    int index = _lessonIndex + (e.Action == LessonAction.Next ? 1 : -1);
                    PlayAfterStop(ScriptPathOf((Lesson)lstLessons.Items[index].Tag), index);
                    break;
                case LessonAction.Stop:
                    Parser.Stop();
                    break;
            }
            UpdateButtons();
        }

        void PlayAfterStop(string path, int lessonIndex)
        {
            _playNext = path;
            _playNextIndex = lessonIndex;
            if (Parser.Active)
                Parser.Stop();
            else
                Parser_ScriptEnded(false);
        }

        /// <summary>
        /// The lesson hotkeys of the settings, tested as the debugger tests them.
        /// </summary>
        void Parser_GlobalKeyEvent(object sender, KeyHookEventArgs e)
        {
            if (ScriptDebugForm.TestHotkey(_hkStop, e))
            {
                if (Parser.Active)
                    Parser.Stop();
            }
            else if (ScriptDebugForm.TestHotkey(_hkPause, e))
            {
                if (Parser.Paused)
                    Parser.Resume();
                else if (Parser.Running)
                    Parser.Pause();
            }
            else if (ScriptDebugForm.TestHotkey(_hkSkip, e))
            {
                if (Parser.Waiting)
                    Parser.SkipToNext();
            }
            else if (ScriptDebugForm.TestHotkey(_hkDebugger, e))
            {
                // The debugger opens on the playing lesson: its text, its current line, its state.
                var debugger = new ScriptDebugForm();
                debugger.Show();
                debugger.AttachParser(Parser);
            }
        }

        void Parser_ScriptEnded(bool success)
        {
            if (_playNext != null)
            {
                var path = _playNext;
                _playNext = null;
                if (File.Exists(path))
                {
                    PlayScript(path, _playNextIndex);
                    return;
                }
            }
            LessonEnded(_error);
        }

        /// <summary>
        /// The slide menu leaves and the main menu returns, showing the error if there was one.
        /// </summary>
        void LessonEnded(string error)
        {
            var ended = SlideMenu;
            if (ended != null && !ended.IsDisposed)
                ended.StartExit();
            SlideMenu = null;
            // Under Mono a modal box disables the other forms, and a disabled form ignores Close:
            // the error waits until the ended lesson's slide menu and movie overlay have closed.
            while (error != null && (ended != null && !ended.IsDisposed || Application.OpenForms.OfType<MovieBackgroundForm>().Any(f => f.IsFading)))
                Application.DoEvents();
            Show();
            PlayMenuSound();
            Activate();
            if (error != null)
                MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Edits Config.App as the debugger's main configuration editor does (Shift shows the
        /// user-editable set), then applies the changes.
        /// </summary>
        void EditSettings()
        {
            Config.App.AppendFullPath = false;
            Attribute attr = new AdminEditableAttribute();
            if (ModifierKeys == Keys.Shift)
                attr = new UserEditableAttribute();
            using (var frm = new ObjectPropertyEditorForm
            {
                SelectedObject = Config.App,
                BrowseableAttributes = new AttributeCollection(attr),
                Size = new Size(650, 500)
            })
                frm.ShowDialog(this);
            Config.App.AppendFullPath = true;
            Config.ConfigUpdated();
            LoadLessons();
        }
    }
}
