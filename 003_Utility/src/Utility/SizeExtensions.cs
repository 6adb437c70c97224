/*
 * Clamps a Size's width and height separately through the int Bounded helper. AtLeast and AtMost
 * pass int.MaxValue or int.MinValue as the open side, so only one limit applies.
 */
using System.Drawing;

namespace Utility
{
    internal static class SizeExtensions
    {
        public static Size Bounded(this Size sz, Size min, Size max)
        {
            return new Size(sz.Width.Bounded(min.Width, max.Width), sz.Height.Bounded(min.Height, max.Height));
        }

        public static Size AtLeast(this Size sz, Size min)
        {
            return new Size(sz.Width.Bounded(min.Width, int.MaxValue), sz.Height.Bounded(min.Height, int.MaxValue));
        }

        public static Size AtMost(this Size sz, Size max)
        {
            return new Size(sz.Width.Bounded(int.MinValue, max.Width), sz.Height.Bounded(int.MinValue, max.Height));
        }
    }
}
