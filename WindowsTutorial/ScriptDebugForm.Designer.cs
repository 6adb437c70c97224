namespace WindowsTutorial
{
    partial class ScriptDebugForm
    {
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScriptDebugForm));
            this.splCodeInfo = new System.Windows.Forms.SplitContainer();
            this.txtScript = new ScintillaNet.Scintilla();
            this.txtInfo = new System.Windows.Forms.TextBox();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnFileNew = new System.Windows.Forms.ToolStripButton();
            this.btnFileOpen = new System.Windows.Forms.ToolStripButton();
            this.btnFileSave = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.btnPlay = new System.Windows.Forms.ToolStripButton();
            this.btnSkip = new System.Windows.Forms.ToolStripButton();
            this.btnPause = new System.Windows.Forms.ToolStripButton();
            this.btnStop = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnLogClear = new System.Windows.Forms.ToolStripButton();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.txtLineNum = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.txtMovieTimeout = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripLabel3 = new System.Windows.Forms.ToolStripLabel();
            this.txtSkipHotkey = new System.Windows.Forms.ToolStripTextBox();
            this.mnuMain = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reloadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFileRecent = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.openPrevRecentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openNextRecentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.openPrevFileInDirToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openNextFileInDirToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFilePrint = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuScript = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuScriptPlay = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuScriptPause = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuScriptStop = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuScriptSkipWait = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDebugStep = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuDebugToggleBreak = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDebugClearAllBreaks = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLoadRecentFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLoadRecentText = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOptsShowOnTop = new System.Windows.Forms.ToolStripMenuItem();
            this.trackParserUpdatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuOptMainConfig = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuLogScrollOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLogScrollEnd = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLogScrollPreserve = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLogScrollNone = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tabsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.findInFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.captureUIElementPathFromMouseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.autoNumberStepSectionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.windowInformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.automationInformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuShowScriptWords = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxScriptWords = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.variablesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.builtInFunctionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.userFunctionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tutorialMethodsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.controlWordsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.labelsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sectionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tmrUpdateStyle = new System.Windows.Forms.Timer(this.components);
            this.tlsRecent = new System.Windows.Forms.ToolStrip();
            this.btnClearRecentButtons = new System.Windows.Forms.ToolStripButton();
            this.btnAddRecentButtons = new System.Windows.Forms.ToolStripButton();
            this.btnPrevFileInDir = new System.Windows.Forms.ToolStripButton();
            this.btnNextFileInDir = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.splCodeInfo.Panel1.SuspendLayout();
            this.splCodeInfo.Panel2.SuspendLayout();
            this.splCodeInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtScript)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.mnuMain.SuspendLayout();
            this.ctxScriptWords.SuspendLayout();
            this.tlsRecent.SuspendLayout();
            this.SuspendLayout();
            // 
            // splCodeInfo
            // 
            this.splCodeInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splCodeInfo.Location = new System.Drawing.Point(12, 77);
            this.splCodeInfo.Name = "splCodeInfo";
            // 
            // splCodeInfo.Panel1
            // 
            this.splCodeInfo.Panel1.Controls.Add(this.txtScript);
            // 
            // splCodeInfo.Panel2
            // 
            this.splCodeInfo.Panel2.Controls.Add(this.txtInfo);
            this.splCodeInfo.Size = new System.Drawing.Size(833, 406);
            this.splCodeInfo.SplitterDistance = 497;
            this.splCodeInfo.TabIndex = 2;
            // 
            // txtScript
            // 
            this.txtScript.AutoComplete.ImageSeparator = '\0';
            this.txtScript.AutoComplete.ListString = "";
            this.txtScript.Caret.CurrentLineBackgroundAlpha = 50;
            this.txtScript.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtScript.DwellTime = 10000000;
            this.txtScript.Font = new System.Drawing.Font("Lucida Console", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtScript.Indentation.ShowGuides = true;
            this.txtScript.Indentation.SmartIndentType = ScintillaNet.SmartIndent.Custom;
            this.txtScript.Indentation.TabWidth = 4;
            this.txtScript.IsBraceMatching = true;
            this.txtScript.IsCustomPaintingEnabled = false;
            this.txtScript.Lexing.LineCommentPrefix = "//";
            this.txtScript.Lexing.StreamCommentPrefix = "/*";
            this.txtScript.Lexing.StreamCommentSufix = "*/";
            this.txtScript.Lexing.WordChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789_?";
            this.txtScript.Location = new System.Drawing.Point(0, 0);
            this.txtScript.Margins.Margin0.IsClickable = true;
            this.txtScript.Margins.Margin0.Width = 28;
            this.txtScript.Margins.Margin1.Width = 20;
            this.txtScript.Name = "txtScript";
            this.txtScript.Size = new System.Drawing.Size(497, 406);
            this.txtScript.Styles.BraceBad.Bold = true;
            this.txtScript.Styles.BraceBad.ForeColor = System.Drawing.Color.Red;
            this.txtScript.Styles.BraceBad.Size = 10F;
            this.txtScript.Styles.BraceLight.Bold = true;
            this.txtScript.Styles.BraceLight.Size = 10F;
            this.txtScript.Styles.ControlChar.Size = 10F;
            this.txtScript.Styles.Default.BackColor = System.Drawing.SystemColors.Window;
            this.txtScript.Styles.Default.Size = 10F;
            this.txtScript.Styles.IndentGuide.Size = 10F;
            this.txtScript.Styles.LastPredefined.Size = 10F;
            this.txtScript.Styles.LineNumber.Size = 10F;
            this.txtScript.Styles.Max.Size = 10F;
            this.txtScript.TabIndex = 0;
            this.txtScript.TextChanged += new System.EventHandler<System.EventArgs>(this.txtScript_TextChanged);
            this.txtScript.MarginClick += new System.EventHandler<ScintillaNet.MarginClickEventArgs>(this.txtScript_MarginClick);
            this.txtScript.CharAdded += new System.EventHandler<ScintillaNet.CharAddedEventArgs>(this.txtScript_CharAdded);
            this.txtScript.SelectionChanged += new System.EventHandler(this.txtScript_SelectionChanged);
            this.txtScript.DwellStart += new System.EventHandler<ScintillaNet.ScintillaMouseEventArgs>(this.txtScript_DwellStart);
            this.txtScript.DwellEnd += new System.EventHandler<ScintillaNet.ScintillaMouseEventArgs>(this.txtScript_DwellEnd);
            // 
            // txtInfo
            // 
            this.txtInfo.BackColor = System.Drawing.SystemColors.Control;
            this.txtInfo.Location = new System.Drawing.Point(22, 21);
            this.txtInfo.Multiline = true;
            this.txtInfo.Name = "txtInfo";
            this.txtInfo.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtInfo.Size = new System.Drawing.Size(152, 70);
            this.txtInfo.TabIndex = 1;
            this.txtInfo.WordWrap = false;
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnFileNew,
            this.btnFileOpen,
            this.btnFileSave,
            this.toolStripSeparator,
            this.btnPlay,
            this.btnSkip,
            this.btnPause,
            this.btnStop,
            this.toolStripSeparator1,
            this.btnLogClear,
            this.toolStripLabel1,
            this.txtLineNum,
            this.toolStripLabel2,
            this.txtMovieTimeout,
            this.toolStripLabel3,
            this.txtSkipHotkey});
            this.toolStrip1.Location = new System.Drawing.Point(0, 24);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(857, 25);
            this.toolStrip1.TabIndex = 7;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnFileNew
            // 
            this.btnFileNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnFileNew.Image = ((System.Drawing.Image)(resources.GetObject("btnFileNew.Image")));
            this.btnFileNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFileNew.Name = "btnFileNew";
            this.btnFileNew.Size = new System.Drawing.Size(23, 22);
            this.btnFileNew.Text = "&New";
            this.btnFileNew.Click += new System.EventHandler(this.btnFileNew_Click);
            // 
            // btnFileOpen
            // 
            this.btnFileOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnFileOpen.Image = ((System.Drawing.Image)(resources.GetObject("btnFileOpen.Image")));
            this.btnFileOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFileOpen.Name = "btnFileOpen";
            this.btnFileOpen.Size = new System.Drawing.Size(23, 22);
            this.btnFileOpen.Text = "&Open";
            this.btnFileOpen.Click += new System.EventHandler(this.btnFileOpen_Click);
            // 
            // btnFileSave
            // 
            this.btnFileSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnFileSave.Image = ((System.Drawing.Image)(resources.GetObject("btnFileSave.Image")));
            this.btnFileSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnFileSave.Name = "btnFileSave";
            this.btnFileSave.Size = new System.Drawing.Size(23, 22);
            this.btnFileSave.Text = "&Save";
            this.btnFileSave.Click += new System.EventHandler(this.btnFileSave_Click);
            // 
            // toolStripSeparator
            // 
            this.toolStripSeparator.Name = "toolStripSeparator";
            this.toolStripSeparator.Size = new System.Drawing.Size(6, 25);
            // 
            // btnPlay
            // 
            this.btnPlay.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPlay.Image = global::WindowsTutorial.Properties.Resources.play_blue16;
            this.btnPlay.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPlay.Name = "btnPlay";
            this.btnPlay.Size = new System.Drawing.Size(23, 22);
            this.btnPlay.Text = "Play";
            this.btnPlay.Click += new System.EventHandler(this.btnPlay_Click);
            // 
            // btnSkip
            // 
            this.btnSkip.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSkip.Image = global::WindowsTutorial.Properties.Resources.fast_forward_blue16;
            this.btnSkip.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSkip.Name = "btnSkip";
            this.btnSkip.Size = new System.Drawing.Size(23, 22);
            this.btnSkip.Text = "Skip to Next Statement";
            this.btnSkip.Click += new System.EventHandler(this.btnSkip_Click);
            // 
            // btnPause
            // 
            this.btnPause.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPause.Image = global::WindowsTutorial.Properties.Resources.pause_blue16;
            this.btnPause.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPause.Name = "btnPause";
            this.btnPause.Size = new System.Drawing.Size(23, 22);
            this.btnPause.Text = "Pause";
            this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
            // 
            // btnStop
            // 
            this.btnStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnStop.Image = global::WindowsTutorial.Properties.Resources.stop_blue16;
            this.btnStop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(23, 22);
            this.btnStop.Text = "Stop";
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnLogClear
            // 
            this.btnLogClear.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnLogClear.Image = ((System.Drawing.Image)(resources.GetObject("btnLogClear.Image")));
            this.btnLogClear.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnLogClear.Name = "btnLogClear";
            this.btnLogClear.Size = new System.Drawing.Size(61, 22);
            this.btnLogClear.Text = "&Clear Log";
            this.btnLogClear.Click += new System.EventHandler(this.btnLogClear_Click);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(32, 22);
            this.toolStripLabel1.Text = "Line:";
            // 
            // txtLineNum
            // 
            this.txtLineNum.Name = "txtLineNum";
            this.txtLineNum.Size = new System.Drawing.Size(30, 25);
            this.txtLineNum.TextChanged += new System.EventHandler(this.txtLineNum_TextChanged);
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(88, 22);
            this.toolStripLabel2.Text = "MovieTimeout:";
            // 
            // txtMovieTimeout
            // 
            this.txtMovieTimeout.Name = "txtMovieTimeout";
            this.txtMovieTimeout.Size = new System.Drawing.Size(30, 25);
            this.txtMovieTimeout.Text = "0";
            this.txtMovieTimeout.TextBoxTextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtMovieTimeout.ToolTipText = "Maximum number of seconds a movie is allowed to play during debugging.";
            // 
            // toolStripLabel3
            // 
            this.toolStripLabel3.Name = "toolStripLabel3";
            this.toolStripLabel3.Size = new System.Drawing.Size(73, 22);
            this.toolStripLabel3.Text = "Skip Hotkey:";
            // 
            // txtSkipHotkey
            // 
            this.txtSkipHotkey.Name = "txtSkipHotkey";
            this.txtSkipHotkey.Size = new System.Drawing.Size(100, 25);
            this.txtSkipHotkey.Text = "Win+F10";
            this.txtSkipHotkey.Leave += new System.EventHandler(this.txtSkipHotkey_Leave);
            // 
            // mnuMain
            // 
            this.mnuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.mnuScript,
            this.optionsToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.tabsToolStripMenuItem,
            this.mnuShowScriptWords});
            this.mnuMain.Location = new System.Drawing.Point(0, 0);
            this.mnuMain.Name = "mnuMain";
            this.mnuMain.Size = new System.Drawing.Size(857, 24);
            this.mnuMain.TabIndex = 8;
            this.mnuMain.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem,
            this.openToolStripMenuItem,
            this.reloadToolStripMenuItem,
            this.toolStripSeparator5,
            this.mnuFileRecent,
            this.toolStripSeparator9,
            this.openPrevRecentToolStripMenuItem,
            this.openNextRecentToolStripMenuItem,
            this.toolStripSeparator8,
            this.openPrevFileInDirToolStripMenuItem,
            this.openNextFileInDirToolStripMenuItem,
            this.toolStripSeparator2,
            this.saveToolStripMenuItem,
            this.mnuSaveAs,
            this.toolStripSeparator3,
            this.mnuFilePrint,
            this.toolStripSeparator4,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            this.fileToolStripMenuItem.DropDownOpening += new System.EventHandler(this.fileToolStripMenuItem_DropDownOpening);
            // 
            // newToolStripMenuItem
            // 
            this.newToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("newToolStripMenuItem.Image")));
            this.newToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.newToolStripMenuItem.Name = "newToolStripMenuItem";
            this.newToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this.newToolStripMenuItem.Size = new System.Drawing.Size(267, 22);
            this.newToolStripMenuItem.Text = "&New";
            this.newToolStripMenuItem.Click += new System.EventHandler(this.btnFileNew_Click);
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("openToolStripMenuItem.Image")));
            this.openToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.openToolStripMenuItem.Size = new System.Drawing.Size(267, 22);
            this.openToolStripMenuItem.Text = "&Open";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.btnFileOpen_Click);
            // 
            // reloadToolStripMenuItem
            // 
            this.reloadToolStripMenuItem.Name = "reloadToolStripMenuItem";
            this.reloadToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.R)));
            this.reloadToolStripMenuItem.Size = new System.Drawing.Size(267, 22);
            this.reloadToolStripMenuItem.Text = "&Reload";
            this.reloadToolStripMenuItem.Click += new System.EventHandler(this.reloadToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(264, 6);
            // 
            // mnuFileRecent
            // 
            this.mnuFileRecent.Name = "mnuFileRecent";
            this.mnuFileRecent.Size = new System.Drawing.Size(267, 22);
            this.mnuFileRecent.Text = "&Recent Files";
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(264, 6);
            // 
            // openPrevRecentToolStripMenuItem
            // 
            this.openPrevRecentToolStripMenuItem.Name = "openPrevRecentToolStripMenuItem";
            this.openPrevRecentToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Left)));
            this.openPrevRecentToolStripMenuItem.Size = new System.Drawing.Size(267, 22);
            this.openPrevRecentToolStripMenuItem.Text = "Open Prev Recent";
            this.openPrevRecentToolStripMenuItem.Click += new System.EventHandler(this.openPrevRecentToolStripMenuItem_Click);
            // 
            // openNextRecentToolStripMenuItem
            // 
            this.openNextRecentToolStripMenuItem.Name = "openNextRecentToolStripMenuItem";
            this.openNextRecentToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Right)));
            this.openNextRecentToolStripMenuItem.Size = new System.Drawing.Size(267, 22);
            this.openNextRecentToolStripMenuItem.Text = "Open Next Recent";
            this.openNextRecentToolStripMenuItem.Click += new System.EventHandler(this.openNextRecentToolStripMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(264, 6);
            // 
            // openPrevFileInDirToolStripMenuItem
            // 
            this.openPrevFileInDirToolStripMenuItem.Name = "openPrevFileInDirToolStripMenuItem";
            this.openPrevFileInDirToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt) 
            | System.Windows.Forms.Keys.Left)));
            this.openPrevFileInDirToolStripMenuItem.Size = new System.Drawing.Size(267, 22);
            this.openPrevFileInDirToolStripMenuItem.Text = "Open Prev File in Dir";
            this.openPrevFileInDirToolStripMenuItem.Click += new System.EventHandler(this.btnPrevFileInDir_Click);
            // 
            // openNextFileInDirToolStripMenuItem
            // 
            this.openNextFileInDirToolStripMenuItem.Name = "openNextFileInDirToolStripMenuItem";
            this.openNextFileInDirToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt) 
            | System.Windows.Forms.Keys.Right)));
            this.openNextFileInDirToolStripMenuItem.Size = new System.Drawing.Size(267, 22);
            this.openNextFileInDirToolStripMenuItem.Text = "Open Next File in Dir";
            this.openNextFileInDirToolStripMenuItem.Click += new System.EventHandler(this.btnNextFileInDir_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(264, 6);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("saveToolStripMenuItem.Image")));
            this.saveToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.saveToolStripMenuItem.Size = new System.Drawing.Size(267, 22);
            this.saveToolStripMenuItem.Text = "&Save";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.btnFileSave_Click);
            // 
            // mnuSaveAs
            // 
            this.mnuSaveAs.Name = "mnuSaveAs";
            this.mnuSaveAs.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.S)));
            this.mnuSaveAs.Size = new System.Drawing.Size(267, 22);
            this.mnuSaveAs.Text = "Save &As";
            this.mnuSaveAs.Click += new System.EventHandler(this.mnuSaveAs_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(264, 6);
            // 
            // mnuFilePrint
            // 
            this.mnuFilePrint.Image = ((System.Drawing.Image)(resources.GetObject("mnuFilePrint.Image")));
            this.mnuFilePrint.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.mnuFilePrint.Name = "mnuFilePrint";
            this.mnuFilePrint.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
            this.mnuFilePrint.Size = new System.Drawing.Size(267, 22);
            this.mnuFilePrint.Text = "&Print";
            this.mnuFilePrint.Click += new System.EventHandler(this.mnuFilePrint_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(264, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(267, 22);
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // mnuScript
            // 
            this.mnuScript.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuScriptPlay,
            this.mnuScriptPause,
            this.mnuScriptStop,
            this.toolStripSeparator7,
            this.mnuScriptSkipWait,
            this.mnuDebugStep,
            this.toolStripMenuItem1,
            this.mnuDebugToggleBreak,
            this.mnuDebugClearAllBreaks});
            this.mnuScript.Name = "mnuScript";
            this.mnuScript.Size = new System.Drawing.Size(49, 20);
            this.mnuScript.Text = "&Script";
            this.mnuScript.DropDownOpening += new System.EventHandler(this.mnuScript_DropDownOpening);
            // 
            // mnuScriptPlay
            // 
            this.mnuScriptPlay.Name = "mnuScriptPlay";
            this.mnuScriptPlay.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.mnuScriptPlay.Size = new System.Drawing.Size(261, 22);
            this.mnuScriptPlay.Text = "&Play";
            this.mnuScriptPlay.Click += new System.EventHandler(this.btnPlay_Click);
            // 
            // mnuScriptPause
            // 
            this.mnuScriptPause.Name = "mnuScriptPause";
            this.mnuScriptPause.ShortcutKeys = System.Windows.Forms.Keys.F4;
            this.mnuScriptPause.Size = new System.Drawing.Size(261, 22);
            this.mnuScriptPause.Text = "&Pause";
            this.mnuScriptPause.Click += new System.EventHandler(this.btnPause_Click);
            // 
            // mnuScriptStop
            // 
            this.mnuScriptStop.Name = "mnuScriptStop";
            this.mnuScriptStop.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Pause)));
            this.mnuScriptStop.Size = new System.Drawing.Size(261, 22);
            this.mnuScriptStop.Text = "&Stop";
            this.mnuScriptStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(258, 6);
            // 
            // mnuScriptSkipWait
            // 
            this.mnuScriptSkipWait.Name = "mnuScriptSkipWait";
            this.mnuScriptSkipWait.ShortcutKeys = System.Windows.Forms.Keys.F6;
            this.mnuScriptSkipWait.Size = new System.Drawing.Size(261, 22);
            this.mnuScriptSkipWait.Text = "S&kip Wait";
            this.mnuScriptSkipWait.Click += new System.EventHandler(this.btnSkip_Click);
            // 
            // mnuDebugStep
            // 
            this.mnuDebugStep.Name = "mnuDebugStep";
            this.mnuDebugStep.ShortcutKeys = System.Windows.Forms.Keys.F10;
            this.mnuDebugStep.Size = new System.Drawing.Size(261, 22);
            this.mnuDebugStep.Text = "Single &Step";
            this.mnuDebugStep.Click += new System.EventHandler(this.mnuDebugStep_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(258, 6);
            // 
            // mnuDebugToggleBreak
            // 
            this.mnuDebugToggleBreak.Name = "mnuDebugToggleBreak";
            this.mnuDebugToggleBreak.ShortcutKeys = System.Windows.Forms.Keys.F9;
            this.mnuDebugToggleBreak.Size = new System.Drawing.Size(261, 22);
            this.mnuDebugToggleBreak.Text = "&Toggle Breakpoint";
            this.mnuDebugToggleBreak.Click += new System.EventHandler(this.mnuDebugToggleBreak_Click);
            // 
            // mnuDebugClearAllBreaks
            // 
            this.mnuDebugClearAllBreaks.Name = "mnuDebugClearAllBreaks";
            this.mnuDebugClearAllBreaks.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.F9)));
            this.mnuDebugClearAllBreaks.Size = new System.Drawing.Size(261, 22);
            this.mnuDebugClearAllBreaks.Text = "Clear &All Breakpoints";
            this.mnuDebugClearAllBreaks.Click += new System.EventHandler(this.mnuDebugClearAllBreaks_Click);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuLoadRecentFile,
            this.mnuLoadRecentText,
            this.mnuOptsShowOnTop,
            this.trackParserUpdatesToolStripMenuItem,
            this.toolStripMenuItem3,
            this.mnuOptMainConfig,
            this.toolStripMenuItem4,
            this.mnuLogScrollOptions});
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.optionsToolStripMenuItem.Text = "&Options";
            // 
            // mnuLoadRecentFile
            // 
            this.mnuLoadRecentFile.Checked = true;
            this.mnuLoadRecentFile.CheckOnClick = true;
            this.mnuLoadRecentFile.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuLoadRecentFile.Name = "mnuLoadRecentFile";
            this.mnuLoadRecentFile.Size = new System.Drawing.Size(294, 22);
            this.mnuLoadRecentFile.Text = "Load Last &File at Startup";
            // 
            // mnuLoadRecentText
            // 
            this.mnuLoadRecentText.Checked = true;
            this.mnuLoadRecentText.CheckOnClick = true;
            this.mnuLoadRecentText.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuLoadRecentText.Name = "mnuLoadRecentText";
            this.mnuLoadRecentText.Size = new System.Drawing.Size(294, 22);
            this.mnuLoadRecentText.Text = "Load last &Content at Startup";
            // 
            // mnuOptsShowOnTop
            // 
            this.mnuOptsShowOnTop.CheckOnClick = true;
            this.mnuOptsShowOnTop.Name = "mnuOptsShowOnTop";
            this.mnuOptsShowOnTop.Size = new System.Drawing.Size(294, 22);
            this.mnuOptsShowOnTop.Text = "&Show on Top";
            this.mnuOptsShowOnTop.CheckedChanged += new System.EventHandler(this.mnuOptsShowOnTop_Click);
            // 
            // trackParserUpdatesToolStripMenuItem
            // 
            this.trackParserUpdatesToolStripMenuItem.CheckOnClick = true;
            this.trackParserUpdatesToolStripMenuItem.Name = "trackParserUpdatesToolStripMenuItem";
            this.trackParserUpdatesToolStripMenuItem.Size = new System.Drawing.Size(294, 22);
            this.trackParserUpdatesToolStripMenuItem.Text = "&Track Parser Updates (Uncheck for Speed)";
            this.trackParserUpdatesToolStripMenuItem.CheckedChanged += new System.EventHandler(this.trackParserUpdatesToolStripMenuItem_CheckedChanged);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(291, 6);
            // 
            // mnuOptMainConfig
            // 
            this.mnuOptMainConfig.Name = "mnuOptMainConfig";
            this.mnuOptMainConfig.Size = new System.Drawing.Size(294, 22);
            this.mnuOptMainConfig.Text = "&Main Configuration";
            this.mnuOptMainConfig.Click += new System.EventHandler(this.mnuOptMainConfig_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(291, 6);
            // 
            // mnuLogScrollOptions
            // 
            this.mnuLogScrollOptions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuLogScrollEnd,
            this.mnuLogScrollPreserve,
            this.mnuLogScrollNone});
            this.mnuLogScrollOptions.Name = "mnuLogScrollOptions";
            this.mnuLogScrollOptions.Size = new System.Drawing.Size(294, 22);
            this.mnuLogScrollOptions.Text = "&Debug Log Scrolling";
            // 
            // mnuLogScrollEnd
            // 
            this.mnuLogScrollEnd.Checked = true;
            this.mnuLogScrollEnd.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuLogScrollEnd.Name = "mnuLogScrollEnd";
            this.mnuLogScrollEnd.Size = new System.Drawing.Size(152, 22);
            this.mnuLogScrollEnd.Text = "Scroll To End";
            this.mnuLogScrollEnd.Click += new System.EventHandler(this.mnuLogScrollOptions_Click);
            // 
            // mnuLogScrollPreserve
            // 
            this.mnuLogScrollPreserve.Name = "mnuLogScrollPreserve";
            this.mnuLogScrollPreserve.Size = new System.Drawing.Size(152, 22);
            this.mnuLogScrollPreserve.Text = "Preserve Pos";
            this.mnuLogScrollPreserve.Click += new System.EventHandler(this.mnuLogScrollOptions_Click);
            // 
            // mnuLogScrollNone
            // 
            this.mnuLogScrollNone.Name = "mnuLogScrollNone";
            this.mnuLogScrollNone.Size = new System.Drawing.Size(152, 22);
            this.mnuLogScrollNone.Text = "Nothing";
            this.mnuLogScrollNone.Click += new System.EventHandler(this.mnuLogScrollOptions_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewToolsToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(57, 20);
            this.viewToolStripMenuItem.Text = "&Inspect";
            // 
            // viewToolsToolStripMenuItem
            // 
            this.viewToolsToolStripMenuItem.Name = "viewToolsToolStripMenuItem";
            this.viewToolsToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.viewToolsToolStripMenuItem.Text = "[View Tools]";
            this.viewToolsToolStripMenuItem.Click += new System.EventHandler(this.ShowDebugInfoWindowMenuItem_Click);
            // 
            // tabsToolStripMenuItem
            // 
            this.tabsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.findInFilesToolStripMenuItem,
            this.captureUIElementPathFromMouseToolStripMenuItem,
            this.autoNumberStepSectionsToolStripMenuItem,
            this.toolStripMenuItem2,
            this.windowInformationToolStripMenuItem,
            this.automationInformationToolStripMenuItem});
            this.tabsToolStripMenuItem.Name = "tabsToolStripMenuItem";
            this.tabsToolStripMenuItem.Size = new System.Drawing.Size(48, 20);
            this.tabsToolStripMenuItem.Text = "&Tools";
            // 
            // findInFilesToolStripMenuItem
            // 
            this.findInFilesToolStripMenuItem.Name = "findInFilesToolStripMenuItem";
            this.findInFilesToolStripMenuItem.Size = new System.Drawing.Size(316, 22);
            this.findInFilesToolStripMenuItem.Text = "&Find in Files";
            this.findInFilesToolStripMenuItem.Click += new System.EventHandler(this.findInFilesToolStripMenuItem_Click);
            // 
            // captureUIElementPathFromMouseToolStripMenuItem
            // 
            this.captureUIElementPathFromMouseToolStripMenuItem.Image = global::WindowsTutorial.Properties.Resources.DDORes_dll_28_10;
            this.captureUIElementPathFromMouseToolStripMenuItem.Name = "captureUIElementPathFromMouseToolStripMenuItem";
            this.captureUIElementPathFromMouseToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.M)));
            this.captureUIElementPathFromMouseToolStripMenuItem.Size = new System.Drawing.Size(316, 22);
            this.captureUIElementPathFromMouseToolStripMenuItem.Text = "Capture &UI Element Path from Mouse";
            this.captureUIElementPathFromMouseToolStripMenuItem.Click += new System.EventHandler(this.captureUIElementPathFromMouseToolStripMenuItem_Click);
            // 
            // autoNumberStepSectionsToolStripMenuItem
            // 
            this.autoNumberStepSectionsToolStripMenuItem.Name = "autoNumberStepSectionsToolStripMenuItem";
            this.autoNumberStepSectionsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.A)));
            this.autoNumberStepSectionsToolStripMenuItem.Size = new System.Drawing.Size(316, 22);
            this.autoNumberStepSectionsToolStripMenuItem.Text = "&Auto-Number \"Step\" Sections";
            this.autoNumberStepSectionsToolStripMenuItem.Click += new System.EventHandler(this.autoNumberStepSectionsToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(313, 6);
            // 
            // windowInformationToolStripMenuItem
            // 
            this.windowInformationToolStripMenuItem.Image = global::WindowsTutorial.Properties.Resources.search;
            this.windowInformationToolStripMenuItem.Name = "windowInformationToolStripMenuItem";
            this.windowInformationToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.W)));
            this.windowInformationToolStripMenuItem.Size = new System.Drawing.Size(316, 22);
            this.windowInformationToolStripMenuItem.Text = "&Window Information";
            this.windowInformationToolStripMenuItem.Click += new System.EventHandler(this.btnSpy_Click);
            // 
            // automationInformationToolStripMenuItem
            // 
            this.automationInformationToolStripMenuItem.Image = global::WindowsTutorial.Properties.Resources.advanced;
            this.automationInformationToolStripMenuItem.Name = "automationInformationToolStripMenuItem";
            this.automationInformationToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.U)));
            this.automationInformationToolStripMenuItem.Size = new System.Drawing.Size(316, 22);
            this.automationInformationToolStripMenuItem.Text = "&Automation Information";
            this.automationInformationToolStripMenuItem.Click += new System.EventHandler(this.btnShowAutomationExplorer_Click);
            // 
            // mnuShowScriptWords
            // 
            this.mnuShowScriptWords.DropDown = this.ctxScriptWords;
            this.mnuShowScriptWords.Name = "mnuShowScriptWords";
            this.mnuShowScriptWords.Size = new System.Drawing.Size(107, 20);
            this.mnuShowScriptWords.Text = "Script &Word Lists";
            this.mnuShowScriptWords.DropDownOpening += new System.EventHandler(this.mnuShowScriptWords_DropDownOpening);
            // 
            // ctxScriptWords
            // 
            this.ctxScriptWords.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.variablesToolStripMenuItem,
            this.builtInFunctionsToolStripMenuItem,
            this.userFunctionsToolStripMenuItem,
            this.tutorialMethodsToolStripMenuItem,
            this.controlWordsToolStripMenuItem,
            this.labelsToolStripMenuItem,
            this.sectionsToolStripMenuItem});
            this.ctxScriptWords.Name = "ctxScriptWords";
            this.ctxScriptWords.Size = new System.Drawing.Size(243, 158);
            // 
            // variablesToolStripMenuItem
            // 
            this.variablesToolStripMenuItem.Name = "variablesToolStripMenuItem";
            this.variablesToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.V)));
            this.variablesToolStripMenuItem.Size = new System.Drawing.Size(242, 22);
            this.variablesToolStripMenuItem.Text = "&Variables";
            this.variablesToolStripMenuItem.Click += new System.EventHandler(this.mnuWordLists_Click);
            // 
            // builtInFunctionsToolStripMenuItem
            // 
            this.builtInFunctionsToolStripMenuItem.Name = "builtInFunctionsToolStripMenuItem";
            this.builtInFunctionsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.B)));
            this.builtInFunctionsToolStripMenuItem.Size = new System.Drawing.Size(242, 22);
            this.builtInFunctionsToolStripMenuItem.Text = "&Built-In Functions";
            this.builtInFunctionsToolStripMenuItem.Click += new System.EventHandler(this.mnuWordLists_Click);
            // 
            // userFunctionsToolStripMenuItem
            // 
            this.userFunctionsToolStripMenuItem.Name = "userFunctionsToolStripMenuItem";
            this.userFunctionsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.F)));
            this.userFunctionsToolStripMenuItem.Size = new System.Drawing.Size(242, 22);
            this.userFunctionsToolStripMenuItem.Text = "&User Functions";
            this.userFunctionsToolStripMenuItem.Click += new System.EventHandler(this.mnuWordLists_Click);
            // 
            // tutorialMethodsToolStripMenuItem
            // 
            this.tutorialMethodsToolStripMenuItem.Name = "tutorialMethodsToolStripMenuItem";
            this.tutorialMethodsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.M)));
            this.tutorialMethodsToolStripMenuItem.Size = new System.Drawing.Size(242, 22);
            this.tutorialMethodsToolStripMenuItem.Text = "Tutorial &Methods";
            this.tutorialMethodsToolStripMenuItem.Click += new System.EventHandler(this.mnuWordLists_Click);
            // 
            // controlWordsToolStripMenuItem
            // 
            this.controlWordsToolStripMenuItem.Name = "controlWordsToolStripMenuItem";
            this.controlWordsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.R)));
            this.controlWordsToolStripMenuItem.Size = new System.Drawing.Size(242, 22);
            this.controlWordsToolStripMenuItem.Text = "&Control Words";
            this.controlWordsToolStripMenuItem.Click += new System.EventHandler(this.mnuWordLists_Click);
            // 
            // labelsToolStripMenuItem
            // 
            this.labelsToolStripMenuItem.Name = "labelsToolStripMenuItem";
            this.labelsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.L)));
            this.labelsToolStripMenuItem.Size = new System.Drawing.Size(242, 22);
            this.labelsToolStripMenuItem.Text = "&Labels";
            this.labelsToolStripMenuItem.Click += new System.EventHandler(this.mnuWordLists_Click);
            // 
            // sectionsToolStripMenuItem
            // 
            this.sectionsToolStripMenuItem.Name = "sectionsToolStripMenuItem";
            this.sectionsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.N)));
            this.sectionsToolStripMenuItem.Size = new System.Drawing.Size(242, 22);
            this.sectionsToolStripMenuItem.Text = "&Sections";
            this.sectionsToolStripMenuItem.Click += new System.EventHandler(this.mnuWordLists_Click);
            // 
            // tmrUpdateStyle
            // 
            this.tmrUpdateStyle.Enabled = true;
            this.tmrUpdateStyle.Tick += new System.EventHandler(this.tmrUpdateStyle_Tick);
            // 
            // tlsRecent
            // 
            this.tlsRecent.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tlsRecent.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnClearRecentButtons,
            this.btnAddRecentButtons,
            this.btnPrevFileInDir,
            this.btnNextFileInDir,
            this.toolStripSeparator6});
            this.tlsRecent.Location = new System.Drawing.Point(0, 49);
            this.tlsRecent.Name = "tlsRecent";
            this.tlsRecent.Size = new System.Drawing.Size(857, 25);
            this.tlsRecent.TabIndex = 10;
            // 
            // btnClearRecentButtons
            // 
            this.btnClearRecentButtons.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnClearRecentButtons.Image = ((System.Drawing.Image)(resources.GetObject("btnClearRecentButtons.Image")));
            this.btnClearRecentButtons.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnClearRecentButtons.Name = "btnClearRecentButtons";
            this.btnClearRecentButtons.Size = new System.Drawing.Size(38, 22);
            this.btnClearRecentButtons.Text = "Clear";
            this.btnClearRecentButtons.Click += new System.EventHandler(this.btnClearRecentButtons_Click);
            // 
            // btnAddRecentButtons
            // 
            this.btnAddRecentButtons.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnAddRecentButtons.Image = ((System.Drawing.Image)(resources.GetObject("btnAddRecentButtons.Image")));
            this.btnAddRecentButtons.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAddRecentButtons.Name = "btnAddRecentButtons";
            this.btnAddRecentButtons.Size = new System.Drawing.Size(89, 22);
            this.btnAddRecentButtons.Text = "Add All Recent";
            this.btnAddRecentButtons.Click += new System.EventHandler(this.btnAddRecentButtons_Click);
            // 
            // btnPrevFileInDir
            // 
            this.btnPrevFileInDir.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnPrevFileInDir.Image = ((System.Drawing.Image)(resources.GetObject("btnPrevFileInDir.Image")));
            this.btnPrevFileInDir.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPrevFileInDir.Name = "btnPrevFileInDir";
            this.btnPrevFileInDir.Size = new System.Drawing.Size(37, 22);
            this.btnPrevFileInDir.Text = "< Dir";
            this.btnPrevFileInDir.Click += new System.EventHandler(this.btnPrevFileInDir_Click);
            // 
            // btnNextFileInDir
            // 
            this.btnNextFileInDir.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnNextFileInDir.Image = ((System.Drawing.Image)(resources.GetObject("btnNextFileInDir.Image")));
            this.btnNextFileInDir.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnNextFileInDir.Name = "btnNextFileInDir";
            this.btnNextFileInDir.Size = new System.Drawing.Size(37, 22);
            this.btnNextFileInDir.Text = "Dir >";
            this.btnNextFileInDir.Click += new System.EventHandler(this.btnNextFileInDir_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
            // 
            // ScriptDebugForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(857, 495);
            this.Controls.Add(this.tlsRecent);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.mnuMain);
            this.Controls.Add(this.splCodeInfo);
            this.MainMenuStrip = this.mnuMain;
            this.Name = "ScriptDebugForm";
            this.Text = "ScriptDebugger";
            this.splCodeInfo.Panel1.ResumeLayout(false);
            this.splCodeInfo.Panel2.ResumeLayout(false);
            this.splCodeInfo.Panel2.PerformLayout();
            this.splCodeInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtScript)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.mnuMain.ResumeLayout(false);
            this.mnuMain.PerformLayout();
            this.ctxScriptWords.ResumeLayout(false);
            this.tlsRecent.ResumeLayout(false);
            this.tlsRecent.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.SplitContainer splCodeInfo;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnFileNew;
        private System.Windows.Forms.ToolStripButton btnFileOpen;
        private System.Windows.Forms.ToolStripButton btnFileSave;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator;
        private System.Windows.Forms.ToolStripButton btnPlay;
        private System.Windows.Forms.ToolStripButton btnPause;
        private System.Windows.Forms.ToolStripButton btnStop;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.MenuStrip mnuMain;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mnuSaveAs;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem mnuFilePrint;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mnuScript;
        private System.Windows.Forms.ToolStripMenuItem mnuScriptPlay;
        private System.Windows.Forms.ToolStripMenuItem mnuScriptPause;
        private System.Windows.Forms.ToolStripMenuItem mnuScriptStop;
        private System.Windows.Forms.ToolStripButton btnLogClear;
        private System.Windows.Forms.ToolStripMenuItem mnuFileRecent;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton btnSkip;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripTextBox txtLineNum;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mnuLoadRecentFile;
        private System.Windows.Forms.ToolStripMenuItem mnuLoadRecentText;
        private ScintillaNet.Scintilla txtScript;
        private System.Windows.Forms.ToolStripMenuItem mnuScriptSkipWait;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem mnuDebugToggleBreak;
        private System.Windows.Forms.ToolStripMenuItem mnuDebugStep;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.Timer tmrUpdateStyle;
        private System.Windows.Forms.ToolStripMenuItem mnuDebugClearAllBreaks;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem mnuOptMainConfig;
        private System.Windows.Forms.ToolStripMenuItem mnuOptsShowOnTop;
        private System.Windows.Forms.ToolStripLabel toolStripLabel2;
        private System.Windows.Forms.ToolStripTextBox txtMovieTimeout;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.TextBox txtInfo;
        private System.Windows.Forms.ToolStripMenuItem trackParserUpdatesToolStripMenuItem;
        private System.Windows.Forms.ToolStrip tlsRecent;
        private System.Windows.Forms.ToolStripMenuItem openNextRecentToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openPrevRecentToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton btnClearRecentButtons;
        private System.Windows.Forms.ToolStripButton btnAddRecentButtons;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem reloadToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip ctxScriptWords;
        private System.Windows.Forms.ToolStripMenuItem variablesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem builtInFunctionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem userFunctionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tutorialMethodsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem controlWordsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem labelsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sectionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mnuShowScriptWords;
        private System.Windows.Forms.ToolStripButton btnPrevFileInDir;
        private System.Windows.Forms.ToolStripButton btnNextFileInDir;
        private System.Windows.Forms.ToolStripMenuItem openPrevFileInDirToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openNextFileInDirToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem tabsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem findInFilesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem captureUIElementPathFromMouseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem autoNumberStepSectionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem windowInformationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem automationInformationToolStripMenuItem;
        private System.Windows.Forms.ToolStripLabel toolStripLabel3;
        private System.Windows.Forms.ToolStripTextBox txtSkipHotkey;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem mnuLogScrollOptions;
        private System.Windows.Forms.ToolStripMenuItem mnuLogScrollEnd;
        private System.Windows.Forms.ToolStripMenuItem mnuLogScrollPreserve;
        private System.Windows.Forms.ToolStripMenuItem mnuLogScrollNone;
    }
}
