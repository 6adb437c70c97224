using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;

using System.Linq;
using SWF = System.Windows.Forms;
using Utility.Drawing;

namespace Utility.Drawing
{
	class StylePainter
	{
		public static void PaintGradient(Graphics gfx, Color baseColor, Rectangle rect, GraphicsPath fillPath)
		{
			if (fillPath == null)
			{
				fillPath = new GraphicsPath();
				fillPath.AddRectangle(rect);// whole rect
			}

			Brush brGradient = new LinearGradientBrush(rect, SWF.ControlPaint.Light(baseColor), SWF.ControlPaint.Dark(baseColor), 90f);
			gfx.FillPath(brGradient, fillPath);
			brGradient.Dispose();
		}

		public static void PaintRoundedHighlights(Graphics gfx, Rectangle rect, int thicknessPercent, int cornerSize, int intensity)
		{
			// Painting highlights on both top and bottom edges
			float topWeight = 0.6f; // Percentage of hightlight to be painted on the top
									// Calculate thickness of top and bottom highlights (area of glow) relatively to the height: 100% the whole bar
			int highlightTopThickness = (int)Math.Ceiling(thicknessPercent * rect.Height * topWeight / 100f);   // Top
			// Top gets the ceiling of 60% of the glow and bottom the floor of 40%; e.g. 50% of a
			// 30 pixel height gives 9 on top and 6 at the bottom.
			int highlightBottomThickness = (int)Math.Floor(thicknessPercent * rect.Height * (1 - topWeight) / 100f);  // Bottom

			// Prepare regions that are highlighted (at the top and bottom),
			// exluding the edge of the rectangle because it is painted in its base color
			Rectangle topEdgeRect, bottomEdgeRect;
			// The bands start at 0,0, so the rectangle is expected in local coordinates of the
			// surface.
			topEdgeRect = new Rectangle(0, 0, rect.Width, highlightTopThickness);
			bottomEdgeRect = new Rectangle(0, rect.Height - highlightBottomThickness, rect.Width, highlightBottomThickness);

			// Calculate the glow
			GraphicsPath roundRectPath = ShapePainter.GetRoundedRect(rect, cornerSize);
			Region topHighlightRegion = new Region(roundRectPath);
			// The clone is taken before the top intersection changes the region, so both bands
			// start from the full rounded shape.
			Region bottomHighlightRegion = topHighlightRegion.Clone();
			topHighlightRegion.Intersect(topEdgeRect);
			PaintHighlight(gfx, topHighlightRegion, true, intensity);

			topHighlightRegion.Dispose();
			bottomHighlightRegion.Intersect(bottomEdgeRect);
			PaintHighlight(gfx, bottomHighlightRegion, false, intensity);

			bottomHighlightRegion.Dispose();
			roundRectPath.Dispose();
		}

		/// <summary>
		/// Method for painting a highlight on a graphicspath.
		/// </summary>
		/// <param name="gfx">The graphic surface to be painted.</param>
		/// <param name="lightFromTop">True if the highlight will fade in to end at the top border, False if it is at the bottom border.</param>
		/// <param name="intensity">The maximum intensity of the fade (A-value = 100 - Intensity in percent). 0 to 100.</param>
		/// <param name="reg">The region which will la Highlighted.</param>
		public static void PaintHighlight(Graphics gfx, Region reg, bool lightFromTop, int intensity)
		{
			Rectangle bounds = Rectangle.Round(reg.GetBounds(gfx));
			// An empty band, e.g. zero thickness from rounding, has nothing to paint.
			if (bounds.Width == 0 | bounds.Height == 0) return;

			// Intensity is a percentage of full alpha: 40 gives alpha 102 at the lit edge and 0 at
			// the other.
			Color c1 = Color.FromArgb(lightFromTop ? 255 * intensity / 100 : 0, Color.White);
			Color c2 = Color.FromArgb(lightFromTop ? 0 : 255 * intensity / 100, Color.White);
			if (lightFromTop)
				bounds.Offset(0, 1);
			else
				bounds.Offset(0, -1);
			// The gradient bounds are shifted and grown by one pixel so the brush covers the
			// region edge to edge without wrapping a stripe.
			bounds.Height += 1;

			Brush b = new LinearGradientBrush(bounds, c1, c2, LinearGradientMode.Vertical);
			gfx.FillRegion(b, reg);
			b.Dispose();
		}

		/// <summary>
		/// Draws the bord of a rounded rectangles with a specified border style.
		/// </summary>
		public static void PaintRoundedRect(Graphics gfx, Rectangle rect, Color borderColor, EdgeStyle style, int cornerSize, int borderWidth)
		{
			// Shrink the rectangle to make room for external edges
			Rectangle innerRect = rect;
			if (style == EdgeStyle.Shadow)
			{
				// Shadow space is taken only from right and bottom, where the offset shadow path
				// is drawn.
				innerRect.Width -= borderWidth;
				innerRect.Height -= borderWidth;
			}
			else if (style == EdgeStyle.Outset)
			{
				innerRect.Inflate(-borderWidth / 2, -borderWidth / 2); // bounding rect will grow (by borderWidth), so shrink innerRect
			}

			// always draw main the round out line
			GraphicsPath mainPath = ShapePainter.GetThickRoundedRects(innerRect, cornerSize, borderWidth);

			if (style == EdgeStyle.Shadow)
			{
				Rectangle rect1 = innerRect;
				// The shadow is shifted by half the border width rounded up, e.g. 3 gives 2.
				rect1.Offset((borderWidth + 1) / 2, (borderWidth + 1) / 2);
				GraphicsPath path1 = ShapePainter.GetThickRoundedRects(rect1, cornerSize, borderWidth);
				using (Pen p = new Pen(SWF.ControlPaint.Dark(borderColor)))
				{
					gfx.DrawPath(p, path1);
					path1.Dispose();
				}
			}

			if (style == EdgeStyle.Inset | style == EdgeStyle.InnerBevel)
			{
				Rectangle rect1 = rect;
				rect1.Inflate(-borderWidth / 2, -borderWidth / 2);// Inflate to be smaller for the path
				GraphicsPath path1 = ShapePainter.GetThickRoundedRects(rect1, cornerSize, borderWidth);
				Color c;
				if (style == EdgeStyle.Inset)
					c = SWF.ControlPaint.Dark(borderColor);
				else // EdgeStyle.InnerBevel
					c = SWF.ControlPaint.Light(borderColor);
				using (Pen p = new Pen(c, 1))
				{
					gfx.DrawPath(p, path1);
					path1.Dispose();
				}
			}
			// Outset and OuterBevel draw on the unshrunk rectangle, outside the main outline.
			if (style == EdgeStyle.Outset | style == EdgeStyle.OuterBevel)
			{
				Rectangle rect1 = rect;    // Leave Inflates as-is
				GraphicsPath path1 = ShapePainter.GetThickRoundedRects(rect1, cornerSize, borderWidth);
				Color c;
				if (style == EdgeStyle.Outset)
					c = SWF.ControlPaint.Dark(borderColor);
				else // EdgeStyle.OuterBevel
					c = SWF.ControlPaint.Light(borderColor);
				using (Pen p = new Pen(c, 1))
				{
					gfx.DrawPath(p, path1);
					path1.Dispose();
				}
			}

			using (Pen p = new Pen(borderColor))
			{
				gfx.DrawPath(p, mainPath);
				mainPath.Dispose();
			}
		}

		/// <summary>
		/// Draws text string on a rectangle aligned with specified alignment (if any).
		/// </summary>
		/// <param name="g">Graphics object to be used for showing the text.</param>
		/// <param name="text">String that should be drawn.</param>
		/// <param name="font">Font to be used.</param>
		/// <param name="b">Type of brush to be used.</param>
		/// <param name="rect">Coordinates, where string should be drawn.</param>
		/// <param name="align">Kind of tet alignment.</param>
		public static void DrawTextAligned(Graphics g, string text, Font font, Brush b, RectangleF rect, ContentAlignment align)
		{
			StringFormat format = AlignToStrFmt(align);
			g.DrawString(text, font, b, rect, format);
		}

		/// <summary>
		/// Quasi-converter from ContentAlignment to StringFormat.
		/// </summary>
		/// <param name="align">ContentAlignment to be converted.</param>
		/// <returns>StringFormat with specified alignment.</returns>
		public static StringFormat AlignToStrFmt(ContentAlignment align)
		{
			StringFormat format = new StringFormat();
			switch (align)
			{
				case ContentAlignment.TopLeft:
					format.Alignment = StringAlignment.Near;
					format.LineAlignment = StringAlignment.Near;
					break;
				case ContentAlignment.TopCenter:
					format.Alignment = StringAlignment.Center;
					format.LineAlignment = StringAlignment.Near;
					break;
				case ContentAlignment.TopRight:
					format.Alignment = StringAlignment.Far;
					format.LineAlignment = StringAlignment.Near;
					break;
				case ContentAlignment.MiddleLeft:
					format.Alignment = StringAlignment.Near;
					format.LineAlignment = StringAlignment.Center;
					break;
				case ContentAlignment.MiddleCenter:
					format.Alignment = StringAlignment.Center;
					format.LineAlignment = StringAlignment.Center;
					break;
				case ContentAlignment.MiddleRight:
					format.Alignment = StringAlignment.Far;
					format.LineAlignment = StringAlignment.Center;
					break;
				case ContentAlignment.BottomLeft:
					format.Alignment = StringAlignment.Near;
					format.LineAlignment = StringAlignment.Far;
					break;
				case ContentAlignment.BottomCenter:
					format.Alignment = StringAlignment.Center;
					format.LineAlignment = StringAlignment.Far;
					break;
				case ContentAlignment.BottomRight:
					format.Alignment = StringAlignment.Far;
					format.LineAlignment = StringAlignment.Far;
					break;
				// Any other value keeps StringFormat defaults, which match TopLeft.
				default:
					break;
			}

			return format;
		}
	}
}
