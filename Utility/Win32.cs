using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Utility
{
	/// <summary>
	/// Thin P/Invoke declarations and constants for user32 and gdi32 used by the form helpers;
	/// constant values must match the Win32 headers.
	/// </summary>
	internal static class Win32
	{
		// dll names.
		private const string drawdll = "gdi32.dll";

		// used with textboxes.
		public const int EM_SETTABSTOPS = 0x00CB;

		// vs drawtext flags.
		public const int DT_CALCRECT = 0x400;
		public const int DT_CENTER = 1;
		public const int DT_LEFT = 0;
		public const int DT_RIGHT = 2;
		public const int DT_TOP = 0;
		public const int DT_WORDBREAK = 0x10;
 
		// used with textboxes, specifically vertical centering
		// of text.
		public const int EM_LINESCROLL = 0x00B6;

		// used with textboxes.
		public const int SB_HORZ = 0;
		public const int SB_VERT = 1;

		/// <summary>
		/// The message takes a count in wParam and an int array in lParam, so this overload of
		/// SendMessage marshals the array directly.
		/// </summary>
		[DllImport("user32", EntryPoint = "SendMessage", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern int SendMessageTabStops(IntPtr hWnd, int msg, int wParamCount, int[] lParamArray);

		/// <summary>
		/// Flags value 2 passed by callers marks a key release; 0 marks a key press.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "keybd_event", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern void SendKeyPress(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

		[DllImport("gdi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern int DeleteObject(
			IntPtr hObject // handle to graphic object
			);

		/// <summary>
		/// With DT_CALCRECT in wFormat nothing is drawn; the rect is updated to the size the text
		/// needs and the return value is the text height, zero on failure.
		/// </summary>
		[DllImport("user32", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern int DrawText(IntPtr hdc,string lpStr,int nCount,ref ApiRect lpRect,int wFormat);

		[DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static extern IntPtr SelectObject(
			IntPtr hdc, // handle of device context
			IntPtr hObject // handle of object 
			);

		// used with textboxes, vertically centering line text. 
		[DllImport("user32.dll")]
		public static extern int GetScrollPos(IntPtr hWnd, int nBar);
		// used with textboxes, vertically centering line text. 
		[DllImport("user32.dll")]
		public static extern int SetScrollPos(IntPtr hWnd, int nBar, int nPos, bool bRedraw);

		// used with textboxes, vertically centering line text.
		[DllImport("user32", EntryPoint = "SendMessage", SetLastError=true)]
		public static extern int SendMessageLineScroll(IntPtr hWnd, int wMsg, int scrollCharsHorizontal, int scrollLinesVertical);

		// used to flash a window's taskbar button.
		public const int FLASHW_STOP = 0;
		public const int FLASHW_TRAY = 2;
		[DllImport("user32.dll")]
		public static extern bool FlashWindowEx(ref FLASHWINFO pwfi);
		// structs

		[StructLayout(LayoutKind.Sequential)]
		public struct FLASHWINFO
		{
			public int cbSize;
			public IntPtr hwnd;
			public int dwFlags;
			public int uCount;
			public int dwTimeout;
		}

		/// <summary>
		/// Provides the bounds of a rectangle that can be directly marshalled through to the
		/// underlying win32 api.  This struct is identical to the System.Drawing.Rectangle
		/// struct, however the X and Y properties have been expanded into Left, Top, Right,
		/// and Bottom properties.  Consumers of the ApiRect struct can implicitly convert
		/// to and from System.Drawing.Rectangle.
		/// </summary>
		public struct ApiRect
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;

			/// <summary>
			/// Right and Bottom are exclusive edges, e.g. location (10,5) with size (30,20) gives
			/// Right 40 and Bottom 25.
			/// </summary>
			public ApiRect(Point location, Size size)
			{
				
				this.Left = location.X;
				this.Top = location.Y;
				this.Right = size.Width + this.Left;
				this.Bottom = size.Height + this.Top;
			}
			/// <summary>
			/// Creates a new ApiRect from the Left, Top, Right and Bottom points.
			/// </summary>
			public ApiRect(int left, int top, int right, int bottom)
			{
				this.Left = left;
				this.Top = top;
				this.Right = right;
				this.Bottom = bottom;
			}
			/// <summary>
			/// Width is Right minus Left, so a rect built from location and size returns the
			/// original width.
			/// </summary>
			public int Width
			{
				get
				{
					return this.Right - this.Left;
				}
			}
			
			/// <summary>
			/// Provides the height of the ApiRect.  Accessing hte height property is equivalent
			/// to Bottom - Top.
			/// </summary>
			public int Height
			{
				get
				{
					return this.Bottom - this.Top;
				}
			}    
			/// <summary>
			/// Implicitly converts an ApiRect to a standard Rectangle.
			/// </summary>
			public static implicit operator System.Drawing.Rectangle(ApiRect r)
			{            
				// FromLTRB keeps the same edges, so converting to Rectangle and back loses
				// nothing.
				return System.Drawing.Rectangle.FromLTRB(r.Left, r.Top, r.Right, r.Bottom);
			}
			/// <summary>
			/// Implicitly converts a standard Rectangle to an ApiRect.
			/// </summary>
			public static implicit operator ApiRect(System.Drawing.Rectangle r)
			{            
				return new ApiRect(r.Left, r.Top, r.Right, r.Bottom);
			}
		}
	}
}
