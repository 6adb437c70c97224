/*
 * Sets a label's height to fit its word-wrapped text, either by measuring with GDI DrawText on the
 * label's own device context or by measuring with GDI+ MeasureString, which FitHeight uses.
 */
using System;
using System.Windows.Forms;
using System.Drawing;


namespace Utility.Forms
{
    internal static class LabelHelper
    {
        public static void AutoSizeLabelHeight(Label lbl)
        {

            // The font handle and selection are restored and deleted, then the HDC is released
            // before g is disposed.
            using (Graphics g = lbl.CreateGraphics())
            {
                IntPtr hdc = g.GetHdc();
                // ToHfont creates a GDI font handle that must be deleted after use; it is selected
                // into the device context so that DrawText measures with the label's font.
                IntPtr new_Font = lbl.Font.ToHfont();

                IntPtr old_Font = Win32.SelectObject(hdc, new_Font);

                Win32.ApiRect cliprect = (Win32.ApiRect)lbl.ClientRectangle;
                // set the area. win32 returns the word-wrapped size of a text item only with WORDBREAK TAG. 
                cliprect.Right = cliprect.Right - 10;

                // DT_CALCRECT makes DrawText only compute the rectangle; with DT_WORDBREAK it
                // keeps the width and moves Bottom down to fit the wrapped lines.
                int ta = Win32.DT_CALCRECT | Win32.DT_WORDBREAK;
                switch (lbl.TextAlign)
                {
                    case ContentAlignment.TopLeft:
                        break;
                    case ContentAlignment.TopCenter:
                        ta |= Win32.DT_CENTER;
                        break;
                    case ContentAlignment.TopRight:
                        ta |= Win32.DT_RIGHT;
                        break;
                }
                if (0 != Win32.DrawText(hdc, lbl.Text, -1, ref cliprect, ta))
                {
                    // Top is 0 for a client rectangle, so Bottom is the text height; for example,
                    // three 13-pixel lines give 39.
                    lbl.Height = cliprect.Bottom;
                    
                }

                Win32.SelectObject(hdc, old_Font);
                Win32.DeleteObject(new_Font);
                g.ReleaseHdc(hdc);
            }
           
        }
        public static int CalcTextHeight(Label l, string text, System.Drawing.StringFormat sf)
        {
            using (Graphics g = l.CreateGraphics())
            {
                SizeF labelSz = l.ClientSize;
                labelSz.Height = float.PositiveInfinity;
                labelSz = g.MeasureString(text, l.Font, labelSz, sf);
                // Height is unbounded, so only the client width limits wrapping; for example, a
                // measured 38.6 rounds to 39 and the method returns 42.
                return (int)Math.Round(labelSz.Height) + 3;
            }
        }

        public static void FitHeight(Label l)
        {
            l.Height = CalcTextHeight(l, l.Text, StringFormat.GenericDefault);

        }
    }
}
