/*
 * Extension helpers that grow or shrink a control's bounds by its margin or padding. Padded turns
 * a Padding into a rectangle offset.
 */
using System.Windows.Forms;
using System.Drawing;
using Utility;

namespace Utility.Forms {
    static class ControlExtensions {
        /// <summary>
        /// With padding 5 on every side, (10,10,100,50) becomes (5,5,110,60) when outside and
        /// (15,15,90,40) when inside.
        /// </summary>
        public static Rectangle Padded(this Rectangle r, Padding p, bool paddingIsOnOutside) {
            if (paddingIsOnOutside) return new Rectangle(r.Left - p.Left, r.Top - p.Top, r.Width + p.Horizontal, r.Height + p.Vertical);
            else return new Rectangle(r.Left + p.Left, r.Top + p.Top, r.Width - p.Horizontal, r.Height - p.Vertical);
        }

        public static Rectangle BoundsOutsideMargins(this Control c) {
            return c.Bounds.Padded(c.Margin, true);
        }

        public static Rectangle BoundsInsidePadding(this Control c) {
            return c.Bounds.Padded(c.Padding, false);
        }

        public static Size Size(this Padding p) {
            return new Size(p.Horizontal, p.Vertical);
        }
    }
}
