/*
 * Draws list items that implement IDescriptiveItem as rows with an optional image, a bold name, a
 * coloured title and a description placed beside or below them. CalcLayout computes each row's
 * rectangles relative to the row's top-left corner. OnMeasureItem uses those rectangles for the
 * row size, OnDrawItem moves them into the row's bounds and paints, and LinkHitTest uses the title
 * rectangle to find clicks on the title. Mouse movement sets a hot-track index, which raises
 * HotTrackChanged and repaints the old and new rows when hot-track styling is on. A press on the
 * title of a hot-trackable row raises ItemLinkClick.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Utility.Forms
{
    [DesignerCategory("")]
    public class DescriptiveListBox : ListBox
    {
        /// <summary>
        /// Holds the rectangles CalcLayout computes for one row. The default value has IsValid
        /// false, which OnDrawItem and OnMeasureItem take as a signal to fall back to base ListBox
        /// behaviour.
        /// </summary>
        private struct LayoutInfo
        {
            public Rectangle Interior;
            public Rectangle Bounds;
            public Rectangle NameBox;
            public Rectangle TitleBox;
            public Rectangle DescBox;
            public Rectangle ImageBox;
            public bool IsValid;
            public bool UseImage;

            /// <summary>
            /// Shifts every rectangle, Bounds and Interior included, so all boxes stay aligned when
            /// moved into control coordinates.
            /// </summary>
            public void Offset(Point p)
            {
                this.Bounds.Offset(p);
                this.NameBox.Offset(p);
                this.TitleBox.Offset(p);
                this.DescBox.Offset(p);
                this.ImageBox.Offset(p);
                this.Interior.Offset(p);
            }
        }
        private const string CAT_APPEAR = "Appearance Extended";
        private const string CAT_BEHAVE = "Behavior Extended";
        
        /// <summary>
        /// Index of the row under the mouse, or -1 for none. It can point past the end after items
        /// are removed, so read it through HotTrackIndex.
        /// </summary>
        private int _hotTrack = -1;
        private Font _headFont = null;
        private Color _headerColor = SystemColors.WindowText;
        /// <summary>
        /// Pixels of left indent per ICategoryItem.IndentLevel.
        /// </summary>
        private int _indent = 50;
        private LayoutFlags _layout = LayoutFlags.Default;
        private Size _imgSize = new Size(48, 48);
        private Padding _innerMargin = new Padding(3);
        private int _nameWidth = 50;
        private int _titleWidth = 200;
        private int _descSpace = 10;
        private Color _titleColor = Color.DarkBlue;
        private bool _useImgBox = true;
        private bool _showDebugBoxes = false;
        private bool _canSelectHeaders = true;
        private bool _highlightSelectedItem = true;

       


        public DescriptiveListBox()
        {
            // Double buffering cuts flicker, because every row is painted by OnDrawItem.
            this.SetStyle(
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer, true);

            // Variable owner draw makes the ListBox call OnMeasureItem for each item, so a row's
            // height can follow its wrapped description.
            DrawMode = DrawMode.OwnerDrawVariable;
            // The header font is built from the control font at construction time only; changing
            // Font later leaves it unchanged.
            _headFont = new Font(
                this.Font.FontFamily,
                this.Font.Size + 2,
                FontStyle.Bold);
        }

        protected override void  OnResize(EventArgs e)
        {
            // Repaints at once, because CalcLayout sizes rows from the current DisplayRectangle
            // width.
            this.Refresh();
            base.OnResize(e);
        }

        [DefaultValue(DrawMode.OwnerDrawVariable)]
        public override DrawMode DrawMode
        {
            get { return base.DrawMode; }
            set { base.DrawMode = value; }
        }

        [Browsable(false)]
        public object HotTrackItem
        {
            // Returns null when no row is hot.
            get { return (HotTrackIndex == -1) ? null : this.Items[HotTrackIndex]; }
        }

        [Browsable(false)]
        public int HotTrackIndex
        {
            // Hides a stale index: with _hotTrack at 5 and only 3 items, this returns -1.
            get { return (this._hotTrack < Items.Count) ? this._hotTrack : -1; }
            set
            {
                // Acts only on a real change, so the event is not raised on every mouse move
                // within the same row.
                if (value != _hotTrack)
                {
                    int prev = _hotTrack;
                    _hotTrack = value;
                    OnHotTrackChanged(EventArgs.Empty);
                    // Only the two rows whose look depends on hot state are invalidated. Redraw
                    // ignores -1, so entering or leaving the list is handled.
                    if (UnderlineHotTrackTitle | HighlightHotTrackItem)
                    {
                        Redraw(prev);
                        Redraw(_hotTrack);
                    }
                }
            }
        }
        protected virtual void OnHotTrackChanged(EventArgs e)
        {
            if (HotTrackChanged != null)
                HotTrackChanged(this, e);
        }
        /// <summary>
        /// Invalidates just one row's rectangle. Out-of-range indices such as -1 are ignored.
        /// </summary>
        protected void Redraw(int index)
        {
            if (IsValidIndex(index))
                this.Invalidate(this.GetItemRectangle(index));
        }

        /// <summary>
        /// OnDrawItem fills selected rows with this colour only when it is not empty and
        /// HighlightSelectedItem is true. Hot rows also use it when HighlightHotTrackItem is true.
        /// </summary>
        [DefaultValue(typeof(Color), "Empty"),
       Category(CAT_APPEAR),
       Description("If null or empty, the default selection color will be used.")]
        public Color SelectedItemBackColor
        {
            get { return this.selBackColor; }
            set { this.selBackColor = value; }
        }
        private Color selBackColor = Color.Empty;

        /// <summary>
        /// Font for header rows' text. CalcLayout also uses its height to size header rows.
        /// </summary>
        [Description("The amount by which each item is indented per IndentLevel. Applies only to ICategoryItem items."),
         DefaultValue(50),
         Browsable(true),
         Category(CAT_APPEAR)]
        public Font HeaderFont
        {
            get { return _headFont; }
            set { _headFont = value; this.UpdateDisplay(); }
        }

        [Category(CAT_APPEAR)]
        public Color HeaderColor
        {
            get { return _headerColor; }
            set { _headerColor = value; this.UpdateDisplay(); }
        }

        [Description("The amount by which each item is indented per IndentLevel. Applies only to ICategoryItem items."),
         DefaultValue(50), 
         Browsable(true),
         Category(CAT_APPEAR)]
        public int IndentWidth
        {
            get { return _indent; }
            set { _indent = value; this.UpdateDisplay(); }
        }

        /// <summary>
        /// CalcLayout reads DescriptionOnSameLine, ClipDescription and CenterTextVertically.
        /// OnDrawItem reads ClipDescription.
        /// </summary>
        [Category(CAT_APPEAR),
        DefaultValue(LayoutFlags.Default)]
        public LayoutFlags LayoutFlags
        {
            get { return _layout; }
            set { _layout = value; this.UpdateDisplay(); }
        }

        [Category(CAT_APPEAR)]
        public Size ImageSize
        {
            get { return _imgSize; }
            set { _imgSize = value; this.UpdateDisplay(); }
        }

        [Category(CAT_APPEAR)]
        public Padding InnerMargin
        {
            get { return _innerMargin; }
            set { _innerMargin = value; this.UpdateDisplay(); }
        }

        [Category(CAT_APPEAR),
        DefaultValue(50)]
        public int NameWidth
        {
            get { return _nameWidth; }
            set { _nameWidth = value; UpdateDisplay(); }
        }

        [Category(CAT_APPEAR),
        DefaultValue(200)]
        public int TitleWidth
        {
            get { return _titleWidth; }
            set { _titleWidth = value; this.UpdateDisplay(); }
        }

        [Category(CAT_APPEAR),
        DefaultValue(10)]
        public int DescriptionSpace
        {
            get { return _descSpace; }
            set { _descSpace = value; this.UpdateDisplay(); }
        }

        [Category(CAT_APPEAR)]
        public Color TitleColor
        {
            get { return _titleColor; }
            set { _titleColor = value; this.UpdateDisplay(); }
        }

        /// <summary>
        /// When true, every row reserves the image box even without an image, so name and title
        /// columns line up across rows.
        /// </summary>
        [Category(CAT_APPEAR),
         DefaultValue(true)]
        public bool UseImagePlaceHolder
        {
            get { return _useImgBox; }
            set { _useImgBox = value; this.UpdateDisplay(); }
        }

        /// <summary>
        /// When true, OnDrawItem outlines each layout rectangle in its own colour.
        /// </summary>
        [DefaultValue(false),
        Category(CAT_APPEAR)]
        public bool ShowLayoutBoxes
        {
            get { return _showDebugBoxes; }
            set { _showDebugBoxes = value; this.UpdateDisplay(); }
        }

        /// <summary>
        /// When false, header rows are left out of hot-tracking and link clicks through
        /// CanSelectItem.
        /// </summary>
        [Category(CAT_BEHAVE),
         DefaultValue(true)]
        public bool CanSelectHeaders
        {
            get { return _canSelectHeaders; }
            set { _canSelectHeaders = value; this.UpdateDisplay(); }
        }

        /// <summary>
        /// Controls whether selected rows get SelectedItemBackColor and the selection fore colour.
        /// </summary>
        [Category(CAT_BEHAVE),
         DefaultValue(true)]
        public bool HighlightSelectedItem
        {
            get { return _highlightSelectedItem; }
            set { _highlightSelectedItem = value; this.UpdateDisplay(); }
        }

        [DefaultValue(false),
        Category(CAT_BEHAVE),
        Description("If true, the font of the hot-track Title item will be shown underlined.")]
        public bool UnderlineHotTrackTitle
        {
            // Unlike most setters here, this one does not repaint; the change shows on the next
            // redraw of the hot row.
            get { return this.bUnderlineHotTrackTitle; }
            set { this.bUnderlineHotTrackTitle = value; }
        }
        private bool bUnderlineHotTrackTitle = false;

        [DefaultValue(false),
        Category(CAT_BEHAVE),
        Description("If true, the background of the hot-track item will be shown the same as a selected item.")]
        public bool HighlightHotTrackItem
        {
            get { return this.bHighlightHot; }
            set { this.bHighlightHot = value; }
        }
        private bool bHighlightHot = false;


        [Category("Action")]
        public event ItemEventHandler ItemLinkClick;

        [Category("Action")]
        public event EventHandler HotTrackChanged;

        /// <summary>
        /// Hot-tracks only rows that CanSelectItem accepts, and shows a hand cursor while over an
        /// enabled item's title.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            int index = this.IndexFromPoint(e.Location);
            if (CanSelectItem(index))
            {
                this.HotTrackIndex = index;
                if (this.LinkHitTest(index, e.Location))
                {
                    this.Cursor = Cursors.Hand;
                }
                else
                    this.Cursor = Cursors.Default;
            }
            else
            {
                this.Cursor = Cursors.Default;
                this.HotTrackIndex = -1;
            }

            base.OnMouseMove(e);
        }

        /// <summary>
        /// The index is range-checked first, so IsHeaderItem never sees an invalid index here.
        /// </summary>
        public bool CanSelectItem(int index)
        {
            return this.IsValidIndex(index) &&
                    ((this._canSelectHeaders) || !(this.IsHeaderItem(index)));
        }

        /// <summary>
        /// Expects a valid index. Items that do not implement ICategoryItem are never headers.
        /// </summary>
        public bool IsHeaderItem(int index)
        {
            ICategoryItem i = this.Items[index] as ICategoryItem;
            return (i != null) && i.IsHeader;
        }

        /// <summary>
        /// The link event fires before base.OnMouseDown, so handlers run before the ListBox handles
        /// the press.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            int idx = this.IndexFromPoint(e.Location);
            if (this.CanSelectItem(idx))
                if (this.LinkHitTest(idx, e.Location))
                    this.OnLinkClicked(new ItemEventArgs(idx, this.Items[idx]));
            base.OnMouseDown(e);
        }

        protected virtual void OnLinkClicked(ItemEventArgs e)
        {
            if (ItemLinkClick != null)
                ItemLinkClick(this, e);
        }

        /// <summary>
        /// Caches the title rectangle for the last tested row and that row's on-screen position.
        /// Mouse moves within one row then skip CreateGraphics and a full layout.
        /// </summary>
        private int _htIndex = -1;
        private Rectangle _htRect;
        private Point _htPt;

        /// <summary>
        /// Disabled items and items that are not IDescriptiveItem never report a hit. The cache is
        /// rebuilt when the index changes or the row moves, for example after scrolling.
        /// </summary>
        protected virtual bool LinkHitTest(int index, Point pt)
        {
            IDescriptiveItem vi = this.Items[index] as IDescriptiveItem;
            if (vi == null || !vi.Enabled)
                return false;

            Rectangle r = this.GetItemRectangle(index);
            if (_htIndex != index || _htPt != r.Location)
            {
                _htPt = r.Location;
                _htIndex = index;
                LayoutInfo li;
                using (Graphics g = this.CreateGraphics())
                    li = CalcLayout(index, g, this.Font);

                // The layout is in row coordinates; offsetting it by the row's location makes it
                // comparable with the mouse point.
                li.Offset(_htPt);
                _htRect = li.TitleBox;
            }
            return _htRect.Contains(pt);
        }

        private SolidBrush _bcBrush = null;
        /// <summary>
        /// Created on first use and then reused to paint row backgrounds.
        /// </summary>
        private SolidBrush BackColorBrush
        {
            get
            {
                if (_bcBrush == null)
                    _bcBrush = new SolidBrush(this.BackColor);
                return _bcBrush;
            }
        }

        /// <summary>
        /// Repaints the previously selected row so its highlight is cleared, then records the new
        /// index for the next change.
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (this._prevSel != -1)
                Redraw(_prevSel);
            this._prevSel = this.SelectedIndex;
            base.OnSelectedIndexChanged(e);
        }
        private int _prevSel = -1;

        /// <summary>
        /// Falls back to base drawing for rows CalcLayout rejects or items that are not
        /// IDescriptiveItem. Otherwise it paints background, image, name, title and description in
        /// that order.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            int idx = e.Index;

            LayoutInfo li = this.CalcLayout(e.Index, e.Graphics, this.Font);
            if (!li.IsValid || !(this.Items[idx] is IDescriptiveItem))
            {
                base.OnDrawItem(e);
                return;
            }

            IDescriptiveItem ii = this.Items[idx] as IDescriptiveItem;
            ICategoryItem ci = this.Items[idx] as ICategoryItem;

            bool isHeaderItem = false;
            if (ci != null)
            {
                isHeaderItem = ci.IsHeader;
            }
            bool isSel = this.SelectedIndex == idx;
            // ii is not null here, because items that are not IDescriptiveItem were passed to the
            // base class above.
            bool isHot = ((_hotTrack == idx) && ii.Enabled);
            // For example, a selected row with HighlightSelectedItem true but an empty
            // SelectedItemBackColor gets no fill, unless it is hot and HighlightHotTrackItem is
            // on.
            bool doSel = (isHot && this.HighlightHotTrackItem) ||
                            (this._highlightSelectedItem && isSel && !this.SelectedItemBackColor.IsEmpty);

            Rectangle intBounds = e.Bounds;
            // Shrinks the fill by one pixel at the top and bottom, leaving a two-pixel gap between
            // adjacent rows.
            intBounds.Inflate(0, -1);

            // Header rows always get the plain background, even when selected or hot.
            if (isHeaderItem)
                g.FillRectangle(this.BackColorBrush, intBounds);
            else if (doSel)
            {
                using (Brush br = new SolidBrush(SelectedItemBackColor))
                {
                    g.FillRectangle(br, intBounds);
                }
                e.DrawFocusRectangle();
            }
            else
            {
                g.FillRectangle(this.BackColorBrush, intBounds);
            }

            Font baseFont = (isHeaderItem) ? this.HeaderFont : e.Font;

            Font titleFont;
            if (this.UnderlineHotTrackTitle && isHot)
                titleFont = new Font(baseFont, baseFont.Style | FontStyle.Underline);
            else
                titleFont = baseFont;

            Font strongFont = new Font(baseFont, baseFont.Style | FontStyle.Bold);

            // DrawItemEventArgs.ForeColor switches to the highlight text colour for selected rows,
            // so that colour is used only while selection highlighting is on.
            Color c = _highlightSelectedItem ? e.ForeColor : this.ForeColor;
            c = isHeaderItem ? this.HeaderColor : c;

            Color titl = isHeaderItem ? HeaderColor : _titleColor;

            // tBrush draws name and description and eBrush draws the title; disabled items use the
            // system gray text for all three.
            Brush tBrush = new SolidBrush(ii.Enabled ? c : SystemColors.GrayText);
            Brush eBrush = new SolidBrush(ii.Enabled ? titl : SystemColors.GrayText);

            // The CalcLayout rectangles are relative to the row, so they are moved to the row's
            // position on the control.
            li.Offset(e.Bounds.Location);

            if ((ii.Image != null) && li.UseImage)
            {
                g.DrawImage(ii.Image, li.ImageBox);
            }

            g.DrawString(ii.Name, strongFont, tBrush, li.NameBox);
            g.DrawString(ii.Title, titleFont, eBrush, li.TitleBox);

            // Cloned so that changing trimming and flags does not alter the shared
            // GenericTypographic instance.
            StringFormat f = (StringFormat)StringFormat.GenericTypographic.Clone();
            // This keeps the description to one line with an ellipsis, matching the one-line
            // height CalcLayout gives it under ClipDescription.
            if ((this.LayoutFlags & LayoutFlags.ClipDescription) != 0)
            {
                f.Trimming = StringTrimming.EllipsisCharacter;
                f.FormatFlags = StringFormatFlags.NoWrap;
            }

            g.DrawString(ii.Description, baseFont, tBrush, li.DescBox, f);

            tBrush.Dispose();
            eBrush.Dispose();

            if (_showDebugBoxes)
                using (Pen pn = new Pen(Color.Red))
                {
                    pn.Alignment = PenAlignment.Inset;
                    g.DrawRectangle(pn, li.Bounds);
                    pn.Color = Color.Lime;
                    g.DrawRectangle(pn, li.ImageBox);
                    pn.Color = Color.Navy;
                    g.DrawRectangle(pn, li.NameBox);
                    pn.Color = Color.Purple;
                    g.DrawRectangle(pn, li.TitleBox);
                    pn.Color = Color.Orange;
                    g.DrawRectangle(pn, li.DescBox);
                    pn.Color = Color.Magenta;
                    g.DrawRectangle(pn, li.Interior);
                }
        }

        /// <summary>
        /// A valid layout sets the full row height, margins included, and the full display width;
        /// other items get the base measurement.
        /// </summary>
        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            LayoutInfo li = this.CalcLayout(e.Index, e.Graphics, this.Font);
            if (li.IsValid)
            {
                e.ItemHeight = li.Bounds.Height;
                e.ItemWidth = li.Bounds.Width;
            }
            else base.OnMeasureItem(e);
        }

        private bool IsValidIndex(int index)
        {
            return (index > -1) && (index < this.Items.Count);
        }


        /// <summary>
        /// Example, with display width 300, IndentLevel 1 and the defaults: indent is 50 and
        /// Interior is 244 wide starting at x 50. The image takes x 50 to 98, name starts at 101,
        /// title at 151, and the description below them starts at 101.
        /// </summary>
        private LayoutInfo CalcLayout(int index, Graphics g, Font defaultFont)
        {
            LayoutInfo li = new LayoutInfo();
            // An out-of-range index or an unsupported item returns the default layout with IsValid
            // false.
            if (!IsValidIndex(index))
                return li;

            IDescriptiveItem descItem = this.Items[index] as IDescriptiveItem;
            ICategoryItem catItem = this.Items[index] as ICategoryItem;

            if ((descItem == null) && (catItem == null))
                return li;

            int indent = 0;
            bool isHeaderItem = false;
            if (catItem != null)
            {
                indent = _indent * catItem.IndentLevel;
                isHeaderItem = catItem.IsHeader;
            }

            Size rect = this.DisplayRectangle.Size;
            li.Interior.Width = rect.Width - indent - _innerMargin.Horizontal;
            li.Interior.Offset(indent, 0);

            Font baseFont = (isHeaderItem) ? this.HeaderFont : defaultFont;

            // Header rows get twice the normal title width.
            int titleWidth = (isHeaderItem) ? _titleWidth * 2 : _titleWidth;

            // An item that is only an ICategoryItem has no image.
            if (_useImgBox || (descItem != null && descItem.Image != null))
            {
                // The image sits at the indent, and the text columns then start after the left
                // margin plus the image width.
                li.ImageBox = new Rectangle(new Point(indent, 0), _imgSize);
                li.UseImage = true;

                indent += _innerMargin.Left + _imgSize.Width;
            }

            // Name and title are one line of the base font high, plus one pixel.
            li.NameBox = new Rectangle(indent, 0, _nameWidth, baseFont.Height + 1);
            li.TitleBox = new Rectangle(indent + _nameWidth, 0, titleWidth, baseFont.Height + 1);


            bool descOnSameLine = (this._layout & LayoutFlags.DescriptionOnSameLine) != 0;
            if (descOnSameLine)
            {
                li.DescBox.Location = new Point(indent + _nameWidth + titleWidth, 0);
            }
            else
                li.DescBox.Location = new Point(indent, baseFont.Height + _descSpace + 1);

            // This makes the description reach the interior's right edge: 50 + 244 - 101 = 193 in
            // the example.
            li.DescBox.Width = li.Interior.Width - li.DescBox.Left + li.Interior.Left;
            SizeF s = new SizeF(li.DescBox.Width, float.PositiveInfinity);
            // Without clipping, the description is measured with wrapping at that width to get its
            // real height; with clipping, it gets one line.
            if ((this._layout & LayoutFlags.ClipDescription) == 0)
            {
                s = g.MeasureString((descItem != null) ? descItem.Description : string.Empty, baseFont, s, StringFormat.GenericDefault);
                li.DescBox.Height = 1 + (int)Math.Ceiling(s.Height);
            }
            else
                li.DescBox.Height = 1 + baseFont.Height;

            // The interior is as tall as its tallest part. Example: font height 13 with a 30-pixel
            // description gives a top of 24 and height of 31, so 55, which beats the image's 48.
            // Bounds then becomes 55 + 6 = 61.
            li.Interior.Height = Math.Max(
                                            li.DescBox.Top + li.DescBox.Height,
                                            Math.Max(
                                                li.ImageBox.Height,
                                                baseFont.Height + 1)
                                          );

            li.Bounds.Size = new Size(
                rect.Width,
                li.Interior.Height + this._innerMargin.Vertical);

            // Centring applies only when all text sits on one line. Example: interior 48 and name
            // box 14 gives an offset of 17.
            if (descOnSameLine && ((this._layout & LayoutFlags.CenterTextVertically) != 0))
            {
                int diff;
                diff = (li.Interior.Height - li.NameBox.Height) / 2;

                li.NameBox.Offset(0, diff);
                li.TitleBox.Offset(0, diff);

                diff = (li.Interior.Height - li.DescBox.Height) / 2;
                li.DescBox.Offset(0, diff);
            }

            // Shifts everything by the inner margin, then puts Bounds back at the origin, since it
            // is the whole row margins included.
            li.Offset(new Point(_innerMargin.Left, _innerMargin.Top));
            li.Bounds.Location = Point.Empty;
            li.IsValid = true;
            return li;
        }

        /// <summary>
        /// Only repaints; row heights already measured by the ListBox are not recomputed here.
        /// </summary>
        private void UpdateDisplay()
        {
            this.Invalidate();
        }
    }
}
