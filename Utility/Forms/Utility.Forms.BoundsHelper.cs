/*
 * Enum values for positioning controls relative to one another and choosing how text is displayed.
 */
using System;
using System.Windows.Forms;

namespace Utility.Forms {
	internal enum ControlPositionTypes {
		Vertical = 1,
		Horizontal = 2
	}
	[Flags()]
	internal enum RelativeLayout {
		None = 0,
		RightOf = 1,
		LeftOf = 2,
		Below = 4,
		Above = 8,
		CenterVert = 4096,
		CenterHoriz = 8192,
		AlignTop = 16,
		AlignBottom = 32,
		AlignLeft = 64,
		AlignRight = 128,
		FarBottom = 256,
		FarLeft = 512,
		FarRight = 1024,
		FarTop = 2048,
		MatchHeight = 65536,
		MatchWidth = 131072,
		IgnoreMargins = 1048576,
		IgnorePadding = 2097152
	}
	public enum TextDisplayMode {
		TextBox = 1,
		Label = 2,
		AutoSize = 4,
		/// <summary>
		/// Composites are sums of distinct bits: AutoSizeLabel is 4 + 2 = 6, so masking with
		/// AutoSize still isolates the auto-size part.
		/// </summary>
		AutoSizeLabel = AutoSize + Label,
		AutoSizeTextBox = AutoSize + TextBox
	}
}
