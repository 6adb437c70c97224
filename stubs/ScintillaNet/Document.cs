// Stand-in for ScintillaNet (not served by any package registry): the lines, ranges, markers,
// margins, styles, selection and undo of the Scintilla stand-in, as ScriptDebugForm uses them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace ScintillaNet
{
    public class LineCollection : IEnumerable<Line>
    {
        private readonly Scintilla _owner;
        internal LineCollection(Scintilla owner) { _owner = owner; }

        public int Count { get { return _owner.LineCount; } }

        public Line this[int index]
        {
            get
            {
                if (index < 0 || index >= Count) throw new ArgumentOutOfRangeException("index");
                return new Line(_owner, index);
            }
        }

        /// <summary>The line holding the caret.</summary>
        public Line Current { get { return this[_owner.LineFromPosition(_owner.CurrentPos)]; } }

        public IEnumerator<Line> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return new Line(_owner, i);
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Line
    {
        private readonly Scintilla _owner;
        internal Line(Scintilla owner, int number) { _owner = owner; Number = number; }

        /// <summary>0-based line number.</summary>
        public int Number { get; private set; }

        public int StartPosition { get { return _owner.LineStart(Number); } }

        /// <summary>The line's text without its line break. Setting it replaces that text, as one undo step.</summary>
        public string Text
        {
            get { return _owner.RawText.Substring(StartPosition, _owner.LineEnd(Number) - StartPosition); }
            set
            {
                int start = StartPosition, length = _owner.LineEnd(Number) - start;
                value = value ?? string.Empty;
                int caret = _owner.CurrentPos;
                if (caret > start + length) caret += value.Length - length;
                else if (caret > start) caret = Math.Min(caret, start + value.Length);
                _owner.Replace(start, length, value, caret);
            }
        }

        public Range Range { get { return new Range(_owner, StartPosition, _owner.LineEnd(Number)); } }

        /// <summary>Nothing is folded in this editor, so every line is already shown.</summary>
        public void EnsureVisible() { }

        public void Goto()
        {
            _owner.Box.Select(StartPosition, 0);
            _owner.Box.ScrollToCaret();
        }

        public void Select()
        {
            _owner.Box.Select(StartPosition, _owner.LineEnd(Number) - StartPosition);
            _owner.Box.ScrollToCaret();
        }

        public void AddMarker(Marker marker)
        {
            _owner.SetMask(Number, _owner.MaskOf(Number) | (1 << marker.Number));
        }

        public void DeleteMarker(Marker marker)
        {
            _owner.SetMask(Number, _owner.MaskOf(Number) & ~(1 << marker.Number));
        }

        public List<Marker> GetMarkers()
        {
            var list = new List<Marker>();
            int mask = _owner.MaskOf(Number);
            for (int n = 0; n < 32; n++)
                if ((mask & (1 << n)) != 0) list.Add(_owner.Markers[n]);
            return list;
        }

        /// <summary>The next line after this one that carries the marker, or null.</summary>
        public Line FindNextMarker(Marker marker)
        {
            for (int i = Number + 1; i < _owner.LineCount; i++)
                if ((_owner.MaskOf(i) & (1 << marker.Number)) != 0) return new Line(_owner, i);
            return null;
        }
    }

    public class Range
    {
        private readonly Scintilla _owner;
        internal Range(Scintilla owner, int start, int end)
        {
            _owner = owner;
            Start = Math.Max(0, Math.Min(start, owner.RawText.Length));
            End = Math.Max(Start, Math.Min(end, owner.RawText.Length));
        }

        public int Start { get; private set; }
        public int End { get; private set; }

        /// <summary>Two bytes per character: the character (its low byte) and its style number.</summary>
        public byte[] StyledText
        {
            get
            {
                var bytes = new byte[(End - Start) * 2];
                for (int i = Start; i < End; i++)
                {
                    // Scintilla counts positions in bytes of the document's encoding, so its
                    // styled text gives each byte of a multi-byte character its own pair; this
                    // stub counts characters and keeps only the low byte of each one.
                    bytes[2 * (i - Start)] = (byte)_owner.RawText[i];
                    bytes[2 * (i - Start) + 1] = _owner.StyleAt(i);
                }
                return bytes;
            }
        }

        public void SetStyle(int style)
        {
            _owner.SetStyle(Start, End, style);
        }
    }

    /// <summary>
    /// Only three marker symbols are defined in this stub, while Scintilla itself offers many more
    /// marker shapes.
    /// </summary>
    public enum MarkerSymbol { Circle, Arrows, CirclePlusConnected }

    public class Marker
    {
        private readonly Scintilla _owner;
        private Color _backColor;
        internal Marker(Scintilla owner, int number) { _owner = owner; Number = number; }

        public int Number { get; private set; }
        public MarkerSymbol Symbol { get; set; }

        /// <summary>The background of every line that carries this marker.</summary>
        public Color BackColor
        {
            get { return _backColor; }
            set
            {
                if (_backColor == value) return;
                _backColor = value;
                for (int i = 0; i < _owner.LineCount; i++)
                    if ((_owner.MaskOf(i) & (1 << Number)) != 0)
                        _owner.MarkDirty(_owner.LineStart(i), _owner.LineEnd(i) + 1);
            }
        }
    }

    public class MarkerCollection
    {
        private readonly Scintilla _owner;
        private readonly Marker[] _markers = new Marker[32];
        internal MarkerCollection(Scintilla owner) { _owner = owner; }

        public Marker this[int number]
        {
            get { return _markers[number] ?? (_markers[number] = new Marker(_owner, number)); }
        }

        public void DeleteAll(Marker marker)
        {
            for (int i = 0; i < _owner.LineCount; i++)
                _owner.SetMask(i, _owner.MaskOf(i) & ~(1 << marker.Number));
        }
    }

    public class Margin
    {
        private readonly Scintilla _owner;
        private int _width;
        internal Margin(Scintilla owner, int number, int width) { _owner = owner; Number = number; _width = width; }

        public int Number { get; private set; }
        public bool IsClickable { get; set; }

        public int Width
        {
            get { return _width; }
            set { _width = Math.Max(0, value); _owner.LayoutMargins(); }
        }
    }

    /// <summary>Margin 0 shows line numbers; clicks on a clickable margin raise MarginClick.</summary>
    public class MarginCollection
    {
        private readonly Margin[] _margins;
        internal MarginCollection(Scintilla owner)
        {
            _margins = new Margin[5];
            // Every margin starts zero pixels wide in this stub, whereas Scintilla itself gives
            // margin 1 a default width of 16 pixels for marker symbols.
            for (int i = 0; i < _margins.Length; i++) _margins[i] = new Margin(owner, i, 0);
        }

        public int Count { get { return _margins.Length; } }
        public Margin this[int index] { get { return _margins[index]; } }
        public Margin Margin0 { get { return _margins[0]; } }
        public Margin Margin1 { get { return _margins[1]; } }
    }

    /// <summary>A style number's look. Unset values come from Styles.Default, then the control.</summary>
    public class Style
    {
        private readonly Scintilla _owner;
        private Color _foreColor, _backColor;
        private bool _bold, _italic, _underline;
        private float _size;
        private string _fontName;
        internal Style(Scintilla owner) { _owner = owner; }

        public Color ForeColor { get { return _foreColor; } set { _foreColor = value; _owner.StylesChanged(); } }
        public Color BackColor { get { return _backColor; } set { _backColor = value; _owner.StylesChanged(); } }
        public bool Bold { get { return _bold; } set { _bold = value; _owner.StylesChanged(); } }
        public bool Italic { get { return _italic; } set { _italic = value; _owner.StylesChanged(); } }
        public bool Underline { get { return _underline; } set { _underline = value; _owner.StylesChanged(); } }
        public float Size { get { return _size; } set { _size = value; _owner.StylesChanged(); } }
        public string FontName { get { return _fontName; } set { _fontName = value; _owner.StylesChanged(); } }
    }

    public class StyleCollection
    {
        internal const int DefaultStyle = 32, LineNumberStyle = 33;
        private readonly Scintilla _owner;
        private readonly Style[] _styles = new Style[256];
        internal StyleCollection(Scintilla owner) { _owner = owner; }

        public Style this[int number]
        {
            get { return _styles[number] ?? (_styles[number] = new Style(_owner)); }
        }

        public Style Default { get { return this[DefaultStyle]; } }
        public Style LineNumber { get { return this[LineNumberStyle]; } }
        public Style BraceLight { get { return this[34]; } }
        public Style BraceBad { get { return this[35]; } }
        public Style ControlChar { get { return this[36]; } }
        public Style IndentGuide { get { return this[37]; } }
        public Style LastPredefined { get { return this[39]; } }
        public Style Max { get { return this[255]; } }
    }

    public class Selection
    {
        private readonly Scintilla _owner;
        internal Selection(Scintilla owner) { _owner = owner; }

        /// <summary>Start of the selection; setting it keeps the end where it is (or past it, collapsed).</summary>
        public int Start
        {
            get { return _owner.Box.SelectionStart; }
            set
            {
                int end = _owner.Box.SelectionStart + _owner.Box.SelectionLength;
                _owner.Box.Select(value, Math.Max(0, end - value));
            }
        }
    }

    /// <summary>
    /// The editor's own undo: each text change is kept as (position, removed, inserted);
    /// changes between BeginUndoAction and EndUndoAction undo as one step.
    /// </summary>
    public class UndoRedo
    {
        private class Edit { public int Position; public string Removed, Inserted; }

        private readonly Scintilla _owner;
        private readonly List<List<Edit>> _undo = new List<List<Edit>>(), _redo = new List<List<Edit>>();
        private List<Edit> _group;
        private int _depth;
        private bool _applying;
        internal UndoRedo(Scintilla owner) { _owner = owner; }

        public bool CanUndo { get { return _undo.Count != 0; } }
        internal bool CanRedo { get { return _redo.Count != 0; } }

        internal void Record(int position, string removed, string inserted)
        {
            if (_applying) return;
            _redo.Clear();
            var edit = new Edit { Position = position, Removed = removed, Inserted = inserted };
            if (_depth > 0 && _group != null)
            {
                _group.Add(edit);
                return;
            }
            var group = new List<Edit> { edit };
            _undo.Add(group);
            if (_depth > 0) _group = group;
        }

        public void BeginUndoAction()
        {
            if (_depth++ == 0) _group = null;
        }

        public void EndUndoAction()
        {
            if (_depth > 0 && --_depth == 0) _group = null;
        }

        public void EmptyUndoBuffer()
        {
            _undo.Clear();
            _redo.Clear();
            _group = null;
        }

        public void Undo()
        {
            if (!CanUndo) return;
            List<Edit> group = _undo[_undo.Count - 1];
            _undo.RemoveAt(_undo.Count - 1);
            _applying = true;
            try
            {
                for (int i = group.Count - 1; i >= 0; i--)
                {
                    Edit e = group[i];
                    _owner.Replace(e.Position, e.Inserted.Length, e.Removed, e.Position + e.Removed.Length);
                }
            }
            finally { _applying = false; }
            _redo.Add(group);
        }

        public void Redo()
        {
            if (!CanRedo) return;
            List<Edit> group = _redo[_redo.Count - 1];
            _redo.RemoveAt(_redo.Count - 1);
            _applying = true;
            try
            {
                foreach (Edit e in group)
                    _owner.Replace(e.Position, e.Removed.Length, e.Inserted, e.Position + e.Inserted.Length);
            }
            finally { _applying = false; }
            _undo.Add(group);
        }
    }
}
