using System;
using System.Windows.Forms;

namespace Utility.Windows {
	/// <summary>
	/// Taskbar tabs of windows. This host has no taskbar: a tab stands for a form's ShowInTaskbar,
	/// and only the program's own forms can be reached by handle.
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
		/// <paramref name="flash"/> is false). With no taskbar on this host there is nothing to flash.
		/// </summary>
		public static void FlashTaskbarTab(IntPtr hWnd, int count, bool flash) {
		}
	}
}
