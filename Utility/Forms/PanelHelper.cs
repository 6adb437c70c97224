/*
 * Stacks a panel's visible children downward from its top padding, in the given order or in
 * Controls order. With padding top 4, a child with margins 3/3 and height 20 goes to 7, and the
 * next starts from 30; hidden children take no space.
 */
using System;
using System.Windows.Forms;
using System.Linq;

namespace Utility.Forms {
    static class PanelHelper {
        public static void StackControls(Panel p, Comparison<Control> sortOrder) {
            var controls = p.Controls.Cast<Control>().ToList();
            if (sortOrder!=null) controls.Sort(sortOrder);

            var top = p.Padding.Top;
            foreach (var c in controls) {
                if (c.Visible) {
                    c.Top = top + c.Margin.Top;
                    top += c.Margin.Vertical + c.Height;
                }
            }
        }
    }
}
