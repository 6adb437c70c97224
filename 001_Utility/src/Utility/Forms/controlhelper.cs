/*
 * Positions, sizes and measures WinForms controls. Center and PositionRelativeTo set a control's
 * Left and Top, and optionally its size, from a container's or reference control's bounds,
 * counting margins and padding. CopyProperties copies settable property values from one control
 * onto another. The GetTextAutoSize and DrawTextAutoSize overloads pass down to TextRenderer, and
 * all of them read the static DefaultTextFormat flags, so changing those flags changes both
 * measuring and drawing.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Diagnostics.CodeAnalysis;

using Utility;

namespace Utility.Forms
{
	internal static class ControlHelper
	{
		/// <summary>
		/// Each requested axis is centered in the container's client area, less its padding and the
		/// control's own margins. For example, client width 200, padding 10 on each side, no
		/// margins and control width 50 give Left = 10 + (200 - 50 - 20) / 2 = 75. An axis whose
		/// flag is absent keeps its current value.
		/// </summary>
		public static void Center(Control c, Control container, ControlPositionTypes position)
		{
			if (0 != (position & ControlPositionTypes.HorizontalCenter))
				c.Left = container.Padding.Left + c.Margin.Left + (container.ClientSize.Width - c.Width - container.Padding.Horizontal - c.Margin.Horizontal) / 2;
			if (0 != (position & ControlPositionTypes.VerticalCenter))
				c.Top = container.Padding.Top + c.Margin.Top + (container.ClientSize.Height - c.Height - container.Padding.Vertical - c.Margin.Vertical) / 2;
		}
		/// <summary>
		/// Horizontal and vertical flags are handled separately, each by an else-if chain where the
		/// first matching flag wins, so one horizontal and one vertical flag can be combined. For
		/// RightOf, a reference Right of 100, reference right margin 3 and own left margin 5 give
		/// Left = 100 + 3 + 5 = 108. With a null reference the bounds are Rectangle.Empty, so
		/// placement is measured from the parent's origin.
		/// </summary>
		public static void PositionRelativeTo(this Control c, Control reference, RelativeLayout posFlags)
		{
			if (posFlags == RelativeLayout.None)
				return;
			
			Padding margin = Padding.Empty;
			Padding margin2 = Padding.Empty;
			Padding parentP = Padding.Empty;
			margin = margin2 = parentP = Padding.Empty;
			Rectangle r2;
			if (reference == null)
				r2 = Rectangle.Empty;
			else r2 = reference.Bounds;

			// Unless IgnoreReferenceMargin is set, both controls' margins take part; with it set,
			// both margins stay empty and the edges touch.
			if (0 == ((posFlags & RelativeLayout.IgnoreReferenceMargin)))
			{
				margin = c.Margin;
            margin2 = reference == null ? Padding.Empty : reference.Margin;
			}
			// Parent padding matters only for the Occupies side, above and below cases, and the
			// right and bottom variants of those read c.Parent.ClientSize, so they need a parent.
			if (0 == ((posFlags & RelativeLayout.IgnoreReferenceLimit)))
			{
				if (c.Parent != null)
					parentP = c.Parent.Padding;
			}
      
			// Sizing runs before positioning so that LeftOf, Above and the right- or
			// bottom-aligned cases subtract the new Width or Height.
			if (0 != ((posFlags & RelativeLayout.ExtendHeight)))
				c.Height = r2.Height + margin2.Vertical - margin.Vertical;
			if (0 != ((posFlags & RelativeLayout.ExtendWidth)))
				c.Width = r2.Width + margin2.Horizontal - margin.Horizontal;

			//Horizontal
			if (0 != ((posFlags & RelativeLayout.RightOf)))
				c.Left = r2.Right - (-margin2.Right) + margin.Left;
			else if (0 != ((posFlags & RelativeLayout.LeftOf)))
				c.Left = r2.Left - margin2.Left - margin.Right - c.Width;
			else if (0 != ((posFlags & RelativeLayout.EndsAtLeftSide)))
				c.Left = r2.Left - margin2.Left + margin.Left;
			else if (0 != ((posFlags & RelativeLayout.StartsAtRightSide)))
				c.Left = r2.Right + margin2.Right - margin.Right - c.Width;
			else if (0 != ((posFlags & RelativeLayout.OccupiesLeftSide)))
				c.Left = parentP.Left + margin.Left;
			else if (0 != ((posFlags & RelativeLayout.OccupiesRightSide)))
				c.Left = c.Parent.ClientSize.Width - parentP.Right - margin.Right - c.Width;
			else if (0 != ((posFlags & RelativeLayout.OccupiesHorizontal)))
				c.Left = r2.Left + (r2.Width + margin2.Horizontal - c.Width - margin.Horizontal) / 2;
         
			//Vertical
			if (0 != ((posFlags & RelativeLayout.Below)))
				c.Top = r2.Bottom - (-margin2.Bottom) + margin.Top;
			else if (0 != ((posFlags & RelativeLayout.Above)))
				c.Top = r2.Top - margin2.Top - margin.Bottom - c.Height;
			else if (0 != ((posFlags & RelativeLayout.Extended)))
				c.Top = r2.Top - margin2.Top + margin.Top;
			else if (0 != ((posFlags & RelativeLayout.Collapsed)))
				c.Top = r2.Bottom + margin2.Bottom - margin.Bottom - c.Height;
			else if (0 != ((posFlags & RelativeLayout.OccupiesAbove)))
				c.Top = parentP.Top + margin.Top;
			else if (0 != ((posFlags & RelativeLayout.OccupiesBelow)))
				c.Top = c.Parent.ClientSize.Height - parentP.Bottom - margin.Bottom - c.Height;
			else if (0 != ((posFlags & RelativeLayout.OccupiesVertical)))
				c.Top = r2.Top + (r2.Height + margin2.Vertical - c.Height - margin.Vertical) / 2;
		}
		/// <summary>
		/// Walks the source's property descriptors and copies each value that is browsable,
		/// writable and not design-time-only, skipping Name so the destination keeps its own. A
		/// value that cannot be set on dest, for example because dest's type lacks that property,
		/// is reported through Debug.Print, which only emits in DEBUG builds, and the loop goes on.
		/// </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.Drawing.Color.set_Name(System.String)")]
		internal static void CopyProperties(Control source, Control dest)
		{
			foreach (PropertyDescriptor pi in TypeDescriptor.GetProperties(source))
			{
				if (pi.DesignTimeOnly || pi.IsReadOnly)
					continue;
				string name = pi.Name;
				if (name == "Name")
					continue;
				if (!pi.IsBrowsable)
					continue;
				try
				{
					pi.SetValue(dest, pi.GetValue(source));
				}
				catch (Exception e)
				{
					Debug.Print("Could not set property {0} on {1} \"{2}\": {3}.".Fmt(name, dest.GetType().Name, dest.Name, e.Message));
				}
			}
		}
		/// <summary>
		/// Measures the control's own Text in the control's Font.
		/// </summary>
		public static Size GetTextAutoSize(Size maxSize, Control canvas)
		{
			return GetTextAutoSize(maxSize, canvas.Text, canvas, null);
		}
		/// <summary>
		/// A Graphics is created from canvas only when g is null, and only that created object is
		/// disposed; a Graphics passed in by the caller stays the caller's to dispose.
		/// </summary>
		public static Size GetTextAutoSize(Size maxSize, string text, Control canvas, Graphics g)
		{
			bool cleanup = g == null;
			try
			{
				if (cleanup)
					g = canvas.CreateGraphics();
				return GetTextAutoSize(maxSize, text, canvas.Font, g);
			}
			finally
			{
				if (cleanup && g != null)
					g.Dispose();
			}
		}
		/// <summary>
		/// Shared by every measure and draw call in this class; it starts as WordBreak so text
		/// wraps at maxSize's width.
		/// </summary>
		public static TextFormatFlags DefaultTextFormat { get { return _textFmt; } set { _textFmt = value; } }
		/// <summary>
		/// Uses the same flags and rectangle size as DrawTextAutoSize, so the measured size matches
		/// what that method draws for the same font and maxSize.
		/// </summary>
		public static Size GetTextAutoSize(Size maxSize, string text, Font font, Graphics g)
		{
			TextFormatFlags flags = DefaultTextFormat;
			var s = TextRenderer.MeasureText(g, text, font, maxSize, flags);
			return s;
		}
		/// <summary>
		/// Draws the control's text in the control's own colors; g is created and disposed under
		/// the same rule as in GetTextAutoSize.
		/// </summary>
		public static void DrawTextAutoSize(Size maxSize, Control canvas, Graphics g)
		{
			bool cleanup = g == null;
			try
			{
				if (cleanup)
					g = canvas.CreateGraphics();
				DrawTextAutoSize(maxSize, canvas.Text, canvas.Font, g, canvas.ForeColor, canvas.BackColor);
			}
			finally
			{
				if (cleanup && g != null)
					g.Dispose();
			}
		}
		/// <summary>
		/// The text is laid out in a rectangle anchored at the Graphics origin (0,0), not at any
		/// control's location.
		/// </summary>
		public static void DrawTextAutoSize(Size maxSize, string text, Font font, Graphics g, Color fore, Color back)
		{
			TextFormatFlags flags = DefaultTextFormat;
			TextRenderer.DrawText(g, text, font, new Rectangle(Point.Empty, maxSize),
				fore, back, flags);
		}
		static TextFormatFlags _textFmt = TextFormatFlags.WordBreak;
		/// <summary>
		/// Width of a vertical scrollbar and height of a horizontal one, read from system metrics
		/// on every access.
		/// </summary>
		public static Size ScrollbarSize { get { return new Size(SystemInformation.VerticalScrollBarWidth, SystemInformation.HorizontalScrollBarHeight); } }
	}

}
