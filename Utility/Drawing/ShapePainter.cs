/*
 * Builds rounded-rectangle outlines as GraphicsPaths, draws them, and blends two colours.
 * GetRoundedRect makes one outline. GetThickRoundedRects and DrawRoundedRect repeat it on ever
 * smaller rectangles to give a border thicker than one pixel.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Utility.Drawing
{
    internal class ShapePainter
    {
        public static GraphicsPath GetRoundedRect(Rectangle bounds, int cornerSize)
        {
            var graphicsPath = new GraphicsPath();
            // cornerSize is capped at a quarter of the width and of the height. For example,
            // 100x40 with 8 keeps 8, 20x40 with 8 drops to 5, and anything under 4 wide ends at 0,
            // which gives a square corner.
            if (cornerSize > bounds.Width / 4)
                cornerSize = bounds.Width / 4;
            if (cornerSize > bounds.Height / 4)
                cornerSize = bounds.Height / 4;
            if (cornerSize == 0)
                graphicsPath.AddRectangle(bounds);
            else
            {
                var arc = new Rectangle(bounds.Location, new Size(cornerSize, cornerSize));
                graphicsPath.AddArc(arc, 180, 90);
                // After the top-left arc the box shrinks by 2, so for 0,0,100,40 and corner 8 the
                // other arcs span x 90..98 and y 30..38, inside 98x38.
                bounds.Size -= new Size(2, 2);
                int colAdd = arc.Width/2;
                int rowAdd = arc.Height/2;
                int left = bounds.Left + colAdd;
                int right = bounds.Right - colAdd;
                int top = bounds.Top + rowAdd;
                int bottom = bounds.Bottom - rowAdd;
                arc.X = right - colAdd;
                graphicsPath.AddArc(arc, 270, 90);
                arc.Y = bottom - rowAdd;
                graphicsPath.AddArc(arc, 0, 90);
                arc.X = bounds.Left;
                graphicsPath.AddArc(arc, 90, 90);
                graphicsPath.CloseFigure();
            }
            return graphicsPath;
        }

        public static GraphicsPath GetThickRoundedRects(Rectangle bounds, int cornerSize, int borderWidth)
        {
            var gp = GetRoundedRect(bounds, cornerSize);
            // Each pass shrinks the width by 2 and then the height by 2, adding a path after each,
            // so borderWidth n yields 2n-1 separate figures; the caller disposes the returned
            // path.
            for (int i = 1; i < borderWidth; i++)
            {
                bounds.Inflate(-1, 0);
                gp.AddPath(GetRoundedRect(bounds, cornerSize), false);
                bounds.Inflate(0, -1);
                gp.AddPath(GetRoundedRect(bounds, cornerSize), false);
            }
            return gp;
        }

        public static void DrawRoundedRect(Graphics g, Rectangle r, Color color, int cornerSize, int borderWidth)
        {
            GraphicsUnit oldPGU =
                g.PageUnit;
            // Pixel units make each Inflate step one device pixel; the old unit is restored before
            // returning.
            g.PageUnit = GraphicsUnit.Pixel;
            Pen p = new Pen(color, 1);
            p.Alignment = PenAlignment.Inset;
            var gp = GetRoundedRect(r, cornerSize);
            g.DrawPath(p, gp);
            gp.Dispose();
            for (int i = 1; i < borderWidth; i++)
            {
                r.Inflate(-1, 0);
                gp = GetRoundedRect(r, cornerSize);
                g.DrawPath(p, gp);
                gp.Dispose();
                r.Inflate(0, -1);
                gp = GetRoundedRect(r, cornerSize);
                g.DrawPath(p, gp);
                gp.Dispose();
            }
            g.PageUnit = oldPGU;
            p.Dispose();
        }

        public static Color MixColors(Color c1, Color c2, float mixRatio)
        {
            // Linear blend: ratio 0 gives c1 and 1 gives c2, and halfway from 0 to 255 gives 127
            // after truncation. Ratios outside 0..1 can leave 0..255, which Color.FromArgb rejects
            // with an exception.
            int alpha = (int)(c1.A + (c2.A - c1.A)*mixRatio);
            int red = (int)(c1.R + (c2.R - c1.R)*mixRatio);
            int green = (int)(c1.G + (c2.G - c1.G)*mixRatio);
            int blue = (int)(c1.B + (c2.B - c1.B)*mixRatio);
            return Color.FromArgb(alpha, red, green, blue);
        }
    }
}
