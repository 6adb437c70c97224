/*
 * Arithmetic on System.Drawing.Point values: offsetting, subtracting, scaling, negating and
 * clamping. Point is a struct, so Offset inside the Add methods changes only the method's own
 * copy, which is then returned. The caller's point is left as it was. Clamping applies the int
 * Bounded helper to each axis.
 */
using System.Drawing;

namespace Utility
{
    internal static class PointExtensions
    {
        public static Point Add(this Point p1, int addX, int addY)
        {
            p1.Offset(addX, addY);
            return p1;
        }

        public static Point Add(this Point p1, Point p2)
        {
            p1.Offset(p2);
            return p1;
        }

        public static Point Add(this Point p1, Size p2)
        {
            p1.Offset(p2.Width, p2.Height);
            return p1;
        }

        public static Point Minus(this Point p1, Point p2)
        {
            return new Point(p1.X - p2.X, p1.Y - p2.Y);
        }

        public static Point Times(this Point p1, int factor)
        {
            return new Point(p1.X * factor, p1.Y * factor);
        }

        public static Point Times(this Point p1, float factor, RoundMethod toIntMethod = RoundMethod.Truncate)
        {
            // The float products are converted with the chosen rule, truncation by default, so
            // (3,5) times 0.5 gives (1,2).
            return new Point(NumberExtensions.ToInt(p1.X * factor, toIntMethod), NumberExtensions.ToInt(p1.Y * factor, toIntMethod));
        }

        public static PointF TimesF(this Point p1, float factor)
        {
            return new PointF(p1.X * factor, p1.Y * factor);
        }

        public static Point Neg(this Point p1)
        {
            return new Point(-p1.X, -p1.Y);
        }

        public static Point Bounded(this Point p, Rectangle bounds)
        {
            // Right and Bottom lie one past the rectangle's last pixel, so a clamped point can
            // land on that outer edge.
            return new Point(p.X.Bounded(bounds.Left, bounds.Right), p.Y.Bounded(bounds.Top, bounds.Bottom));
        }

        public static Point Bounded(this Point p, int minX, int maxX, int minY, int maxY)
        {
            return new Point(p.X.Bounded(minX, maxX), p.Y.Bounded(minY, maxY));
        }
    }
}
