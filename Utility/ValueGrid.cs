/*
 * Stores a width-by-height grid of values in one row-major array, where cell (x, y) sits at index
 * x + y*width. Crop and Clone build their results through the virtual CreateDerived, so subclasses
 * get their own type back. CreateEmptyGrid and MergeWith replace the size and the array in place.
 * Data returns the live array, not a copy, so writes through it change the grid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Utility
{
	/// <summary>Represents a 2D array of value types.</summary>
	/// <typeparam name="T">
	/// Can be any value type.
	/// </typeparam>
	public class ValueGrid<T>
		where T : struct
	{
		#region Member Variables
		private T[] _data;
		private int _h, _w;
		#endregion
		#region Constructors
		public ValueGrid() : this(0, 0)
		{ }
		public ValueGrid(int width, int height) : this(new T[width * height], width, height)
		{ }
		public ValueGrid(T[] data, int width, int height)
		{
			_data = data;
			_h = height;
			_w = width;
		}
		#endregion
		#region Public Properties
		public int Width
		{
			get { return _w; }
		}

		public int Height
		{
			get { return _h; }
		}

		public Size Size
		{
			get { return new Size(_w, _h); }
		}

		public T[] Data
		{
			get { return _data; }
		}
		#endregion
		#region Public Methods & Operators
		public T this[int x, int y]
		{
			get
			{
				// With width 4, cell (1, 2) is index 1 + 2*4 = 9.
				return _data[x + y * _w];
			}
			set
			{
				_data[x + y * _w] = value;
			}
		}

		public T this[Point pt]
		{
			get
			{
				return this[pt.X, pt.Y];
			}
			set
			{
				this[pt.X, pt.Y] = value;
			}
		}

		public Rectangle Bounds
		{
			get
			{
				return new Rectangle(0, 0, _w, _h);
			}
		}

		public ValueGrid<T> Crop(Rectangle crop)
		{
			return Crop(crop.X, crop.Y, crop.Width, crop.Height);
		}

		/// <summary>
		/// Throws when the region runs past the right or bottom edge. It then copies h rows of w
		/// values each. For a crop at (2, 1) of size 3x2 on a width-5 grid, row 0 is read from
		/// index 7 into index 0 and row 1 from index 12 into index 3.
		/// </summary>
		public ValueGrid<T> Crop(int x, int y, int w, int h)
		{
			if (x + w > this._w || y + h > this._h)
				throw new ArgumentOutOfRangeException("crop",
					("The crop dimensions exceed the size of the image."));

			var nwImage = CreateDerived();
			nwImage.CreateEmptyGrid(w, h);
			var nwData = nwImage.Data;
			for(int dy = 0; dy < h; dy++)
			{
				ArrayAndListExtensions.CopyTo<T>(_data, nwData, x + (y + dy) * _w, dy * w, w);
			}

			return nwImage;
		}

		/// <summary>
		/// Discards the old contents; every cell starts at default(T).
		/// </summary>
		public void CreateEmptyGrid(int w, int h)
		{
			this._w = w;
			this._h = h;
			this._data = new T[w * h];
		}
		protected virtual void CloneFrom(ValueGrid<T> src)
		{
			this._h = src._h;
			this._w = src._w;
			// Cloning the array makes the copy independent, and since T is a value type the
			// elements themselves are copied.
			this._data = (T[])(src._data.Clone());
		}
		protected virtual ValueGrid<T> CreateDerived()
		{
			return new ValueGrid<T>();
		}

		/// <summary>
		/// Pastes the whole grid into dest with its top-left corner at (dstX, dstY), copying one
		/// row per call.
		/// </summary>
		public void CopyTo(ValueGrid<T> dest, int dstX, int dstY)
		{
			T[] destGrid = dest.Data;
			int dstWidth = dest.Width;

			for(int y = 0; y < this._h; y++)
			{
				ArrayAndListExtensions.CopyTo<T>(this._data, destGrid,
					y * _w, dstX + (dstY + y) * dstWidth, _w);
			}
		}

		/// <summary>
		/// Both grids are centred in a grid as large as the larger width and height. Offsets are
		/// rounded down, so width 2 inside width 5 starts at column 1. Cells that lhs does not
		/// cover reach mergeFunc as default(T). Merging a 4x2 lhs with a 2x4 rhs gives 4x4, with
		/// lhs at (0, 1) and rhs at (1, 0).
		/// </summary>
		public void MergeWith(ValueGrid<T> rhs, Func<T, T, T> mergeFunc)
		{
			var lhs = this;

			int newWidth = Math.Max(rhs.Width, lhs.Width);
			int newHeight = Math.Max(rhs.Height, lhs.Height);

			var mergedGrid = new ValueGrid<T>(newWidth, newHeight);
			lhs.CopyTo(mergedGrid,
				(newWidth - lhs.Width) / 2, (newHeight - lhs.Height) / 2);

			int rX = (newWidth - rhs.Width) / 2, rY = (newHeight - rhs.Height) / 2;
			for(int x = 0; x < rhs.Width; x++)
			{
				for(int y = 0; y < rhs.Height; y++)
				{
					mergedGrid[rX + x, rY + y] =
						mergeFunc(mergedGrid[rX + x, rY + y], rhs[x, y]);
				}
			}

			this._h = newHeight;
			this._w = newWidth;
			this._data = mergedGrid.Data;
		}

		/// <summary>
		/// CreateDerived picks the runtime type, then CloneFrom lets each class copy its own
		/// fields.
		/// </summary>
		public ValueGrid<T> Clone()
		{
			var clone = CreateDerived();
			clone.CloneFrom(this);
			return clone;
		}
		#endregion
	} // class ValueGrid<T>
} // namespace Utility
