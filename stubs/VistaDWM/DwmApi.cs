// Stand-in for the VistaDWM glass-frame helper (Desktop Window Manager calls). This host has no
// desktop composition, so composition reports off and the frame calls do nothing.
using System;

namespace VistaDWM
{
	public static class DwmApi
	{
		public struct MARGINS
		{
			public int Left, Right, Top, Bottom;

			public MARGINS(int left, int right, int top, int bottom)
			{
				Left = left;
				Right = right;
				Top = top;
				Bottom = bottom;
			}
		}

		public static bool DwmIsCompositionEnabled()
		{
			return false;
		}

		public static void DwmExtendFrameIntoClientArea(IntPtr hWnd, MARGINS margins)
		{
		}
	}
}
