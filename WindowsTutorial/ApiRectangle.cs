using System;
using System.Runtime.InteropServices;

namespace WindowsTutorial
{
	/// <summary>A rectangle in the layout of the Windows API's RECT: left, top, right and bottom edges.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct ApiRectangle
	{
		public static readonly ApiRectangle Empty = new ApiRectangle();

		public int Left;
		public int Top;
		public int Right;
		public int Bottom;

		public ApiRectangle(int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public int Width
		{
			get { return Right - Left; }
		}

		public int Height
		{
			get { return Bottom - Top; }
		}

		/// <summary>True when the rectangle has no area.</summary>
		public bool IsEmpty
		{
			get { return Width <= 0 || Height <= 0; }
		}
	}
}
