/*
 * Three-valued enum: False is 0 and also the default, True is 1, Mixed is -1.
 */
using System.Drawing.Drawing2D;

namespace Utility.Forms
{
	public enum Tristate
	{
		False = 0,
		True = 1,
		Mixed = -1
	}
}
