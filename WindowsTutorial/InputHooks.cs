using System;
using System.Drawing;
using System.Windows.Forms;
using ManagedWinapi;

namespace WindowsTutorial
{
	/// <summary>
	/// Watches the input messages of the program's own windows while enabled, through a message
	/// filter of the application's message loop. An input whose handlers set Handled is swallowed:
	/// it never reaches its window.
	/// </summary>
	public abstract class InputHook : IInputHook, IMessageFilter
	{
		private bool _enabled;

		/// <summary>Whether the hook watches input. Set it on the thread that runs the program's windows.</summary>
		public bool Enabled
		{
			get { return _enabled; }
			set
			{
				if (value == _enabled)
					return;
				if (value)
					Application.AddMessageFilter(this);
				else
					Application.RemoveMessageFilter(this);
				_enabled = value;
			}
		}

		public void Start()
		{
			Enabled = true;
		}

		public void Stop()
		{
			Enabled = false;
		}

		bool IMessageFilter.PreFilterMessage(ref Message m)
		{
			return _enabled && OnMessage(ref m);
		}

		/// <summary>Raises the hook's event for an input message; returns true to swallow the message.</summary>
		protected abstract bool OnMessage(ref Message m);
	}

	/// <summary>Reports the key presses and releases of the program's windows.</summary>
	public class KeyHook : InputHook
	{
		private const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_SYSKEYDOWN = 0x104, WM_SYSKEYUP = 0x105;

		/// <summary>Occurs when a key goes down (repeatedly while held) or up.</summary>
		public event EventHandler<KeyHookEventArgs> KeyEvent;

		protected override bool OnMessage(ref Message m)
		{
			KeyEventType evt;
			switch (m.Msg)
			{
				case WM_KEYDOWN:
				case WM_SYSKEYDOWN:
					evt = KeyEventType.KeyDown;
					break;
				case WM_KEYUP:
				case WM_SYSKEYUP:
					evt = KeyEventType.KeyUp;
					break;
				default:
					return false;
			}

			var handler = KeyEvent;
			if (handler == null)
				return false;
			Keys key = (Keys)(int)(m.WParam.ToInt64() & 0xFFFF) & Keys.KeyCode;
			var e = new KeyHookEventArgs(evt, key, Environment.TickCount);
			handler(this, e);
			return e.Handled;
		}
	}

	/// <summary>
	/// Reports the mouse input of the program's windows: moves, button downs and ups, the clicks
	/// and double clicks they make, and wheel turns.
	/// </summary>
	public class MouseHook : InputHook
	{
		private const int WM_MOUSEMOVE = 0x200,
			WM_LBUTTONDOWN = 0x201, WM_LBUTTONUP = 0x202, WM_LBUTTONDBLCLK = 0x203,
			WM_RBUTTONDOWN = 0x204, WM_RBUTTONUP = 0x205, WM_RBUTTONDBLCLK = 0x206,
			WM_MBUTTONDOWN = 0x207, WM_MBUTTONUP = 0x208, WM_MBUTTONDBLCLK = 0x209,
			WM_MOUSEWHEEL = 0x20A, WM_XBUTTONDOWN = 0x20B, WM_XBUTTONUP = 0x20C, WM_XBUTTONDBLCLK = 0x20D,
			WM_MOUSEHWHEEL = 0x20E,
			WM_NCMOUSEMOVE = 0xA0,
			WM_NCLBUTTONDOWN = 0xA1, WM_NCLBUTTONUP = 0xA2, WM_NCLBUTTONDBLCLK = 0xA3,
			WM_NCRBUTTONDOWN = 0xA4, WM_NCRBUTTONUP = 0xA5, WM_NCRBUTTONDBLCLK = 0xA6,
			WM_NCMBUTTONDOWN = 0xA7, WM_NCMBUTTONUP = 0xA8, WM_NCMBUTTONDBLCLK = 0xA9,
			WM_NCXBUTTONDOWN = 0xAB, WM_NCXBUTTONUP = 0xAC, WM_NCXBUTTONDBLCLK = 0xAD;

		// The button last pressed, for the click that its release makes.
		private MouseButtons _downButton = MouseButtons.None;
		// The last click, for the double click that a second one close in time and place makes.
		private MouseButtons _clickButton = MouseButtons.None;
		private Point _clickLocation;
		private int _clickTime;

		/// <summary>Occurs on mouse input. Click and DoubleClick follow the ButtonUp that completes them.</summary>
		public event EventHandler<MouseHookEventArgs> MouseEvent;

		protected override bool OnMessage(ref Message m)
		{
			MouseActions action;
			MouseButtons button;
			bool cursorPoint = false;
			int delta = 0;
			long wParam = m.WParam.ToInt64();
			// A double-click message is the second press of a pair: it is reported as a press, and
			// the DoubleClick comes after its release, as after any click.
			switch (m.Msg)
			{
				case WM_NCMOUSEMOVE: cursorPoint = true; goto case WM_MOUSEMOVE;
				case WM_MOUSEMOVE: action = MouseActions.Move; button = MouseButtons.None; break;

				case WM_NCLBUTTONDOWN: case WM_NCLBUTTONDBLCLK: cursorPoint = true; goto case WM_LBUTTONDOWN;
				case WM_LBUTTONDOWN: case WM_LBUTTONDBLCLK: action = MouseActions.ButtonDown; button = MouseButtons.Left; break;
				case WM_NCLBUTTONUP: cursorPoint = true; goto case WM_LBUTTONUP;
				case WM_LBUTTONUP: action = MouseActions.ButtonUp; button = MouseButtons.Left; break;

				case WM_NCRBUTTONDOWN: case WM_NCRBUTTONDBLCLK: cursorPoint = true; goto case WM_RBUTTONDOWN;
				case WM_RBUTTONDOWN: case WM_RBUTTONDBLCLK: action = MouseActions.ButtonDown; button = MouseButtons.Right; break;
				case WM_NCRBUTTONUP: cursorPoint = true; goto case WM_RBUTTONUP;
				case WM_RBUTTONUP: action = MouseActions.ButtonUp; button = MouseButtons.Right; break;

				case WM_NCMBUTTONDOWN: case WM_NCMBUTTONDBLCLK: cursorPoint = true; goto case WM_MBUTTONDOWN;
				case WM_MBUTTONDOWN: case WM_MBUTTONDBLCLK: action = MouseActions.ButtonDown; button = MouseButtons.Middle; break;
				case WM_NCMBUTTONUP: cursorPoint = true; goto case WM_MBUTTONUP;
				case WM_MBUTTONUP: action = MouseActions.ButtonUp; button = MouseButtons.Middle; break;

				case WM_NCXBUTTONDOWN: case WM_NCXBUTTONDBLCLK: cursorPoint = true; goto case WM_XBUTTONDOWN;
				case WM_XBUTTONDOWN: case WM_XBUTTONDBLCLK: action = MouseActions.ButtonDown; button = XButton(wParam); break;
				case WM_NCXBUTTONUP: cursorPoint = true; goto case WM_XBUTTONUP;
				case WM_XBUTTONUP: action = MouseActions.ButtonUp; button = XButton(wParam); break;

				case WM_MOUSEWHEEL:
				case WM_MOUSEHWHEEL:
					action = m.Msg == WM_MOUSEWHEEL ? MouseActions.Wheel : MouseActions.HWheel;
					button = MouseButtons.None;
					delta = (short)((wParam >> 16) & 0xFFFF);
					cursorPoint = true;
					break;

				default:
					return false;
			}

			var handler = MouseEvent;
			if (handler == null)
				return false;

			Point location = GetLocation(ref m, cursorPoint);
			int time = Environment.TickCount;
			var e = new MouseHookEventArgs(action, button, location, delta, time);
			handler(this, e);

			if (action == MouseActions.ButtonDown)
				_downButton = button;
			else if (action == MouseActions.ButtonUp && button == _downButton)
			{
				_downButton = MouseButtons.None;
				RaiseClick(handler, button, location, time);
			}
			return e.Handled;
		}

		/// <summary>Reports the click that a release completes, and the double click when it is the second of a pair.</summary>
		private void RaiseClick(EventHandler<MouseHookEventArgs> handler, MouseButtons button, Point location, int time)
		{
			handler(this, new MouseHookEventArgs(MouseActions.Click, button, location, 0, time));

			Size near = SystemInformation.DoubleClickSize;
			bool isDouble = button == _clickButton
				&& unchecked(time - _clickTime) <= SystemInformation.DoubleClickTime
				&& Math.Abs(location.X - _clickLocation.X) <= near.Width / 2
				&& Math.Abs(location.Y - _clickLocation.Y) <= near.Height / 2;
			if (isDouble)
			{
				// A third click starts a new pair.
				_clickButton = MouseButtons.None;
				handler(this, new MouseHookEventArgs(MouseActions.DoubleClick, button, location, 0, time));
			}
			else
			{
				_clickButton = button;
				_clickLocation = location;
				_clickTime = time;
			}
		}

		private static MouseButtons XButton(long wParam)
		{
			return ((wParam >> 16) & 0xFFFF) == 2 ? MouseButtons.XButton2 : MouseButtons.XButton1;
		}

		/// <summary>
		/// The message's point on the screen: client coordinates are converted through its window.
		/// The wheel and non-client messages, whose point is in screen coordinates on Windows but in
		/// client coordinates under Mono, take the cursor position.
		/// </summary>
		private static Point GetLocation(ref Message m, bool cursorPoint)
		{
			if (cursorPoint)
				return Control.MousePosition;
			long lParam = m.LParam.ToInt64();
			var p = new Point((short)(lParam & 0xFFFF), (short)((lParam >> 16) & 0xFFFF));
			Control c = Control.FromHandle(m.HWnd);
			if (c == null || !c.IsHandleCreated)
				return Control.MousePosition;
			return c.PointToScreen(p);
		}
	}
}
