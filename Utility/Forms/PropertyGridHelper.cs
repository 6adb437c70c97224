/*
 * Adjusts a PropertyGrid's layout: the splitter moves by simulated Ctrl+arrow keystrokes once the
 * grid gets focus, and the description pane's line count is set through reflection on private
 * child controls. MoveSplitterPercent turns a percentage into a keystroke count for MoveSplitter.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;


namespace Utility.Forms
{
	internal static class PropertyGridHelper
	{
		public const string StringCollectionEditorType = "System.Windows.Forms.Design.StringCollectionEditor,System.Design,Version=2.0.0.0,Culture=neutral,PublicKeyToken=b03f5f7f11d50a3a";

		/// <summary>
		/// Move PG splitter by percent. 
		/// </summary>
		public static void MoveSplitterPercent(PropertyGrid pg, int percent, Action onComplete)
		{
			percent -= 50;
			// Percent is centred on 50, so lower values move left; for example, percent 80, child
			// width 300 and a 17-pixel scroll bar give (267 * 30 / 3) / 100 = 26.7, truncated to
			// 26.
			int jumpsToRight = (int)( ((pg.Controls[2].Width - 16 - SystemInformation.VerticalScrollBarWidth) * percent /3) / 100f);
			MoveSplitter(pg, jumpsToRight, onComplete);
		}
		/// <summary>
		/// Move the PG splitter by sending keystrokes once the grid has focus.
		/// </summary>
		public static void MoveSplitter(PropertyGrid pg, int jumpsToRight, Action onComplete)
		{
			EventHandler eh = null;
			eh = delegate(object o, EventArgs e)
				{
                    // focus is then returned to the control, just as well.
					PropertyGridHelper.MoveSplitterFocused(pg, jumpsToRight);
					// The handler removes itself, so the keystrokes are sent only on the first
					// Enter after this call.
					pg.Enter -= eh;
					if (onComplete != null) onComplete();
				};

			pg.Enter += eh;
			var frm = pg.FindForm();
			// Clearing the active control first makes the reassignment raise Enter even when the
			// grid already had focus.
			if (frm.ActiveControl == pg) frm.ActiveControl = null;
			frm.ActiveControl = pg;
		}

		private static void MoveSplitterFocused(PropertyGrid pg, int jumpsToRight)
		{
			int step;
			byte key;
			if (jumpsToRight < 0)
			{
				step = -jumpsToRight;
				key = (byte)Keys.Left;

			}
			else
			{
				step = jumpsToRight;
				key = (byte)Keys.Right;

			}

            // keybd_event input goes to the focused control; flag 0 presses and flag 2 releases,
            // so Ctrl stays down around each arrow press.
            Win32.SendKeyPress((byte)Keys.ControlKey, 0x9D, 0, UIntPtr.Zero);
			for (int i = 0; i < step; i++)
			{
                Win32.SendKeyPress(key, 0x9E, 0, UIntPtr.Zero);
                Win32.SendKeyPress(key, 0x9E, 2, UIntPtr.Zero);

			}

			Win32.SendKeyPress((byte)Keys.ControlKey, 0x9D, 2, UIntPtr.Zero);

			
		}

		public static void ResizeDescriptionArea(PropertyGrid grid, int lines)
		{
            try
            {
                PropertyInfo property = grid.GetType().GetProperty("Controls");
                Control.ControlCollection controls = (Control.ControlCollection)property.GetValue(grid, null);
                foreach (var t in controls)
                {
                    Type controlType = t.GetType();
                    if ("DocComment" == controlType.Name)
                    {

                        // The non-public userSized field on the pane's base type is set before
                        // Lines is written; a missing member throws, and the exception is written
                        // to Trace.
                        FieldInfo userSizedField = controlType.BaseType.GetField("userSized", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                       
                        userSizedField.SetValue(t, true);

                        property = controlType.GetProperty("Lines");
                        property.SetValue(t, lines, null);
                        grid.HelpVisible = true;
                        break;
                    }
                }

               

            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }
		}



	}
}
