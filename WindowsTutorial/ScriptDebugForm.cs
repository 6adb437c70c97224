/*
 * Edits, runs and debugs tutorial scripts. A Scintilla editor holds the text, a ScriptParser runs
 * it, and the form mirrors the parser's state in toolbar and menu enable states, line markers, a
 * log pane and any open DebugInfoForm windows. Parser events go through NotifyUpdateUi, which
 * moves them to the UI thread and arms a 100 ms one-shot timer, so a burst of events produces a
 * single UpdatePlayUI pass. Opening and saving go through LoadFile and SaveScript. Both update the
 * title, the recent-files menu and the row of file buttons on tlsRecent, then restart a
 * FileSystemWatcher whose change event asks the user about reloading. Settings are read in OnLoad
 * and written in OnClosing through DoCfg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Drawing;
using ManagedWinapi.Windows;
using ManagedWinapi;
using Utility.Accessibility;
using Utility.Forms;
using Utility;

namespace WindowsTutorial
{
    public partial class ScriptDebugForm : Form
    {
        /// <summary>
        /// Filter for the open and save dialogs: script files are listed first, then all files.
        /// </summary>
        private const string SCRIPT_FILE_DIALOG_FILTER = @"Tutorial Script|*.c6s|All Files|*.*";

        /// <summary>
        /// Set by every text change and cleared after a load or a successful save. CheckModified
        /// asks to save only while this is true. It is also set when the user declines an external
        /// reload, so the editor copy is treated as differing from disk.
        /// </summary>
        private bool _modified = false;

        /// <summary>
        /// The parser that receives this form's event handlers. It is replaced only through
        /// AttachParser and DetachParser.
        /// </summary>
        private ScriptParser _parser = null;
        /// <summary>
        /// Full path of the loaded script, or empty for unsaved text. Write it through LoadedFile
        /// so the window title stays in step.
        /// </summary>
        private string _file = string.Empty;
        private MruMenuInline _mnuRecent = null;

        /// <summary>
        /// Set permanently after a styling exception, so neither UpdateScriptStyle nor the style
        /// timer tries again for the life of the form.
        /// </summary>
        private bool _skipStyle = false;
        /// <summary>
        /// Raised by TextChanged and consumed by tmrUpdateStyle_Tick, so restyling runs at most
        /// once per timer tick rather than once per keystroke.
        /// </summary>
        private bool _updateStyle = false;
        private bool _doUiUpdates = true;

        private ScriptState _prevState = ScriptState.Stopped;

        private IContainer components = null;
        /// <summary>
        /// The tlsRecent button for the current file. UpdateRecentButtonsUI highlights it, and
        /// GetRelativeRecentButton uses it as the anchor for prev/next navigation. Null when the
        /// text has no file.
        /// </summary>
        private ToolStripButton _activeRecentButton = null;

        /// <summary>
        /// Filled in SetupScriptStyles from editor markers 2 and 3. Both stay null until OnLoad has
        /// run.
        /// </summary>
        private ScintillaNet.Marker _markBreaks = null;
        private ScintillaNet.Marker _markActive = null;

        /// <summary>
        /// Debounce timer. NotifyUpdateUi enables it and Update_Tick disables it before refreshing,
        /// so all parser events within 100 ms share one UI update.
        /// </summary>
        private Timer _tmrUpdate = new Timer();

        /// <summary>
        /// Two parallel lists for the script word cache. Index 0 is the editor's own text and the
        /// current file; later entries are $include files found by GetScriptWordList. Both lists
        /// always grow together.
        /// </summary>
        private List<string> _includedFiles = new List<string>();
        private List<string> _includedText = new List<string>();

        /// <summary>
        /// Order matters here. The timers are wired before CreateParser, because AttachParser calls
        /// NotifyUpdateUi, which enables _tmrUpdate. _mnuRecent must exist before
        /// AddInitialFileButtons reads its file list.
        /// </summary>
        public ScriptDebugForm()
        {
            InitializeComponent();

            // Delays the reload question by 250 ms after the watcher fires. It is enabled by
            // FileWatcher_Changed and disables itself on its first tick.
            _fileUpdatedTimer = new Timer();
            _fileUpdatedTimer.Interval = 250;
            _fileUpdatedTimer.Tick += new EventHandler(FileUpdatedTimer_Tick);

            _tmrUpdate.Interval = 100;
            _tmrUpdate.Enabled = false;
            _tmrUpdate.Tick += new EventHandler(Update_Tick);

            CreateParser();

            // Recent files appear inline under mnuFileRecent and are kept under the "MruScripts"
            // key. OnClosing writes them back with SaveToRegistry, and the list is capped at 10
            // entries.
            _mnuRecent = new MruMenuInline(mnuFileRecent, 
                new MruMenu.ClickedHandler(mnuFileRecent_Click), "MruScripts", true);
            _mnuRecent.MaxEntries = 10;

            // At startup, file buttons are created from the first four recent entries whose files
            // still exist.
            AddInitialFileButtons(4);

            LoadDebugInfoTypeMenus();

            // Replaces the designer's dwell time, so resting the mouse on a word for 500 ms raises
            // DwellStart and can show a variable tip.
            txtScript.DwellTime = 500;
        }

        private void Update_Tick(object sender, EventArgs e)
        {
            // Disabling first makes the timer fire once. Any NotifyUpdateUi raised during
            // UpdatePlayUI arms it again for a later pass.
            _tmrUpdate.Enabled = false;
            UpdatePlayUI();
        }

        #region FileTabs

        #region Construct

        /// <summary>
        /// Walks the recent files in MRU order. Missing files are skipped but still count toward
        /// maxCount: with maxCount 4 and the second entry deleted, only three buttons appear.
        /// AddFileButton reuses a button with the same path, so calling this again adds no
        /// duplicates.
        /// </summary>
        private void AddInitialFileButtons(int maxCount)
        {
            String[] recent = _mnuRecent.GetFiles();
            for (int i = 0; i < Math.Min(maxCount, recent.Length); i++)
            {
                if (File.Exists(recent[i]))
                    AddFileButton(recent[i], false, false);
            }
            UpdateRecentButtonsUI();
        }

        private void LoadDebugInfoTypeMenus()
        {
            // Replaces the designer's placeholder item with one item per DebugInfoType supplied by
            // DebugInfoForm. Each item's Tag holds its type, which
            // ShowDebugInfoWindowMenuItem_Click reads back.
            viewToolStripMenuItem.DropDownItems.Clear();
            viewToolStripMenuItem.DropDownItems.AddRange(DebugInfoForm.GetInfoTypeMenuItems(
                new EventHandler(ShowDebugInfoWindowMenuItem_Click)));

            // The first ten items get Ctrl+0 to Ctrl+9 and the following ones get Ctrl+Shift+0
            // upward. For example, the twelfth item (i = 11) gets Ctrl+Shift+1. The foreach cast
            // requires every item to be a ToolStripMenuItem.
            int i = 0;
            foreach (ToolStripMenuItem menu in viewToolStripMenuItem.DropDownItems)
            {
                if (i < 10)
                    menu.ShortcutKeys = Keys.Control | EnumHelper.Parse<Keys>("D" + i++);
                else
                    menu.ShortcutKeys = Keys.Control | Keys.Shift | EnumHelper.Parse<Keys>("D" + (i++ - 10));
            }
        }

        /// <summary>
        /// Keeps one window per info type. An open window of the same type is restored and
        /// activated; otherwise a new grid window is bound to the current parser and owned by this
        /// form.
        /// </summary>
        private void ShowDebugInfoWindowMenuItem_Click(object sender, EventArgs e)
        {
            DebugInfoType type = (DebugInfoType)((ToolStripItem)sender).Tag;

            DebugInfoForm dbgForm = FormHelper.FindAllWindows<DebugInfoForm>().FirstOrDefault(d => d.InfoType == type);
            if (dbgForm == null)
            {
                dbgForm = new DebugInfoForm();
                dbgForm.Parser = _parser;
                dbgForm.InfoType = type;
                dbgForm.ShowAsGrid = true;
                dbgForm.Show(this);
            }
            else
            {
                dbgForm.Restore();
                dbgForm.Activate();
            }

            // For object inspection, the word at the selection start is resolved. If no such
            // variable exists, the explanatory text from GetScriptObj is inspected instead, so the
            // window shows why nothing was found.
            if (dbgForm.InfoType == DebugInfoType.InspectObject)
            {
                string name;
                object val = GetScriptObj(txtScript.Selection.Start, out name);

                if (val == notExistObj)
                    dbgForm.InspectObject = name;
                else
                    dbgForm.InspectObject = val;

                // Make the object string-basic or otherwise not browseable type and show it in 
                // the value window if it is an IConvertible
                if (dbgForm.InspectObject is IConvertible)
                    dbgForm.ShowAsGrid = false;
                else
                    dbgForm.ShowAsGrid = true;
            }

            // Runs for both new and reused windows, so either one shows current data.
            dbgForm.UpdateInfo();
        }

        /// <summary>
        /// Add a context menu to the main menu bar for quick accessibility
        /// </summary>
        /// <param name="mnu"></param>
        /// <param name="text"></param>
        public void AddMenu(ContextMenuStrip mnu, string text)
        {
            // Wraps the given context menu in a drop-down button placed after the designer's menus
            // on the main bar.
            ToolStripDropDownButton btn = new ToolStripDropDownButton(text);
            btn.DropDown = mnu;
            mnuMain.Items.Add(btn);
        }
        #endregion

        #region Load & Config

        /// <summary>
        /// Reads settings when load is true (from OnLoad) and writes them when false (from
        /// OnClosing). Keeping both directions together keeps each setting's read and write side by
        /// side.
        /// </summary>
        private void DoCfg(bool load)
        {
            if (load)
            {
                mnuLoadRecentFile.Checked = Config.Debugger.LoadRecentFile;
                mnuLoadRecentText.Checked = Config.Debugger.LoadRecentText;

                // An empty size or a split position of 0 means nothing was saved yet, so the
                // designer layout is kept.
                if (!Config.Debugger.WindowSize.IsEmpty)
                    this.Size = Config.Debugger.WindowSize;

                if (Config.Debugger.CodeSplitPos != 0)
                    splCodeInfo.SplitterDistance = Config.Debugger.CodeSplitPos;

                mnuOptsShowOnTop.Checked = Config.Debugger.ShowOnTop;
                txtMovieTimeout.Text = Config.Debugger.MovieTimeout ?? "0";
                _lastFindInFiles = Config.Debugger.FindInFiles ?? string.Empty;

                // The chained assignment sets both the menu check and the field. Setting Checked
                // also raises that item's CheckedChanged handler.
                _doUiUpdates = trackParserUpdatesToolStripMenuItem.Checked = Config.Debugger.DoUiUpdates;

                txtSkipHotkey.Text = Config.App.LessonHotkeySkipWait;

                // Load content
                string last = Config.Debugger.LoadRecentFile ? Config.Debugger.LastFile : null;
                // A loadable last file wins over saved text. The saved text is restored only when
                // no file was loaded and the text option is on.
                if (last.NotEmpty() && File.Exists(last))
                {
                    // Try to load recent file
                    LoadFile(last);
                }
                else if (Config.Debugger.LoadRecentText && Config.Debugger.ScriptText != null)
                {
                    ScriptText = Config.Debugger.ScriptText;
                }
            }
            else
            {
                // The editor text is saved even when a file is loaded, so the text option has
                // content to restore when the file later goes missing.
                Config.Debugger.LoadRecentFile = mnuLoadRecentFile.Checked;
                Config.Debugger.LoadRecentText = mnuLoadRecentText.Checked;
                Config.Debugger.ScriptText = this.ScriptText;
                Config.Debugger.LastFile = _file;
                Config.Debugger.MovieTimeout = txtMovieTimeout.Text;
                Config.Debugger.DoUiUpdates = trackParserUpdatesToolStripMenuItem.Checked;
                Config.Debugger.FindInFiles = _lastFindInFiles;

                Config.App.LessonHotkeySkipWait = txtSkipHotkey.Text;

                // Size is stored only from the normal window state, so closing while maximized or
                // minimized keeps the last normal size.
                if (this.WindowState == FormWindowState.Normal)
                    Config.Debugger.WindowSize = this.Size;

                Config.Debugger.CodeSplitPos = splCodeInfo.SplitterDistance;
                Config.Debugger.InfoSplitPos = Config.Debugger.InfoSplitPos;
                Config.Debugger.ShowOnTop = mnuOptsShowOnTop.Checked;
            }
        }

        /// <summary>
        /// Settings and the recent list are saved before and regardless of the save prompt, so they
        /// persist even when the user cancels closing.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            DoCfg(false);
            if (!CheckModified())
                e.Cancel = true;

            _mnuRecent.SaveToRegistry();

            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Stops any running script once the window is gone.
            _parser.Stop();
        }

        public string LoadedFile
        {
            get { return _file; }
            // The caption becomes the form's Name alone, or Name followed by the path in brackets,
            // for example "ScriptDebugForm [C:\s\a.c6s]".
            private set
            {
                _file = value;
                if (_file.IsEmpty())
                    this.Text = Name;
                else
                    this.Text = Name + " [{0}]".Fmt(_file);
            }
        }

        public bool LoadFile(string path)
        {
            // Skips the modified check, so the caller must already have handled unsaved changes.
            return LoadFile(path, false);
        }

        /// <summary>
        /// Returns true only when the file was read and displayed. The old file's scroll position
        /// is saved first. LoadText then clears LoadedFile, and only after the new path is set can
        /// HandleScrollPos restore that path's position and StartWatcher watch the right file.
        /// </summary>
        public bool LoadFile(string path, bool checkModified)
        {
            if (checkModified && !CheckModified())
                return false;

            if (!File.Exists(path))
            {
                MessageBox.Show(this, "The file " + path + " does not exist.",
                    "Error Loading Script File", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                try
                {
                    HandleScrollPos(false);
                    LoadText(File.ReadAllText(path));
                    LoadedFile = path;
                    Config.Debugger.LastOpenSavedir = Path.GetDirectoryName(path);
                    UpdateFileInfo();
                    _mnuRecent.AddFile(path);
                    AddFileButton(path, true, true);
                    // Clears undo history, so Ctrl+Z cannot bring back the previous document's
                    // text.
                    txtScript.UndoRedo.EmptyUndoBuffer();
                    HandleScrollPos(true);
                    StartWatcher();
                    return true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "The script file " + path + " could not be loaded: " + ex.Message, "Error Loading Script File", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            return false;
        }

        /// <summary>
        /// Scroll positions per file path, kept only for this session. Keys are the path strings
        /// exactly as passed in.
        /// </summary>
        private Dictionary<string, int> _scrollPos = new Dictionary<string, int>();
        /// <summary>
        /// With load false, it records the current file's scroll position; with load true, it
        /// scrolls by the stored amount right after new text replaced the old. It does nothing when
        /// no file is loaded.
        /// </summary>
        private void HandleScrollPos(bool load)
        {
            string path = LoadedFile;
            if (path.IsEmpty()) return;

            int pos;
            if (load)
            {
                if (_scrollPos.TryGetValue(path, out pos))
                    txtScript.Scrolling.ScrollBy(0, pos);
            }
            else
            {
                pos = txtScript.GetScrollPos();
                _scrollPos.AddOrReplace(path, pos);
            }
        }

        private FileInfo _prevFileInfo = null;
        private void UpdateFileInfo()
        {
            _prevFileInfo = new FileInfo(_file);
        }

        private FileSystemWatcher _fileWatcher = null;
        private Timer _fileUpdatedTimer = null;
        
        /// <summary>
        /// Watches only the loaded file's name in its own directory. SynchronizingObject makes
        /// Changed arrive on the UI thread, so the handler can touch timers. The previous watcher
        /// is disposed first, so only one stays active. This needs a non-empty _file, which both
        /// callers set beforehand.
        /// </summary>
        private void StartWatcher()
        {
            if (_fileWatcher != null)
                _fileWatcher.Dispose();

            _fileWatcher = new FileSystemWatcher(Path.GetDirectoryName(_file), Path.GetFileName(_file));
            _fileWatcher.IncludeSubdirectories = false;
            _fileWatcher.SynchronizingObject = this;
            _fileWatcher.NotifyFilter =  NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite;
            _fileWatcher.Changed += new FileSystemEventHandler(FileWatcher_Changed);
            _fileWatcher.EnableRaisingEvents = true;
        }
        private string _fileChanges = string.Empty;

        /// <summary>
        /// Runs once per burst of changes. Yes reloads the file. No marks the text modified and
        /// resumes watching. Cancel also marks it modified but leaves watching off until the next
        /// load or save. The default button is No.
        /// </summary>
        private void FileUpdatedTimer_Tick(object sender, EventArgs e)
        {
            _fileUpdatedTimer.Enabled = false;

            string msg = @"The current file has been updated by an external program. Do you want to reload it?
(You can disable update checking for this file by clicking Cancel).
";
            
            var mboxResult = FormHelper.Msgbox(this, "File Updated Externally", msg,
                     MessageBoxIcon.Question, MessageBoxButtons.YesNoCancel, MessageBoxDefaultButton.Button2);

            if (mboxResult == DialogResult.Yes)
                LoadFile(_file);
            else
            {
                _modified = true;

                if(mboxResult != DialogResult.Cancel)
                    StartWatcher();
            }
        }

        /// <summary>
        /// The watcher is disposed on the first change, so the several Changed events a single
        /// write can produce lead to one prompt. The timer gives the writing program 250 ms before
        /// the question appears.
        /// </summary>
        private void FileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            StopWatcher();
            _fileUpdatedTimer.Enabled = true;
        }

        /// <summary>
        /// SaveScript calls this around its own write, so that save is not reported as an external
        /// change.
        /// </summary>
        private void StopWatcher()
        {
            if (_fileWatcher != null)
                _fileWatcher.Dispose();
        }

        #endregion

        /// <summary>
        /// Each file button uses the full path as its Name, so a later lookup by path finds it
        /// instead of adding a second one. The button text is the file name without extension:
        /// "C:\s\Intro.c6s" shows as "Intro".
        /// </summary>
        private void AddFileButton(string path, bool markActive, bool updateUi)
        {
            var item = tlsRecent.Items[path] as ToolStripButton;
            if (item == null)
            {
                item = new ToolStripButton(Path.GetFileNameWithoutExtension(path), null, RecentButton_Click, path);
                item.MouseDown += new MouseEventHandler(RecentButton_MouseDown);
                item.DisplayStyle = ToolStripItemDisplayStyle.Text;
                tlsRecent.Items.Add(item);
            }

            if (markActive)
                _activeRecentButton = item;

            if(updateUi) UpdateRecentButtonsUI();
        }

        void RecentButton_MouseDown(object sender, MouseEventArgs e)
        {
            // A middle click removes the button without loading its file.
            if (e.Button == MouseButtons.Middle)
                tlsRecent.Items.Remove(sender as ToolStripItem);
        }

        private void RecentButton_Click(object sender, EventArgs e)
        {
            var item = (sender as ToolStripItem);
            // The path comes from the button's Name. Loading goes through the modified check, so
            // the user can save or cancel first.
            string path = item.Name;

            if (File.Exists(path))
                LoadFile(path, true);
            else
            {
                FormHelper.Msgbox(this, "Recent File Error",
                    "The recent file listed below no longer exists. It will be removed from the list.\r\n" +
                    "File: {0}".Fmt(path), MessageBoxIcon.Exclamation);
                tlsRecent.Items.Remove(sender as ToolStripItem);
            }

            UpdateRecentButtonsUI();
        }

        public bool SaveScript(bool forceSaveAs)
        {
            // A dialog is used when forced or when the text was never saved. Returns false when
            // the dialog is cancelled or the write fails.
            if (forceSaveAs | _file.IsEmpty())
                return ShowSaveAs();
            else
                return SaveScript(_file);
        }

        public bool SaveScript(string path)
        {
            // The watcher stops around the write so this save is not reported back as an external
            // change. Converting to CRLF edits the text, which raises TextChanged; clearing
            // _modified after the write resets that, and the file on disk uses CRLF throughout.
            try
            {
                StopWatcher();
                txtScript.EndOfLine.ConvertAllLines(ScintillaNet.EndOfLineMode.Crlf);
                File.WriteAllText(path, ScriptText);
                _modified = false;
                LoadedFile = path;
                Config.Debugger.LastOpenSavedir = Path.GetDirectoryName(path);
                UpdateFileInfo();
                _mnuRecent.AddFile(path);
                AddFileButton(path, true, true);
                StartWatcher();
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "The script file " + path + " could not be saved: " + ex.Message, "Error Saving Script File", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return false;
        }

        /// <summary>
        /// Shows text that has no file behind it. The path, the active file button and the modified
        /// flag (just set by TextChanged) are cleared, and styling is applied at once instead of
        /// waiting for the timer. LoadFile sets LoadedFile again afterwards.
        /// </summary>
        public void LoadText(string text)
        {
            ScriptText = text;
            LoadedFile = string.Empty;
            _activeRecentButton = null;
            _modified = false;
            UpdateScriptStyle();
            UpdateRecentButtonsUI();
        }

        #endregion

        #region Parser Interaction

        private void CreateParser()
        {
            // A new parser gets the application's folders and options straight away, before any
            // script is played.
            AttachParser(new ScriptParser());
            UpdateParserConfig();
        }

        public ScriptParser Parser
        {
            get { return _parser; }
        }

        public void AttachParser(ScriptParser parser)
        {
            // Unsubscribes the old parser without creating another, since the new one is assigned
            // right after.
            if (_parser != null)
                DetachParser(false);

            _parser = parser;
            _parser.LogUpdate += new EventHandler(Parser_Log);
            _parser.Update += new EventHandler(Parser_Update);
            _parser.Error += new EventHandler(Parser_Error);
            _parser.ScriptEnded += new EventHandler<SuccessEventArgs>(Parser_ScriptEnded);
            _parser.GlobalKeyEvent += new EventHandler<KeyHookEventArgs>(Parser_GlobalKeyEvent);
            _parser.InputBlocked += new EventHandler<InputHookEventArgs>(Parser_InputBlocked);

            // The editor is replaced by the parser's own lines joined with CRLF. LoadText also
            // clears the loaded file and the modified flag.
            LoadText(String.Join("\r\n", parser.ScriptLines.ToArray()));
            NotifyUpdateUi();
        }

        private void Parser_InputBlocked(object sender, InputHookEventArgs e)
        {
            // While a script blocks input, input aimed at this window is let through, so the
            // debugger stays usable.
            if (ScriptParser.IsInputDirectedAtWindow(this, e))
            {
                e.Handled = false; // release block
            }
        }

        /// <summary>
        /// Checks the global key against the stop, pause and skip hotkeys in that order, so at most
        /// one acts per event. The pause hotkey toggles between pause and resume. The hotkeys are
        /// refreshed by VerifyAllHotkeys on each Play.
        /// </summary>
        private void Parser_GlobalKeyEvent(object sender, KeyHookEventArgs e)
        {
            System.Diagnostics.Debug.Print("Key event: {0} Down: {1} Async: {2}",
                e, KeyboardKey.IsKeyDown(e.Key), KeyboardKey.IsKeyDown(e.Key, true));

            if (TestHotkey(_hkStop, e))
            {
                if (_parser.Active)
                    _parser.Stop();
            }
            else if (TestHotkey(_hkPause, e))
            {
                if (_parser.Paused)
                    _parser.Resume();
                else if (_parser.Running)
                    _parser.Pause();
            }
            else if (TestHotkey(_hkSkip, e))
            {
                if (_parser.Waiting)
                    _parser.SkipToNext();
            }
        }

        internal static bool TestHotkey(KeyCombination keys, KeyHookEventArgs e)
        {
            // Only key-down events count. A match marks the event handled, which swallows the
            // keystroke.
            if (e.Event == KeyEventType.KeyDown && KeyCombination.IsKeyPressed(keys, true, e.Key, true))
            {
                System.Diagnostics.Debug.Print("Keypress {0} IsPressed=True", keys);
                e.Handled = true; // will cause the library not to pass the data on to the OS and apps
                return true;
            }
            return false;
        }

        private void Parser_ScriptEnded(object sender, SuccessEventArgs e)
        {
            NotifyUpdateUi();
        }

        public void DetachParser()
        {
            DetachParser(true);
        }

        /// <summary>
        /// With createNew true, a fresh parser replaces the old one. AttachParser passes false
        /// because it assigns its own parser immediately after.
        /// </summary>
        private void DetachParser(bool createNew)
        {
            if (_parser != null)
            {
                _parser.LogUpdate -= new EventHandler(Parser_Log);
                _parser.Update -= new EventHandler(Parser_Update);
                _parser.Error -= new EventHandler(Parser_Error);
            }

            _parser = null;

            if (createNew)
                CreateParser();
        }

        private void Parser_Error(object sender, EventArgs e)
        {
            // Refreshes the UI first so the error state is visible, then shows the parser's error
            // through BugReporter.
            NotifyUpdateUi();
            new BugReporter(this).DisplayError(_parser);
        }

        public string ScriptText
        {
            get { return txtScript.Text; }
            set
            {
                txtScript.Text = value;
                // Setting the text moves the caret to the start. TextChanged still fires, which
                // marks the text modified and queues restyling.
                txtScript.Selection.Start = 0;
            }
        }

        /// <summary>
        /// Chooses by parser state: a paused script resumes, break mode continues with Step(true),
        /// anything else starts a new run. Hotkeys and breakpoints are refreshed on every call, so
        /// edits since the last run take effect. Any exception is shown as a warning.
        /// </summary>
        private void Play()
        {
            try
            {
                VerifyAllHotkeys(true);
                RefreshBreakPoints();

                if (_parser.Paused)
                    _parser.Resume();
                else if (_parser.BreakMode)
                {
                    _parser.Step(true);
                }
                else
                {
                    // For a fresh run, standalone mode is set and the configuration is applied
                    // again, which picks up the movie timeout box. The reported path then notes
                    // unsaved edits: unsaved, edited text is reported as "Untitled [modified]".
                    _parser.Mode = TutorialMode.Standalone;
                    UpdateParserConfig();
                    string defPath = _file.IsEmpty() ? "Untitled" : _file;
                    defPath += _modified ? " [modified]" : "";
                    _parser.DefaultScriptFilePath = defPath;
                    // Text that starts with "@" names a script file to run instead. For example,
                    // "@lesson1.c6s" runs that file from the script folder.
                    if (ScriptText.StartsWith("@"))
                        PlayFileLines(ScriptText.Substring(1));
                    else
                        _parser.Play(ScriptText);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error Playing Script", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void PlayFileLines(string path)
        {
            // Relative paths resolve against the configured script folder. The reported path
            // replaces the one set in Play.
            if (!Path.IsPathRooted(path))
                path = Path.Combine(Config.App.ScriptFolder, path);
            _parser.DefaultScriptFilePath = path;
            _parser.Play(File.ReadAllLines(path));
        }

        #endregion

        #region Events

        private void Parser_Update(object sender, EventArgs e)
        {
            NotifyUpdateUi();
        }

        private void UpdatePlayUI()
        {
            _prevState = _parser.RunState;

            // Play is enabled when paused or stopped, Pause when active and not paused, Stop
            // whenever the parser is not stopped, and Skip only while waiting. The menu items copy
            // these states.
            btnPlay.Enabled = _parser.Paused | _parser.Stopped;

            // Don't allow pause when the parser is paused. we want to know which state it was paused in.
            btnPause.Enabled = _parser.Active & !_parser.Paused;

            // we don't use _parser.Active because this will allow the user to re-run while the parser is paused,
            // which will raise a script already running error
            btnStop.Enabled = !_parser.Stopped;
            btnSkip.Enabled = _parser.Waiting;
            

            mnuScriptPlay.Enabled = btnPlay.Enabled;
            mnuScriptPause.Enabled = btnPause.Enabled;
            mnuScriptStop.Enabled = btnStop.Enabled;
            mnuScriptSkipWait.Enabled = btnSkip.Enabled;

            UpdateInfoDisplay();

            // The current-line marker is cleared every pass and placed again only while a script
            // is active, so a stopped script leaves no arrow behind.
            if (_markActive != null)
                txtScript.Markers.DeleteAll(_markActive);

            if (_parser.Active)
            {
                // CurrentLineIndex is 1-based and -1 means no line, while editor lines start at 0,
                // so index 5 maps to Lines[4]. Lines from included files are not in the editor and
                // are skipped.
                if ((_parser.CurrentLineIndex != -1) && _parser.IsCurrentLineInRootFile)
                {
                    var l = txtScript.Lines[_parser.CurrentLineIndex - 1];
                    l.EnsureVisible();
                    l.Goto();

                    l.AddMarker(_markActive);
                    // The marker color follows the run state, for example yellow while waiting and
                    // pink at a break.
                    _markActive.BackColor = GetActiveLineColor(_parser.RunState);
                }
            }
        }

        private Color GetActiveLineColor(ScriptState state)
        {
            switch (state)
            {
                case ScriptState.Stopped:
                    return Color.Gray;
                case ScriptState.Processing:
                    return Color.LightGreen;
                case ScriptState.Paused:
                    return Color.Cyan;
                case ScriptState.Waiting:
                    return Color.Yellow;
                case ScriptState.Error:
                    return Color.LightYellow;
                case ScriptState.Break:
                    return Color.Pink;
            }
            // Any state not listed above is shown in purple.
            return Color.Purple;
        }

        private void Parser_Log(object sender, EventArgs e)
        {
            NotifyUpdateUi();
        }

        /// <summary>
        /// May be called from any thread. Off the UI thread it re-posts itself with BeginInvoke; on
        /// the UI thread it only arms the debounce timer, so the real work happens in Update_Tick.
        /// </summary>
        private void NotifyUpdateUi()
        {
            if (InvokeRequired)
                BeginInvoke(new Action(NotifyUpdateUi));
            else
                _tmrUpdate.Enabled = true;
        }

        private void btnSpy_Click(object sender, EventArgs e)
        {
            // Reuses an open WindowSpyForm instead of opening a second one.
            foreach (Form f in Application.OpenForms)
                if (f is WindowSpyForm)
                {
                    f.Activate();
                    return;
                }
            new WindowSpyForm().Show();
        }


        #endregion

        #region Form Ui Events

        private void btnPlay_Click(object sender, EventArgs e)
        {
            _prevState = _parser.RunState;
            Play();
        }

        private void txtScript_TextChanged(object sender, EventArgs e)
        {
            // Only sets flags. Restyling waits for the next tick of the style timer.
            _modified = true;
            _updateStyle = true;
        }

        private void btnPause_Click(object sender, EventArgs e)
        {
            _parser.Pause();
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            _parser.Stop();
        }

        protected override void OnLoad(EventArgs e)
        {
            // Styles and markers must exist before DoCfg loads text and before the queued
            // UpdatePlayUI uses _markActive. The log box is docked to fill its panel at runtime,
            // replacing its fixed designer size.
            SetupScriptStyles();

            DoCfg(true);
            NotifyUpdateUi();
            txtInfo.Dock = DockStyle.Fill;
            base.OnLoad(e);
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        #region Script Text and File Oprations

        private bool ShowLoad()
        {
            FileDialog fd = new OpenFileDialog();
            // Starts in the last open/save directory, or in the script folder when none is stored.
            // The callers have already checked for unsaved changes.
            fd.InitialDirectory = Config.Debugger.LastOpenSavedir.IfEmpty(Config.App.ScriptFolder);
            fd.Filter = SCRIPT_FILE_DIALOG_FILTER;
            fd.AddExtension = true;
            if (fd.ShowDialog(this) == DialogResult.OK)
                return LoadFile(fd.FileName);
            return false;
        }

        private bool ShowSaveAs()
        {
            FileDialog fd = new SaveFileDialog();
            fd.InitialDirectory = Config.Debugger.LastOpenSavedir.IfEmpty(Config.App.ScriptFolder);
            fd.Filter = SCRIPT_FILE_DIALOG_FILTER;
            // Prefills the current path so Save As starts from the loaded file.
            if (!_file.IsEmpty())
                fd.FileName = _file;
            if (fd.ShowDialog(this) == DialogResult.OK)
            {
                if (SaveScript(fd.FileName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true when it is fine to continue: the text is unmodified, the user answered No,
        /// or the user answered Yes and the save succeeded. Returns false on Cancel or on a failed
        /// or cancelled save.
        /// </summary>
        private bool CheckModified()
        {
            if (_modified)
            {
                DialogResult ret = MessageBox.Show(this, "The current script has been modified. Would you like to save it before continuing?", "Save Modified Script?",
                    MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (ret == DialogResult.Cancel) return false;
                if (ret == DialogResult.Yes) return SaveScript(false);
            }
            return true;
        }

        private void btnFileOpen_Click(object sender, EventArgs e)
        {
            if(CheckModified())
                ShowLoad();
        }

        private void btnFileNew_Click(object sender, EventArgs e)
        {
            if (CheckModified())
                LoadNew();
        }

        private void LoadNew()
        {
            LoadText("");
        }

        private void btnFileSave_Click(object sender, EventArgs e)
        {
            SaveScript(false);
        }

        private void mnuSaveAs_Click(object sender, EventArgs e)
        {
            SaveScript(true);
        }

        private void mnuFilePrint_Click(object sender, EventArgs e)
        {
            // Prints the editor text in the editor's font.
            Utility.Printing.SimpleReportPrinter printer = new Utility.Printing.SimpleReportPrinter();
            printer.Text = txtScript.Text;
            printer.Font = txtScript.Font;
            printer.Print();
        }

        #endregion

        private void btnLogClear_Click(object sender, EventArgs e)
        {
            _parser.ClearLog();
        }

        /// <summary>
        /// The recent menu passes an index and a path; only the path is used, and the modified
        /// check runs first.
        /// </summary>
        private void mnuFileRecent_Click(int i, string s)
        {
            LoadFile(s, true);
        }

        private void btnSkip_Click(object sender, EventArgs e)
        {
            _parser.SkipToNext();
        }

        private void txtLineNum_TextChanged(object sender, EventArgs e)
        {
            // Reacts only while the box has focus, so updates written by SelectionChanged do not
            // move the caret back. Input is 1-based, and non-numeric or out-of-range text is
            // ignored; "12" selects Lines[11].
            if (txtLineNum.Focused)
            { 
                int idx;
                if (int.TryParse(txtLineNum.Text, out idx))
                    if (idx > 0 && idx <= txtScript.Lines.Count)
                        txtScript.Lines[idx -1].Select();
            }
        }

        #region Text Indenting, Wording Linking, Syntax Styling


        /// <summary>
        /// Apply default styling to the script text, in particular, styling that's preserved between runs and doesn't just 
        /// depend on the contents of the script.
        /// </summary>
        private void SetupScriptStyles()
        {
            // Style slots 0 to 19 start at the editor font size before the individual styles below
            // change them.
            var t = txtScript;

            // Start off with all styles at the default size
            for(int i = 0; i < 20; i++)
                t.Styles[i].Size = t.Font.Size;

            #region Range styles

            // Each ScriptSyntaxStyles value is used directly as a style index, the same numbers
            // GetStyledBytes returns.
            Style(ScriptSyntaxStyles.Default).ForeColor = Color.Black;
            
            Style(ScriptSyntaxStyles.Comment).ForeColor = Color.Green;
            Style(ScriptSyntaxStyles.Comment).Italic = true;

            Style(ScriptSyntaxStyles.Directive).ForeColor = Color.Navy;
            Style(ScriptSyntaxStyles.Directive).Bold = true;

            Style(ScriptSyntaxStyles.Variable).ForeColor = Color.Purple;
            Style(ScriptSyntaxStyles.Variable).Bold = true;

            Style(ScriptSyntaxStyles.String).ForeColor = Color.Maroon;
            Style(ScriptSyntaxStyles.String).ForeColor = Color.Brown;

            Style(ScriptSyntaxStyles.Label).ForeColor = Color.Red;
            Style(ScriptSyntaxStyles.Label).FontName = "Georgia";

            Style(ScriptSyntaxStyles.Section).ForeColor = Color.Red;
            Style(ScriptSyntaxStyles.Section).Bold = true;
            Style(ScriptSyntaxStyles.Section).Underline = true;
            Style(ScriptSyntaxStyles.Section).Size = txtScript.Font.Size + 1;
            Style(ScriptSyntaxStyles.Section).FontName = "Georgia";

            Style(ScriptSyntaxStyles.Header).FontName = "Arial";
            Style(ScriptSyntaxStyles.Header).ForeColor = Color.DarkGray;

            #endregion

            #region Other object styling

            Style(ScriptSyntaxStyles.ControlWord).ForeColor = Color.Blue;

            Style(ScriptSyntaxStyles.NativeMethod).ForeColor = Color.Teal;

            Style(ScriptSyntaxStyles.NativeFunction).ForeColor = Color.DarkOrange;

            Style(ScriptSyntaxStyles.UserFunction).Bold = true;

            Style(ScriptSyntaxStyles.AreaSpec).ForeColor = Color.DarkMagenta;

            #endregion


            // Autocompletion setup

            var ac = txtScript.AutoComplete;
            // The list appears only on request (Ctrl+Space or after a typed character). It is
            // case-insensitive and hides itself, and a space or "(" accepts the selected entry.
            ac.DropRestOfWord = false;

            ac.AutomaticLengthEntered = false;
            ac.FillUpCharacters = " (";
            ac.IsCaseSensitive = false;
            ac.AutoHide = true;

            // Find/replace marks hits with marker 1, colored light green below. The built-in
            // Ctrl+Space binding is removed so txtScript_KeyDown can show this form's own list.
            t.FindReplace.Marker = t.Markers[1];
            t.FindReplace.Window.RegexOptions |= RegexOptions.IgnoreCase | RegexOptions.Multiline;
            t.Commands.RemoveBinding(ScintillaNet.BindableCommand.AutoCShow);
            txtScript.KeyDown += new KeyEventHandler(txtScript_KeyDown);

            txtScript.Markers[1].BackColor = Color.LightGreen;

            _markBreaks = txtScript.Markers[2];
            _markBreaks.BackColor = Color.Maroon;
            _markBreaks.Symbol = ScintillaNet.MarkerSymbol.CirclePlusConnected;

            _markActive = txtScript.Markers[3];
            _markActive.BackColor = Color.Yellow;
            _markActive.Symbol = ScintillaNet.MarkerSymbol.Arrows;

            // Margin 1 is hidden, leaving margin 0 (clickable in the designer) for toggling
            // breakpoints.
            txtScript.Margins[1].Width = 0;
        }

        void txtScript_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.Space)
            {
                // Suppressing the key stops Scintilla from also inserting a space.
                e.SuppressKeyPress = true;
                ShowAutoComplete();
            }
        }

        private ScintillaNet.Style Style(ScriptSyntaxStyles style)
        {
             return txtScript.Styles[(byte)style];
        }

        private bool AnyStartsWith(IEnumerable<string> list, string find)
        {
            foreach (string s in list)
                if (s.StartsWith(find, StringComparison.CurrentCultureIgnoreCase))
                    return true;
            return false;
        }

        /// <summary>
        /// Takes the text from the line start up to the caret, without leading whitespace, and
        /// tries the patterns in order; the first match chooses the words. The "ac" group's length
        /// tells Scintilla how many typed characters to replace: for "x = ?na", variables are
        /// listed and "na" is replaced.
        /// </summary>
        private void ShowAutoComplete()
        {
            {
                var line = txtScript.Lines.Current;

                int pos = txtScript.CurrentPos;
                pos -= line.StartPosition;
                string s = line.Text;
                // A blank line gets no list.
                if (s.TrimStart().Length == 0)
                    return;

                s = s.Substring(0, pos).TrimStart();

                HashSet<string> list = new HashSet<string>();

                Match m;
                RegexOptions ro = RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace;
                // A variable reference: "?" or "?::" with an optional "!", followed by the partial
                // name at the caret.
                m = Regex.Match(s, @"\?(::)?(?<ac>!?\w*)$", ro);
                if (m.Success)
                {
                    // Don't care anymore, since there is no real way we could differentiate between
                    // predefined variables, the "! =separates" method of variable expansion, and others
                    list.UnionWith(
                        GetScriptWordList(ScriptSyntaxStyles.Variable));
                    list.UnionWith(ScriptParser.SpecialWords[ScriptSyntaxStyles.Variable]);
                }
                else
                {


                    // A line holding only "$" and a partial word, for example "$inc", lists
                    // directives.
                    m = Regex.Match(s, @"^\s*(?<ac>\$\w*)$", ro);
                    if (m.Success)
                    {
                        list.UnionWith(ScriptParser.SpecialWords[ScriptSyntaxStyles.Directive]);
                    }
                    else
                    {
                        // A word at the line start or after "=" lists control words, methods,
                        // built-in functions and user functions. Any single bare word on a line is
                        // caught here, so the next two branches need a keyword followed by a
                        // space.
                        m = Regex.Match(s, @"(^|=)\s*(?<ac>\w+)$", ro);
                        if (m.Success)
                        {
                            list.UnionWith(ScriptParser.SpecialWords[ScriptSyntaxStyles.ControlWord]);
                            list.UnionWith(ScriptParser.SpecialWords[ScriptSyntaxStyles.NativeMethod]);
                            list.UnionWith(ScriptParser.SpecialWords[ScriptSyntaxStyles.NativeFunction]);
                            list.UnionWith(GetScriptWordList(ScriptSyntaxStyles.UserFunction));
                        }
                        else
                        {
                            // The space-separated goto words from resources become an alternation.
                            // After one of them, labels, sections and "~prev" and "~next" are
                            // offered.
                            m = Regex.Match(s, @"^({0})\s+(?<ac>\w*)$".Fmt(ScriptResources.Resources.ScriptGotoWords.Replace(' ', '|')), ro);
                            if (m.Success)
                            {
                                list.UnionWith(GetScriptWordList(ScriptSyntaxStyles.Label));
                                list.UnionWith(GetScriptWordList(ScriptSyntaxStyles.Section));
                                list.UnionWith(new string[] { "~prev", "~next" });
                            }
                            else
                            {
                                // Only matching "Call" variables, since we reset the function variables during the 
                                // first loading of the file
                                m = Regex.Match(s, @"^({0})\s+(?<ac>\w*)$".Fmt(ScriptResources.Resources.ScriptCallWords.Replace(' ', '|')),
                                    RegexOptions.IgnoreCase);
                                if (m.Success)
                                {
                                    list.UnionWith(GetScriptWordList(ScriptSyntaxStyles.UserFunction));
                                }
                            }
                        }
                    }
                }


                if (list.Count != 0)
                {
                    if (!m.Groups["ac"].Success) Debugger.Break();
                    var mc = m.Groups["ac"];
                    var l = list.ToList();
                    // Sorted case-insensitively before handing the list to Scintilla.
                    l.Sort(StringComparer.CurrentCultureIgnoreCase);
                    txtScript.AutoComplete.Show(mc.Length, l);
                }
            }
        }

        /// <summary>
        /// Resets the cache to the editor alone. Slot 0 holds a placeholder for the text, which is
        /// filled on each lookup, and the current file's path is listed so a self-include is not
        /// read again.
        /// </summary>
        private void ClearScriptWordCache()
        {
            _includedText.Clear();
            _includedFiles.Clear();
            _includedText.Add(null);
            _includedFiles.Add(_file);
        }
        /// <summary>
        /// Starting at MinValue makes the first lookup build the cache, which is what creates slot
        /// 0 for the assignment below.
        /// </summary>
        private DateTime _lastWordCacheRebuilt = DateTime.MinValue;

        /// <summary>
        /// Word types that have a fixed list in SpecialWords return it directly. Other types are
        /// scanned from the editor text and every file it includes, directly or through other
        /// includes. The include cache is rebuilt every 30 seconds, so edited include files are
        /// eventually read again.
        /// </summary>
        private IEnumerable<string> GetScriptWordList(ScriptSyntaxStyles wordType)
        {
            if (ScriptParser.SpecialWords.ContainsKey(wordType))
                return ScriptParser.SpecialWords[wordType];

            // Restart the include cache every 30 seconds so it doesn't get really big
            if ((DateTime.Now - _lastWordCacheRebuilt).TotalSeconds > 30)
            {
                _lastWordCacheRebuilt = DateTime.Now;
                ClearScriptWordCache();
            }

            // Collect what we need and what we need from includes.
            _includedText[0] = txtScript.Text;
            int count;
            // Rescans all collected texts until a pass adds no new file, so includes of includes
            // are followed. Each path is added once (case-insensitively), which ends include
            // cycles. Unreadable files are skipped silently.
            do
            {
                count = _includedText.Count;
                var includes =
                    FindAllMatches(@"^\$include\s+(""?)(?<main>[^\r]+)\1", _includedText);
                foreach (var i in includes)
                {
                    string path = i;
                    try
                    {
                        if (!Path.IsPathRooted(path))
                            path = Path.Combine(Config.App.ScriptFolder, path);
                        if (!_includedFiles.Contains(path, StringComparer.CurrentCultureIgnoreCase))
                        {
                            _includedFiles.Add(path);
                            _includedText.Add(File.ReadAllText(path));
                        }
                    }
                    catch { }
                    // if we error, just ignore
                }
            } while (_includedText.Count != count);

            // we could scan the procedures lines right away, but we'd end up with a string comparison every time instead of
            // just once for almost every findallmatches call
            IEnumerable<string> ret;
            // Variables are found after "?" or "?::" when followed by one of the listed
            // delimiters, on the left of an assignment at a line start, after global, local or
            // set, and after TrapErrors. Sections are ":name:", labels are "name:" at a line start
            // (the lookbehind keeps sections out), and user functions are "function name(...)".
            // Any other type throws.
            switch (wordType)
            {
                case ScriptSyntaxStyles.Variable:
                    ret =
                        FindAllMatches(
                       @"\?(::)?(?<main>\$?\w+)[] ,)=]  |  ^\s*(?<main>\w+)\s*=  |  (global|local|set)\s*(?<main>\w+)  |  TrapErrors\s+(?<main>\w+)",
                        _includedText);
                    break;
                case ScriptSyntaxStyles.Section:
                    ret =
                        FindAllMatches(
                        @"^\s*:(?<main>\w+):", _includedText);
                    break;
                case ScriptSyntaxStyles.Label:
                    ret =
                    FindAllMatches(
                        @"^\s*(?<!:)(?<main>\w+):",
                    _includedText);
                    break;
                case ScriptSyntaxStyles.UserFunction:
                    ret =
                    FindAllMatches(
                        @"^function\s+(?<main>\w+)\s*\(.*\)",
                    _includedText);
                    break;
                default:
                    throw new Exception("Script word list not implimented for {0}".Fmt(wordType));

            }

            return ret;
        }

        /// <summary>
        /// Gathers the "main" group from every text into a set, so a name defined in several files
        /// appears once. Multiline makes "^" match at each line start.
        /// </summary>
        private IEnumerable<string> FindAllMatches(string regex, IEnumerable<string> search)
        {
            HashSet<string> list = new HashSet<string>();
            foreach (string text in search)
            {
                MatchCollection mc = Regex.Matches(text, regex, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace);
                foreach (Match m in mc)
                    list.Add(m.Groups["main"].Value);
            }
            return list;
        }

        private IEnumerable<string> ScriptLines
        {
            // Line texts are produced lazily, one per editor line, for GetStyledBytes.
            get { return txtScript.Lines.OfType<ScintillaNet.Line>().Select(l => l.Text); }
        }

        /// <summary>
        /// The parser returns one style per character for each line. Scintilla's styled text stores
        /// two bytes per character (character, then style), so character j's style sits at index
        /// 2j+1. Only characters whose style differs are restyled. For "ab", four bytes mean two
        /// characters are compared, and characters beyond the shorter length keep their current
        /// style.
        /// </summary>
        private void UpdateScriptStyle()
        {
            if (_skipStyle)
                return;

            {
                try
                {
                    IList<ScriptSyntaxStyles[]> useStyles = ScriptParser.GetStyledBytes(ScriptLines);

                    for (int i = 0; i < useStyles.Count; i++)
                    {
                        ScriptSyntaxStyles[] lineStyles = useStyles[i];
                        var line = txtScript.Lines[i];
                        int pos = line.StartPosition;
                        byte[] cur = line.Range.StyledText;

                        int charCount = Math.Min(cur.Length / 2, lineStyles.Length);
                        for (int j = 0; j < charCount; j++)
                        {
                            if (cur[2 * j + 1] != (byte)lineStyles[j])
                                txtScript.GetRange(pos + j).SetStyle((int)lineStyles[j]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // One message is shown, then all later styling is switched off.
                    MessageBox.Show(this, "Error styling script text: " + ex.Message, "Syntax Highlight Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    _skipStyle = true;
                }
            }
        }

        /// <summary>
        /// Refreshes the log, then every open DebugInfoForm from the current parser. Exceptions
        /// from those windows are ignored.
        /// </summary>
        private void UpdateInfoDisplay()
        {
            UpdateLog();
            try
            {
                // Yeah, I know it's sketchy and a really dirty hack, but it works for the time being, since we're only displaying
                // calculated data anyway
                foreach (DebugInfoForm f in FormHelper.FindAllWindows<DebugInfoForm>())
                   f.UpdateInfo(_parser);
            }
            catch { }
        }

        private void UpdateLog()
        {
            // Scroll to End jumps to the bottom after the text is replaced. Preserve Pos restores
            // the old position, hiding the box while it is scrolled away from the top so the
            // replacement and restore happen out of view. Nothing leaves the box wherever setting
            // the text puts it.
            bool preserve = mnuLogScrollPreserve.Checked;
            bool toEnd = mnuLogScrollEnd.Checked;

            string log = _parser.ScriptLog.Join("\r\n");
            // Checked after the log is built, because this can run from a timer after the form is
            // closing.
            if (txtInfo.IsDisposed) return;

            int pos = txtInfo.GetScrollPos();
            txtInfo.Visible = !(preserve && pos != 0);
            txtInfo.Text = log;
            if (preserve)
                txtInfo.SetScrollPos(pos);
            if (toEnd)
                txtInfo.ScrollToEnd();
            txtInfo.Visible = true;
        }
            #endregion

        private void txtScript_CharAdded(object sender, ScintillaNet.CharAddedEventArgs e)
        {
            // Any character other than CR or LF schedules the autocomplete check 10 ms later, so
            // Scintilla has finished inserting the character first.
            if (e.Ch != '\r' && e.Ch != '\n')
                this.SetTimeout(10, ShowAutoComplete);
        }

        private void txtScript_SelectionChanged(object sender, EventArgs e)
        {
            // Shows the 1-based line number, but not while the user is typing in the box.
            if(!txtLineNum.Focused)
                txtLineNum.Text = (txtScript.Lines.Current.Number + 1).ToString();
        }

        private void mnuDebugStep_Click(object sender, EventArgs e)
        {
            // Step(false) advances one statement, whereas Play's Step(true) continues running.
            if (_parser.BreakMode)
                _parser.Step(false);
            else
                MessageBox.Show(this, "Cannot single step when parser is not in break mode.", AppInfo.Title);
        }

        private void mnuDebugToggleBreak_Click(object sender, EventArgs e)
        {
            ToggleBreakPoint(txtScript.Lines.Current);
        }

  

        /// <summary>
        /// Toggles breakpoint marker 2 on the line, then sends the whole breakpoint set to the
        /// parser again.
        /// </summary>
        private void ToggleBreakPoint(ScintillaNet.Line line)
        {
            if (line.GetMarkers().Contains(_markBreaks))
                line.DeleteMarker(_markBreaks);
            else
                line.AddMarker(_markBreaks);

            RefreshBreakPoints();
        }

        /// <summary>
        /// Collects 1-based line numbers, the numbering CurrentLineIndex uses. The first line is
        /// tested directly, then FindNextMarker walks to each later marked line until it returns
        /// null.
        /// </summary>
        private void RefreshBreakPoints()
        {
            HashSet<int> breaks = new HashSet<int>();
            if (txtScript.Lines.Count != 0)
            {
                ScintillaNet.Line l = txtScript.Lines[0];
                if (l.GetMarkers().Contains(_markBreaks)) breaks.Add(l.Number + 1);

                while ((l = l.FindNextMarker(_markBreaks)) != null)
                    breaks.Add(l.Number + 1);
            }

            _parser.BreakPoints = breaks;
        }

        private void txtScript_MarginClick(object sender, ScintillaNet.MarginClickEventArgs e)
        {
            // Only clicks in margin 0 toggle breakpoints.
            if (e.Margin == txtScript.Margins[0])
                ToggleBreakPoint(e.Line);
        }

        private void mnuScript_DropDownOpening(object sender, EventArgs e)
        {
            // Worked out when the menu opens, so both items match the parser's state at that
            // moment.
            mnuDebugStep.Enabled = _parser.BreakMode;
            mnuScriptSkipWait.Enabled = _parser.Waiting;
        }

        /// <summary>
        /// The designer enables this timer without setting an interval, so it uses the WinForms
        /// default of 100 ms.
        /// </summary>
        private void tmrUpdateStyle_Tick(object sender, EventArgs e)
        {
            if (_updateStyle & !_skipStyle)
            {
                UpdateScriptStyle();
                _updateStyle = false;
            }
        }

        private void mnuDebugClearAllBreaks_Click(object sender, EventArgs e)
        {
            foreach (ScintillaNet.Line l in txtScript.Lines)
                if (l.GetMarkers().Contains(_markBreaks))
                    l.DeleteMarker(_markBreaks);
            // Clears the markers and the parser's set directly, without walking the lines again.
            _parser.BreakPoints = new HashSet<int>();
        }

        /// <summary>
        /// AppendFullPath is turned off while the settings dialog is open and back on afterwards.
        /// Holding Shift when clicking shows user-editable settings instead of admin-editable ones,
        /// and the parser takes the new settings once the dialog closes.
        /// </summary>
        private void mnuOptMainConfig_Click(object sender, EventArgs e)
        {
            Config.App.AppendFullPath = false;

            System.Attribute attr = new AdminEditableAttribute();
            if (Control.ModifierKeys == Keys.Shift)
                attr = new UserEditableAttribute();

            new ObjectPropertyEditorForm()
            {
                SelectedObject = Config.App,
                BrowseableAttributes = new AttributeCollection(attr),
                Size = new Size(650, 500) // big enough
            }.ShowDialog(this);

            Config.App.AppendFullPath = true;

            UpdateParserConfig();
        }

        /// <summary>
        /// Copies folders and movie options into the parser. The timeout comes from the toolbar
        /// box, and text that is not a number counts as 0. A negative entry is moved one lower, so
        /// "-2" becomes -3.
        /// </summary>
        private void UpdateParserConfig()
        {
            _parser.FlashMovPath = Config.App.MovieFolder;
            _parser.DocsPath = Config.App.DocsFolder;
            _parser.DefaultIncludeFolder = Config.App.ScriptFolder;
            _parser.Movies.MultiThreaded = Config.App.MultiThreadFlash;
            _parser.Movies.FadeFlv = true;
            _parser.MovieTimeout = TypeHelper.AsNumber(txtMovieTimeout.Text, 0).ToInt();
            if (_parser.MovieTimeout < 0)
                _parser.MovieTimeout -= 1;
        }

        private void mnuOptsShowOnTop_Click(object sender, EventArgs e)
        {
            // Wired to CheckedChanged, so it also runs when DoCfg sets the check at load.
            TopMost = mnuOptsShowOnTop.Checked;
        }

        private void btnShowAutomationExplorer_Click(object sender, EventArgs e)
        {
            try
            {
                // Launches the executable by name; Process.Start resolves where it is found, and
                // failures are shown as a message.
                Process.Start("AutomationExplorer.exe");
            }
            catch(Exception ex)
            {
                FormHelper.Msgbox(this, "Launch Error", ex.Message, MessageBoxIcon.Exclamation);
            }
        }

        private void trackParserUpdatesToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            _doUiUpdates = trackParserUpdatesToolStripMenuItem.Checked;
        }

        private void openPrevRecentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenRecent(false);
        }

        private void openNextRecentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenRecent(true);
        }

        /// <summary>
        /// Clicks the neighbouring file button with PerformClick, so it takes the same path as a
        /// user click, including the modified check and the missing-file handling.
        /// </summary>
        private void OpenRecent(bool next)
        {
            var btn = GetRelativeRecentButton(next);
            if (btn == null)
                FormHelper.Msgbox(this, "Recent File", "Cannot open recent file.",
                    MessageBoxIcon.Exclamation);
            else
                btn.PerformClick();
        }

        /// <summary>
        /// Returns null when no button is active, when the active one was removed, or at either
        /// end. The first file button's left neighbour is the separator, which the cast turns into
        /// null.
        /// </summary>
        private ToolStripButton GetRelativeRecentButton(bool next)
        {
            if (_activeRecentButton != null)
            {
                int idx = tlsRecent.Items.IndexOf(_activeRecentButton);
                if (idx == -1)
                    return null;
            
                idx += next ? 1 : -1;
                if (idx == -1 || idx >= tlsRecent.Items.Count)
                    return null;
                return tlsRecent.Items[idx] as ToolStripButton;
            }
            else return null;
        }

        private void fileToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            UpdateRecentButtonsUI();
            // Reload is enabled only for modified text whose file still exists.
            reloadToolStripMenuItem.Enabled = _modified && !_file.IsEmpty() && File.Exists(_file);
        }

        private void UpdateRecentButtonsUI()
        {
            // Every item is reset to default colors before the active button is highlighted, so an
            // earlier highlight does not remain.
            openNextRecentToolStripMenuItem.Enabled = GetRelativeRecentButton(true) != null;
            openPrevRecentToolStripMenuItem.Enabled = GetRelativeRecentButton(false) != null;

            foreach (ToolStripItem b in tlsRecent.Items)
            {
                b.BackColor = SystemColors.Control;
                b.ForeColor = SystemColors.ControlText;
            }

            if (_activeRecentButton != null)
            {
                var b = _activeRecentButton;
                b.BackColor = SystemColors.Highlight;
                b.ForeColor = SystemColors.HighlightText;
            }
        }

        private void btnClearRecentButtons_Click(object sender, EventArgs e)
        {
            ClearFileTabs();
        }

        /// <summary>
        /// The first five items (Clear, Add All Recent, &lt; Dir, Dir &gt; and the separator from
        /// the designer) are fixed. Only file buttons after them are removed. Copying to an array
        /// first keeps the removals from shifting the loop.
        /// </summary>
        private void ClearFileTabs()
        {
            var items = tlsRecent.Items.Cast<ToolStripItem>().ToArray();
            for (int i = 5; i < items.Length; i++)
            {
                tlsRecent.Items.Remove(items[i]);
            }
        }

        private void btnAddRecentButtons_Click(object sender, EventArgs e)
        {
            // Adds every recent file that still exists, then marks the current file's button
            // active.
            AddInitialFileButtons(int.MaxValue);
            if (_file.NotEmpty() && File.Exists(_file))
                AddFileButton(_file, true, true);
        }

        private void reloadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Confirms, then reloads with LoadFile, which skips the modified check because the
            // user just agreed to discard changes.
            if (FormHelper.Msgbox(this, "Reload File?", "All unsaved changes will be lost. Continue?",
                MessageBoxIcon.Question, MessageBoxButtons.OKCancel) == DialogResult.Cancel)
                return;

            if (_file.NotEmpty() && File.Exists(_file))
                LoadFile(_file);
            else if(_file.IsEmpty())
                FormHelper.Msgbox(this, "Reload Failed", "The file has not yet been saved.",
                    MessageBoxIcon.Exclamation);
            else
                FormHelper.Msgbox(this, "Reload Failed", "The currently loaded file no longer exists.",
                    MessageBoxIcon.Exclamation);
        }

        private void mnuWordLists_Click(object sender, EventArgs e)
        {
            // The editor gets focus first so the list opens at its caret. Show with length 0
            // inserts the chosen word without replacing typed text.
            txtScript.Focus();
            var list = new HashSet<string>();
            if (sender == variablesToolStripMenuItem)
            {
                list.UnionWith(GetScriptWordList(ScriptSyntaxStyles.Variable));
                list.UnionWith(GetScriptWordList(ScriptSyntaxStyles.Variable));
            }
            else if (sender == builtInFunctionsToolStripMenuItem)
                list.UnionWith(GetScriptWordList(ScriptSyntaxStyles.NativeFunction));
            else if (sender == tutorialMethodsToolStripMenuItem)
                list.UnionWith(GetScriptWordList(ScriptSyntaxStyles.NativeMethod));
            else if (sender == userFunctionsToolStripMenuItem)
                list.UnionWith(GetScriptWordList(ScriptSyntaxStyles.UserFunction));
            else if (sender == labelsToolStripMenuItem)
                list.UnionWith(GetScriptWordList(ScriptSyntaxStyles.Label));
            else if (sender == sectionsToolStripMenuItem)
                list.UnionWith(GetScriptWordList(ScriptSyntaxStyles.Section));
            else if (sender == controlWordsToolStripMenuItem)
                list.UnionWith(GetScriptWordList(ScriptSyntaxStyles.ControlWord));


            if (list.Count != 0)
            {
                var l = list.ToList();
                l.Sort(StringComparer.CurrentCultureIgnoreCase);
                txtScript.AutoComplete.Show(0, l);
            }
        }

        private void btnPrevFileInDir_Click(object sender, EventArgs e)
        {
            LoadNextFileInDir(false);
        }

        /// <summary>
        /// Sorts the files in the loaded file's directory with SortFiles and loads the next or
        /// previous one. Nothing happens at either end or when no file is loaded, and there is no
        /// modified check.
        /// </summary>
        private void LoadNextFileInDir(bool next)
        {
            FileInfo fi = new FileInfo(_file);
            if (fi.Exists)
            {
                var all = fi.Directory.GetFiles();
                Array.Sort(all, SortFiles);
                // The current file is located by exact FullName comparison.
                int i = all.IndexOf(fn => fn.FullName == _file);
                i += (next ? 1 : -1);
                if (i >= 0 && i < all.Length)
                    LoadFile(all[i].FullName);
            }
        }
        /// <summary>
        /// Compares dot-separated parts case-insensitively; the first differing part decides, by
        /// number when both parts are numbers. "Step.2.c6s" sorts before "Step.10.c6s" because 2
        /// &lt; 10, whereas string order would put "10" first. When all shared parts are equal, the
        /// name with fewer parts comes first.
        /// </summary>
        int SortFiles(FileInfo f1, FileInfo f2)
        {
            string[] split1 = f1.Name.ToUpperInvariant().Split('.');
            string[] split2 = f2.Name.ToUpperInvariant().Split('.');

            int count = Math.Min(split1.Length, split2.Length);
            for (int i = 0; i < count; i++)
            {
                var s1 = split1[i];
                var s2 = split2[i];
                if (s1 != s2)
                {
                    double num1 = TypeHelper.AsNumber(s1) , num2 = TypeHelper.AsNumber(s2);
                    if (!double.IsNaN(num1) && !double.IsNaN(num2))
                        return num1.CompareTo(num2);
                    return s1.CompareTo(s2);
                }
            }
            return split1.Length.CompareTo(split2.Length);
        }

        private void btnNextFileInDir_Click(object sender, EventArgs e)
        {
            LoadNextFileInDir(true);
        }

        /// <summary>
        /// The last search expression, prefilled in the input box and stored in the configuration.
        /// </summary>
        private string _lastFindInFiles = string.Empty;
        /// <summary>
        /// Searches the script folder and its subfolders with the user's regular expression,
        /// case-insensitively. Matching files replace the file buttons; when nothing matches, the
        /// buttons are kept. An invalid expression is reported and the search stops.
        /// </summary>
        private void findInFilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (InputBox.Show("Enter the search expression.", ref _lastFindInFiles) != DialogResult.OK)
                return;


            Regex re;
            try
            {
                re = new Regex(_lastFindInFiles, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            }
            catch(Exception ex1)
            {
                FormHelper.Msgbox(this, "Regex Error", ex1.Message, MessageBoxIcon.Exclamation);
                return;
            }

            // Each file name is tested against this pattern before the file is read, so only names
            // that match are searched.
            Regex fileMatcher = new Regex(@".*(?<!_old\d*).c6s", RegexOptions.IgnoreCase);
            
            List<FileInfo> matches = new List<FileInfo>();
            try
            {
                DirectoryInfo di = new DirectoryInfo(Config.App.ScriptFolder);
                FindInFiles(matches, di, fileMatcher, re);
            }
            catch (Exception ex2)
            {
                // An error during the walk is reported, and whatever matches were found before it
                // are still shown.
                FormHelper.Msgbox(this, "Find in Files Error", ex2.Message + "\r\n\r\n" + ex2.StackTrace, MessageBoxIcon.Exclamation);
            }
            if (matches.Count == 0)
                FormHelper.Msgbox(this, "Find in Files", "No matches were found. Previous file tabs were preserved.");
            else
            {
                ClearFileTabs();
                foreach (FileInfo fi in matches)
                    AddFileButton(fi.FullName, false, false);
                UpdateRecentButtonsUI();
            }
        }

        /// <summary>
        /// Depth-first: each directory's own files come before its subdirectories. Unreadable files
        /// are skipped, while errors listing a directory go back to the caller.
        /// </summary>
        private void FindInFiles(List<FileInfo> matches, DirectoryInfo dir, Regex fileMatch, Regex contentMatch)
        {
            foreach (FileInfo fi in dir.GetFiles())
            {
                if (fileMatch.IsMatch(fi.Name))
                {
                    try
                    {
                        string s = File.ReadAllText(fi.FullName);
                        if (contentMatch.IsMatch(s))
                            matches.Add(fi);
                    }
                    catch { }
                }
            }
            foreach (DirectoryInfo d in dir.GetDirectories())
                FindInFiles(matches, d, fileMatch, contentMatch);
        }

        /// <summary>
        /// A marker distinct from every real value, including null, so a variable whose value is
        /// null can be told apart from a missing one.
        /// </summary>
        private readonly object notExistObj = new object();

        /// <summary>
        /// Looks up the word at the position, but only while a script is active. varName gets the
        /// full variable name on success and an explanation otherwise. The return is the marker
        /// object when the variable is missing or the parser is inactive.
        /// </summary>
        private object GetScriptObj(int position, out string varName)
        {
            string word = txtScript.GetWordFromPosition(position);

            // This var doesn't exist
            object varVal = notExistObj;
            if (_parser.Active)
            {
                varVal = _parser.GetVarSimple(word, notExistObj);
                if (varVal == notExistObj)
                    varName = "Variable {0} is not defined.".Fmt(word);
                else
                    varName = _parser.GetFullVarName(word);
            }
            else
            {
                varName = "Script is not currently active. Variables are not accessible";
            }

            return varVal;
        }

        private void txtScript_DwellStart(object sender, ScintillaNet.ScintillaMouseEventArgs e)
        {
            ShowInfoTip(e.Position);
        }

        private void ShowInfoTip(int position)
        {
            string name;
            object varVal = GetScriptObj(position, out name);
            
            // Shows "name = value" only for existing variables; otherwise no tip appears.
            if (varVal != notExistObj)
                txtScript.CallTip.Show(name + " = " + varVal, position);
        }
        
        private void txtScript_DwellEnd(object sender, ScintillaNet.ScintillaMouseEventArgs e)
        {
            if (txtScript.CallTip.IsActive)
                txtScript.CallTip.Hide();
        }

        private void mnuShowScriptWords_DropDownOpening(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Minimizes, then polls for up to 30 seconds with DoEvents until Shift is held. Shift
        /// copies to the clipboard the accessible path and window hierarchy under the mouse;
        /// holding Ctrl as well lists every accessible item at that point. The window is then
        /// restored and brought to the front. The IsDisposed checks cover the form being closed
        /// during DoEvents.
        /// </summary>
        private void captureUIElementPathFromMouseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
            // Hold for key
            Stopwatch sw = new Stopwatch();
            sw.Start();
            bool shiftDown = false, ctrlDown = false;
            
            while (!IsDisposed && !shiftDown && sw.Elapsed < TimeSpan.FromSeconds(30))
            {
                Application.DoEvents();
                shiftDown = (Control.ModifierKeys & Keys.Shift) != 0;
                ctrlDown = (Control.ModifierKeys & Keys.Control) != 0;
            }

            if (IsDisposed) return;

          
            if (shiftDown)
            {
                string ctrlStr = "{not found}", wndStr = "{not found}";
                // This scans the window twice, but it is cleaner to read and only meant for programmer use.
                SystemWindow sw1 = SystemWindow.FromPoint(Control.MousePosition);
                // Each hierarchy level is written as "(value) {class} 'text' [handle]", with the
                // text escaped and cut to 50 characters, and the levels are joined with " > ".
                if(sw1 !=null)
                    wndStr = SystemWindow.GetFullHierarchy(sw1, true).Join(" > ", kv =>
                        "({0}) {{{1}}} '{2}' [{3}]".Fmt(kv.Value, kv.Key.ClassName,
                        StringHelper.Escape(StringExtensions.Mid(kv.Key.Text, 0, 50)),
                        kv.Key.HWnd));

                if (!ctrlDown)
                {
                    var i = AccessItem.FromPoint(Control.MousePosition);
                    if(i!= null)
                        ctrlStr = AccessItem.GetPath(AccessItem.FromPoint(Control.MousePosition), "ControlType");
                }
                else
                {
                    var l = AccessItem.FromPointEx(Control.MousePosition, true);
                    if (l.Count != 0)
                        ctrlStr = l.Select(a => a.GetPath()).Join("\r\n");
                }
                    
                Clipboard.SetText("Ui Element: {0}\r\nWindow: {1}".Fmt(ctrlStr, wndStr), TextDataFormat.Text);


            }

            if (IsDisposed) return;
            this.Restore();
            BringToFront();
            SystemWindow.ForegroundWindow = new SystemWindow(Handle);
        }


        /// <summary>
        /// Renumbers ":StepN:" lines from 1 upward. Each "RepeatAssistN:" line takes the number of
        /// the most recent step, or 0 before any step. The text after the colon is kept, and all
        /// edits form one undo action. For example ":Step5:", "RepeatAssist9:", ":Step2:" become
        /// ":Step1:", "RepeatAssist1:", ":Step2:".
        /// </summary>
        private void autoNumberStepSectionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var r = new Regex(@"^:Step\d*:([^\r]*)\s*$", RegexOptions.IgnoreCase);
            var r2 = new Regex(@"^RepeatAssist\d*:([^\r]*)\s*$", RegexOptions.IgnoreCase);
            
            int n = 0;
            txtScript.UndoRedo.BeginUndoAction();

            for (int i = 0; i < txtScript.Lines.Count; i++)
            {
                string s = txtScript.Lines[i].Text;
                if (r.IsMatch(s))
                    txtScript.Lines[i].Text = r.Replace(s, ":Step{0}:$1".Fmt(++n));
                else if (r2.IsMatch(s))
                    txtScript.Lines[i].Text = r2.Replace(s, "RepeatAssist{0}:$1".Fmt(n));
            }

            txtScript.UndoRedo.EndUndoAction();
        }

        #region Skip Wait Hotkey

        private void txtSkipHotkey_Leave(object sender, EventArgs e)
        {
            // Stores the new combination and validates all hotkeys again, showing any errors.
            Config.App.LessonHotkeySkipWait = txtSkipHotkey.Text;
            VerifyAllHotkeys(true);
        }

        /// <summary>
        /// Attempts to register the hotkey to make sure it's valid, and returns an empty keycombination if something goes wrong.
        /// </summary>
        /// <param name="strKeys"></param>
        /// <returns></returns>
        private KeyCombination VerifyHotkey(string name, string strKeys, bool showErrors)
        {
            // Parses the text, then briefly registers a system hotkey (enabled, then disposed) to
            // test it. When parsing fails, KeyCombination.Empty is returned. When parsing succeeds
            // but registration throws, the parsed combination is still returned.
            KeyCombination keys = KeyCombination.Empty;
            try
            {
                keys = KeyCombination.Parse(strKeys);
                using (Hotkey h = new Hotkey {KeyPress = keys})
                    h.Enabled = true;
            }
            catch (Exception ex)
            {
                if (showErrors)
                    FormHelper.Msgbox(this, "User Hotkey Error", "Could not set \"{0}\" Hotkey: {1}".Fmt(name, ex.Message), MessageBoxIcon.Exclamation);
            }
            return keys;
        }

        
        #endregion
        /// <summary>
        /// Filled by VerifyAllHotkeys on every Play and after the skip box loses focus, and read by
        /// Parser_GlobalKeyEvent.
        /// </summary>
        private KeyCombination _hkSkip, _hkPause, _hkStop;
        private void VerifyAllHotkeys(bool showErrors)
        {
            _hkSkip = VerifyHotkey("Skip To Next Step", Config.App.LessonHotkeySkipWait, showErrors);
            _hkPause = VerifyHotkey("Pause Lesson", Config.App.LessonHotkeyPause, showErrors);
            _hkStop = VerifyHotkey("Stop Lesson", Config.App.LessonHotkeyStop, showErrors);
        }

        private void mnuLogScrollOptions_Click(object sender, EventArgs e)
        {
            // Works like radio buttons: the clicked item is checked and its siblings unchecked.
            // UpdateLog reads these checks.
            foreach (ToolStripMenuItem mnu in mnuLogScrollOptions.DropDownItems)
                mnu.Checked = mnu == sender;
        }
    }

}
