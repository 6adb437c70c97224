using System;
using System.Drawing;

namespace Utility
{
    internal static class RectangleExtensions
    {
        public static string ConvertToString(this Rectangle r)
        {
            return StringExtensions.Fmt("{0}, {1}, {2}, {3}", r.Left, r.Top, r.Width, r.Height);
        }

        /// <summary>
        /// Integer division puts an odd leftover pixel on the right or bottom; a larger r gets
        /// negative offsets and sticks out on both sides.
        /// </summary>
        public static Rectangle CenteredInside(this Rectangle r, Rectangle container)
        {
            r.X = container.Left + (container.Width - r.Width) / 2;
            r.Y = container.Top + (container.Height - r.Height) / 2;
            return r;
        }

        /// <summary>
        /// Scales r to fit container while keeping its aspect ratio, and centers it. Zero width or
        /// height makes a ratio infinite or NaN.
        /// </summary>
        public static Rectangle ZoomedInside(this Rectangle r, Rectangle container)
        {
            int width = r.Width;
            int height = r.Height;
            int containerWidth = container.Width;
            int containerHeight = container.Height;

            // e.g. 200x100 into 100x100: prefRatio 0.5 and boundRatio 1, so the width fits and
            // gives 100x50 at Y offset 25.
            double prefRatio = (double)containerWidth / (double)width;
            double boundRatio = (double)containerHeight / (double)height;

            // Uses the smaller ratio, so both sides fit; the other axis takes the container size
            // exactly.
            if (prefRatio < boundRatio) {
                height = (int)Math.Round(height * prefRatio);
                width = containerWidth;
            } else {
                height = containerHeight;
                width = (int)Math.Round(width * boundRatio);
            }

            int pX = container.Left + (containerWidth - width) / 2;
            int pY = container.Top + (containerHeight - height) / 2;

            return new Rectangle(pX, pY, width, height);
        }

        /// <summary>
        /// Gets a rectangle, offset by a Point value.
        /// </summary>
        public static Rectangle GetOffsetBy(this Rectangle rc, Point pos)
        {
            // Rectangle is a value type; the offset changes only this copy.
            rc.Offset(pos);
            return rc;
        }

        /// <summary>
        /// Gets a rectangle, offset by x, and y position values.
        /// </summary>
        public static Rectangle GetOffsetBy(this Rectangle rc, int x, int y)
        {
            rc.Offset(x, y);
            return rc;
        }

        /// <summary>
        /// <para>Gets a rectangle region which increases or decreases a rectangle
        /// by the specified width and height amounts.</para>
        /// For instance, when h = 5 and w = 10, a 20x20 rectangle would grow to 40x30 (+10, +5 for +20, +10).
        /// </summary>
        public static Rectangle GetInflated(this Rectangle rc, Size size)
        {
            // Inflate widens each side by the amount, so the total width grows by twice Width and
            // the total height by twice Height.
            rc.Inflate(size);
            return rc;
        }

        /// <summary>
        /// <para>Gets a rectangle region which increases or decreases a rectangle
        /// by the specified width and height amounts.</para>
        /// For instance, when dh = 5 and dw = 10, a 20x20 rectangle would grow to 40x30 (+10, +5 for +20, +10).
        /// </summary>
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
