using System;
using System.Windows.Forms;
using Utility.Configuration;
using System.ComponentModel.Design.Serialization;

namespace Utility.Forms
{
	/// <summary>
	/// Bit flags; Default is zero, meaning none of the options set.
	/// </summary>
	[Flags]
	public enum LayoutFlags
	{
		// Normal flags
		Default = 0x0,
		CenterTextVertically = 0x1,
		DescriptionOnSameLine = 0x2,
		ClipDescription = 0x4
	}

#if SECOND_COPY // RelativeLayout is built from 001 Forms/Utility.Forms.BoundsHelper.cs
	/// <summary>
	/// Bits are grouped by range: placement low, alignment and far edges next, centering, size
	/// matching, then margin/padding overrides.
	/// </summary>
	[Flags]
	enum RelativeLayout
	{
		None = 0x0,
		RightOf = 0x1,
		LeftOf = 0x2,
		Below = 0x4,
		Above = 0x8,
		CenterVert = 0x1000,
		CenterHoriz = 0x2000,
		AlignTop = 0x10,
		AlignBottom = 0x20,
		AlignLeft = 0x40,
		AlignRight = 0x80,
		FarBottom = 0x100,
		FarLeft = 0x200,
		FarRight = 0x400,
		FarTop = 0x0800,
		MatchHeight = 0x10000,
		MatchWidth = 0x20000,
		IgnoreMargins = 0x100000,
		IgnorePadding = 0x200000,
	}
#endif
}
