// Stand-in for ManagedWinapi.Windows.SystemWindow (the ManagedWinapi library is not served by any
// package registry). On this host the only windows are the program's own, so a SystemWindow wraps
// the handle of one of this process's WinForms controls. Any other handle is an invalid window:
// it does not exist and its properties are empty.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace ManagedWinapi.Windows
{
    public class SystemWindow
    {
        private static readonly PropertyInfo CreateParamsProperty =
            typeof(Control).GetProperty("CreateParams", BindingFlags.Instance | BindingFlags.NonPublic);

        private readonly IntPtr _hwnd;
        private readonly bool _isDesktop;

        public SystemWindow(IntPtr hwnd)
        {
            _hwnd = hwnd;
        }

        public SystemWindow(Control control)
            : this(control.Handle)
        {
        }

        /// <summary>Wraps the same window as another wrapper (used by the typed wrappers).</summary>
        protected SystemWindow(SystemWindow window)
        {
            _hwnd = window._hwnd;
            _isDesktop = window._isDesktop;
        }

        private SystemWindow(bool isDesktop)
        {
            _isDesktop = isDesktop;
        }

        /// <summary>The desktop: its children are the program's top-level windows.</summary>
        public static SystemWindow DesktopWindow
        {
            get { return new SystemWindow(true); }
        }

        public IntPtr HWnd
        {
            get { return _hwnd; }
        }

        /// <summary>The live control behind the handle, or null when there is none.</summary>
        internal Control GetControl()
        {
            if (_isDesktop || _hwnd == IntPtr.Zero)
                return null;
            Control c = Control.FromHandle(_hwnd);
            return (c == null || c.IsDisposed) ? null : c;
        }

        public bool Exists
        {
            get { return _isDesktop || GetControl() != null; }
        }

        public string Text
        {
            get
            {
                Control c = GetControl();
                return c == null ? string.Empty : c.Text;
            }
        }

        /// <summary>The window class of a WinForms control is its type name.</summary>
        public string ClassName
        {
            get
            {
                if (_isDesktop) return "#32769";
                Control c = GetControl();
                return c == null ? string.Empty : c.GetType().Name;
            }
        }

        public bool Visible
        {
            get
            {
                if (_isDesktop) return true;
                Control c = GetControl();
                return c != null && c.Visible;
            }
        }

        /// <summary>The window's own visible flag: setting it shows or hides the window.</summary>
        public bool VisibilityFlag
        {
            get { return Visible; }
            set
            {
                Control c = GetControl();
                if (c != null) c.Visible = value;
            }
        }

        public bool Enabled
        {
            get
            {
                if (_isDesktop) return true;
                Control c = GetControl();
                return c != null && c.Enabled;
            }
        }

        /// <summary>Position relative to the parent's client area (screen for top-level windows).</summary>
        public Point Location
        {
            get
            {
                if (_isDesktop) return SystemInformation.VirtualScreen.Location;
                Control c = GetControl();
                return c == null ? Point.Empty : c.Location;
            }
        }

        public Size Size
        {
            get
            {
                if (_isDesktop) return SystemInformation.VirtualScreen.Size;
                Control c = GetControl();
                return c == null ? Size.Empty : c.Size;
            }
        }

        public Rectangle ScreenRectangle
        {
            get
            {
                if (_isDesktop) return SystemInformation.VirtualScreen;
                Control c = GetControl();
                if (c == null) return Rectangle.Empty;
                return c.Parent == null ? c.Bounds : c.Parent.RectangleToScreen(c.Bounds);
            }
        }

        /// <summary>The window style that WinForms computes for the control.</summary>
        public WindowStyleFlags Style
        {
            get
            {
                CreateParams cp = GetCreateParams();
                return cp == null ? 0 : (WindowStyleFlags)cp.Style;
            }
        }

        public WindowExStyleFlags ExtendedStyle
        {
            get
            {
                CreateParams cp = GetCreateParams();
                return cp == null ? 0 : (WindowExStyleFlags)cp.ExStyle;
            }
        }

        private CreateParams GetCreateParams()
        {
            Control c = GetControl();
            return c == null ? null : (CreateParams)CreateParamsProperty.GetValue(c, null);
        }

        /// <summary>Only forms are minimized or maximized; any other window is Normal.</summary>
        public FormWindowState WindowState
        {
            get
            {
                Form f = GetControl() as Form;
                return f == null ? FormWindowState.Normal : f.WindowState;
            }
            set
            {
                Form f = GetControl() as Form;
                if (f != null) f.WindowState = value;
            }
        }

        /// <summary>Every existing window belongs to this process.</summary>
        public Process Process
        {
            get { return Exists ? Process.GetCurrentProcess() : null; }
        }

        /// <summary>The parent window; null for top-level windows.</summary>
        public SystemWindow Parent
        {
            get
            {
                Control c = GetControl();
                return (c == null || c.Parent == null) ? null : new SystemWindow(c.Parent);
            }
        }

        /// <summary>The top-level window that contains this one (itself for a top-level window).</summary>
        public SystemWindow RootParent
        {
            get
            {
                Control c = GetControl();
                if (c == null) return null;
                while (c.Parent != null)
                    c = c.Parent;
                return new SystemWindow(c);
            }
        }

        /// <summary>The direct child windows, in z-order (topmost first).</summary>
        public SystemWindow[] AllChildWindows
        {
            get
            {
                if (_isDesktop) return AllToplevelWindows;
                Control c = GetControl();
                if (c == null) return new SystemWindow[0];
                return c.Controls.Cast<Control>()
                    .Where(ch => ch.IsHandleCreated && !ch.IsDisposed)
                    .Select(ch => new SystemWindow(ch))
                    .ToArray();
            }
        }

        /// <summary>All windows below this one, each parent before its children.</summary>
        public SystemWindow[] AllDescendantWindows
        {
            get
            {
                var list = new List<SystemWindow>();
                AddDescendants(this, list);
                return list.ToArray();
            }
        }

        private static void AddDescendants(SystemWindow win, List<SystemWindow> list)
        {
            foreach (SystemWindow child in win.AllChildWindows)
            {
                list.Add(child);
                AddDescendants(child, list);
            }
        }

        /// <summary>
        /// Tells whether this window lies inside <paramref name="ancestor"/>: below it in the parent
        /// chain, or (with includeOwned) inside a form that it owns.
        /// </summary>
        public bool IsDescendantOf(SystemWindow ancestor, bool includeSelf, bool includeOwned)
        {
            if (ancestor == null) return false;
            if (ancestor._isDesktop) return Exists && (includeSelf || !_isDesktop);

            Control target = ancestor.GetControl();
            Control c = GetControl();
            if (target == null || c == null) return false;
            if (!includeSelf && c == target) return false;

            while (c != null)
            {
                if (c == target) return true;
                if (c.Parent != null)
                    c = c.Parent;
                else
                    c = includeOwned && c is Form ? ((Form)c).Owner : null;
            }
            return false;
        }

        /// <summary>True when the window under the point is this window or one of its children.</summary>
        public bool IsDirectlyUnderPoint(Point p)
        {
            SystemWindow w = FromPoint(p);
            return w != null && w.IsDescendantOf(this, true, false);
        }

        /// <summary>Makes the window's form the active (foreground) window.</summary>
        public void Activate()
        {
            Control c = GetControl();
            if (c == null) return;
            Form f = c as Form ?? c.FindForm();
            if (f != null)
                f.Activate();
            if (c != f && c.CanFocus)
                c.Focus();
        }

        public void BringToTop()
        {
            Control c = GetControl();
            if (c != null) c.BringToFront();
        }

        /// <summary>Draws a frame in the given color on the window; it stays until the window repaints.</summary>
        public void Highlight(Color color)
        {
            Control c = GetControl();
            if (c == null) return;
            using (Graphics g = c.CreateGraphics())
            using (var pen = new Pen(color, 3))
            {
                Rectangle r = c.ClientRectangle;
                g.DrawRectangle(pen, r.X + 1, r.Y + 1, r.Width - 3, r.Height - 3);
            }
        }

        /// <summary>The active form of the program; setting it activates the window's form.</summary>
        public static SystemWindow ForegroundWindow
        {
            get
            {
                Form f = Form.ActiveForm;
                return (f == null || !f.IsHandleCreated) ? null : new SystemWindow(f);
            }
            set
            {
                if (value != null) value.Activate();
            }
        }

        /// <summary>The program's open forms.</summary>
        public static SystemWindow[] AllToplevelWindows
        {
            get
            {
                return Application.OpenForms.Cast<Form>()
                    .Where(f => f.IsHandleCreated && !f.IsDisposed)
                    .Select(f => new SystemWindow(f))
                    .ToArray();
            }
        }

        public static SystemWindow[] FilterToplevelWindows(Predicate<SystemWindow> predicate)
        {
            return AllToplevelWindows.Where(w => predicate(w)).ToArray();
        }

        /// <summary>
        /// The first top-level window with the given class name and title (ignoring case); a null
        /// argument matches any value.
        /// </summary>
        public static SystemWindow Find(string className, string windowName)
        {
            return AllToplevelWindows.FirstOrDefault(w =>
                (className == null || string.Equals(w.ClassName, className, StringComparison.OrdinalIgnoreCase)) &&
                (windowName == null || string.Equals(w.Text, windowName, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Window classes are a Win32 notion; here a window's class is its control type, so a
        /// registered class name has nothing to set up.
        /// </summary>
        public static void RegisterClassName(string className)
        {
        }

        /// <summary>
        /// The deepest visible, enabled window under a screen point: open menus first, then the
        /// program's forms from the top of the z-order down. Null when the point is on none of them.
        /// </summary>
        public static SystemWindow FromPoint(Point p)
        {
            foreach (Control top in TopLevelControlsInZOrder())
            {
                if (!top.Visible || !top.IsHandleCreated || !top.Bounds.Contains(p))
                    continue;
                Control c = top;
                Control child;
                while ((child = ChildAtPoint(c, p)) != null)
                    c = child;
                return new SystemWindow(c);
            }
            return null;
        }

        private static Control ChildAtPoint(Control parent, Point p)
        {
            if (!parent.RectangleToScreen(parent.ClientRectangle).Contains(p))
                return null;
            foreach (Control child in parent.Controls)
            {
                if (child.Visible && child.Enabled && child.IsHandleCreated &&
                    parent.RectangleToScreen(child.Bounds).Contains(p))
                    return child;
            }
            return null;
        }

        private static List<Control> TopLevelControlsInZOrder()
        {
            var list = new List<Control>(SystemMenu.OpenDropDowns());
            Form active = Form.ActiveForm;
            List<Form> forms = Application.OpenForms.Cast<Form>().Reverse().ToList();
            // Top-most forms lie above the others; among the rest the active form is on top, then
            // the later-opened ones above the earlier ones.
            list.AddRange(forms.Where(f => f.TopMost));
            if (active != null && !active.TopMost && forms.Contains(active))
                list.Add(active);
            list.AddRange(forms.Where(f => !f.TopMost && f != active));
            return list;
        }

        /// <summary>
        /// The chain from a window up to its top-level window, each paired with its index among
        /// its siblings.
        /// </summary>
        public static List<KeyValuePair<SystemWindow, int>> GetFullHierarchy(SystemWindow window, bool rootFirst)
        {
            var list = new List<KeyValuePair<SystemWindow, int>>();
            for (SystemWindow w = window; w != null; w = w.Parent)
            {
                SystemWindow parent = w.Parent;
                SystemWindow[] siblings = parent == null ? AllToplevelWindows : parent.AllChildWindows;
                list.Add(new KeyValuePair<SystemWindow, int>(w, Array.IndexOf(siblings, w)));
            }
            if (rootFirst)
                list.Reverse();
            return list;
        }

        public override bool Equals(object obj)
        {
            SystemWindow other = obj as SystemWindow;
            return !ReferenceEquals(other, null) && other._hwnd == _hwnd && other._isDesktop == _isDesktop;
        }

        public override int GetHashCode()
        {
            return _hwnd.GetHashCode() ^ (_isDesktop ? 1 : 0);
        }

        public static bool operator ==(SystemWindow a, SystemWindow b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(SystemWindow a, SystemWindow b)
        {
            return !(a == b);
        }
    }

    /// <summary>Win32 window styles (WS_*).</summary>
    [Flags]
    public enum WindowStyleFlags : uint
    {
        OVERLAPPED = 0x00000000,
        MAXIMIZEBOX = 0x00010000,
        MINIMIZEBOX = 0x00020000,
        THICKFRAME = 0x00040000,
        SYSMENU = 0x00080000,
        HSCROLL = 0x00100000,
        VSCROLL = 0x00200000,
        DLGFRAME = 0x00400000,
        BORDER = 0x00800000,
        CAPTION = 0x00C00000,
        MAXIMIZE = 0x01000000,
        CLIPCHILDREN = 0x02000000,
        CLIPSIBLINGS = 0x04000000,
        DISABLED = 0x08000000,
        VISIBLE = 0x10000000,
        MINIMIZE = 0x20000000,
        CHILD = 0x40000000,
        POPUP = 0x80000000,
    }

    /// <summary>Win32 extended window styles (WS_EX_*).</summary>
    [Flags]
    public enum WindowExStyleFlags : uint
    {
        DLGMODALFRAME = 0x00000001,
        TOPMOST = 0x00000008,
        TRANSPARENT = 0x00000020,
        MDICHILD = 0x00000040,
        TOOLWINDOW = 0x00000080,
        WINDOWEDGE = 0x00000100,
        CLIENTEDGE = 0x00000200,
        CONTROLPARENT = 0x00010000,
        STATICEDGE = 0x00020000,
        APPWINDOW = 0x00040000,
        LAYERED = 0x00080000,
    }
}
