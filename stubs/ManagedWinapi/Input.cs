// Stand-in for ManagedWinapi's input classes: MouseActions, Mouse, KeyboardKey, Hotkey and
// InputBlocker (ManagedWinapi is not served by any package registry). On this host the only
// windows are the program's own, so they work over the program's own input: key state comes from
// its key messages, hotkeys watch those messages, the blocker swallows them, and Mouse delivers
// clicks to the program's control under the point.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ManagedWinapi.Windows;
using WindowsTutorial;

namespace ManagedWinapi
{
    /// <summary>
    /// Mouse actions. LButtonDown/LButtonUp are other names for ButtonDown/ButtonUp, declared
    /// first so that the values print by their general names.
    /// </summary>
    [Flags]
    public enum MouseActions
    {
        None = 0,
        Move = 1,
        LButtonDown = 2,
        ButtonDown = 2,
        LButtonUp = 4,
        ButtonUp = 4,
        Click = 8,
        DoubleClick = 16,
        Wheel = 32,
        HWheel = 64,
    }

    public static class Mouse
    {
        private const int WheelDelta = 120;

        public static void Move(Point location)
        {
            Cursor.Position = location;
        }

        /// <summary>
        /// Performs a mouse action at a screen point (the cursor position when none is given): the
        /// cursor moves there and the program's control under it receives the action.
        /// </summary>
        public static void Send(MouseButtons button, MouseActions action, Point? location, int wheelCount)
        {
            if (location.HasValue)
                Cursor.Position = location.Value;
            Point p = location ?? Cursor.Position;

            SystemWindow win = SystemWindow.FromPoint(p);
            Control c = win == null ? null : win.GetControl();
            if (c == null)
                return;

            if (c.InvokeRequired)
                c.Invoke((MethodInvoker)(() => Deliver(c, button, action, p, wheelCount)));
            else
                Deliver(c, button, action, p, wheelCount);
        }

        private static void Deliver(Control c, MouseButtons button, MouseActions action, Point screenPoint, int wheelCount)
        {
            Point pt = c.PointToClient(screenPoint);
            bool dbl = (action & MouseActions.DoubleClick) != 0;
            bool click = dbl || (action & MouseActions.Click) != 0;
            bool down = click || (action & MouseActions.ButtonDown) != 0;
            bool up = click || (action & MouseActions.ButtonUp) != 0;

            if (down)
                Activate(c);
            for (int n = 1; n <= (dbl ? 2 : 1); n++)
            {
                var e = new MouseEventArgs(button, n, pt.X, pt.Y, 0);
                bool clicked = false, mouseClicked = false;
                EventHandler onClick = (s, a) => clicked = true;
                MouseEventHandler onMouseClick = (s, a) => mouseClicked = true;
                c.Click += onClick;
                c.MouseClick += onMouseClick;
                try
                {
                    if (down) Raise(c, "OnMouseDown", typeof(MouseEventArgs), e);
                    if (up) Raise(c, "OnMouseUp", typeof(MouseEventArgs), e);
                }
                finally
                {
                    c.Click -= onClick;
                    c.MouseClick -= onMouseClick;
                }

                // The control's own mouse-up handling may already have raised the click.
                if (click && !clicked)
                {
                    if (c is IButtonControl && button == MouseButtons.Left)
                        ((IButtonControl)c).PerformClick();
                    else
                        Raise(c, "OnClick", typeof(EventArgs), e);
                }
                if (click && !mouseClicked)
                    Raise(c, "OnMouseClick", typeof(MouseEventArgs), e);
                if (n == 2)
                {
                    Raise(c, "OnDoubleClick", typeof(EventArgs), e);
                    Raise(c, "OnMouseDoubleClick", typeof(MouseEventArgs), e);
                }
            }

            if ((action & MouseActions.Wheel) != 0)
                Raise(c, "OnMouseWheel", typeof(MouseEventArgs), new MouseEventArgs(MouseButtons.None, 0, pt.X, pt.Y, wheelCount * WheelDelta));

            if ((action & MouseActions.HWheel) != 0)
            {
                // WinForms has no horizontal wheel event: scroll the nearest scrollable container.
                Control s = c;
                while (s != null && !(s is ScrollableControl && ((ScrollableControl)s).HorizontalScroll.Visible))
                    s = s.Parent;
                if (s != null)
                {
                    var sc = (ScrollableControl)s;
                    Point pos = sc.AutoScrollPosition;
                    sc.AutoScrollPosition = new Point(-pos.X + wheelCount * sc.HorizontalScroll.SmallChange, -pos.Y);
                }
            }
        }

        /// <summary>A press activates the control's form and focuses the control, as a real click does.</summary>
        private static void Activate(Control c)
        {
            Form f = c.FindForm();
            if (f != null && Form.ActiveForm != f)
                f.Activate();
            if (c.CanFocus && !c.Focused)
                c.Focus();
        }

        private static void Raise(Control c, string method, Type argType, EventArgs e)
        {
            MethodInfo mi = typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic,
                null, new[] { argType }, null);
            mi.Invoke(c, new object[] { e });
        }
    }

    /// <summary>
    /// Key state of the program's keyboard input, tracked from its key messages, with the live
    /// modifier and mouse button state of WinForms.
    /// </summary>
    public static class KeyboardKey
    {
        public static bool IsKeyDown(Keys key)
        {
            return IsKeyDown(key, false);
        }

        /// <summary>
        /// Tells whether a key is down: as of the key messages processed so far, or with
        /// <paramref name="async"/> as of now (known live for modifiers and mouse buttons).
        /// </summary>
        public static bool IsKeyDown(Keys key, bool async)
        {
            KeyState.EnsureInstalled();
            Keys mods = key & Keys.Modifiers;
            if ((Control.ModifierKeys & mods) != mods)
                return false;

            Keys code = key & Keys.KeyCode;
            switch (code)
            {
                case Keys.None:
                    return true;
                case Keys.LButton: return (Control.MouseButtons & MouseButtons.Left) != 0;
                case Keys.RButton: return (Control.MouseButtons & MouseButtons.Right) != 0;
                case Keys.MButton: return (Control.MouseButtons & MouseButtons.Middle) != 0;
                case Keys.XButton1: return (Control.MouseButtons & MouseButtons.XButton1) != 0;
                case Keys.XButton2: return (Control.MouseButtons & MouseButtons.XButton2) != 0;
            }
            if (async)
            {
                Keys modifier = KeyCombination.ModifierOf(code);
                if (modifier != Keys.None)
                    return (Control.ModifierKeys & modifier) != 0;
            }
            return KeyState.IsDown(code);
        }
    }

    /// <summary>
    /// A key combination that fires <see cref="HotkeyPressed"/> while enabled, when the program
    /// receives it. Like a system hotkey, the key press is then not passed on.
    /// </summary>
    public class Hotkey : Component
    {
        private Keys _keyCode;
        private Keys _modifiers;
        private bool _windowsKey;
        private KeyCombination _keyPress;
        private bool _enabled;

        public event EventHandler HotkeyPressed;

        /// <summary>The key combination (set from its text form, e.g. "Ctrl+Shift+F11").</summary>
        public KeyCombination KeyPress
        {
            get { return _keyPress; }
            set
            {
                SetKeys(value.ToString());
                _keyPress = value;
            }
        }

        /// <summary>Enabling fails when another enabled hotkey of the program has the same keys.</summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (value == _enabled) return;
                if (value)
                {
                    if (_keyCode != Keys.None && KeyState.Hotkeys.Any(h => h._keyCode == _keyCode && h._modifiers == _modifiers && h._windowsKey == _windowsKey))
                        throw new InvalidOperationException("The hotkey is already in use.");
                    KeyState.EnsureInstalled();
                    KeyState.Hotkeys.Add(this);
                }
                else
                    KeyState.Hotkeys.Remove(this);
                _enabled = value;
            }
        }

        /// <summary>Parses text such as "Win+Shift+F6" or "Ctrl+Alt+D1".</summary>
        public static Hotkey Parse(string text)
        {
            var hk = new Hotkey();
            hk.SetKeys(text);
            return hk;
        }

        private void SetKeys(string text)
        {
            Keys code = Keys.None, mods = Keys.None;
            bool win = false;
            foreach (string part in (text ?? string.Empty).Split('+', ','))
            {
                string tok = part.Trim();
                switch (tok.ToLowerInvariant())
                {
                    case "": break;
                    case "ctrl": case "control": case "controlkey": mods |= Keys.Control; break;
                    case "alt": case "menu": mods |= Keys.Alt; break;
                    case "shift": case "shiftkey": mods |= Keys.Shift; break;
                    case "win": case "windows": case "lwin": case "rwin": win = true; break;
                    default:
                        if (code != Keys.None)
                            throw new FormatException("More than one key in hotkey \"" + text + "\".");
                        code = ParseKey(tok);
                        break;
                }
            }
            _keyCode = code;
            _modifiers = mods;
            _windowsKey = win;
        }

        private static Keys ParseKey(string tok)
        {
            if (tok.Length == 1 && char.IsDigit(tok[0]))
                return Keys.D0 + (tok[0] - '0');
            switch (tok.ToLowerInvariant())
            {
                case "esc": return Keys.Escape;
                case "del": return Keys.Delete;
                case "ins": return Keys.Insert;
                case "pgup": return Keys.PageUp;
                case "pgdn": return Keys.PageDown;
            }
            Keys key;
            if (char.IsDigit(tok[0]) || !Enum.TryParse(tok, true, out key))
                throw new FormatException("Unknown key \"" + tok + "\".");
            return key & Keys.KeyCode;
        }

        internal bool Matches(Keys code, Keys mods, bool windowsKey)
        {
            return _keyCode != Keys.None && code == _keyCode && mods == _modifiers && windowsKey == _windowsKey;
        }

        internal void OnHotkeyPressed()
        {
            if (HotkeyPressed != null)
                HotkeyPressed(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Enabled = false;
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Blocks the program's keyboard and mouse input for as long as it lives (until disposed).
    /// Input that the program performs itself (Mouse.Send) still takes place.
    /// </summary>
    public class InputBlocker : IDisposable, IMessageFilter
    {
        private bool _disposed;

        public InputBlocker()
        {
            Application.AddMessageFilter(this);
        }

        bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            return (m.Msg >= KeyState.WM_KEYFIRST && m.Msg <= KeyState.WM_KEYLAST) ||
                (m.Msg >= KeyState.WM_MOUSEFIRST && m.Msg <= KeyState.WM_MOUSELAST);
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            Application.RemoveMessageFilter(this);
        }
    }

    /// <summary>Watches the program's key messages: the pressed keys and the enabled hotkeys.</summary>
    internal class KeyState : IMessageFilter
    {
        internal const int WM_KEYFIRST = 0x100, WM_KEYDOWN = 0x100, WM_KEYUP = 0x101,
            WM_SYSKEYDOWN = 0x104, WM_SYSKEYUP = 0x105, WM_KEYLAST = 0x109,
            WM_MOUSEFIRST = 0x200, WM_MOUSELAST = 0x20E;

        internal static readonly List<Hotkey> Hotkeys = new List<Hotkey>();
        private static readonly HashSet<Keys> Down = new HashSet<Keys>();
        private static KeyState _filter;

        /// <summary>Starts watching on first use (on the thread that runs the program's windows).</summary>
        internal static void EnsureInstalled()
        {
            if (_filter != null) return;
            _filter = new KeyState();
            Application.AddMessageFilter(_filter);
        }

        internal static bool IsDown(Keys code)
        {
            lock (Down)
                return Down.Contains(code);
        }

        /// <summary>The key that stands for both sides of a modifier or Windows key, or None.</summary>
        private static Keys GenericOf(Keys code)
        {
            switch (KeyCombination.ModifierOf(code))
            {
                case Keys.Shift: return Keys.ShiftKey;
                case Keys.Control: return Keys.ControlKey;
                case Keys.Alt: return Keys.Menu;
            }
            return Keys.None;
        }

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg != WM_KEYDOWN && m.Msg != WM_SYSKEYDOWN && m.Msg != WM_KEYUP && m.Msg != WM_SYSKEYUP)
                return false;

            Keys code = (Keys)(int)(m.WParam.ToInt64() & 0xFFFF) & Keys.KeyCode;
            bool isDown = m.Msg == WM_KEYDOWN || m.Msg == WM_SYSKEYDOWN;
            Keys generic = GenericOf(code);
            lock (Down)
            {
                if (isDown)
                {
                    Down.Add(code);
                    if (generic != Keys.None) Down.Add(generic);
                }
                else
                {
                    Down.Remove(code);
                    if (generic != Keys.None) Down.Remove(generic);
                }
            }

            if (!isDown || generic != Keys.None || code == Keys.LWin || code == Keys.RWin)
                return false;

            bool win = IsDown(Keys.LWin) || IsDown(Keys.RWin);
            Hotkey hit = Hotkeys.FirstOrDefault(h => h.Matches(code, Control.ModifierKeys, win));
            if (hit == null)
                return false;
            hit.OnHotkeyPressed();
            return true;
        }
    }
}
