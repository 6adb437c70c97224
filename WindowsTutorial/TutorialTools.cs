using System;
using System.Collections.Generic;
using ManagedWinapi.Windows;

namespace WindowsTutorial
{
	/// <summary>
	/// Names the controls of a window by ClassNN: the class name, '#' and the control's 1-based
	/// number among the controls of the same class in its top-level window (parents before
	/// children, in child-window order), e.g. "Button#2".
	/// </summary>
	internal static class TutorialTools
	{
		/// <summary>
		/// The controls below a window by ClassNN (numbered within that window), ignoring case.
		/// </summary>
		public static Dictionary<string, IntPtr> GetControlList(SystemWindow parent)
		{
			var list = new Dictionary<string, IntPtr>(StringComparer.OrdinalIgnoreCase);
			var counts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			foreach (var win in parent.AllDescendantWindows)
			{
				string className = win.ClassName;
				int n;
				counts.TryGetValue(className, out n);
				counts[className] = ++n;
				list[FormatClassNN(className, n)] = win.HWnd;
			}

			return list;
		}

		/// <summary>
		/// The ClassNN of a control within its top-level window; empty for a top-level window.
		/// </summary>
		public static string GetControlClassNN(SystemWindow win)
		{
			var root = win.RootParent;
			if (root == null || root == win)
				return string.Empty;

			string className = win.ClassName;
			int n = 0;
			foreach (var w in root.AllDescendantWindows)
			{
				if (string.Equals(w.ClassName, className, StringComparison.OrdinalIgnoreCase))
				{
					n++;
					if (w == win)
						return FormatClassNN(className, n);
				}
			}

			return string.Empty;
		}

		private static string FormatClassNN(string className, int n)
		{
			return className + "#" + n;
		}
	}
}
