/*
 * Holds Win32 message and DrawText flag constants, P/Invoke declarations into user32 and gdi32,
 * and ApiRect, an edge-based rectangle that converts implicitly to and from
 * System.Drawing.Rectangle. The two SendMessage entries bind the same export with different
 * parameter types, so a tab-stop array or a pair of scroll counts can be passed directly.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;

namespace Utility
{
  internal static class Win32
	{
		/// <summary>
		/// Sent through SendMessageTabStops with the entry count as wParam and the tab-stop array
		/// as lParam.
		/// </summary>
		public const int EM_SETTABSTOPS = 0x00CB;
		/// <summary>
		/// DT_* values are DrawText format bits and may be OR-ed together; DT_LEFT and DT_TOP are
		/// zero, so they apply whenever no other alignment bit is set.
		/// </summary>
		public const int DT_CALCRECT = 0x00000400;
		public const int DT_CENTER = 0x00000001;
		public const int DT_LEFT = 0x00000000;
		public const int DT_RIGHT = 0x00000002;
		public const int DT_TOP = 0x00000000;
		public const int DT_WORDBREAK = 0x00000010;
		/// <summary>
		/// Sent through SendMessageLineScroll, where wParam carries the characters to scroll
		/// horizontally and lParam the lines to scroll vertically.
		/// </summary>
		public const int EM_LINESCROLL = 0x00B6;
		/// <summary>
		/// Bar selectors passed as nBar to GetScrollPos and SetScrollPos.
		/// </summary>
		public const int SB_HORZ = 0x0;
		public const int SB_VERT = 1;
		private const string drawdll = "gdi32.dll";
		/// <summary>
		/// SetLastError lets callers read the failure code with Marshal.GetLastWin32Error right
		/// after the call.
		/// </summary>
		[DllImport("user32", EntryPoint="SendMessage", CallingConvention=CallingConvention.Winapi, CharSet=CharSet.Auto, SetLastError=true)]
		public static extern int SendMessageTabStops(System.IntPtr hWnd, int msg, int wParamCount, int[] lParamArray);
		[DllImport("user32.dll", EntryPoint="keybd_event", CallingConvention=CallingConvention.Winapi, CharSet=CharSet.Auto, SetLastError=true)]
		public static extern void SendKeyPress(byte bVk, byte bScan, uint dwFlags, System.UIntPtr dwExtraInfo);
		[DllImport("gdi32.dll", CallingConvention=CallingConvention.Winapi, CharSet=CharSet.Auto, SetLastError=true)]
		public static extern int DeleteObject(System.IntPtr hObject);
		/// <summary>
		/// lpRect is passed by ref so DrawText can write it back; with DT_CALCRECT the call fills
		/// in the text bounds instead of drawing.
		/// </summary>
		[DllImport("user32", CallingConvention=CallingConvention.Winapi, CharSet=CharSet.Auto, SetLastError=true)]
		public static extern int DrawText(System.IntPtr hdc, string lpStr, int nCount, ref ApiRect lpRect, int wFormat); 
		[DllImport("gdi32.dll", CallingConvention=CallingConvention.Winapi, CharSet=CharSet.Auto, SetLastError=true)]
		public static extern System.IntPtr SelectObject(System.IntPtr hdc, System.IntPtr hObject);
		[DllImport("user32.dll", CallingConvention=CallingConvention.Winapi, SetLastError=false)]
		public static extern int GetScrollPos(System.IntPtr hWnd, int nBar);
		[DllImport("user32.dll", CallingConvention=CallingConvention.Winapi, SetLastError=false)]
		public static extern int SetScrollPos(System.IntPtr hWnd, int nBar, int nPos, bool bRedraw);
		[DllImport("user32", EntryPoint="SendMessage", CallingConvention=CallingConvention.Winapi, SetLastError=true)]
		public static extern int SendMessageLineScroll(System.IntPtr hWnd, int wMsg, int scrollCharsHorizontal, int scrollLinesVertical);
		/// <summary>
		/// Fields are declared Left, Top, Right, Bottom, and C# structs default to sequential
		/// layout, so the struct matches the native RECT that DrawText expects.
		/// </summary>
		public struct ApiRect
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
			/// <summary>
			/// Edges come from location plus size: location (10,20) with size (30,40) yields Right
			/// 40 and Bottom 60.
			/// </summary>
			public ApiRect(Point location, Size size)
			{
				Left = location.X;
				Top = location.Y;
				Right = size.Width + Left;
				Bottom = size.Height + Top;
			}
			public ApiRect(int left, int top, int right, int bottom)
			{
				Left = left;
				Top = top;
				Right = right;
				Bottom = bottom;
			}
			/// <summary>
			/// Width and Height are computed from the edges, so they are negative when Right is
			/// less than Left or Bottom is less than Top.
			/// </summary>
			public int Width{get{return Right - Left;}}
			public int Height{get{return Bottom - Top;}}
			/// <summary>
			/// Both conversions go through the four edge coordinates, so a round trip keeps the
			/// rectangle unchanged.
			/// </summary>
			public static implicit operator Rectangle(ApiRect r)
			{
				return Rectangle.FromLTRB(r.Left, r.Top, r.Right, r.Bottom);
			}
			public static implicit operator ApiRect(Rectangle r)
			{
				return new ApiRect(r.Left, r.Top, r.Right, r.Bottom);
			}
		}
	}

	/// <summary>
	/// Bits may be combined; HorizontalCenter | VerticalCenter centers on both axes in
	/// ControlHelper.Center.
	/// </summary>
	[Flags]
	public enum ControlPositionTypes
	{
		HorizontalCenter = 0x2,
		VerticalCenter = 0x1
	}

	/// <summary>
	/// PositionRelativeTo reads one horizontal placement bit, one vertical placement bit, the
	/// ExtendWidth and ExtendHeight sizing bits and the two Ignore modifiers; when several bits for
	/// one axis are set, that axis's else-if order decides.
	/// </summary>
	[Flags]
	public enum RelativeLayout
	{
		None = 0,
		RightOf = 0x1,
		LeftOf = 0x2,
		Extended = 0x10,
		Collapsed = 0x20,
		Below = 0x4,
		Above = 0x8,
      
		EndsAtLeftSide = 0x40,
		StartsAtRightSide = 0x80,
		OccupiesVertical = 0x1000,
		OccupiesLeftSide = 0x200,
		OccupiesRightSide = 0x400,
		OccupiesAbove = 0x800,
		OccupiesOverlappingBottom = 0x4000,
		OccupiesOverlappingLeft = 0x8000,
		OccupiesHorizontal = 0x2000,
		OccupiesOverlappingRight = 0x40000,
		OccupiesBelow = 0x100,
		OccupiesOverlappingTop = 0x80000,
		SameVerticalPosition = 0x400000,
      
		ExtendHeight = 0x010000,
		ExtendWidth = 0x020000,
		IgnoreReferenceMargin = 0x100000,
		IgnoreReferenceLimit = 0x200000

	}
}
