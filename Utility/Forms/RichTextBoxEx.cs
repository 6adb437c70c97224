/*
 * Extends the Windows rich edit control so that a derived class can reformat its text on each
 * change while the user's scroll position, selection and read-only flag survive the pass. Text
 * edits, and whole-text replacement through Text or Rtf, call PrepareTextFormatting, which raises
 * TextFormatting inside a counted formatting block and, by default, between SuspendState and
 * ResumeState. While the block counter is non-zero, the TextChanged, SelectionChanged and
 * ReadOnlyChanged notifications are swallowed, so formatting code cannot trigger itself again. The
 * remaining members wrap rich edit messages for scroll position, redraw, paragraph alignment and
 * character formatting of the selection.
 */
using System;
using System.Collections.Generic;

using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;

namespace Utility.Forms
{
    [DesignerCategory("code")]
    public abstract class RichTextBoxEx : RichTextBox
    {
        #region API Calling
        /// <summary>
        /// The overloads differ only in how wParam and lParam are marshaled, so each call site can
        /// pass a pointer, an integer or a Point by reference.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, WindowsMessages msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, WindowsMessages msg, int wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, WindowsMessages msg, int wParam, int lParam);

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, WindowsMessages msg, int wParam, ref Point lpPoint);

        /// <summary>
        /// This overload takes a message as a plain int and marshals PARAFORMAT by reference, so
        /// the control fills the caller's struct in place for EM_GETPARAFORMAT.
        /// </summary>
        [DllImport("user32", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern int SendMessage(HandleRef hWnd, int msg, int wParam, ref PARAFORMAT lp);

        public enum WindowsMessages
        {
            WM_SETREDRAW = 0x0b,
            WM_USER = 0x0400,

            EM_GETSCROLLPOS = WM_USER + 221,
            EM_SETSCROLLPOS = WM_USER + 222,

            EM_GETEVENTMASK = (WM_USER + 59),
            EM_SETEVENTMASK = (WM_USER + 69),

            EM_GETCHARFORMAT = (WM_USER + 58),
            EM_SETCHARFORMAT = (WM_USER + 68),

            EM_GETPARAFORMAT = (WM_USER + 61),
            EM_SETPARAFORMAT = (WM_USER + 71),

            EM_SETTYPOGRAPHYOPTIONS = WM_USER + 202
        }
        #endregion

        #region Event Hooking

        const int TO_ADVANCEDTYPOGRAPHY = 1;

        /// <summary>
        /// Typography options belong to the native window, so they are sent each time a handle is
        /// created, after the base class has set the handle up.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            SendMessage(Handle, WindowsMessages.EM_SETTYPOGRAPHYOPTIONS, TO_ADVANCEDTYPOGRAPHY, TO_ADVANCEDTYPOGRAPHY);
        }
        #endregion
        #region OnTextFormatting overridable event

        /// <summary>
        /// The backing delegate is kept private so that only OnTextFormatting can raise it;
        /// subclasses override OnTextFormatting to format text without subscribing.
        /// </summary>
        event EventHandler<TextFormattingEventArgs> textFormatting;
        protected virtual void OnTextFormatting(TextFormattingEventArgs e)
        {
            if (textFormatting != null)
                textFormatting(this, e);
        }
        public event EventHandler<TextFormattingEventArgs> TextFormatting
        {
            add { textFormatting = (EventHandler<TextFormattingEventArgs>)Delegate.Combine(textFormatting, value); }
            remove { textFormatting = (EventHandler<TextFormattingEventArgs>)Delegate.Remove(textFormatting, value); }
        }
        #endregion

        #region AutoSuspendStateWhenFormatting property
        bool autoSuspendStateWhenFormatting;

        /// <summary>
        /// Formatting passes save and restore state by default; the DefaultValue(true) attribute
        /// matches this value, so the designer does not serialize it.
        /// </summary>
        public RichTextBoxEx()
        {
            AutoSuspendStateWhenFormatting = true;
        }

        [DefaultValue(true)]
        public bool AutoSuspendStateWhenFormatting
        {
            get => autoSuspendStateWhenFormatting;
            set => autoSuspendStateWhenFormatting = value;
        }
        #endregion
        #region State suspending

        /// <summary>
        /// Captures scroll position, selection and ReadOnly as one tuple, then clears ReadOnly so
        /// that formatting code can change a read-only control. Layout and redraw are suspended
        /// until ResumeState is called with the returned object, and the calls must be paired.
        /// </summary>
        public object SuspendState()
        {
            Tuple<Point, int, int, bool> state = Tuple.Create(ScrollPos, SelectionStart, SelectionLength,
                ReadOnly);
            ReadOnly = false;
            SuspendLayout();
            SuspendTextRedraw();
            return state;
        }
        /// <summary>
        /// Restores scroll and selection before redraw is turned back on, so the user sees one
        /// repaint at the old position rather than a jump. Any object other than the tuple from
        /// SuspendState, null included, raises ArgumentException.
        /// </summary>
        public void ResumeState(object state)
        {
            var s = state as Tuple<Point, int, int, bool>;
            if (s == null)
                throw new ArgumentException("The state parameter is null or invalid. Pass in the value obtained from SuspendState.", "state");
            ScrollPos = s.Item1;
            Select(s.Item2, s.Item3);
            ReadOnly = s.Item4;
            ResumeTextRedraw();
            ResumeLayout();
        }
        #endregion
        #region PrepareTextFormatting 

        /// <summary>
        /// Nesting depth of formatting blocks; zero means no formatting is in progress, and each
        /// Enter must be matched by one Exit.
        /// </summary>
        int _suspendFormatting = 0;
        /// <summary>
        /// Ratio of the position last sent with EM_SETSCROLLPOS to the position asked for, used as
        /// the first guess on the next scroll.
        /// </summary>
        double _scrollFactorY = 1.0; //used for smooth scrolling over long distances

        protected bool InTextFormatting
        {
            get { return _suspendFormatting != 0; }
        }
        protected void EnterFormattingBlock()
        {
            ++_suspendFormatting;
        }
        protected void ExitFormattingBlock()
        {
            --_suspendFormatting;
            Debug.Assert(_suspendFormatting >= 0);
        }
        /// <summary>
        /// Guards against re-entry, so a formatting handler that edits text does not start a second
        /// pass. The block is entered before the state is suspended, so the ReadOnly and selection
        /// changes made by SuspendState and ResumeState raise no events. The finally clause
        /// releases the block even if the handler throws.
        /// </summary>
        void PrepareTextFormatting(bool fullRefresh)
        {
            if (InTextFormatting)
                return;
            try
            {
                TextFormattingEventArgs e = new TextFormattingEventArgs()
                {
                    FullRefresh = fullRefresh
                };
                EnterFormattingBlock();
                object state = null;
                if (AutoSuspendStateWhenFormatting)
                    state = SuspendState();
                OnTextFormatting(e);
                if (state != null)
                    ResumeState(state);
            }
            finally
            {
                ExitFormattingBlock();
            }
        }
        #endregion
        #region Text and Rtf properties
        /// <summary>
        /// A user edit gets a partial pass (FullRefresh false) before TextChanged is raised, so
        /// listeners see the formatted text; changes made during formatting raise no TextChanged at
        /// all.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            if (InTextFormatting)
                return;
            PrepareTextFormatting(false);
            base.OnTextChanged(e);
        }
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // The block suppresses OnTextChanged during the assignment, so the text is
                // formatted once, as a full refresh, instead of once as an edit and again as a
                // replacement.
                EnterFormattingBlock(); //avoid changing state twice
                base.Text = value;
                ExitFormattingBlock();
                PrepareTextFormatting(true); //suspend state only once
            }
        }
        public string Rtf
        {
            get
            {
                return base.Rtf;
            }
            set
            {
                EnterFormattingBlock(); //avoid changing state twice
                base.Rtf = value;
                ExitFormattingBlock();
                PrepareTextFormatting(true); //suspend state only once
            }
        }
        /// <summary>
        /// Prefixes each backslash and brace with a backslash so the text can sit inside RTF as
        /// literal characters; for example, "a{b}" becomes "a\{b\}". The capacity of twice the
        /// length covers the case where every character is escaped.
        /// </summary>
        public static string EscapeRtf(string text)
        {
            char[] chars = text.ToCharArray();
            StringBuilder escaped = new StringBuilder(2 * text.Length);
            foreach (char ch in chars)
            {
                if (ch == '\\' | ch == '{' | ch == '}')
                    escaped.Append('\\');
                escaped.Append(ch);
            }
            return escaped.ToString();
        }
        /// <summary>
        /// Strips RTF control words and every nested group, keeping only the characters at group
        /// depth zero. For example, "{\rtf1 Hello}" gives "Hello": the opening brace sets depth to
        /// 0, the backslash starts a control word whose letters are dropped, and the space ends the
        /// word. Each "\par" followed by CRLF is first turned into a vertical tab so that it
        /// survives the removal of raw line breaks and comes out as "\r\n".
        /// </summary>
        public static string RemoveRtfMarkup(string rtf)
        {
            char[] chars = rtf.Replace(@"\par" + "\r\n", "\v").ToCharArray();
            StringBuilder cleantext = new StringBuilder(chars.Length);
            // Depth starts at -1 so the outer brace of the document brings it to 0; text inside
            // any inner group, such as a font table, has depth 1 or more and is dropped.
            int depth = -1;
            // True while the letters of a control word at depth zero are being skipped; the space
            // that ends the word is consumed with it.
            bool firstWord = false;
            char last = '\0';

            for (int i = 0; i < chars.Length; i++)
            {
                char ch = chars[i];

                switch (ch)
                {
                    case '{':
                        firstWord = false;
                        if (last == '\\')
                            cleantext.Append(ch);
                        else depth++;
                        break;
                    case '\\':
                        // A backslash right after a backslash is an escaped literal and ends any
                        // control word in progress.
                        if (last == '\\') //escaped backslash
                        {
                            cleantext.Append(ch);
                            firstWord = false;
                        }
                        else
                            firstWord = (depth == 0);
                        break;

                    case '}':
                        // An inner group closes by lowering the depth; at depth zero, only a brace
                        // escaped by a preceding backslash is kept as text.
                        if (depth > 0) depth--;
                        else if (last == '\\') //escaped brace
                        {
                            cleantext.Append(ch);
                            firstWord = false;
                        }
                        break;
                    // Raw line breaks are formatting in RTF and carry no text, so they are
                    // dropped.
                    case '\n':
                    case '\r':
                        break;
                    case '\v':
                        cleantext.Append("\r\n");
                        break;
                    case ' ':
                        if (firstWord)
                            firstWord = false;
                        else if (depth == 0)
                            cleantext.Append(ch);
                        break;

                    default:
                        if (depth == 0 & !firstWord)
                            cleantext.Append(ch);
                        break;
                }

                last = ch;
            }
            return cleantext.ToString();
        }

        public void Redo()
        {
            // The block suppresses OnTextChanged, so undoing or redoing restores the earlier text
            // and formatting without a new formatting pass or a TextChanged event.
            EnterFormattingBlock();
            base.Redo();
            ExitFormattingBlock();
        }

        public void Undo()
        {
            EnterFormattingBlock();
            base.Undo();
            ExitFormattingBlock();
        }
        /// <summary>
        /// ReadOnly is toggled by SuspendState and ResumeState during formatting, so those changes
        /// are kept from listeners.
        /// </summary>
        protected override void OnReadOnlyChanged(EventArgs e)
        {
            if (!InTextFormatting)
                base.OnReadOnlyChanged(e);
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            if (!InTextFormatting)
                base.OnSelectionChanged(e);
        }
        #endregion
        #region ParagraphAlignment property

        /// <summary>
        /// Managed copy of the Win32 paragraph format structure; cbSize must be set from
        /// Marshal.SizeOf before sending so that the control knows the size of the struct it
        /// receives.
        /// </summary>
        protected struct PARAFORMAT
        {
            public int cbSize;
            public uint dwMask;
            public short wNumbering;
            public short wReserved;
            public int dxStartIndent;
            public int dxRightIndent;
            public int dxOffset;
            public short wAlignment;
            public short cTabCount;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public int[] rgxTabs;

            public int dySpaceBefore;
            public int dySpaceAfter;
            public int dyLineSpacing;
            public short sStyle;
            public byte bLineSpacingRule;
            public byte bOutlineLevel;
            public short wShadingWeight;
            public short wShadingStyle;
            public short wNumberingStart;
            public short wNumberingStyle;
            public short wNumberingTab;
            public short wBorderSpace;
            public short wBorderWidth;
            public short wBorders;
        }
        public enum ParagraphAlign : int
        {
            Left = 1,
            Right = 2,
            Center = 3,
            Justify = 4
        }
        /// <summary>
        /// Bit in PARAFORMAT.dwMask stating that wAlignment is valid.
        /// </summary>
        const int PFM_ALIGNMENT = 0x00000008;

        public ParagraphAlign ParagraphAlignment
        {
            get
            {
                PARAFORMAT fmt = new PARAFORMAT();
                fmt.cbSize = Marshal.SizeOf(fmt);

                SendMessage(new HandleRef(this, Handle), (int)WindowsMessages.EM_GETPARAFORMAT, 1, ref fmt);

                // If the alignment bit is not set in the returned mask, wAlignment is not treated
                // as valid, and Left is reported.
                if ((fmt.dwMask & PFM_ALIGNMENT) == 0)
                    return ParagraphAlign.Left; //the default
                return (ParagraphAlign)fmt.wAlignment;
            }
            set
            {
                PARAFORMAT fmt = new PARAFORMAT();
                fmt.cbSize = Marshal.SizeOf(fmt);
                // Only the alignment bit is set in the mask, so the control changes alignment and
                // leaves indents, tabs and spacing as they are.
                fmt.dwMask = PFM_ALIGNMENT;
                fmt.wAlignment = (short)value;

                SendMessage(new HandleRef(this, Handle), (int)WindowsMessages.EM_SETPARAFORMAT, 1, ref fmt);
            }
        }
        #endregion
        #region ScrollPos property
        [Browsable(false)]
        public Point ScrollPos
        {
            get
            {
                Point point = new Point();
                // The control writes the scroll offset, in pixels of the document, into the Point
                // passed by reference.
                SendMessage(Handle, WindowsMessages.EM_GETSCROLLPOS, 0, ref point);
                return point;
            }
            set
            {
                // Negative coordinates are clamped to zero.
                Point requested = value;
                //Make sure they is a least something visibile in the control
                if (requested.Y < 0) requested.Y = 0;
                if (requested.X < 0) requested.X = 0;

                //Calculate the y-departure
                Point current = value;
                // The first attempt scales the target by the factor learned on the previous call;
                // at the start the factor is 1.0, so a request for Y 1000 is sent as 1000.
                current.Y = (int)(requested.Y * _scrollFactorY);

                //Work around the problem that EM_SETSCROLLPOS seems not to
                //be able to scroll over very long distances
                Point actual = value;
                SendMessage(Handle, WindowsMessages.EM_SETSCROLLPOS, 0, ref current);
                SendMessage(Handle, WindowsMessages.EM_GETSCROLLPOS, 0, ref actual);
                int loopCount = 0;
                int maxLoops = 100;

                // Moves the sent position halfway toward the target, plus one, and reads the
                // result back. For example, requesting 1000 and reaching 900 adds 100/2+1 = 51 and
                // sends 1051. The loop stops on an exact match or after 100 tries.
                while (actual.Y != requested.Y)
                {
                    if (actual.Y > requested.Y)
                        current.Y -= ((actual.Y - requested.Y) / 2 - 1);
                    else if (actual.Y < requested.Y)
                        current.Y += ((requested.Y - actual.Y) / 2 + 1);

                    SendMessage(Handle, WindowsMessages.EM_SETSCROLLPOS, 0, ref current);
                    SendMessage(Handle, WindowsMessages.EM_GETSCROLLPOS, 0, ref actual);

                    loopCount++;
                    if (loopCount >= maxLoops || actual.Y == requested.Y)
                    {
                        //prepare scaling for the next time
                        _scrollFactorY = (double)current.Y / (double)requested.Y;
                        break;
                    }
                }
            }
        }
        #endregion
        #region SuspendTextRedraw and ResumeTextRedraw methods

        /// <summary>
        /// Nesting count of SuspendTextRedraw calls; only the outermost pair touches the window.
        /// </summary>
        int _suspendDraw = 0;
        /// <summary>
        /// Event mask read when redraw was first suspended, restored by the matching outermost
        /// ResumeTextRedraw.
        /// </summary>
        IntPtr _eventMask = new IntPtr(0);

        /// <summary>
        /// This stops any update to the control itself and its children. Turn to false during formatting
        /// operations in the text itself, and then back to true.
        /// Also stops the control from modifying the state of any events (such as OnTextChanged) and from
        /// sending such events, with the exception of the scrolling event.
        /// </summary>
        public void SuspendTextRedraw()
        {
            // Only the first of nested calls turns redraw off and saves the event mask, so inner
            // calls cannot overwrite it with a value read while suspended.
            if (_suspendDraw == 0)
            {
                SendMessage(Handle, WindowsMessages.WM_SETREDRAW, 0, IntPtr.Zero);
                _eventMask = SendMessage(Handle, WindowsMessages.EM_GETEVENTMASK, 0, 0);
            }
            ++_suspendDraw;
        }
        /// <summary>
        /// This resumes updates to the control itself and its children. Also resumes modification of
        /// any events and sending of any events. To be called at the end of formatting the text.
        /// </summary>
        public void ResumeTextRedraw()
        {
            // At the outermost level the event mask is restored before redraw is turned on, and
            // Refresh repaints what changed while drawing was off. A call with the count already
            // at zero does nothing.
            if (_suspendDraw == 1)
            {
                _suspendDraw = 0;
                SendMessage(Handle, WindowsMessages.EM_SETEVENTMASK, 0, _eventMask);
                SendMessage(Handle, WindowsMessages.WM_SETREDRAW, 1, 0);
                Refresh();
            }
            else if (_suspendDraw > 0)
                --_suspendDraw;
        }

        #endregion
        #region CHARFORMAT2
        /// <summary>
        /// Managed layout of the Win32 CHARFORMAT2 structure, packed to four bytes, with a
        /// 32-character face name buffer; cbSize is filled in by SendCharFormatMessage.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Auto)]
        protected struct CHARFORMAT2
        {
            public UInt32 cbSize;
            public UInt32 dwMask;
            public UInt32 dwEffects;
            public Int32 yHeight;
            public Int32 yOffset;
            public Int32 crTextColor;
            public byte bCharSet;
            public byte bPitchAndFamily;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szFaceName;
            public Int16 wWeight;
            public Int16 sSpacing;
            public Int32 crBackColor;
            public Int32 lcid;
            public UInt32 dwReserved;
            public Int16 sStyle;
            public Int16 wKerning;
            public byte bUnderlineType;
            public byte bAnimation;
            public byte bRevAuthor;
            public byte bReserved1;
        }
        #endregion
        #region Char format flags
        /// <summary>
        /// Bits for CHARFORMAT2.dwMask, which state which fields of the struct are meant when
        /// setting, and which attributes are uniform across the selection when getting.
        /// </summary>
        protected enum FormatMask : uint
        {
            SmallCaps = 0x00000040,
            AllCaps = 0x00000080,
            Hidden = 0x00000100,
            Outline = 0x00000200,
            Shadow = 0x00000400,
            Emboss = 0x00000800,
            Imprint = 0x00001000,
            Disabled = 0x00002000,
            Revised = 0x00004000,
            BackColor = 0x04000000,
            Lcid = 0x02000000,
            UnderlineType = 0x00800000,
            Weight = 0x00400000,
            Spacing = 0x00200000,
            Kerning = 0x00100000,
            Style = 0x00080000,
            Animation = 0x00040000,
            RevAuthor = 0x00008000,
            Bold = 0x00000001,
            Italic = 0x00000002,
            Underline = 0x00000004,
            StrikeOut = 0x00000008,
            Protected = 0x00000010,
            Link = 0x00000020,
            Size = 0x80000000,
            Color = 0x40000000,
            Face = 0x20000000,
            Offset = 0x10000000,
            Charset = 0x08000000,

            Subscript = 0x00030000,
            Superscript = 0x00030000,

            AllStandardEffects = Bold | Italic | Underline | StrikeOut | Protected | Link | Color,
            AllExtendedEffects = SmallCaps | AllCaps | Hidden | Outline | Shadow | Emboss | Imprint | Disabled | Revised | Subscript | Superscript | BackColor,

            AllStandardFormatting = Size | Color | Face | Offset | Charset | AllStandardEffects,
            AllExtendedFormatting = 0x070000C0,
            AllEffects = AllStandardEffects | AllExtendedEffects,
            AllFormatting = 0xFEFFFFFF
        }
        protected enum CharFormatUnderlineFlags : byte
        {
            UnderlineNone = 0x00,
            Underline = 0x01,
            UnderlineWord = 0x02,
            UnderlineDouble = 0x03,
            UnderlineDotted = 0x04,
            UnderlineDash = 0x05,
            UnderlineDashDot = 0x06,
            UnderlineDashDotDot = 0x07,
            UnderlineWave = 0x08,
            UnderlineThick = 0x09,
            UnderlineHairline = 0x0A
        }
        /// <summary>
        /// Bits for CHARFORMAT2.dwEffects, read only where the matching FormatMask bit is set; the
        /// auto color values share their bits with the Color and BackColor mask bits.
        /// </summary>
        protected enum FormatEffect : uint
        {
            Bold = FormatMask.Bold,
            Italic = FormatMask.Italic,
            Underline = FormatMask.Underline,
            Strikeout = FormatMask.StrikeOut,
            Protected = FormatMask.Protected,
            Link = FormatMask.Link,
            AutoColor = 0x40000000, // FormatMask.Color
            // subscript/superscript are mutually exclusive
            Subscript = 0x00010000,
            Superscript = 0x00020000,
            AutoBackColor = 0x04000000, // FormatMask.BackColor
        }
        /// <summary>
        /// Values for wParam of EM_SETCHARFORMAT and EM_GETCHARFORMAT, choosing what range the
        /// format applies to.
        /// </summary>
        protected enum FormatTarget
        {
            Selection = 0x0001,
            Word = 0x0002,
            All = 0x0004
        }
        #endregion
        #region SelectionLinkState property
        [Browsable(false)]
        public Tristate SelectionLinkState
        {
            get
            {
                // Reports Mixed when the selection is partly linked, because the control then
                // clears the Link bit in the returned mask.
                return GetSelectionStyle(FormatMask.Link, FormatEffect.Link);
            }
            set
            {
                if (value == Tristate.Mixed)
                    throw new ArgumentException("SelectionLinkState cannot be set to Mixed. Use True or False");
                // With the Link mask bit set, a zero effect removes the link and the Link effect
                // adds it; Mixed has been rejected above, so ToBool's default for Mixed is not
                // used here.
                SetSelectionStyle(FormatMask.Link, value.ToBool() ? FormatEffect.Link : 0);
            }
        }
        #endregion
        #region Selection formatting
        public void SelectionClearFormatting()
        {
            // Clears everything but link state and locale, so hyperlinks and the language of the
            // text survive.
            SelectionClearFormatting(FormatMask.AllFormatting & ~(FormatMask.Link | FormatMask.Lcid));
        }
        /// <summary>
        /// Resets the selected text to the control's own Font, with automatic colors, normal weight
        /// and no underline; only the fields named in mask are applied by the control.
        /// </summary>
        protected void SelectionClearFormatting(FormatMask mask)
        {
            CHARFORMAT2 fmt = new CHARFORMAT2();
            Font font = Font;
            fmt.cbSize = (uint)Marshal.SizeOf(fmt);
            fmt.dwMask = (uint)mask;
            fmt.dwEffects = (uint)(FormatEffect.AutoColor | FormatEffect.AutoBackColor);
            fmt.szFaceName = font.FontFamily.Name;
            double height = font.Size;
            // Font.Size is converted to twips, at 20 per point, as yHeight expects; a 12 point
            // font gives 240.
            height *= (1440.0 / 72.0);
            fmt.yHeight = (int)height;
            fmt.yOffset = 0;
            fmt.crTextColor = 0; //auto
            fmt.bCharSet = 1; //DEFAULT_CHARSET
            fmt.bPitchAndFamily = 0;
            fmt.wWeight = 400; //normal
            fmt.sSpacing = 0;
            fmt.crBackColor = 0;//auto;
            fmt.dwReserved = 0;
            fmt.sStyle = 0;
            fmt.wKerning = 0; //kerning off
            fmt.bUnderlineType = (byte)CharFormatUnderlineFlags.UnderlineNone;
            fmt.bAnimation = 0; //no animation
            fmt.bRevAuthor = 0;
            fmt.bReserved1 = 0;

            SendCharFormatMessage(FormatTarget.Selection, ref fmt, true);
        }
        /// <summary>
        /// Copies the struct to unmanaged memory, sends the get or set message for the given
        /// target, copies the result back only for a get, and frees the buffer. cbSize is written
        /// into the caller's struct, so callers need not set it.
        /// </summary>
        IntPtr SendCharFormatMessage(FormatTarget target, ref CHARFORMAT2 cf, bool setFormat)
        {
            int size = Marshal.SizeOf(cf);
            IntPtr wparam = new IntPtr((int)target);
            IntPtr lparam = Marshal.AllocCoTaskMem(size);
            cf.cbSize = (uint)size;
            Marshal.StructureToPtr(cf, lparam, false);
            WindowsMessages msg = setFormat ? WindowsMessages.EM_SETCHARFORMAT : WindowsMessages.EM_GETCHARFORMAT;
            IntPtr result = SendMessage(Handle, msg, wparam, lparam);
            if (!setFormat)
                cf = (CHARFORMAT2)Marshal.PtrToStructure(lparam, typeof(CHARFORMAT2));
            Marshal.FreeCoTaskMem(lparam);
            return result;
        }

        /// <summary>
        /// The other CHARFORMAT2 fields stay zero, so the mask must name only bits whose value is
        /// carried in dwEffects.
        /// </summary>
        protected void SetSelectionStyle(FormatMask mask, FormatEffect effect)
        {
            CHARFORMAT2 fmt = new CHARFORMAT2();
            fmt.dwMask = (uint)mask;
            fmt.dwEffects = (uint)effect;
            SendCharFormatMessage(FormatTarget.Selection, ref fmt, true);
        }
        /// <summary>
        /// An attribute counts as uniform only when every bit of mask comes back set; True then
        /// needs every bit of effect set in dwEffects.
        /// </summary>
        protected Tristate GetSelectionStyle(FormatMask mask, FormatEffect effect)
        {
            CHARFORMAT2 fmt = new CHARFORMAT2();
            SendCharFormatMessage(FormatTarget.Selection, ref fmt, false);
            if ((fmt.dwMask & (uint)mask) == (uint)mask)
            {
                return ((fmt.dwEffects & (uint)effect) == (uint)effect) ?
                    Tristate.True : Tristate.False;
            }
            else
            {
                return Tristate.Mixed;
            }
        }

        #endregion
    }

    public static class TristateConverter
    {
        /// <summary>
        /// Mixed maps to valueForMixed, which is true unless the caller passes false.
        /// </summary>
        public static bool ToBool(this Tristate ts, bool valueForMixed = true)
        {
            if (ts == Tristate.Mixed)
                return valueForMixed;
            return ts == Tristate.True;
        }
        public static Tristate FromBool(bool rhs)
        {
            return rhs ? Tristate.True : Tristate.False;
        }
    }

    /// <summary>
    /// Passed to TextFormatting handlers; FullRefresh is true after Text or Rtf replaced the whole
    /// content and false after an edit, and only this assembly can set it.
    /// </summary>
    public class TextFormattingEventArgs : EventArgs
    {
        bool isFullRefresh;

        public bool FullRefresh
        {
            get => isFullRefresh;
            internal set => isFullRefresh = value;
        }
    }
}
