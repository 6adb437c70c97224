/*
 * Does arithmetic on Point values and returns the result as a new Point. Scaling by a float turns
 * each product back into an int through ToInt, and clamping hands each axis to the int Bounded
 * helper.
 */
using System.Drawing;

namespace Utility
{
    internal static class PointExtensions
    {
        public static Point Add(this Point p1, int addX, int addY)
        {
            // Point is a struct, so Offset changes only this copy and the caller's Point is left
            // unchanged.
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
            p1.Offset((Point)p2);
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
            // With the default Truncate, X = 3 and factor 1.5f give 4.5, which becomes 4.
            return new Point((p1.X * factor).ToInt(toIntMethod), (p1.Y * factor).ToInt(toIntMethod));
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
            // Right and Bottom are X+Width and Y+Height, so bounds of (0, 0, 10, 10) allow X from
            // 0 through 10.
            return new Point(p.X.Bounded(bounds.Left, bounds.Right), p.Y.Bounded(bounds.Top, bounds.Bottom));
        }

        public static Point Bounded(this Point p, int minX, int maxX, int minY, int maxY)
        {
            return new Point(p.X.Bounded(minX, maxX), p.Y.Bounded(minY, maxY));
        }
    }
}
