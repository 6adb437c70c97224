using System;
using System.Drawing;
using System.Windows.Forms;
using ManagedWinapi;

namespace WindowsTutorial
{
	/// <summary>
	/// A keyboard or mouse input seen by an input hook. A handler that sets <see cref="Handled"/>
	/// keeps the input from reaching its window.
	/// </summary>
	public abstract class InputHookEventArgs : EventArgs
	{
		protected InputHookEventArgs(int time)
		{
			Time = time;
		}

		/// <summary>Set to swallow the input; a later handler may clear it again to let it through.</summary>
		public bool Handled { get; set; }

		/// <summary>When the input came, in milliseconds of the system tick count.</summary>
		public int Time { get; private set; }

		/// <summary>The input in words, without the handled state.</summary>
		protected abstract string Describe();

		public override string ToString()
		{
			return Handled ? Describe() + " (handled)" : Describe();
		}
	}

	/// <summary>A key going down or up.</summary>
	public class KeyHookEventArgs : InputHookEventArgs
	{
		public KeyHookEventArgs(KeyEventType evt, Keys key, int time)
			: base(time)
		{
			Event = evt;
			Key = key;
		}

		public KeyEventType Event { get; private set; }

		/// <summary>The key code, without modifier flags.</summary>
		public Keys Key { get; private set; }

		protected override string Describe()
		{
			return "Key " + Event + " " + Key;
		}
	}

	/// <summary>A mouse move, button action or wheel turn, at a point on the screen.</summary>
	public class MouseHookEventArgs : InputHookEventArgs
	{
		public MouseHookEventArgs(MouseActions action, MouseButtons button, Point location, int delta, int time)
			: base(time)
		{
			Action = action;
			Button = button;
			Location = location;
			Delta = delta;
		}

		public MouseActions Action { get; private set; }

		/// <summary>The button acted on; None for moves and wheel turns.</summary>
		public MouseButtons Button { get; private set; }

		/// <summary>The cursor position in screen coordinates.</summary>
		public Point Location { get; private set; }

		/// <summary>The wheel rotation (a multiple of 120 per notch, positive away from the user); 0 for other actions.</summary>
		public int Delta { get; private set; }

		protected override string Describe()
		{
			string s = "Mouse " + Action + (Button == MouseButtons.None ? "" : " " + Button) + " @" + Location.X + "," + Location.Y;
			return Delta == 0 ? s : s + " Delta " + Delta;
		}
	}
}
