using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;

namespace Utility.Printing
{
    /// <summary>
    /// Prints plain text in one font through a PrintDocument: long lines wrap at the margins and
    /// the text runs onto as many pages as it needs. With no printer installed (as under Mono
    /// here) the pages are rendered to page images instead of a printer.
    /// </summary>
    public class SimpleReportPrinter
    {
        public string Text { get; set; }
        public Font Font { get; set; }

        /// <summary>The number of pages the last Print laid out.</summary>
        public int PageCount { get; private set; }

        public void Print()
        {
            string[] lines = (Text ?? string.Empty).Replace("\t", "    ").Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
            Font font = Font ?? SystemFonts.DefaultFont;
            int line = 0, done = 0;
            PageCount = 0;

            using (var doc = new ReportDocument())
            {
                doc.DocumentName = "Script";
                doc.PrintPage += (s, e) =>
                {
                    PageCount++;
                    Rectangle area = e.MarginBounds;
                    float height = font.GetHeight(e.Graphics), y = area.Top;
                    using (var format = new StringFormat(StringFormat.GenericTypographic) { FormatFlags = StringFormatFlags.NoWrap })
                    {
                        // Each pass prints one row: as much of the rest of the line as fits the width.
                        while (line < lines.Length && y + height <= area.Bottom)
                        {
                            string rest = lines[line].Substring(done);
                            int fit = FitChars(e.Graphics, rest, font, area.Width, format);
                            e.Graphics.DrawString(rest.Substring(0, fit), font, Brushes.Black, area.Left, y, format);
                            y += height;
                            done += fit;
                            if (done >= lines[line].Length)
                            {
                                line++;
                                done = 0;
                            }
                        }
                    }
                    e.HasMorePages = line < lines.Length;
                };

                if (PrinterSettings.InstalledPrinters.Count > 0)
                    doc.Print();
                else
                    doc.PrintToPages(new PageImagePrintController());
            }
        }

        /// <summary>How many characters of the text fit the width (at least one, breaking after a space where it can).</summary>
        private static int FitChars(Graphics g, string text, Font font, float width, StringFormat format)
        {
            int lo = 1, hi = text.Length;
            if (hi == 0 || g.MeasureString(text, font, int.MaxValue, format).Width <= width)
                return text.Length;
            // The longest prefix that fits, found by halving.
            while (lo < hi)
            {
                int mid = (lo + hi + 1) / 2;
                if (g.MeasureString(text.Substring(0, mid), font, int.MaxValue, format).Width <= width)
                    lo = mid;
                else
                    hi = mid - 1;
            }
            int space = text.LastIndexOf(' ', lo - 1, lo);
            return space > 0 ? space + 1 : lo;
        }

        /// <summary>
        /// A PrintDocument that can also run its pages through a controller without a printer:
        /// PrintDocument.Print asks the printer for the paper (Mono throws when none is installed),
        /// so this gives US Letter paper with one-inch margins, in hundredths of an inch.
        /// </summary>
        private class ReportDocument : PrintDocument
        {
            public void PrintToPages(PrintController controller)
            {
                var args = new PrintEventArgs();
                OnBeginPrint(args);
                if (args.Cancel)
                    return;
                controller.OnStartPrint(this, args);
                try
                {
                    PrintPageEventArgs page;
                    do
                    {
                        var paper = new Rectangle(0, 0, 850, 1100);
                        page = new PrintPageEventArgs(null, Rectangle.Inflate(paper, -100, -100), paper, null);
                        Graphics g = controller.OnStartPage(this, page);
                        page = new PrintPageEventArgs(g, page.MarginBounds, page.PageBounds, null);
                        try
                        {
                            OnPrintPage(page);
                        }
                        finally
                        {
                            controller.OnEndPage(this, page);
                        }
                    } while (page.HasMorePages && !page.Cancel);
                }
                finally
                {
                    controller.OnEndPrint(this, args);
                    OnEndPrint(args);
                }
            }
        }

        /// <summary>Renders each page to an image at 100 dots an inch, so a page unit is a hundredth of an inch.</summary>
        private class PageImagePrintController : PrintController
        {
            private Bitmap _page;
            private Graphics _graphics;
            public readonly List<Image> Pages = new List<Image>();

            public override Graphics OnStartPage(PrintDocument document, PrintPageEventArgs e)
            {
                _page = new Bitmap(e.PageBounds.Width, e.PageBounds.Height);
                _page.SetResolution(100, 100);
                _graphics = Graphics.FromImage(_page);
                _graphics.Clear(Color.White);
                return _graphics;
            }

            public override void OnEndPage(PrintDocument document, PrintPageEventArgs e)
            {
                _graphics.Dispose();
                Pages.Add(_page);
            }
        }
    }
}
