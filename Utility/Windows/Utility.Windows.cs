/*
 * Declares the shell taskbar list COM interface for adding, removing and activating a window's
 * taskbar button by handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace Utility.Windows {
	#region Taskbar Utilities//Interop Classes
	[ComImportAttribute()]
	[GuidAttribute("56FDF342-FD6D-11D0-958A-006097C9A090")]
	[InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface ITaskbarList {
		/// <summary>
		/// Methods bind by vtable slot, so their order must stay as declared.
		/// </summary>
		[PreserveSig()]
		void HrInit();
		[PreserveSig()]
		void AddTab(IntPtr hwnd);
		[PreserveSig()]
		void DeleteTab(IntPtr hwnd);
		[PreserveSig()]
		void ActivateTab(IntPtr hwnd);
		[PreserveSig()]
		void SetActiveAlt(IntPtr hwnd);
	}
	#endregion
}
