// Stand-in for ScintillaNet (not served by any package registry): the autocomplete list and call
// tip (simple popups over the editor), key bindings, line endings, scrolling, the settings the
// designer sets, and the event arguments, as ScriptDebugForm uses them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ScintillaNet
{
    /// <summary>
    /// A list shown under the caret. Typing narrows the choice to the first entry starting with
    /// the typed text; Enter, Tab, a double click or a fill-up character puts it in.
    /// </summary>
    public class AutoComplete
    {
        private readonly Scintilla _owner;
        private ListBox _list;
        private List<string> _items = new List<string>();
        private int _start;
        internal AutoComplete(Scintilla owner) { _owner = owner; }

        public char ImageSeparator { get; set; }
        public bool DropRestOfWord { get; set; }
        /// <summary>When set, the typed length is the word before the caret, whatever Show is given.</summary>
        public bool AutomaticLengthEntered { get; set; }
        public bool IsCaseSensitive { get; set; }
        /// <summary>Hide the list once no entry starts with the typed text.</summary>
        public bool AutoHide { get; set; } = true;
        private string _fillUp = string.Empty;
        public string FillUpCharacters { get { return _fillUp; } set { _fillUp = value ?? string.Empty; } }

        /// <summary>The entries, space separated.</summary>
        public string ListString
        {
            get { return string.Join(" ", _items); }
            set { _items = (value ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList(); }
        }

        public bool IsActive { get { return _list != null && _list.Visible; } }

        /// <summary>Shows the list; the lengthEntered characters before the caret are what it replaces.</summary>
        public void Show(int lengthEntered, IEnumerable<string> list)
        {
            _items = list.ToList();
            Show(lengthEntered);
        }

        internal void Show(int lengthEntered)
        {
            int caret = _owner.CurrentPos;
            if (AutomaticLengthEntered)
            {
                int a = caret;
                while (a > 0 && _owner.IsWordChar(_owner.RawText[a - 1])) a--;
                lengthEntered = caret - a;
            }
            _start = Math.Max(0, caret - lengthEntered);
            if (_items.Count == 0) return;
            if (_list == null)
            {
                _list = new ListBox { TabStop = false, Visible = false, IntegralHeight = false };
                _list.DoubleClick += delegate { Complete(); _owner.Focus(); };
                _owner.Controls.Add(_list);
            }
            _list.BeginUpdate();
            _list.Items.Clear();
            _list.Items.AddRange(_items.Cast<object>().ToArray());
            _list.EndUpdate();
            int width = _items.Max(s => TextRenderer.MeasureText(s, _list.Font).Width) + SystemInformation.VerticalScrollBarWidth + 8;
            _list.Size = new Size(Math.Min(width, _owner.Width), Math.Min(_items.Count, 8) * _list.ItemHeight + 4);
            Point p = _owner.PointBelow(_start);
            _list.Location = new Point(Math.Max(0, Math.Min(p.X, _owner.Width - _list.Width)), p.Y);
            _list.Visible = true;
            _list.BringToFront();
            TextMoved(caret, false);
        }

        internal void Cancel()
        {
            if (_list != null) _list.Visible = false;
        }

        internal void Complete()
        {
            if (!IsActive) return;
            string item = _list.SelectedItem as string;
            Cancel();
            if (item == null) return;
            int end = Math.Max(_start, _owner.CurrentPos);
            if (DropRestOfWord)
                while (end < _owner.RawText.Length && _owner.IsWordChar(_owner.RawText[end])) end++;
            _owner.Replace(_start, end - _start, item, _start + item.Length);
        }

        // After a text or caret change: closes the list if the caret left the typed word,
        // otherwise selects the first entry that starts with it.
        internal void TextMoved(int caret, bool mayHide = true)
        {
            if (!IsActive) return;
            string text = _owner.RawText;
            if (caret < _start || caret > text.Length || text.IndexOf('\n', _start, caret - _start) >= 0)
            {
                Cancel();
                return;
            }
            string typed = text.Substring(_start, caret - _start);
            StringComparison cmp = IsCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            int found = _items.FindIndex(s => s.StartsWith(typed, cmp));
            if (found >= 0)
                _list.SelectedIndex = found;
            else if (AutoHide && mayHide)
                Cancel();
            else
                _list.ClearSelected();
        }

        internal bool ProcessKey(Keys keyData)
        {
            int page = Math.Max(1, _list.ClientSize.Height / Math.Max(1, _list.ItemHeight));
            switch (keyData)
            {
                case Keys.Up: Move(-1); return true;
                case Keys.Down: Move(1); return true;
                case Keys.PageUp: Move(-page); return true;
                case Keys.PageDown: Move(page); return true;
                case Keys.Enter:
                case Keys.Tab: Complete(); return true;
                case Keys.Escape: Cancel(); return true;
            }
            return false;
        }

        private void Move(int by)
        {
            _list.SelectedIndex = Math.Max(0, Math.Min(_list.Items.Count - 1, _list.SelectedIndex + by));
        }
    }

    /// <summary>A small note shown under a position of the text.</summary>
    public class CallTip
    {
        private readonly Scintilla _owner;
        private Label _label;
        internal CallTip(Scintilla owner) { _owner = owner; }

        public bool IsActive { get { return _label != null && _label.Visible; } }

        public void Show(string text, int position)
        {
            if (_label == null)
            {
                _label = new Label
                {
                    AutoSize = true,
                    BorderStyle = BorderStyle.FixedSingle,
                    BackColor = SystemColors.Info,
                    ForeColor = SystemColors.InfoText,
                    Visible = false
                };
                _owner.Controls.Add(_label);
            }
            _label.Text = text;
            _label.Location = _owner.PointBelow(position);
            _label.Visible = true;
            _label.BringToFront();
        }

        public void Hide()
        {
            if (_label != null) _label.Visible = false;
        }
    }

    public enum BindableCommand { AutoCShow, Undo, Redo }

    /// <summary>The editor's key bindings: Ctrl+Space shows the autocomplete list, Ctrl+Z/Ctrl+Y undo and redo.</summary>
    public class Commands
    {
        private readonly Scintilla _owner;
        private readonly Dictionary<Keys, BindableCommand> _bindings = new Dictionary<Keys, BindableCommand>
        {
            { Keys.Control | Keys.Space, BindableCommand.AutoCShow },
            { Keys.Control | Keys.Z, BindableCommand.Undo },
            { Keys.Control | Keys.Y, BindableCommand.Redo },
        };
        internal Commands(Scintilla owner) { _owner = owner; }

        public void RemoveBinding(BindableCommand command)
        {
            foreach (Keys k in _bindings.Where(b => b.Value == command).Select(b => b.Key).ToList())
                _bindings.Remove(k);
        }

        internal bool Execute(Keys keyData)
        {
            BindableCommand command;
            if (!_bindings.TryGetValue(keyData, out command)) return false;
            switch (command)
            {
                case BindableCommand.AutoCShow: _owner.AutoComplete.Show(0); break;
                case BindableCommand.Undo: _owner.UndoRedo.Undo(); break;
                case BindableCommand.Redo: _owner.UndoRedo.Redo(); break;
            }
            return true;
        }
    }

    public enum EndOfLineMode { Crlf, Cr, Lf }

    /// <summary>
    /// The editor holds each line break as one character; Text writes them in this mode, so
    /// converting all lines is setting the mode.
    /// </summary>
    public class EndOfLine
    {
        public EndOfLineMode Mode { get; set; }

        internal string Eol
        {
            get { return Mode == EndOfLineMode.Crlf ? "\r\n" : Mode == EndOfLineMode.Cr ? "\r" : "\n"; }
        }

        public void ConvertAllLines(EndOfLineMode mode)
        {
            Mode = mode;
        }
    }

    public class Scrolling
    {
        private readonly Scintilla _owner;
        internal Scrolling(Scintilla owner) { _owner = owner; }

        /// <summary>Scrolls the text up or down by whole lines (there is no column scrolling).</summary>
        public void ScrollBy(int columns, int lines)
        {
            if (lines != 0)
                _owner.ScrollToLine(Math.Max(0, Math.Min(_owner.LineCount - 1, _owner.GetScrollPos() + lines)));
        }
    }

    // Settings the designer and the form set; this editor has no drawing for them.
    public class CaretInfo
    {
        public int CurrentLineBackgroundAlpha { get; set; }
    }

    public enum SmartIndent { None, Custom }

    public class Indentation
    {
        public bool ShowGuides { get; set; }
        public SmartIndent SmartIndentType { get; set; }
        public int TabWidth { get; set; } = 8;
    }

    public class Lexing
    {
        public string LineCommentPrefix { get; set; }
        public string StreamCommentPrefix { get; set; }
        public string StreamCommentSufix { get; set; }
        /// <summary>The characters of a word, for GetWordFromPosition and autocomplete.</summary>
        public string WordChars { get; set; }
    }

    public class FindReplace
    {
        public Marker Marker { get; set; }
        public FindReplaceWindow Window { get; } = new FindReplaceWindow();
    }

    public class FindReplaceWindow
    {
        public RegexOptions RegexOptions { get; set; }
    }

    public class MarginClickEventArgs : EventArgs
    {
        public MarginClickEventArgs(Margin margin, Line line, int position)
        {
            Margin = margin;
            Line = line;
            Position = position;
        }

        public Margin Margin { get; private set; }
        public Line Line { get; private set; }
        public int Position { get; private set; }
    }

    public class CharAddedEventArgs : EventArgs
    {
        public CharAddedEventArgs(char ch) { Ch = ch; }
        public char Ch { get; private set; }
    }

    public class ScintillaMouseEventArgs : EventArgs
    {
        public ScintillaMouseEventArgs(int x, int y, int position)
        {
            X = x;
            Y = y;
            Position = position;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public int Position { get; private set; }
    }
}
