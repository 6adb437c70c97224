using System;
using System.Windows.Forms;

namespace Utility.Windows {
	/// <summary>
	/// Taskbar tabs of windows. Showing a tab stands for a form's ShowInTaskbar, so only the
	/// program's own forms can be reached by handle there; flashing goes through user32.
	/// </summary>
	public static class Taskbar {
		/// <summary>
		/// Shows or hides the taskbar tab of the window; a handle that is not one of the
		/// program's forms is left alone.
		/// </summary>
		public static void ShowTab(IntPtr hWnd, bool show) {
			var frm = Control.FromHandle(hWnd) as Form;
			if (frm == null || frm.IsDisposed || frm.ShowInTaskbar == show) return;
			if (frm.InvokeRequired)
				frm.Invoke((Action)(() => frm.ShowInTaskbar = show));
			else frm.ShowInTaskbar = show;
		}

		/// <summary>
		/// Flashes the window's taskbar tab <paramref name="count"/> times (or stops flashing when
		/// <paramref name="flash"/> is false).
		/// </summary>
		public static void FlashTaskbarTab(IntPtr hWnd, int count, bool flash) {
			var info = new Win32.FLASHWINFO {
				cbSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(Win32.FLASHWINFO)),
				hwnd = hWnd,
				dwFlags = flash ? Win32.FLASHW_TRAY : Win32.FLASHW_STOP,
				uCount = count
			};
			Win32.FlashWindowEx(ref info);
		}
	}
}
