using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Utility.Algorithms
{
	/// <summary>
	/// Finds the largest rectangle (by area) inside a container that overlaps none of the filled
	/// rectangles. Coordinates are relative to the container's top-left corner.
	/// </summary>
	public class MaximalEmptyRectFinder
	{
		public Size ContainerSize { get; set; }
		public Rectangle[] FilledRects { get; set; }

		/// <summary>
		/// The largest empty rectangle, or Rectangle.Empty when the container is full.
		/// </summary>
		public Rectangle FindMaximalEmptyRect()
		{
			var container = new Rectangle(Point.Empty, ContainerSize);
			var filled = (FilledRects ?? new Rectangle[0]).Select(r => Rectangle.Intersect(container, r)).Where(r => r.Width > 0 && r.Height > 0).ToArray();
			// An optimal rectangle has each side on the container's or a filled rectangle's edge.
			var xs = filled.SelectMany(r => new[] { r.Left, r.Right }).Concat(new[] { 0, container.Width }).Distinct().OrderBy(x => x).ToArray();
			Rectangle best = Rectangle.Empty;
			for (int i = 0; i < xs.Length; i++)
				for (int j = i + 1; j < xs.Length; j++)
				{
					int left = xs[i], right = xs[j];
					// The filled rectangles that cut this column, top to bottom; the largest gap
					// between them is the tallest empty rectangle of the column.
					var cuts = filled.Where(r => r.Left < right && r.Right > left).OrderBy(r => r.Top);
					int top = 0;
					foreach (var r in cuts.Concat(new[] { new Rectangle(left, container.Height, 0, 0) }))
					{
						var gap = new Rectangle(left, top, right - left, r.Top - top);
						if (gap.Height > 0 && gap.Width * gap.Height > best.Width * best.Height)
							best = gap;
						top = Math.Max(top, r.Bottom);
					}
				}
			return best;
		}
	}
}
