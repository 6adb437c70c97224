namespace WindowsTutorial
{
  partial class WindowSpyForm
  {
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WindowSpyForm));
      this.tvwWindows = new System.Windows.Forms.TreeView();
      this.splitContainer1 = new System.Windows.Forms.SplitContainer();
      this.txtInfo = new System.Windows.Forms.TextBox();
      this.tmrUpdate = new System.Windows.Forms.Timer(this.components);
      this.toolStrip1 = new System.Windows.Forms.ToolStrip();
      this.mnuFile = new System.Windows.Forms.ToolStripDropDownButton();
      this.btnRefresh = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.mnuCopyList = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.btnExit = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
      this.chkIncludeHiddenWindows = new System.Windows.Forms.ToolStripMenuItem();
      this.chkAutoUpdate = new System.Windows.Forms.ToolStripMenuItem();
      this.btnSetUpdateInterval = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuActions = new System.Windows.Forms.ToolStripDropDownButton();
      this.mnuActionFind = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuActionFindNext = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuActionFilterWindows = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.mnuRefreshDelayed = new System.Windows.Forms.ToolStripMenuItem();
      this.btnShowWindow = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuContextMenuInfo = new System.Windows.Forms.ToolStripMenuItem();
      this.listListviewItemsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.listTreeviewItemsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.overlayWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
      this.btnListDesktopIcons = new System.Windows.Forms.ToolStripMenuItem();
      this.btnOverlayIcon = new System.Windows.Forms.ToolStripMenuItem();
      this.btnSetHotkey = new System.Windows.Forms.ToolStripButton();
      this.txtHotkey = new System.Windows.Forms.ToolStripTextBox();
      this.mnuOptsExcludeWindowClasses = new System.Windows.Forms.ToolStripMenuItem();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      this.toolStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // tvwWindows
      // 
      this.tvwWindows.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tvwWindows.Location = new System.Drawing.Point(0, 0);
      this.tvwWindows.Name = "tvwWindows";
      this.tvwWindows.Size = new System.Drawing.Size(426, 365);
      this.tvwWindows.TabIndex = 0;
      this.tvwWindows.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvwWindows_BeforeExpand);
      this.tvwWindows.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvwWindows_AfterSelect);
      // 
      // splitContainer1
      // 
      this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.splitContainer1.Location = new System.Drawing.Point(12, 28);
      this.splitContainer1.Name = "splitContainer1";
      this.splitContainer1.Panel1.Controls.Add(this.tvwWindows);
      this.splitContainer1.Panel2.Controls.Add(this.txtInfo);
      this.splitContainer1.Size = new System.Drawing.Size(638, 365);
      this.splitContainer1.SplitterDistance = 426;
      this.splitContainer1.TabIndex = 1;
      // 
      // txtInfo
      // 
      this.txtInfo.Dock = System.Windows.Forms.DockStyle.Fill;
      this.txtInfo.Location = new System.Drawing.Point(0, 0);
      this.txtInfo.Multiline = true;
      this.txtInfo.Name = "txtInfo";
      this.txtInfo.Size = new System.Drawing.Size(208, 365);
      this.txtInfo.TabIndex = 0;
      this.txtInfo.TextChanged += new System.EventHandler(this.txtInfo_TextChanged);
      // 
      // tmrUpdate
      // 
      this.tmrUpdate.Interval = 1000;
      this.tmrUpdate.Tick += new System.EventHandler(this.btnRefresh_Click);
      // 
      // toolStrip1
      // 
      this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFile,
            this.toolStripDropDownButton1,
            this.mnuActions,
            this.btnSetHotkey,
            this.txtHotkey});
      this.toolStrip1.Location = new System.Drawing.Point(0, 0);
      this.toolStrip1.Name = "toolStrip1";
      this.toolStrip1.Size = new System.Drawing.Size(662, 25);
      this.toolStrip1.TabIndex = 8;
      this.toolStrip1.Text = "toolStrip1";
      // 
      // mnuFile
      // 
      this.mnuFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.mnuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnRefresh,
            this.toolStripSeparator2,
            this.mnuCopyList,
            this.toolStripSeparator1,
            this.btnExit});
      this.mnuFile.Image = ((System.Drawing.Image)(resources.GetObject("mnuFile.Image")));
      this.mnuFile.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.mnuFile.Name = "mnuFile";
      this.mnuFile.Size = new System.Drawing.Size(69, 22);
      this.mnuFile.Text = "&Windows";
      // 
      // btnRefresh
      // 
      this.btnRefresh.Name = "btnRefresh";
      this.btnRefresh.ShortcutKeys = System.Windows.Forms.Keys.F5;
      this.btnRefresh.Size = new System.Drawing.Size(135, 22);
      this.btnRefresh.Text = "&Refresh";
      this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      this.toolStripSeparator2.Size = new System.Drawing.Size(132, 6);
      // 
      // mnuCopyList
      // 
      this.mnuCopyList.Name = "mnuCopyList";
      this.mnuCopyList.Size = new System.Drawing.Size(135, 22);
      this.mnuCopyList.Text = "&Copy List";
      this.mnuCopyList.Click += new System.EventHandler(this.mnuCopyList_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(132, 6);
      // 
      // btnExit
      // 
      this.btnExit.Name = "btnExit";
      this.btnExit.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Q)));
      this.btnExit.Size = new System.Drawing.Size(135, 22);
      this.btnExit.Text = "E&xit";
      this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
      // 
      // toolStripDropDownButton1
      // 
      this.toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.chkIncludeHiddenWindows,
            this.chkAutoUpdate,
            this.btnSetUpdateInterval,
            this.mnuOptsExcludeWindowClasses});
      this.toolStripDropDownButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButton1.Image")));
      this.toolStripDropDownButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
      this.toolStripDropDownButton1.Size = new System.Drawing.Size(62, 22);
      this.toolStripDropDownButton1.Text = "&Options";
      // 
      // chkIncludeHiddenWindows
      // 
      this.chkIncludeHiddenWindows.CheckOnClick = true;
      this.chkIncludeHiddenWindows.Name = "chkIncludeHiddenWindows";
      this.chkIncludeHiddenWindows.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.H)));
      this.chkIncludeHiddenWindows.Size = new System.Drawing.Size(250, 22);
      this.chkIncludeHiddenWindows.Text = "Include &Hidden Windows";
      this.chkIncludeHiddenWindows.CheckedChanged += new System.EventHandler(this.btnRefresh_Click);
      // 
      // chkAutoUpdate
      // 
      this.chkAutoUpdate.CheckOnClick = true;
      this.chkAutoUpdate.Name = "chkAutoUpdate";
      this.chkAutoUpdate.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.U)));
      this.chkAutoUpdate.Size = new System.Drawing.Size(250, 22);
      this.chkAutoUpdate.Text = "Auto-&Update";
      this.chkAutoUpdate.CheckedChanged += new System.EventHandler(this.chkAutoUpdate_CheckedChanged);
      // 
      // btnSetUpdateInterval
      // 
      this.btnSetUpdateInterval.Name = "btnSetUpdateInterval";
      this.btnSetUpdateInterval.Size = new System.Drawing.Size(250, 22);
      this.btnSetUpdateInterval.Text = "&Set Update Interval";
      this.btnSetUpdateInterval.Click += new System.EventHandler(this.btnSetUpdateInterval_Click);
      // 
      // mnuActions
      // 
      this.mnuActions.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.mnuActions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuActionFind,
            this.mnuActionFindNext,
            this.mnuActionFilterWindows,
            this.toolStripSeparator3,
            this.mnuRefreshDelayed,
            this.btnShowWindow,
            this.mnuContextMenuInfo,
            this.listListviewItemsToolStripMenuItem,
            this.listTreeviewItemsToolStripMenuItem,
            this.overlayWindowToolStripMenuItem,
            this.toolStripMenuItem1,
            this.btnListDesktopIcons,
            this.btnOverlayIcon});
      this.mnuActions.Image = ((System.Drawing.Image)(resources.GetObject("mnuActions.Image")));
      this.mnuActions.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.mnuActions.Name = "mnuActions";
      this.mnuActions.Size = new System.Drawing.Size(60, 22);
      this.mnuActions.Text = "&Actions";
      // 
      // mnuActionFind
      // 
      this.mnuActionFind.Name = "mnuActionFind";
      this.mnuActionFind.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F)));
      this.mnuActionFind.Size = new System.Drawing.Size(322, 22);
      this.mnuActionFind.Text = "&Find Window ...";
      this.mnuActionFind.Click += new System.EventHandler(this.mnuActionFind_Click);
      // 
      // mnuActionFindNext
      // 
      this.mnuActionFindNext.Name = "mnuActionFindNext";
      this.mnuActionFindNext.ShortcutKeys = System.Windows.Forms.Keys.F3;
      this.mnuActionFindNext.Size = new System.Drawing.Size(322, 22);
      this.mnuActionFindNext.Text = "Find &Next Window";
      this.mnuActionFindNext.Click += new System.EventHandler(this.mnuActionFindNext_Click);
      // 
      // mnuActionFilterWindows
      // 
      this.mnuActionFilterWindows.Name = "mnuActionFilterWindows";
      this.mnuActionFilterWindows.Size = new System.Drawing.Size(322, 22);
      this.mnuActionFilterWindows.Text = "Filter Top Level Windows ...";
      this.mnuActionFilterWindows.Click += new System.EventHandler(this.mnuActionFilterWindows_Click);
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      this.toolStripSeparator3.Size = new System.Drawing.Size(319, 6);
      // 
      // mnuRefreshDelayed
      // 
      this.mnuRefreshDelayed.Name = "mnuRefreshDelayed";
      this.mnuRefreshDelayed.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift)
            | System.Windows.Forms.Keys.U)));
      this.mnuRefreshDelayed.Size = new System.Drawing.Size(322, 22);
      this.mnuRefreshDelayed.Text = "&Update Window List in 5 seconds";
      this.mnuRefreshDelayed.Click += new System.EventHandler(this.mnuRefreshDelayed_Click);
      // 
      // btnShowWindow
      // 
      this.btnShowWindow.Name = "btnShowWindow";
      this.btnShowWindow.Size = new System.Drawing.Size(322, 22);
      this.btnShowWindow.Text = "Make Window &Visible";
      this.btnShowWindow.Click += new System.EventHandler(this.btnShow_Click);
      // 
      // mnuContextMenuInfo
      // 
      this.mnuContextMenuInfo.Name = "mnuContextMenuInfo";
      this.mnuContextMenuInfo.Size = new System.Drawing.Size(322, 22);
      this.mnuContextMenuInfo.Text = "Wait && &Show Context Menu Info";
      this.mnuContextMenuInfo.Click += new System.EventHandler(this.mnuContextMenuInfo_Click);
      // 
      // listListviewItemsToolStripMenuItem
      // 
      this.listListviewItemsToolStripMenuItem.Name = "listListviewItemsToolStripMenuItem";
      this.listListviewItemsToolStripMenuItem.Size = new System.Drawing.Size(322, 22);
      this.listListviewItemsToolStripMenuItem.Text = "&List Listview Items";
      this.listListviewItemsToolStripMenuItem.Click += new System.EventHandler(this.listListviewItemsToolStripMenuItem_Click);
      // 
      // listTreeviewItemsToolStripMenuItem
      // 
      this.listTreeviewItemsToolStripMenuItem.Name = "listTreeviewItemsToolStripMenuItem";
      this.listTreeviewItemsToolStripMenuItem.Size = new System.Drawing.Size(322, 22);
      this.listTreeviewItemsToolStripMenuItem.Text = "List &Treeview Items";
      this.listTreeviewItemsToolStripMenuItem.Click += new System.EventHandler(this.listTreeviewItemsToolStripMenuItem_Click);
      // 
      // overlayWindowToolStripMenuItem
      // 
      this.overlayWindowToolStripMenuItem.Name = "overlayWindowToolStripMenuItem";
      this.overlayWindowToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
      this.overlayWindowToolStripMenuItem.Size = new System.Drawing.Size(322, 22);
      this.overlayWindowToolStripMenuItem.Text = "Overlay &Window";
      this.overlayWindowToolStripMenuItem.Click += new System.EventHandler(this.overlayWindowToolStripMenuItem_Click);
      // 
      // toolStripMenuItem1
      // 
      this.toolStripMenuItem1.Name = "toolStripMenuItem1";
      this.toolStripMenuItem1.Size = new System.Drawing.Size(319, 6);
      // 
      // btnListDesktopIcons
      // 
      this.btnListDesktopIcons.Name = "btnListDesktopIcons";
      this.btnListDesktopIcons.Size = new System.Drawing.Size(322, 22);
      this.btnListDesktopIcons.Text = "List &Desktop Icons";
      this.btnListDesktopIcons.Click += new System.EventHandler(this.btnListDesktopIcons_Click);
      // 
      // btnOverlayIcon
      // 
      this.btnOverlayIcon.Name = "btnOverlayIcon";
      this.btnOverlayIcon.Size = new System.Drawing.Size(322, 22);
      this.btnOverlayIcon.Text = "&Overlay Dektop Icon (Select Name)";
      this.btnOverlayIcon.Click += new System.EventHandler(this.btnOverlayIcon_Click);
      // 
      // btnSetHotkey
      // 
      this.btnSetHotkey.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.btnSetHotkey.Image = ((System.Drawing.Image)(resources.GetObject("btnSetHotkey.Image")));
      this.btnSetHotkey.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btnSetHotkey.Name = "btnSetHotkey";
      this.btnSetHotkey.Size = new System.Drawing.Size(71, 22);
      this.btnSetHotkey.Text = "&Set Hotkey:";
      this.btnSetHotkey.ToolTipText = "When the hotkey is pressed, the list will be refreshed and the window under the mouse pointer will be selected.";
      this.btnSetHotkey.Click += new System.EventHandler(this.btnSetHotkey_Click);
      // 
      // txtHotkey
      // 
      this.txtHotkey.Name = "txtHotkey";
      this.txtHotkey.Size = new System.Drawing.Size(100, 25);
      this.txtHotkey.Text = "Win+Shift+F6";
      this.txtHotkey.ToolTipText = "When the hotkey is pressed, the list will be refreshed and the window under the mouse pointer will be selected.";
      // 
      // mnuOptsExcludeWindowClasses
      // 
      this.mnuOptsExcludeWindowClasses.Name = "mnuOptsExcludeWindowClasses";
      this.mnuOptsExcludeWindowClasses.Size = new System.Drawing.Size(250, 22);
      this.mnuOptsExcludeWindowClasses.Text = "&Exclude Window Classes ...";
      this.mnuOptsExcludeWindowClasses.Click += new System.EventHandler(this.mnuOptsExcludeWindowClasses_Click);
      // 
      // WindowSpyForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(662, 405);
      this.Controls.Add(this.toolStrip1);
      this.Controls.Add(this.splitContainer1);
      this.Name = "WindowSpyForm";
      this.Text = "Window Information";
      this.Load += new System.EventHandler(this.WindowSpyForm_Load);
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel2.ResumeLayout(false);
      this.splitContainer1.Panel2.PerformLayout();
      this.splitContainer1.ResumeLayout(false);
      this.toolStrip1.ResumeLayout(false);
      this.toolStrip1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.TreeView tvwWindows;
    private System.Windows.Forms.SplitContainer splitContainer1;
    private System.Windows.Forms.TextBox txtInfo;
    private System.Windows.Forms.Timer tmrUpdate;
    private System.Windows.Forms.ToolStrip toolStrip1;
    private System.Windows.Forms.ToolStripDropDownButton mnuFile;
    private System.Windows.Forms.ToolStripMenuItem btnRefresh;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripMenuItem btnExit;
    private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
    private System.Windows.Forms.ToolStripMenuItem chkIncludeHiddenWindows;
    private System.Windows.Forms.ToolStripMenuItem chkAutoUpdate;
    private System.Windows.Forms.ToolStripDropDownButton mnuActions;
    private System.Windows.Forms.ToolStripMenuItem btnShowWindow;
    private System.Windows.Forms.ToolStripMenuItem btnListDesktopIcons;
    private System.Windows.Forms.ToolStripMenuItem btnOverlayIcon;
    private System.Windows.Forms.ToolStripMenuItem btnSetUpdateInterval;
    private System.Windows.Forms.ToolStripMenuItem mnuContextMenuInfo;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripMenuItem mnuCopyList;
    private System.Windows.Forms.ToolStripMenuItem listListviewItemsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem listTreeviewItemsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem overlayWindowToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem mnuRefreshDelayed;
    private System.Windows.Forms.ToolStripButton btnSetHotkey;
    private System.Windows.Forms.ToolStripMenuItem mnuActionFind;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    private System.Windows.Forms.ToolStripMenuItem mnuActionFilterWindows;
    private System.Windows.Forms.ToolStripMenuItem mnuActionFindNext;
    private System.Windows.Forms.ToolStripTextBox txtHotkey;
    private System.Windows.Forms.ToolStripMenuItem mnuOptsExcludeWindowClasses;
  }
}
