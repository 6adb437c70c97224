#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

#endregion


namespace Utility.Drawing
{
    internal static class ImageHelper
    {
        /// <summary>
        /// Largest raw distance between two colours, used to scale ColorDistance. Four channels of
        /// 0..255 give at most sqrt(4 * 255^2) = 510, so a fully transparent black against opaque
        /// white scores 1.0.
        /// </summary>
        public const double MAX_COLOR_DISTANCE = 510.0;

        /// <summary>
        /// Returns a new bitmap the size of img with the disabled look drawn at 0,0 over bgColor.
        /// The caller owns and must dispose the result; img is left untouched.
        /// </summary>
        public static Bitmap GetDisabledImage(Image img, Color bgColor)
        {
            var newImage = new Bitmap(img.Width, img.Height);
            var graphics = Graphics.FromImage(newImage);

            ControlPaint.DrawImageDisabled(graphics, img, 0, 0, bgColor);

            graphics.Dispose();

            return newImage;
        }

        public static Rectangle Zoom(Size outer, Size originalInnerSize)
        {
            return Zoom(new Rectangle(0, 0, outer.Width, outer.Height), originalInnerSize);
        }

        /// <summary>
        /// Scales originalInnerSize to fit inside outer through ZoomedInside, so the returned
        /// rectangle is in outer's coordinates.
        /// </summary>
        public static Rectangle Zoom(Rectangle outer, Size originalInnerSize)
        {
            var inner = new Rectangle(Point.Empty, originalInnerSize);

            return inner.ZoomedInside(outer);
        }

        public static Bitmap GetGrayscaleImage(Image img)
        {
            // Every output channel gets the same weighted luminance: 30% red, 59% green, 11% blue.
            // The weights add up to 1, so white stays white; alpha passes through unchanged.
            float[][] matrix =
                new[]
            {
                new[] {0.3f, 0.3f, 0.3f, 0, 0},
                new[] {0.59f, 0.59f, 0.59f, 0, 0},
                new[] {0.11f, 0.11f, 0.11f, 0, 0},
                new float[] {0, 0, 0, 1, 0},
                new float[] {0, 0, 0, 0, 1}
            };

            return ReColorImage(img, matrix);
        }

        /// <summary>
        /// Scales each channel on its own. For example r = 0.5 halves red, and a = 0.5 makes the
        /// image half as opaque.
        /// </summary>
        public static Bitmap ReColorImage(Image img, float r, float g, float b, float a)
        {
            float[][] matrix =
                new[]
            {
                new float[] {r, 0, 0, 0, 0},
                new float[] {0, g, 0, 0, 0},
                new float[] {0, 0, b, 0, 0},
                new float[] {0, 0, 0, a, 0},
                new float[] {0, 0, 0, 0, 1}
            };

            return ReColorImage(img, matrix);
        }

        /// <summary>
        /// Draws img through a 5x5 ColorMatrix into a new bitmap of the same size. The matrix must
        /// be 5x5 for the ColorMatrix constructor. The fifth row adds a fixed offset per channel.
        /// </summary>
        public static Bitmap ReColorImage(Image img, float[][] matrix)
        {
            var newImage = new Bitmap(img.Width, img.Height);
            var graphics = Graphics.FromImage(newImage);
            var colorMatrix = new ColorMatrix(matrix);
            var attributes = new ImageAttributes();

            attributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            graphics.DrawImage(img, new Rectangle(0, 0, img.Width, img.Height),
                0, 0, img.Width, img.Height, GraphicsUnit.Pixel, attributes);

            graphics.Dispose();

            return newImage;
        }

        /// <summary>
        /// Pushes partial alpha to the extremes. A pixel below threshold becomes fully transparent
        /// and one above it becomes opaque. A pixel exactly at threshold keeps its alpha. This
        /// reads one pixel at a time with GetPixel and SetPixel, so the cost grows with the pixel
        /// count.
        /// </summary>
        public static Image FlattenAlpha(this Image img, int threshold)
        {
            var bmp = new Bitmap(img);
            var graphics = Graphics.FromImage(bmp);

            for (var x = 0; x < bmp.Width; x++)
                for (var y = 0; y < bmp.Height; y++)
                {
                    var c = bmp.GetPixel(x, y);

                    if (c.A < threshold && c.A != 0)
                        bmp.SetPixel(x, y, Color.FromArgb(0, c));
                    else if (c.A > threshold && c.A != 255)
                        bmp.SetPixel(x, y, Color.FromArgb(255, c));
                }

            graphics.Dispose();

            return bmp;
        }

        /// <summary>
        ///     Calculates the pythagorean distance between two colors. Note that
        ///     colors are compared per-channel - so a full red is not "closer" to
        ///     a mixed color containing more than one primary color even if the result
        ///     is visually closer.
        /// </summary>
        /// <param name="c1"></param>
        /// <param name="c2"></param>
        /// <returns></returns>
        public static double ColorDistance(Color c1, Color c2)
        {
            //distance = square-root of the sum of the squares of each vector value distance...
            var d = Math.Sqrt(
                (Sqr(c1.A - c2.A)
                 + Sqr(c1.R - c2.R)
                 + Sqr(c1.G - c2.G)
                 + Sqr(c1.B - c2.B))
            );
            // Returns a value from 0 (identical colours) to 1 (as far apart as the four channels
            // allow).
            return (d / MAX_COLOR_DISTANCE);
        }

        private static double Sqr(double value) {return value*value;}
    }

#if SECOND_COPY // ImageGrid is built from 001 Drawing/ImageGrid.cs
    /// <summary>
    /// A grid of 32-bit ARGB pixel values, one int per pixel, that can be cropped and cloned and
    /// turned back into a Bitmap.
    /// </summary>
    internal class ImageGrid:ValueGrid<int>
    {
        #region Constructors

        public ImageGrid() {}
        public ImageGrid(int[] data, int width, int height):base(data,width,height) {}
        public ImageGrid(int width, int height):base(width,height) {}

        #endregion

        #region Fields

        #endregion

        #region Public Methods

        public Bitmap GetImage() {
            // Format32bppArgb has a stride of exactly Width * 4, so Data is expected to hold Width
            // * Height ints, copied row by row without padding.
            var image = new Bitmap( Width, Height, PixelFormat.Format32bppArgb );

            // Lock the bitmap's bits.  
            var rect = new Rectangle( 0, 0, image.Width, image.Height );
            var bmpData = image.LockBits( rect, ImageLockMode.WriteOnly, image.PixelFormat );

            // UnlockBits runs in finally so the bitmap is never left locked if the copy throws.
            try {
                // Get the address of the first line.
                var ptr = bmpData.Scan0;
                Marshal.Copy( Data, 0, ptr, Data.Length );
            }
            finally {
                // Unlock the bits.
                image.UnlockBits( bmpData );
            }
            return image;
        }

        #endregion

        #region Public Properties

        public string Name { get; set; }

        public object Tag { get; set; }
        #endregion

        #region Public Static Methods

        public static ImageGrid FromImage(Image src) {
            return FromImage(src,new Rectangle(Point.Empty, src.Size));
        }

        /// <summary>
        /// Copies the whole bitmap in its own pixel format and only crops afterwards. An int per
        /// pixel assumes 4 bytes per pixel, as in 32bpp formats. Other formats would give a buffer
        /// that doesn't line up with Width * Height.
        /// </summary>
        public static ImageGrid FromImage( Image src, Rectangle crop ) {
            int[] data;
            int dataMemSize;
            Rectangle r;
            IntPtr ptr;
            using ( Bitmap b = new Bitmap( src ) ) {
                r = new Rectangle( 0, 0, b.Width, b.Height );
                var bData = b.LockBits( r, ImageLockMode.ReadOnly, b.PixelFormat );
                try {
                    ptr = bData.Scan0;
                    // Stride can be negative for bottom-up bitmaps, hence Abs. The total is the
                    // byte count, divided by 4 to get ints.
                    dataMemSize = Math.Abs( bData.Stride ) * b.Height;
                    data = new int[ dataMemSize / 4 ];
                    Marshal.Copy( ptr, data, 0, data.Length );
                }
                finally { b.UnlockBits( bData ); }
            }

            var grid = new ImageGrid( data, src.Width, src.Height );
            // Skips the crop copy when the crop covers the whole image.
            if ( crop.Location.IsEmpty && crop.Size == src.Size ) return grid;
            else return grid.Crop( crop );
        }

        #endregion

        #region Protected Methods

        protected override ValueGrid<int> CreateDerived() { return new ImageGrid(); }

        /// <summary>
        /// Copies Name and Tag before the base copies the grid data. src must be an ImageGrid, or
        /// src2 is null and reading Name throws.
        /// </summary>
        protected override void CloneFrom( ValueGrid<int> src ) {
            var src2 = src as ImageGrid;
            Name = src2.Name;
            Tag = src2.Tag;
            base.CloneFrom( src );
        }
        #endregion

        /// <summary>
        /// These hide the base versions so callers get an ImageGrid without casting. They rely on
        /// CreateDerived returning ImageGrid.
        /// </summary>
        public new ImageGrid Clone() {
            return base.Clone() as ImageGrid;
        }

        public new ImageGrid Crop( int x, int y, int w, int h ) {
            return base.Crop( x, y, w, h ) as ImageGrid;
        }

        public new ImageGrid Crop( Rectangle crop ) {
            return base.Crop( crop ) as ImageGrid;
        }
    }
#endif
}
