/*
 * Rectangle helpers for text output, positioning inside a container, aspect-preserving fitting,
 * corner points, and moved or resized copies. Rectangle is a struct, so each method that mutates r
 * or rc changes its own copy and returns it. The caller's value is left as it was. ConvertToString
 * formats left, top, width and height through the Fmt string extension.
 */
using System;
using System.Drawing;

namespace Utility
{
    internal static class RectangleExtensions
    {
        public static string ConvertToString(this Rectangle r)
        {
            return "{0}, {1}, {2}, {3}".Fmt(r.Left, r.Top, r.Width, r.Height);
        }

        public static Rectangle CenteredInside(this Rectangle r, Rectangle container)
        {
            // Integer division truncates the centring offset toward zero: a 10-wide box in a
            // 15-wide container at x 0 lands at x 2. A box larger than the container gets a
            // negative offset.
            r.X = container.Left + (container.Width - r.Width) / 2;
            r.Y = container.Top + (container.Height - r.Height) / 2;
            return r;
        }

        public static Rectangle ZoomedInside(this Rectangle r, Rectangle container)
        {
            int maxWidth = r.Width;
            int maxHeight = r.Height;
            int containerWidth = container.Width;
            int containerHeight = container.Height;

            // The divisions are done in double, so a zero width or height in r gives infinity or
            // NaN instead of throwing.
            double widthZoomFactor = (double)containerWidth / maxWidth;
            double heightZoomFactor = (double)containerHeight / maxHeight;

            // if width zoom factor is less than height zoom factor, then the width is the limiting factor
            // and we can base the zooming off it.
            // otherwise, the height is the limiting factor and zooming will be based off of that.
            if (widthZoomFactor < heightZoomFactor)
            {
                // Example: a 400x200 rectangle in a 100x100 container has factors 0.25 and 0.5.
                // Width limits, so the result is 100x50 at a y offset of 25.
                maxHeight = (int)Math.Round(maxHeight * widthZoomFactor);
                maxWidth = containerWidth;
            }
            else
            {
                maxHeight = containerHeight;
                maxWidth = (int)Math.Round(maxWidth * heightZoomFactor);
            }

            int x = container.Left + (containerWidth - maxWidth) / 2;
            int y = container.Top + (containerHeight - maxHeight) / 2;

            return new Rectangle(x, y, maxWidth, maxHeight);
        }

        public static Rectangle GetOffsetBy(this Rectangle rc, Point pos)
        {
            rc.Offset(pos);
            return rc;
        }

        public static Rectangle GetOffsetBy(this Rectangle rc, int x, int y)
        {
            rc.Offset(x, y);
            return rc;
        }

        public static Rectangle GetInflated(this Rectangle rc, Size size)
        {
            rc.Inflate(size);
            return rc;
        }

        public static Rectangle GetInflated(this Rectangle rc, int dw, int dh)
        {
            rc.Inflate(dw, dh);
            return rc;
        }

        public static Point TopLeft(this Rectangle rc)
        {
            return rc.Location;
        }

        public static Point TopRight(this Rectangle rc)
        {
            // Right and Bottom are exclusive edges, so these corners lie just outside the
            // rectangle's last pixel column and row.
            return new Point(rc.Right, rc.Top);
        }

        public static Point BottomLeft(this Rectangle rc)
        {
            return new Point(rc.Left, rc.Bottom);
        }

        public static Point BottomRight(this Rectangle rc)
        {
            return new Point(rc.Right, rc.Bottom);
        }
    }
}
