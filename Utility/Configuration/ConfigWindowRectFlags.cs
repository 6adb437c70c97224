/*
 * Bit flags choosing which saved window-rectangle parts and states apply.
 */
using System;

namespace Utility.Configuration
{
	[Flags]
	internal enum ConfigWindowRectFlags
	{
		LoadLocation = 0x01,
		LoadSize = 0x02,
		AllowMinState = 0x04,
		AllowMaxState = 0x08,

		/// <summary>
		/// Minimized state is left out of the default.
		/// </summary>
		DefaultFlags = (LoadLocation | LoadSize | AllowMaxState)
	}
}
