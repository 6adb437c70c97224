#region Using Directives

using System;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;

using Utility;
#endregion

namespace Utility.Forms
{
    /// <summary>
    /// Provides various helper methods for working with controls.
    /// </summary>
	internal static class ControlHelper
    {
		/// <summary>
		/// Center the specified control in container.
		/// </summary>
        public static void Center(Control c, Control container, ControlPositionTypes position)
        {

            // The VCenter flag sets the horizontal position; e.g. client width 200, control width
            // 50, no padding or margin gives Left 75.
            if ((position & ControlPositionTypes.Vertical) != 0) c.Left = container.Padding.Left + c.Margin.Left + (container.ClientSize.Width - c.Width - container.Padding.Horizontal - c.Margin.Horizontal) / 2;
            // The HCenter flag sets the vertical position, the mirror of the line above; integer
            // division rounds an odd leftover down.
            if ((position & ControlPositionTypes.Horizontal) != 0) c.Top = container.Padding.Top + c.Margin.Top + (container.ClientSize.Height - c.Height - container.Padding.Vertical - c.Margin.Vertical) / 2;

        }

		/// <summary>
		/// Positions a control relative to the current reference using the similar layout logic to the macaron framework.
		/// </summary>
        public static void PositionRelativeTo(this Control c, Control reference, RelativeLayout posFlags)
        {
            // None returns before any reads, so c is not touched at all.
            if (posFlags == RelativeLayout.None) return;

            // Margins stay empty unless margins are honoured below; reference may be null, in
            // which case its bounds are the empty rectangle at the origin.
            Padding referenceMargins = Padding.Empty, componentMargins;

            Padding componentPadding = Padding.Empty;
            Rectangle referenceBounds = reference == null ? Rectangle.Empty : reference.Bounds;

            // Starts the control margins as empty so IgnoreMargins leaves both margins at zero.
            componentMargins = referenceMargins;

            // when using alignment flags, then add the margins and padding into the view.
            if ((posFlags & RelativeLayout.IgnoreMargins) == 0)
            {
                componentMargins = c.Margin;
                if (reference != null) referenceMargins = reference.Margin;
            }

            if ((posFlags & RelativeLayout.IgnorePadding) == 0)
            {            
                // Parent padding is used only by the Layout* flags; with no parent it stays empty.
                if (c.Parent != null) componentPadding = c.Parent.Padding;
            }
            // default:
            // check the layout types and apply them.
            if ((posFlags & RelativeLayout.MatchHeight) != 0)
            {
                // Height and width are copied before positioning because the Left, Above,
                // AlignRight and AlignBottom cases subtract the new size.
                c.Height = referenceBounds.Height + referenceMargins.Vertical - componentMargins.Vertical;
            }
            if ((posFlags & RelativeLayout.MatchWidth) != 0)
            {
                c.Width = referenceBounds.Width + referenceMargins.Horizontal - componentMargins.Horizontal;
            }
            // Only the first matching horizontal flag applies, in this order, so combining flags
            // such as Right and AlignLeft gives Right.
            if ((posFlags & RelativeLayout.RightOf) != 0)
            {
                // layout autowidth c on right. 
               c.Left  = referenceBounds.Right + referenceMargins.Right + componentMargins.Left;
            }
            else if ((posFlags & RelativeLayout.LeftOf) != 0)
            {
                // layout autowidth c on left. 
                c.Left = referenceBounds.Left - referenceMargins.Left - componentMargins.Right - c.Width;
            }
            else if ((posFlags & RelativeLayout.AlignLeft) != 0)
            {
                // The reference's outer edge, reference left minus its margin, becomes the start
                // of the control's margin box.
                c.Left = referenceBounds.Left - referenceMargins.Left + componentMargins.Left;
            }
            else if ((posFlags & RelativeLayout.AlignRight) != 0)
            {
                c.Left = referenceBounds.Right + referenceMargins.Right - componentMargins.Right - c.Width;
            }
            else if ((posFlags & RelativeLayout.FarLeft) != 0)
            {
                c.Left = componentPadding.Left + componentMargins.Left;
            }
            else if ((posFlags & RelativeLayout.FarRight) != 0)
            {
                // Needs a parent; measured from the parent's client width.
                c.Left = c.Parent.ClientSize.Width - componentPadding.Right - componentMargins.Right - c.Width;
            
            }
            else if ((posFlags & RelativeLayout.CenterHoriz) != 0)
            {
                // E.g. reference at 100 with width 80 and a control of width 40 with no margins
                // gives Left 120.
                c.Left = referenceBounds.Left + (referenceBounds.Width + referenceMargins.Horizontal - c.Width - componentMargins.Horizontal) / 2;
            }

            // Vertical flags are tested independently of the horizontal ones, again first match
            // wins.
            if ((posFlags & RelativeLayout.Below) != 0)
            {
                c.Top = referenceBounds.Bottom + referenceMargins.Bottom + componentMargins.Top;
            }
            else if ((posFlags & RelativeLayout.Above) != 0)
            {
                c.Top = referenceBounds.Top - referenceMargins.Top - componentMargins.Bottom - c.Height;
            }
            else if ((posFlags & RelativeLayout.AlignTop) != 0)
            {
                c.Top = referenceBounds.Top - referenceMargins.Top + componentMargins.Top;
            }
            else if ((posFlags & RelativeLayout.AlignBottom) != 0)
            {
                c.Top = referenceBounds.Bottom + referenceMargins.Bottom - componentMargins.Bottom - (c.Height);
            }
            else if ((posFlags & RelativeLayout.FarTop) != 0)
            {
                c.Top = componentPadding.Top + componentMargins.Top;
            }
            else if ((posFlags & RelativeLayout.FarBottom) != 0)
            {
                // Needs a parent; uses the parent's client height, excluding any border or caption.
                c.Top = c.Parent.ClientSize.Height - componentPadding.Bottom - componentMargins.Bottom - c.Height;
            }
            else if ((posFlags & RelativeLayout.CenterVert) != 0)
            {
                c.Top = referenceBounds.Top + (referenceBounds.Height + referenceMargins.Vertical - c.Height - componentMargins.Vertical) / 2;
            }
        }
     
		/// <summary>
		/// Copy the value of all writable, browsable properties except Name from the source to dest.
		/// </summary>
		/// <param name="source">Object to copy values from.</param>
		/// <param name="dest">Object to store copied values in.</param>
        internal static void CopyProperties(Control source, Control dest)
        {
            PropertyDescriptorCollection properties;
            
            properties = TypeDescriptor.GetProperties(source);
            string propertyName;
            // Copies only writable, browsable, non design-time properties and never Name;
            // properties whose setter throws are logged and skipped, so the copy is partial rather
            // than aborted.
            foreach (PropertyDescriptor property in properties)
            {
                if (property.DesignTimeOnly || property.IsReadOnly)
                {
                    continue;
                }
                
                propertyName = property.Name;
                if(propertyName == "Name")
                {
                    continue;
                }

                if (!property.IsBrowsable)
                {
                    continue;
                }

                try
                {
                    property.SetValue(dest, property.GetValue(source));
                }
                catch (Exception eProperty)
                {
                    Debug.Print("Could not set property {0} on {1} \"{2}\": {3}.".Fmt(propertyName, dest.GetType().Name, dest.Name, eProperty.Message));
                }
            }
        }

        /// <summary>
        /// Shared by every measure and draw call; changing it through DefaultTextFormat affects all
        /// callers.
        /// </summary>
        static TextFormatFlags _textFmt = TextFormatFlags.WordBreak;

		/// <summary>
		/// Get the size required to contain the text content of this control.
		/// </summary>
		public static Size GetTextAutoSize(Size maxSize, Control canvas)
        {
            return GetTextAutoSize(maxSize, canvas.Text, canvas, null);
        }
        /// <summary>
		/// Get the size required to contain the given text using the font of this control.
		/// </summary>
		public static Size GetTextAutoSize(Size maxSize, string text, Control canvas, Graphics g)
        {
            // Only a Graphics created here is disposed; a caller's Graphics is left open.
            bool createdGraphics = g == null;
            try
            {
                // get certain information from the container.
                if (createdGraphics) g = canvas.CreateGraphics();
               return GetTextAutoSize(maxSize, text, canvas.Font, g);
            }
            finally
            {
                if (createdGraphics && g != null)
                    g.Dispose();
            }
        }
        /// <summary>
        /// The default formatting flags for all TextRenderer methods. 
        /// </summary>
        public static TextFormatFlags DefaultTextFormat
        {
            get { return _textFmt; }
            set { _textFmt = value; }
        }

		/// <summary>
		/// Measure the text within the given maximum size.
		/// </summary>
        public static Size GetTextAutoSize(Size maxSize, string text, Font font, Graphics g)
        {

            TextFormatFlags flags = DefaultTextFormat;

            // WordBreak wraps text to maxSize.Width; the returned height can exceed
            // maxSize.Height.
            return TextRenderer.MeasureText(g, text, font, maxSize, flags);
        }

        public static void DrawTextAutoSize(Size maxSize, Control canvas, Graphics g)
        {
            bool createdGraphics = g == null;
            try
            {
                // get certain information from the container.
                if (createdGraphics) g = canvas.CreateGraphics();
                DrawTextAutoSize(maxSize, canvas.Text, canvas.Font, g, canvas.ForeColor, canvas.BackColor);
            }
            finally 
            {
                if (createdGraphics && g != null)
                    g.Dispose();
            }
        }
        /// <summary>
        /// Draws at the origin of g clipped to maxSize, with the same flags used for measuring so
        /// drawn and measured sizes agree.
        /// </summary>
        public static void DrawTextAutoSize(Size maxSize, string text, Font font, Graphics g, Color fore, Color back)
        {

            TextFormatFlags flags = DefaultTextFormat;
            TextRenderer.DrawText(g, text, font, new Rectangle(Point.Empty, maxSize), fore, back, flags);
        }
        /// <summary>
        /// Gets the size of the scroll bars used for the <see cref="System.Windows.Forms.Control"/>. 
        /// </summary>
        public static Size ScrollbarSize
        {
            // Width is the vertical bar's width and Height the horizontal bar's height from system
            // settings.
            get  { return new Size(SystemInformation.VerticalScrollBarWidth, SystemInformation.HorizontalScrollBarHeight); }
        }
    }
}
