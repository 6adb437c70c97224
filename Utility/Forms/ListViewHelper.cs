using System.Collections.Generic;
using System.Windows.Forms;

namespace Utility.Forms
{
    /// <summary>
    /// Provides helper methods for working with <see cref="System.Windows.Forms.ListView"/> controls.
    /// </summary>
    internal static class ListViewHelper
    {
        
        /// <summary>
        /// Autoresizes all column widths in the list-view based on the contents of the list, and the column headers. 
        /// </summary>
        public static void AutosizeColumns(ListView lvw)
        {
            AutosizeColumns(lvw.Columns);
        }
        /// <summary>
        /// Autoresizes all column widths in the list-view based on the contents of the list, and the column headers. 
        /// </summary>
        public static void AutosizeColumns(System.Collections.IEnumerable columns)
        {
            bool b = false;
            ListView lsv = null;
            foreach (ColumnHeader hdr in columns)
            {
                // The first column supplies the ListView so the whole resize runs inside one
                // Begin/EndUpdate pair; an empty set does nothing.
                if (!b) { lsv = hdr.ListView; lsv.BeginUpdate(); b = true; }
                hdr.AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
                int width = hdr.Width;
                hdr.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                // Keeps the wider of header and content sizes so neither the header nor the
                // contents get cut off.
                if (hdr.Width < width) hdr.Width = width;
            }
            if (b && lsv != null)
                lsv.EndUpdate();
        }
    }
}
