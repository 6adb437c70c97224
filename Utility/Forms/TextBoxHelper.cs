using System.Windows.Forms;
using Utility;

namespace Utility.Forms
{
	internal static class TextBoxHelper
	{
        /// <summary>
        /// Indicates that the selected line doesn't exist.
        /// </summary>
        public const int LINE_INDEX_INVALID = -1;

        /// <summary>
        /// Get the line corresponding to the specified offset into the textbox.
        /// </summary>
        public static int GetLineFromPos(this TextBox txtBox, int selStart)
        {
            return txtBox.GetLineFromCharIndex(selStart);
        }

        /// <summary>
        /// Get a the offset in characters from the beginning of a textbox to a given line.
        /// </summary>
        public static int GetPosFromLine(this TextBoxBase txtBox, int line)
        {
            return txtBox.GetFirstCharIndexFromLine(line);
        }
        /// <summary>
        /// Jump to a specific line by line-number.
        /// </summary>
        public static void SelectTextBoxLine(this TextBoxBase txtBox, int line)
        {
            // Line is not range checked; GetFirstCharIndexFromLine throws for a negative index.
            txtBox.SelectionStart = GetPosFromLine(txtBox, line); 
            txtBox.Select();
            txtBox.ScrollToCaret();
        }
        /// <summary>
        /// Jump to a specific line by line-number.
        /// </summary>
        public static void SelectTextBoxLine(this TextBoxBase txtBox, int line, bool selectFullLine)
        {
            txtBox.SelectionStart = GetPosFromLine(txtBox,  line); 
            txtBox.Select();
            txtBox.ScrollToCaret();
            // The selection only spans the line when line is within Lines, otherwise the indexer
            // throws.
            if (selectFullLine) txtBox.SelectionLength = txtBox.Lines[line].Length;
        }



        public static bool SetTabWidth(this TextBox textbox, int tabWidthInChars)
        {
            return SetTabWidth(textbox, new int[] { tabWidthInChars });
        }
        public static bool SetTabWidth(this TextBox textbox, int[] tabStopsInChars)
        {
            int[] tabStopsInPx = new int[tabStopsInChars.Length];
            // Tab stops are in dialog units; about four per average character, so a width of 4
            // chars becomes 16.
            for (int i = 0; i < tabStopsInPx.Length; i++) tabStopsInPx[i] = tabStopsInChars[i] * 4;

            int rval = Win32.SendMessageTabStops(textbox.Handle, Win32.EM_SETTABSTOPS, tabStopsInPx.Length, tabStopsInPx);

            // EM_SETTABSTOPS returns nonzero only when all stops were set.
            return rval == 1;
        }
        /// <summary>
        /// Get the current vertical scroll position
        /// of this textbox.
        /// </summary>
        public static int GetScrollPos(this TextBox textbox)
        {
            return GetScrollPos(textbox, false);
        }

        public static int GetScrollPos(this TextBox textbox, bool horizontalBar)
        {
            int barFlag = horizontalBar ? Win32.SB_HORZ : Win32.SB_VERT;
            return Win32.GetScrollPos(textbox.Handle, barFlag);
        }
        public static int GetScrollPos(this Control textbox, bool horizontalBar)
        {
            int barFlag = horizontalBar ? Win32.SB_HORZ : Win32.SB_VERT;
            return Win32.GetScrollPos(textbox.Handle, barFlag);
        }
        /// <summary>
        /// Set the current scrollbar position. 
        /// </summary>
        /// <param name="scrollToLineNumber">The line-number to scroll to.</param>
        public static void SetScrollPos(this TextBox textbox, int scrollToLineNumber)
        {
            SetScrollPos(textbox, scrollToLineNumber, false);
        }
        /// <summary>
		/// Set the current scrollbar position. 
		/// </summary>
		/// <param name="horizontalBar">if <c>true</c> manipulates the horizontal scrollbar; otherwise the vertical scrollbar.</param>
		/// <param name="scrollToLineNumber">The line-number to scroll to.</param>
		public static void SetScrollPos(this TextBox textbox, int scrollToLineNumber, bool horizontalBar)
		{
            int barFlag = horizontalBar ? Win32.SB_HORZ : Win32.SB_VERT;
            // Reads the old position before moving the bar so the difference to scroll can be
            // computed.
            int oldPosition = GetScrollPos(textbox, horizontalBar);
			// Setting the scroll bar alone does not move the text; the EM_LINESCROLL below scrolls
			// the content by the same amount.
			Win32.SetScrollPos(textbox.Handle, barFlag, scrollToLineNumber, true);

			// E.g. from position 3 to line 10 scrolls the text down by 7.
			int difference = scrollToLineNumber - oldPosition;
			
			if (horizontalBar)
			    Win32.SendMessageLineScroll(textbox.Handle, Win32.EM_LINESCROLL, difference, 0);
            else
                Win32.SendMessageLineScroll(textbox.Handle, Win32.EM_LINESCROLL, 0, difference);
		}
		public static void ScrollToEnd(this TextBox textbox)
		{
            // An empty box gives -1, so it scrolls to the top.
            SetScrollPos(textbox, textbox.Lines.Length - 1);
		}
	}
}
