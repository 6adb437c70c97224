/*
 * Lists desktop windows in a tree, shows details of the selected window in the text box, and
 * offers actions on it. OnLoad copies saved settings into the controls through DoCfg(true), and
 * the Load event then fills the tree; OnClosing writes the settings back. Top-level windows are
 * added at once, and each window with children gets one placeholder child whose Tag is null, which
 * BeforeExpand swaps for the real children. Every real node's Tag holds its SystemWindow, which
 * selection, find, locate and the actions read back. Filter text, search text and the excluded
 * class set are kept in fields shared by these paths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ManagedWinapi.Windows;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Windows.Automation;
using Utility;
using ManagedWinapi;
using Utility.Forms;
using System.Web;
using System.Xml.Linq;

namespace WindowsTutorial
{
  public partial class WindowSpyForm : Form
  {
    /// <summary>
    /// Holds the timer created in InitializeComponent, so the designer's Dispose releases it with
    /// the form.
    /// </summary>
    System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Empty means every top-level window is listed. InputBox edits it by ref, so the last filter
    /// is offered again.
    /// </summary>
    string _filterWindows = string.Empty;
    /// <summary>
    /// Last search text; Find sets it and Find Next reuses it.
    /// </summary>
    string _findWindow = string.Empty;
    /// <summary>
    /// Built from _excludeClassStr by RebuildExclude and still null before DoCfg(true), so
    /// AddWindowNodes must not run before the settings are loaded.
    /// </summary>
    HashSet<string> _excludeClass = null;
    string[] _excludeClassStr = null;
    /// <summary>
    /// True while DoCfg runs. Setting chkIncludeHiddenWindows.Checked raises its CheckedChanged
    /// refresh, and RefreshWindowList returns early because of this flag.
    /// </summary>
    bool _inLoad = false;

    const string WND_CLASS = "WindowSpyClass";
    public static bool __classRegistered = false;
    /// <summary>
    /// The static flag stops the class name from being registered a second time in the same
    /// process.
    /// </summary>
    static WindowSpyForm()
    {
      if (!__classRegistered)
      {
        ManagedWinapi.Windows.SystemWindow.RegisterClassName(WND_CLASS);
        __classRegistered = true;
      }
    }

    public WindowSpyForm()
    {
      InitializeComponent();
    }

    protected override void OnLoad(EventArgs e)
    {
      // Must come before base.OnLoad, which raises Load; that handler fills the tree, and the tree
      // needs the exclude set built here.
      DoCfg(true);
      base.OnLoad(e);
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      DoCfg(false);
      base.OnClosing(e);
    }

    void DoCfg(bool load)
    {
      // The flag is cleared after the catch, so a failed load still lets later refreshes run.
      _inLoad = true;
      try
      {
        if (load)
        {
          txtHotkey.Text = Config.WinInfo.HotKeyRefresh;
          chkIncludeHiddenWindows.Checked = Config.WinInfo.IncludeHiddenWindows;
          // Its CheckedChanged handler is not guarded by _inLoad, so this also starts or stops the
          // timer.
          chkAutoUpdate.Checked = Config.WinInfo.AutoUpdate;
          tmrUpdate.Interval = Config.WinInfo.AutoUpdateInterval;

          // For example "A|B" gives {"A","B"}; an empty setting gives one empty entry.
          _excludeClassStr = Config.WinInfo.ExcludeClasses.Split('|');
          RebuildExclude();
        }
        else
        {
          Config.WinInfo.HotKeyRefresh = txtHotkey.Text;
          Config.WinInfo.IncludeHiddenWindows = chkIncludeHiddenWindows.Checked;
          Config.WinInfo.AutoUpdate = chkAutoUpdate.Checked;
          Config.WinInfo.AutoUpdateInterval = tmrUpdate.Interval;

          // The reverse of the split on load: the entries are joined with '|' into one string.
          Config.WinInfo.ExcludeClasses = _excludeClassStr.Join("|");
        }
      }
      catch (Exception ex)
      {
        string verb = load ? "loading" : "saving";
        MessageBox.Show(this, "Error occured while " + verb + " configuration.: " + ex.Message,
          "Configuration Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
      _inLoad = false;
    }

    void RebuildExclude()
    {
      // Matching ignores case under the current culture.
      _excludeClass = new HashSet<string>(_excludeClassStr, StringComparer.CurrentCultureIgnoreCase);
    }

    /// <summary>
    /// Also runs on each timer tick and when the hidden-windows option changes. Selecting the first
    /// node raises AfterSelect, which fills the text box.
    /// </summary>
    private void btnRefresh_Click(object sender, EventArgs e)
    {
      RefreshWindowList();
      if (tvwWindows.Nodes.Count > 0)
        tvwWindows.SelectedNode = tvwWindows.Nodes[0];
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
    }

    ManagedWinapi.Hotkey _hkRefresh = null;

    void InstallHotkeys()
    {
      try
      {
        // The old hotkey is disabled first, so if parsing fails, no hotkey stays active.
        if (_hkRefresh != null) _hkRefresh.Enabled = false;

        _hkRefresh = ManagedWinapi.Hotkey.Parse(txtHotkey.Text);
        _hkRefresh.HotkeyPressed += HotkeyPressed;
        _hkRefresh.Enabled = true;
      }
      catch (Exception ex)
      {
        MessageBox.Show("Unable to set hotkey: " + ex.Message);
      }
    }

    void HotkeyPressed(object sender, EventArgs e)
    {
      // Refreshing first rebuilds the tree from the current windows before LocateWindow searches
      // it.
      RefreshWindowList();
      SystemWindow sw = SystemWindow.FromPoint(Control.MousePosition);

      if (sw != null)
        LocateWindow(sw);
    }

    private void RefreshWindowList()
    {
      if (_inLoad) return;

      tvwWindows.Nodes.Clear();
      // The filter applies only to top-level windows; children added later are not filtered.
      if (_filterWindows.Length == 0)
        AddWindowNodes(tvwWindows.Nodes, SystemWindow.AllToplevelWindows);
      else
        AddWindowNodes(tvwWindows.Nodes, SystemWindow.FilterToplevelWindows(w => WindowIsMatch(w, _filterWindows)));
    }

    bool WindowIsMatch(SystemWindow win, string text)
    {
      // Case-insensitive substring test on title, class name or process name; for example "pad"
      // matches the title "Notepad".
      text = text.ToLower();
      return (win.Text.ToLower().Contains(text) ||
        win.ClassName.ToLower().Contains(text) ||
        win.Process.ProcessName.ToLower().Contains(text));
    }

    private void AddWindowNodes(TreeNodeCollection tnc, SystemWindow[] list)
    {
      TreeNode tn;
      bool showHidden = chkIncludeHiddenWindows.Checked;
      foreach (SystemWindow win in list)
        if ((win.Visible || showHidden) &&
          !_excludeClass.Contains(win.ClassName)
          )
        {
          // The label reads "Title [ClassName]".
          tn = tnc.Add(string.Format("{0} [{1}]", win.Text, win.ClassName));
          // The placeholder makes the node expandable without listing grandchildren now;
          // BeforeExpand recognises it by its null Tag.
          if (win.AllChildWindows.Length > 0)
            tn.Nodes.Add("").Tag = null;
          tn.Tag = win;
        }
    }

    private void chkHidden_CheckedChanged(object sender, EventArgs e)
    {
      RefreshWindowList();
    }

    private void tvwWindows_BeforeExpand(object sender, TreeViewCancelEventArgs e)
    {
      TreeNode tn = e.Node;
      // Only a single child with a null Tag counts as unfilled. Filled nodes hold SystemWindow
      // tags and are left as they are.
      if (tn.Nodes.Count == 1 && tn.Nodes[0].Tag == null)
        PopulateNode(tn);
    }

    private void PopulateNode(TreeNode tn)
    {
      // Removes the placeholder. The real children then pass the same hidden-window and
      // excluded-class tests.
      tn.Nodes.Clear();
      SystemWindow win = tn.Tag as SystemWindow;
      AddWindowNodes(tn.Nodes, win.AllChildWindows);
    }

    private void txtInfo_TextChanged(object sender, EventArgs e)
    {

    }

    private void btnListDesktopIcons_Click(object sender, EventArgs e)
    {
      try
      {
        List<SystemListViewItem> icons = DesktopIcons.GetAllIcons();
        string[] list = new string[icons.Count];
        int i = 0;
        foreach (SystemListViewItem icon in icons)
        {
          ApiRectangle r = icon.Rectangle;
          // One line per icon: text, tab, [state], (left,top), (width x height), then $ and the
          // image value.
          list[i++] = string.Format("{0}\t[{1}] ({2},{3}) ({4}x{5}) ${6}",
            icon.Text, icon.State, r.Left, r.Top, r.Width, r.Height, icon.Image);
        }
        txtInfo.Text = string.Join("\r\n", list);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
      }
    }

    private void tvwWindows_AfterSelect(object sender, TreeViewEventArgs e)
    {
      // A placeholder node has a null Tag and gets "[Invalid Node]".
      SystemWindow win = e.Node.Tag as SystemWindow;
      if (win == null)
      {
        txtInfo.Text = "[Invalid Node]";
      }
      else
      {
        StringBuilder sb = new StringBuilder();
        // If reading a property throws, the lines already appended are kept and the error message
        // is added after them.
        try
        {
          sb.AppendFormat("Title:\t{0}\r\n", win.Text);
          sb.AppendFormat("ClassName:\t{0}\r\n", win.ClassName);
          sb.AppendFormat("Hwnd:\t{0}\r\n", win.HWnd);
          sb.AppendFormat("Visible:\t{0}\r\n", win.Visible);
          sb.AppendFormat("Enabled:\t{0}\r\n", win.Enabled);
          sb.AppendFormat("Location:\t{0}\r\n", win.Location);
          sb.AppendFormat("Size:\t{0}\r\n", win.Size);
          sb.AppendFormat("Style:\t{0}\r\n", win.Style);
          sb.AppendFormat("ExtendedStyle:\t{0}\r\n", win.ExtendedStyle);
          sb.AppendFormat("Children:\t{0}\r\n", win.AllChildWindows.Length);
          sb.AppendFormat("WindowState:\t{0}\r\n", win.WindowState);
          if (win.RootParent != null)
            sb.AppendFormat("ClassNN:\t{0}\r\n", TutorialTools.GetControlClassNN(win));
        }
        catch (Exception exx)
        {
          sb.AppendLine("Error Getting Info: " + exx.Message);
        }

        txtInfo.Text = sb.ToString();
      }
    }

    private void WindowSpyForm_Load(object sender, EventArgs e)
    {
      RefreshWindowList();
    }

    private void btnOverlayIcon_Click(object sender, EventArgs e)
    {
      // Uses the text selected in the info box, such as a name from List Desktop Icons output.
      if (string.IsNullOrEmpty(txtInfo.SelectedText))
        MessageBox.Show("Select the name of the icon.");
      else
        ManagedWinapi.Windows.DesktopIcons.OverlayIcon(txtInfo.SelectedText, Color.LightGreen);
    }

    /// <summary>
    /// Shows a message and returns null when no window node is selected, or when verifyExist is set
    /// and the window is gone; callers just return on null.
    /// </summary>
    SystemWindow VerifySelWin(bool verifyExist)
    {
      SystemWindow win = null;
      if (tvwWindows.SelectedNode == null || !(tvwWindows.SelectedNode.Tag is SystemWindow))
      {
        MessageBox.Show(this, "You must select a valid window from the list.");
        return null;
      }

      win = tvwWindows.SelectedNode.Tag as SystemWindow;
      if (verifyExist && !win.Exists)
      {
        MessageBox.Show(this, "The selected window no longer exists.");
        return null;
      }
      return win;
    }

    private void btnShow_Click(object sender, EventArgs e)
    {
      SystemWindow win = VerifySelWin(true);
      if (win == null) return;
      win.VisibilityFlag = true;
    }

    private void btnExit_Click(object sender, EventArgs e)
    {
      this.Close();
    }

    private void chkAutoUpdate_CheckedChanged(object sender, EventArgs e)
    {
      tmrUpdate.Enabled = chkAutoUpdate.Checked;
    }

    private void btnSetUpdateInterval_Click(object sender, EventArgs e)
    {
      // Shows milliseconds as seconds rounded to three decimals; for example 1500 becomes "1.5".
      string val = Math.Round((double)tmrUpdate.Interval / 1000.0, 3).ToString();
      if (DialogResult.OK != InputBox.Show(this, "Enter the number of seconds between updates.", ref val, "Update Interval"))
        return;

      try
      {
        // Converts back and truncates to whole milliseconds: "2.5" gives 2500. A parse error, or a
        // value Timer rejects such as 0, is reported and the interval stays unchanged.
        tmrUpdate.Interval = (int)(1000 * float.Parse(val));
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
      }
    }

    void GetMenuInfo()
    {
      SystemMenu menu = SystemMenu.Active;
      if (menu == null)
        txtInfo.Text = "No menu";
      else
      {
        StringBuilder sb = new StringBuilder();
        foreach (SystemMenuItem smi in menu.Items)
          sb.AppendFormat("{0}. {1} (state={2}, id={3}, type={4}, size={5})\r\n",
            smi.Position, smi.Text, smi.State, smi.ID, smi.MenuType, smi.ScreenRectangle);

        txtInfo.Text = sb.ToString();
      }
    }

    private void mnuContextMenuInfo_Click(object sender, EventArgs e)
    {
      int start = Environment.TickCount;
      // Polls for up to 5000 ms for a menu to open, pumping messages so the user can open one
      // meanwhile. GetMenuInfo then shows "No menu" if none appeared.
      while (SystemMenu.Active == null && Environment.TickCount - start < 5000)
        Application.DoEvents();
      GetMenuInfo();
    }

    private void btnFind_Click(object sender, EventArgs e)
    {
      RefreshWindowList();
      if (tvwWindows.Nodes.Count > 0)
        tvwWindows.SelectedNode = tvwWindows.Nodes[0];
    }

    private void mnuCopyList_Click(object sender, EventArgs e)
    {
      StringBuilder sb = new StringBuilder();
      // Walks the whole tree depth-first from the roots at depth 0.
      AddWindowToLog(sb, tvwWindows.Nodes, 0);
      Clipboard.SetText(sb.ToString(), TextDataFormat.Text);
    }

    private void AddWindowToLog(StringBuilder sb, TreeNodeCollection tnc, int level)
    {
      foreach (TreeNode tn in tnc)
      {
        // Expanding raises BeforeExpand, which fills placeholder nodes before the recursion reads
        // tn.Nodes, so the copy includes every level.
        tn.Expand();
        // One tab per depth level.
        sb.Append('\t', level);
        sb.AppendLine(tn.Text);
        AddWindowToLog(sb, tn.Nodes, level + 1);
      }
    }

    private void listListviewItemsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        SystemWindow win = VerifySelWin(true);
        if (win == null) return;
        txtInfo.Text = TutorialMethods.GetListViewItems(win.HWnd).Join("\r\n");
      }
      catch (Exception ex)
      {
        MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }

    private void overlayWindowToolStripMenuItem_Click(object sender, EventArgs e)
    {
      SystemWindow win;
      Rectangle r;

      win = VerifySelWin(true);
      if (win == null) return;
      r = win.ScreenRectangle;

      // A borderless, topmost lime form at 25% opacity placed over the window's screen rectangle;
      // clicking it closes it.
      Form overlay = new Form();
      overlay.StartPosition = FormStartPosition.Manual;
      overlay.FormBorderStyle = FormBorderStyle.None;
      overlay.ControlBox = false;
      overlay.TopMost = true;
      overlay.Text = win.Text;
      overlay.Name = "WindowOverlayForm";
      overlay.BackColor = Color.Lime;
      overlay.Opacity = .25;
      overlay.Location = r.Location;
      overlay.Size = r.Size;
      overlay.Click += (s,ea) => overlay.Close();

      overlay.Show();
      // The size is set again if showing the form changed it.
      if (overlay.Size != r.Size)
        overlay.Size = r.Size;
    }

    private void listTreeviewItemsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        SystemWindow win = VerifySelWin(true);
        if (win == null) return;
        txtInfo.Text = TutorialMethods.GetTreeViewItems(win.HWnd).ToTreeString(true);
      }
      catch (Exception ex)
      {
        MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }

    private void mnuRefreshDelayed_Click(object sender, EventArgs e)
    {
      // Refreshes the list once, 5000 ms later.
      TimerHelper.SetTimeout(this, 5000, RefreshWindowList);
    }

    private void btnSetHotkey_Click(object sender, EventArgs e)
    {
      InstallHotkeys();
    }

    private void mnuActionFind_Click(object sender, EventArgs e)
    {
      // Edits _findWindow by ref, so Find Next searches for the same text.
      if (InputBox.Show(this, "Enter part of the Text, Class or Process of the window to search for.", ref _findWindow, "Find Window") != DialogResult.OK)
        return;
      FindWindow(_findWindow, null);
    }

    /// <summary>
    /// Walks every descendant of the desktop in enumeration order. With prev set, it skips windows
    /// up to and including prev and returns the next match, with no wrap-around. If prev is null,
    /// which Find Next passes when nothing valid is selected, the search starts from the first
    /// window.
    /// </summary>
    bool FindWindow(string find, SystemWindow prev)
    {
      bool found = false;
      foreach (SystemWindow win in SystemWindow.DesktopWindow.AllDescendantWindows)
      {
        if (prev == null || found)
        {
          if (WindowIsMatch(win, find))
          {
            LocateWindow(win);
            return true; //found
          }
        }
        else if (win == prev)
          found = true;
      }
      MessageBox.Show("Window not found.");
      return false;
    }

    void LocateWindow(SystemWindow sw)
    {
      List<SystemWindow> winList = new List<SystemWindow>();
      // Collects the window and then its ancestors up through Parent.
      while (sw != null)
      {
        winList.Add(sw);
        sw = sw.Parent;
      }

      //Now go top down
      winList.Reverse();
      // In top-down order, each ancestor's node is found and expanded, which fills its
      // placeholder, before the next level is searched.
      TreeNodeCollection tnc = tvwWindows.Nodes;
      TreeNode tn = null;
      foreach (SystemWindow w in winList)
      {
        tn = FindWindowNode(tnc, w);
        if (tn == null)
        {
          // The node can be missing if the window is filtered out, hidden, excluded, or the list
          // is out of date. After the break, tn is null and the selection is cleared.
          MessageBox.Show(this, "Cannot select window. Refresh the list, make sure all windows are displayed, and clear any filters in effect. Also, you may wish to display hidden windows.");
          break;
        }
        tn.Expand();
        tnc = tn.Nodes;
      }
      tvwWindows.SelectedNode = tn;
    }

    TreeNode FindWindowNode(TreeNodeCollection nodes, SystemWindow sw)
    {
      foreach (TreeNode tn in nodes)
      {
        // Compares with the node's Tag through SystemWindow.Equals and recurses depth-first into
        // nodes already filled.
        if (sw.Equals(tn.Tag))
          return tn;
        TreeNode tn2 = FindWindowNode(tn.Nodes, sw);
        if (tn2 != null) 
          return tn2;
      }
      return null;
    }

    private void mnuActionFindNext_Click(object sender, EventArgs e)
    {
      // A failed selection check passes null, so the search starts over from the first window.
      FindWindow(_findWindow, VerifySelWin(true));
    }

    private void mnuActionFilterWindows_Click(object sender, EventArgs e)
    {
      if (InputBox.Show(this, "Enter part of the Text, Class or Process of the windows to display.", ref _filterWindows, "Filter Top Level Windows") == DialogResult.OK)
        RefreshWindowList();
    }

    private void mnuOptsExcludeWindowClasses_Click(object sender, EventArgs e)
    {
      // Shows one class name per line for editing.
      string defaultValue = _excludeClassStr.Join("\r\n");
      TextInputForm form = new TextInputForm();
      if (form.ShowDialog(this, defaultValue,
        "Exclude Window Classes", "Windows with classnames that exactly match those entered below will be excluded from the window list.") 
        == DialogResult.OK)
      {
        // Blank lines are dropped, so no empty class name is stored from this dialog. A line
        // typed under Mono ends with "\n" alone.
        _excludeClassStr = form.DisplayText.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        RebuildExclude();
        // Refreshes so the new exclusions take effect at once.
        RefreshWindowList();
      }
    }
  }
}
