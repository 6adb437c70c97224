/*
 * Converts between images and grids of 32-bit ARGB pixel values, one int per pixel. It reads and
 * writes bitmaps by locking their pixel memory and bulk-copying it to or from the grid's flat
 * array. FromImage loads a whole image and then crops it if a smaller region is asked for.
 * CreateDerived and CloneFrom are overridden so that the inherited Crop and Clone return ImageGrid
 * instances, and a clone also copies Name and Tag.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Utility.Drawing
{
	class ImageGrid : ValueGrid<int>
	{
		#region Member Variables
		private string _name;
		private object _tag;
		#endregion

		#region Constructors
		public ImageGrid() : base() { }
		public ImageGrid(int[] data, int width, int height)
			: base(data, width, height)
		{ }
		public ImageGrid(int width, int height) : base(width, height)
		{ }
		#endregion
		#region Public Members
		/// <summary>
		/// Copies Data straight to the bitmap's first scan line, so the bytes must match the 32bpp
		/// ARGB layout with Data holding Width*Height ints; a 3x2 grid copies 6 ints, which is 24
		/// bytes.
		/// </summary>
		public Bitmap GetImage()
		{
			var nwImage = new Bitmap(this.Width, this.Height,
				System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			var bounds = new Rectangle(0, 0, nwImage.Width, nwImage.Height);
			var bitmapData = nwImage.LockBits(bounds,
				System.Drawing.Imaging.ImageLockMode.WriteOnly, nwImage.PixelFormat);
			try
			{
				IntPtr pData = bitmapData.Scan0;

				Marshal.Copy(this.Data, 0, pData, this.Data.Length);
			}
			finally
			{
				nwImage.UnlockBits(bitmapData);
			}

			return nwImage;
		}

		#region Properties
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public object Tag
		{
			get { return _tag; }
			set { _tag = value; }
		}
		#endregion
		#region Factory Methods
		public static ImageGrid FromImage(Image src)
		{
			return FromImage(src, new Rectangle(Point.Empty, src.Size));
		}
		public static ImageGrid FromImage(Image src, Rectangle crop)
		{
			int[] argb;
			Rectangle bounds;
			// The copy is made through a new Bitmap, and LockBits with Format32bppArgb gives every
			// source format the same int layout.
			using(var image = new Bitmap(src))
			{
				bounds = new Rectangle(0, 0, image.Width, image.Height);

				var bitmapData = image.LockBits(bounds,
					System.Drawing.Imaging.ImageLockMode.ReadOnly,
					System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				try
				{
					IntPtr pData = bitmapData.Scan0;
					// Stride is bytes per row and can be negative for bottom-up bitmaps, hence
					// Abs; a 10-pixel-wide, 5-row image gives 40*5 = 200 bytes, which is 50 ints.
					int nArraySize = System.Math.Abs(bitmapData.Stride) * image.Height;
					// image data is an array of 32 bits
					argb = new int[nArraySize / 4];

					Marshal.Copy(pData, argb, 0, argb.Length);
				}
				finally
				{
					image.UnlockBits(bitmapData);
				}
			}

			var nwImage = new ImageGrid(argb, src.Width, src.Height);

			// A crop covering the whole image at the origin is skipped, and the full grid is
			// returned as is.
			if(crop.Location.IsEmpty && crop.Size == src.Size)
				return nwImage;
			return nwImage.Crop(crop);
		}
		#endregion
		#endregion
		protected override ValueGrid<int> CreateDerived()
		{
			return new ImageGrid();
		}
		/// <summary>
		/// src is expected to be an ImageGrid, which Clone supplies through CreateDerived; Crop
		/// builds a fresh grid and does not call this, so cropped grids have no Name or Tag.
		/// </summary>
		protected override void CloneFrom(ValueGrid<int> src)
		{
			var rhs = src as ImageGrid;
			this.Name = rhs.Name;
			this.Tag = rhs.Tag;
			base.CloneFrom(src);
		}
		/// <summary>
		/// Hides the base method only to return the ImageGrid type; the cast holds because
		/// CreateDerived makes an ImageGrid.
		/// </summary>
		public new ImageGrid Clone()
		{
			return base.Clone() as ImageGrid;
		}
		public new ImageGrid Crop(int x, int y, int w, int h)
		{
			return base.Crop(x, y, w, h) as ImageGrid;
		}
		public new ImageGrid Crop(Rectangle crop)
		{
			return base.Crop(crop) as ImageGrid;
		}
	} // class ImageGrid
} // namespace Utility.Drawing
