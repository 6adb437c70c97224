using System;

namespace Utility
{
	/// <summary>
	/// Tells how the process runs: 64-bit, or 32-bit on a 32-bit or a 64-bit system.
	/// </summary>
	public static class Wow64
	{
		public static string Wow64Status()
		{
			if (Environment.Is64BitProcess)
				return "64-bit";
			return Environment.Is64BitOperatingSystem ? "32-bit on 64-bit (WOW64)" : "32-bit";
		}
	}
}
