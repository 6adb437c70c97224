// Stand-in for the ScintillaNet editor control (ScintillaNet.dll is not served by any package
// registry). A RichTextBox with a line-number margin; styles are shown as fonts and colours, a
// marker on a line as that line's background colour. Only the members ScriptDebugForm uses.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ScintillaNet
{
    /// <summary>
    /// Imitates the ScintillaNet editor on top of a RichTextBox. The text is kept with "\n" breaks,
    /// next to one style byte per character and one marker mask per line. Each RichTextBox text
    /// change is compared with that copy, so styles and markers move with the edit. Styles and
    /// markers show only as font and colour formatting of RichTextBox runs, applied in a posted
    /// flush, so a marker colours its line's background instead of drawing a symbol. ScintillaNet
    /// is a native control that draws its own text, markers and margins.
    /// </summary>
    public class Scintilla : UserControl, ISupportInitialize
    {
        internal readonly Editor Box;
        private readonly Panel _marginPanel;
        private readonly Timer _dwellTimer;

        // The text as the RichTextBox holds it, with "\n" line breaks. Every position indexes it.
        private string _text = string.Empty;
        private readonly List<int> _lineStarts = new List<int> { 0 };
        // One style number per character, and one marker bit mask per line.
        private readonly List<byte> _styles = new List<byte>();
        private readonly List<int> _masks = new List<int> { 0 };

        private readonly Dictionary<int, Font> _fonts = new Dictionary<int, Font>();
        private int _dirtyStart = int.MaxValue, _dirtyEnd = -1;
        private bool _flushPosted, _initializing;
        private int _internal;
        private char? _pendingChar;
        private Point _dwellPoint;
        private bool _dwelling;

        public Scintilla()
        {
            Box = new Editor(this);
            Box.Dock = DockStyle.Fill;
            Box.BorderStyle = BorderStyle.None;
            Box.WordWrap = false;
            Box.DetectUrls = false;
            Box.HideSelection = false;
            Box.AcceptsTab = true;
            Box.ScrollBars = RichTextBoxScrollBars.Both;
            _marginPanel = new Panel { Dock = DockStyle.Left };
            Controls.Add(Box);
            Controls.Add(_marginPanel);

            Lines = new LineCollection(this);
            Markers = new MarkerCollection(this);
            Margins = new MarginCollection(this);
            Styles = new StyleCollection(this);
            Selection = new Selection(this);
            UndoRedo = new UndoRedo(this);
            AutoComplete = new AutoComplete(this);
            CallTip = new CallTip(this);
            Commands = new Commands(this);
            Caret = new CaretInfo();
            Indentation = new Indentation();
            Lexing = new Lexing();
            FindReplace = new FindReplace();
            Scrolling = new Scrolling(this);
            EndOfLine = new EndOfLine();

            _dwellTimer = new Timer { Interval = DwellTime };
            _dwellTimer.Tick += DwellTimer_Tick;
            Box.MouseMove += Box_MouseMove;
            Box.MouseLeave += delegate { EndDwell(); };
            Box.VScroll += delegate { _marginPanel.Invalidate(); };
            Box.Resize += delegate { _marginPanel.Invalidate(); };
            _marginPanel.Paint += MarginPanel_Paint;
            _marginPanel.MouseClick += MarginPanel_MouseClick;
            LayoutMargins();
        }

        public LineCollection Lines { get; private set; }
        public MarkerCollection Markers { get; private set; }
        public MarginCollection Margins { get; private set; }
        public StyleCollection Styles { get; private set; }
        public Selection Selection { get; private set; }
        public UndoRedo UndoRedo { get; private set; }
        public AutoComplete AutoComplete { get; private set; }
        public CallTip CallTip { get; private set; }
        public Commands Commands { get; private set; }
        public CaretInfo Caret { get; private set; }
        public Indentation Indentation { get; private set; }
        public Lexing Lexing { get; private set; }
        public FindReplace FindReplace { get; private set; }
        public Scrolling Scrolling { get; private set; }
        public EndOfLine EndOfLine { get; private set; }

        /// <summary>
        /// Only stored; nothing here highlights braces, unlike ScintillaNet, which highlights
        /// matching braces when this is on.
        /// </summary>
        public bool IsBraceMatching { get; set; }
        public bool IsCustomPaintingEnabled { get; set; }

        private int _dwellTime = 10000000;
        /// <summary>Milliseconds the mouse rests over the text before DwellStart.</summary>
        public int DwellTime
        {
            get { return _dwellTime; }
            set { _dwellTime = value; _dwellTimer.Interval = Math.Max(1, value); }
        }

        public new event EventHandler<EventArgs> TextChanged;
        public event EventHandler SelectionChanged;
        public event EventHandler<MarginClickEventArgs> MarginClick;
        public event EventHandler<CharAddedEventArgs> CharAdded;
        public event EventHandler<ScintillaMouseEventArgs> DwellStart;
        public event EventHandler<ScintillaMouseEventArgs> DwellEnd;

        public new event KeyEventHandler KeyDown
        {
            add { Box.KeyDown += value; }
            remove { Box.KeyDown -= value; }
        }

        /// <summary>The text, with line breaks written in the EndOfLine mode.</summary>
        public override string Text
        {
            // Every line break comes back in the single EndOfLine mode, whereas ScintillaNet
            // returns the text with the breaks it holds, mixed or not.
            get { return EndOfLine.Mode == EndOfLineMode.Lf ? _text : _text.Replace("\n", EndOfLine.Eol); }
            set
            {
                value = value ?? string.Empty;
                // Setting the text here also switches EndOfLine.Mode to the first break kind
                // found, checked as CRLF, then CR, then LF. Text without breaks keeps the mode.
                // ScintillaNet leaves the mode unchanged when text is set.
                if (value.Contains("\r\n")) EndOfLine.Mode = EndOfLineMode.Crlf;
                else if (value.Contains("\r")) EndOfLine.Mode = EndOfLineMode.Cr;
                else if (value.Contains("\n")) EndOfLine.Mode = EndOfLineMode.Lf;
                Box.Text = Normalize(value);
                // New text starts unstyled, without markers, with the caret at the top.
                for (int i = 0; i < _styles.Count; i++) _styles[i] = 0;
                for (int i = 0; i < _masks.Count; i++) _masks[i] = 0;
                MarkDirty(0, _text.Length);
                Box.Select(0, 0);
            }
        }

        public int CurrentPos
        {
            // This is always the end of the selection, whichever way it was made. In ScintillaNet
            // the current position is the caret, which sits at the start of a selection made
            // backwards.
            get { return Box.SelectionStart + Box.SelectionLength; }
        }

        public new bool Focus()
        {
            return Box.Focus();
        }

        public Range GetRange(int position)
        {
            return new Range(this, position, position + 1);
        }

        public string GetWordFromPosition(int position)
        {
            int a = Math.Max(0, Math.Min(position, _text.Length)), b = a;
            while (a > 0 && IsWordChar(_text[a - 1])) a--;
            while (b < _text.Length && IsWordChar(_text[b])) b++;
            return _text.Substring(a, b - a);
        }

        /// <summary>The first line shown at the top of the editor.</summary>
        public int GetScrollPos()
        {
            return LineFromPosition(Box.GetCharIndexFromPosition(new Point(1, 1)));
        }

        public void BeginInit()
        {
            _initializing = true;
        }

        public void EndInit()
        {
            _initializing = false;
            MarkDirty(0, _text.Length);
        }

        #region Text model

        internal string RawText { get { return _text; } }
        internal int LineCount { get { return _lineStarts.Count; } }
        internal int LineStart(int line) { return _lineStarts[line]; }
        internal int LineEnd(int line)
        {
            return line + 1 < _lineStarts.Count ? _lineStarts[line + 1] - 1 : _text.Length;
        }
        internal byte StyleAt(int position) { return _styles[position]; }
        internal int MaskOf(int line) { return _masks[line]; }

        internal int LineFromPosition(int position)
        {
            int i = _lineStarts.BinarySearch(Math.Max(0, Math.Min(position, _text.Length)));
            return i >= 0 ? i : ~i - 1;
        }

        internal void SetMask(int line, int mask)
        {
            if (_masks[line] == mask) return;
            _masks[line] = mask;
            MarkDirty(LineStart(line), LineEnd(line) + 1);
        }

        internal void SetStyle(int start, int end, int style)
        {
            end = Math.Min(end, _text.Length);
            for (int i = Math.Max(0, start); i < end; i++) _styles[i] = (byte)style;
            MarkDirty(start, end);
        }

        /// <summary>Replaces text through the RichTextBox, keeping the caret where it was.</summary>
        internal void Replace(int start, int length, string text, int caret)
        {
            _internal++;
            try
            {
                Box.Select(start, length);
                Box.SelectedText = Normalize(text);
                Box.Select(Math.Max(0, Math.Min(caret, _text.Length)), 0);
            }
            finally { _internal--; }
        }

        internal void ScrollToLine(int line)
        {
            _internal++;
            int selStart = Box.SelectionStart, selLength = Box.SelectionLength;
            try
            {
                // Going to the end first leaves the wanted line at the top, not the bottom.
                Box.Select(_text.Length, 0);
                Box.ScrollToCaret();
                Box.Select(LineStart(line), 0);
                Box.ScrollToCaret();
            }
            finally
            {
                Box.Select(selStart, selLength);
                // Mono's RichTextBox scrolls to a selection: if that undid the scroll, the caret
                // moves to the line instead.
                if (GetScrollPos() != line)
                {
                    Box.Select(_text.Length, 0);
                    Box.ScrollToCaret();
                    Box.Select(LineStart(line), 0);
                    Box.ScrollToCaret();
                }
                _internal--;
            }
        }

        private static string Normalize(string s)
        {
            return s.Replace("\r\n", "\n").Replace('\r', '\n');
        }

        internal bool IsWordChar(char c)
        {
            string chars = Lexing.WordChars;
            return string.IsNullOrEmpty(chars) ? char.IsLetterOrDigit(c) || c == '_' : chars.IndexOf(c) >= 0;
        }

        // Called after every change to the RichTextBox text: finds the changed span and moves the
        // styles and line markers with it.
        internal void BoxTextChanged()
        {
            string now = Box.Text;
            if (now.IndexOf('\r') >= 0)
            {
                // Pasted CR/LF text: the box holds "\n" breaks only, so the text is set again.
                int caret = Box.SelectionStart;
                Box.Text = Normalize(now);
                MarkDirty(0, _text.Length);
                Box.Select(Math.Min(caret, _text.Length), 0);
                return;
            }
            string old = _text;
            int p = 0, max = Math.Min(old.Length, now.Length);
            while (p < max && old[p] == now[p]) p++;
            int s = 0;
            while (s < max - p && old[old.Length - 1 - s] == now[now.Length - 1 - s]) s++;
            string removed = old.Substring(p, old.Length - s - p);
            string inserted = now.Substring(p, now.Length - s - p);
            if (removed.Length == 0 && inserted.Length == 0)
                return;

            UndoRedo.Record(p, removed, inserted);

            int line = LineFromPosition(p);
            int removedLines = Count(removed, '\n'), insertedLines = Count(inserted, '\n');
            _styles.RemoveRange(p, removed.Length);
            _styles.InsertRange(p, new byte[inserted.Length]);
            // A line keeps its markers while its start stays: lines removed from a line start
            // take theirs with them, and lines inserted there push the line, with its markers, down.
            int at = p == _lineStarts[line] ? line : line + 1;
            _masks.RemoveRange(at, removedLines);
            _masks.InsertRange(at, new int[insertedLines]);
            _text = now;
            _lineStarts.Clear();
            _lineStarts.Add(0);
            for (int i = 0; i < now.Length; i++)
                if (now[i] == '\n') _lineStarts.Add(i + 1);

            // A pending repaint span moves with the text; the changed lines are repainted.
            if (_dirtyEnd > p) _dirtyEnd = Math.Max(p + inserted.Length, _dirtyEnd + inserted.Length - removed.Length);
            if (_dirtyStart > p) _dirtyStart = p;
            MarkDirty(LineStart(line), LineEnd(line + insertedLines) + 1);
            _marginPanel.Invalidate();

            TextChanged?.Invoke(this, EventArgs.Empty);
            if (_pendingChar.HasValue)
            {
                char c = _pendingChar.Value;
                _pendingChar = null;
                CharAdded?.Invoke(this, new CharAddedEventArgs(c));
            }
            // The caret is after the changed text (the box may not have moved it yet).
            AutoComplete.TextMoved(p + inserted.Length);
        }

        private static int Count(string s, char c)
        {
            int n = 0;
            foreach (char x in s) if (x == c) n++;
            return n;
        }

        #endregion

        #region Painting styles and markers

        internal void MarkDirty(int start, int end)
        {
            _dirtyStart = Math.Min(_dirtyStart, Math.Max(0, start));
            _dirtyEnd = Math.Max(_dirtyEnd, end);
            if (_initializing || _flushPosted || !IsHandleCreated) return;
            _flushPosted = true;
            BeginInvoke(new Action(Flush));
        }

        internal void StylesChanged()
        {
            foreach (Font f in _fonts.Values) f.Dispose();
            _fonts.Clear();
            Color back = Styles.Default.BackColor;
            if (!back.IsEmpty) Box.BackColor = back;
            _marginPanel.Invalidate();
            MarkDirty(0, _text.Length);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            StylesChanged();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            _flushPosted = false;
            if (_dirtyEnd >= 0) MarkDirty(_dirtyStart, _dirtyEnd);
        }

        // Gives each run of characters with the same style and line colour its font and colours.
        private void Flush()
        {
            _flushPosted = false;
            if (_initializing || IsDisposed) return;
            int a = _dirtyStart, b = Math.Min(_dirtyEnd, _text.Length);
            _dirtyStart = int.MaxValue;
            _dirtyEnd = -1;
            if (b <= a) return;

            _internal++;
            int selStart = Box.SelectionStart, selLength = Box.SelectionLength;
            try
            {
                // Runs stop at line ends: Mono's RichTextBox formats one character too many when a
                // range ends just after a line break, and a break shows no formatting anyway.
                for (int line = LineFromPosition(a); line < LineCount && LineStart(line) < b; line++)
                {
                    int i = Math.Max(a, LineStart(line)), end = Math.Min(b, LineEnd(line));
                    while (i < end)
                    {
                        byte style = _styles[i];
                        int j = i + 1;
                        while (j < end && _styles[j] == style) j++;
                        Box.Select(i, j - i);
                        Box.SelectionFont = FontOf(style);
                        Box.SelectionColor = ForeColorOf(style);
                        Box.SelectionBackColor = BackColorOf(style, line);
                        i = j;
                    }
                }
                _marginPanel.Invalidate();
            }
            finally
            {
                Box.Select(selStart, selLength);
                _internal--;
            }
        }

        private Font FontOf(int number)
        {
            Font f;
            if (_fonts.TryGetValue(number, out f)) return f;
            Style s = Styles[number], d = Styles.Default;
            string name = s.FontName ?? d.FontName ?? Font.FontFamily.Name;
            float size = s.Size > 0 ? s.Size : d.Size > 0 ? d.Size : Font.Size;
            FontStyle fs = (s.Bold ? FontStyle.Bold : 0) | (s.Italic ? FontStyle.Italic : 0) | (s.Underline ? FontStyle.Underline : 0);
            f = new Font(name, size, fs);
            _fonts[number] = f;
            return f;
        }

        private Color ForeColorOf(int number)
        {
            Color c = Styles[number].ForeColor;
            if (c.IsEmpty) c = Styles.Default.ForeColor;
            return c.IsEmpty ? ForeColor : c;
        }

        // The colour of the highest-numbered marker on the line that has one, or Empty.
        private Color MarkerColorOf(int line)
        {
            int mask = _masks[line];
            for (int n = 31; n >= 0 && mask != 0; n--)
                if ((mask & (1 << n)) != 0 && !Markers[n].BackColor.IsEmpty)
                    return Markers[n].BackColor;
            return Color.Empty;
        }

        // A line with a coloured marker takes the marker's colour, other text its style's.
        private Color BackColorOf(int style, int line)
        {
            Color c = MarkerColorOf(line);
            if (!c.IsEmpty) return c;
            c = Styles[style].BackColor;
            if (c.IsEmpty) c = Styles.Default.BackColor;
            return c.IsEmpty ? Box.BackColor : c;
        }

        #endregion

        #region Margins

        internal void LayoutMargins()
        {
            int width = 0;
            for (int i = 0; i < Margins.Count; i++) width += Margins[i].Width;
            _marginPanel.Width = width;
            _marginPanel.Visible = width > 0;
            _marginPanel.Invalidate();
        }

        // Margin 0 shows line numbers, in the LineNumber style, on the colour of the line's marker.
        private void MarginPanel_Paint(object sender, PaintEventArgs e)
        {
            Style st = Styles.LineNumber;
            e.Graphics.Clear(st.BackColor.IsEmpty ? SystemColors.Control : st.BackColor);
            // Margins other than 0 take up width but show only the cleared background here, while
            // ScintillaNet draws marker symbols in such margins.
            int width = Margins[0].Width;
            if (width == 0) return;
            Font font = FontOf(StyleCollection.LineNumberStyle);
            Color fore = st.ForeColor.IsEmpty ? SystemColors.GrayText : st.ForeColor;
            int first = GetScrollPos(), lastY = int.MinValue;
            using (var brush = new SolidBrush(fore))
            using (var format = new StringFormat { Alignment = StringAlignment.Far })
            {
                for (int line = first; line < LineCount; line++)
                {
                    int y = Box.GetPositionFromCharIndex(LineStart(line)).Y + Box.Top;
                    if (y <= lastY || y > _marginPanel.Height) break;
                    lastY = y;
                    Color marker = MarkerColorOf(line);
                    if (!marker.IsEmpty)
                        using (var back = new SolidBrush(marker))
                            e.Graphics.FillRectangle(back, 0, y, width, font.Height);
                    e.Graphics.DrawString((line + 1).ToString(), font, brush, new RectangleF(0, y, width - 2, font.Height), format);
                }
            }
        }

        private void MarginPanel_MouseClick(object sender, MouseEventArgs e)
        {
            int left = 0;
            for (int i = 0; i < Margins.Count; i++)
            {
                Margin m = Margins[i];
                if (e.X >= left && e.X < left + m.Width)
                {
                    if (m.IsClickable)
                    {
                        int position = Box.GetCharIndexFromPosition(new Point(1, e.Y - Box.Top));
                        Line line = Lines[LineFromPosition(position)];
                        MarginClick?.Invoke(this, new MarginClickEventArgs(m, line, line.StartPosition));
                    }
                    return;
                }
                left += m.Width;
            }
        }

        #endregion

        #region Keys, selection, dwell

        internal bool ProcessKey(Keys keyData)
        {
            if (AutoComplete.IsActive && AutoComplete.ProcessKey(keyData))
                return true;
            return Commands.Execute(keyData);
        }

        internal void BeforeKeyPress(KeyPressEventArgs e)
        {
            char c = e.KeyChar;
            if (AutoComplete.IsActive && AutoComplete.FillUpCharacters.IndexOf(c) >= 0)
                AutoComplete.Complete();
            // The text change that the key makes raises CharAdded.
            _pendingChar = c >= ' ' || c == '\r' || c == '\n' || c == '\t' ? c : (char?)null;
        }

        internal void AfterKeyPress(KeyPressEventArgs e)
        {
            if (e.Handled) _pendingChar = null;
        }

        internal void BoxSelectionChanged()
        {
            if (_internal > 0) return;
            _marginPanel.Invalidate();
            // The box may report the new caret before its text change; that change updates the list.
            if (Box.TextLength == _text.Length)
                AutoComplete.TextMoved(CurrentPos);
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Box_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Location == _dwellPoint) return;
            EndDwell();
            _dwellPoint = e.Location;
            _dwellTimer.Start();
        }

        private void DwellTimer_Tick(object sender, EventArgs e)
        {
            _dwellTimer.Stop();
            _dwelling = true;
            int position = Box.GetCharIndexFromPosition(_dwellPoint);
            DwellStart?.Invoke(this, new ScintillaMouseEventArgs(_dwellPoint.X, _dwellPoint.Y, position));
        }

        private void EndDwell()
        {
            _dwellTimer.Stop();
            if (!_dwelling) return;
            _dwelling = false;
            int position = Box.GetCharIndexFromPosition(_dwellPoint);
            DwellEnd?.Invoke(this, new ScintillaMouseEventArgs(_dwellPoint.X, _dwellPoint.Y, position));
        }

        /// <summary>The point just below the character at the position, in this control.</summary>
        internal Point PointBelow(int position)
        {
            Point p = Box.GetPositionFromCharIndex(Math.Max(0, Math.Min(position, _text.Length)));
            return new Point(p.X + Box.Left, p.Y + Box.Top + FontOf(0).Height + 2);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _dwellTimer.Dispose();
                foreach (Font f in _fonts.Values) f.Dispose();
                _fonts.Clear();
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>The RichTextBox inside; it hands its keys, text and selection changes to the owner.</summary>
        internal class Editor : RichTextBox
        {
            private readonly Scintilla _owner;

            public Editor(Scintilla owner)
            {
                _owner = owner;
            }

            // Mono's RichTextBox takes keys such as Ctrl+Z itself unless KeyDown handles them.
            protected override void OnKeyDown(KeyEventArgs e)
            {
                if (_owner.ProcessKey(e.KeyData))
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    return;
                }
                base.OnKeyDown(e);
            }

            protected override void OnKeyPress(KeyPressEventArgs e)
            {
                _owner.BeforeKeyPress(e);
                base.OnKeyPress(e);
                _owner.AfterKeyPress(e);
            }

            protected override void OnTextChanged(EventArgs e)
            {
                base.OnTextChanged(e);
                _owner.BoxTextChanged();
            }

            protected override void OnSelectionChanged(EventArgs e)
            {
                base.OnSelectionChanged(e);
                _owner.BoxSelectionChanged();
            }
        }
    }
}
