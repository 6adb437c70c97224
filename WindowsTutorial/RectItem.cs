using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Automation;
using System.Windows.Forms;
using ManagedWinapi.Windows;
using Utility;
using Utility.Accessibility;

namespace WindowsTutorial
{
    abstract class RectItem
    {
        protected ItemInfo Item = new ItemInfo();

        private Rectangle _subRect = Rectangle.Empty;
        private InternalContentAlign _subRectAlign = InternalContentAlign.Center;

        private readonly object _sync = new object();
        private bool _inRefresh;

        /// <summary>A timer to keep track of the amount of time we've waiting since the last <see cref="RefreshItem"/> call.
        /// The aim is to always have the <see cref="RefreshItem"/> method called when this timer is off (if it even has a value).</summary>
        private Stopwatch _timer = null;

        /// <summary>Specifies in milliseconds how long the item should wait before it actually refreshes the data it contains.
        /// This could e.g. be used to maintain more up-to-date control. Default value is zero.</summary>
        /// <remarks>
        /// <para>Setting this property to zero (which is the default) will disable this feature and cause every
        /// access to properties etc to trigger a calls to both this items
        /// <see cref="RefreshItem"/> method and, when set, the timing mechanism itself (which will remain off/unused by default).</para>
        /// <para>The setting has no meaning for the <see cref="StaticRect"/>.</para>
        /// </remarks>
        public int RefreshInterval
        {
            get { return _refreshInterval; }
            set
            {
                _refreshInterval = value;
                // Zero turns throttling off and discards the timer. Any other value replaces it
                // with a new, stopped timer, so the next access refreshes right away.
                if (value == 0)
                {
                    if (_timer != null)
                        _timer.Stop();
                    _timer = null;
                }
                else
                    _timer = new Stopwatch();
            }
        }

        private int _refreshInterval = 0;

        protected abstract void RefreshItem();

        public abstract bool VerifyDirectlyUnderPoint(Point p);

        protected RectItem()
        {
        }

        /// <summary>
        /// Optionally specifies a relative sub rectangle of the item that this RectItem refers to.
        /// This is similar to the subrectangle spec, but where the input parameters are anchored against
        /// the width and height of the item rectangle, rather than defining an absolute rectangle.
        /// </summary>
        /// <example>
        /// Create a sub rectangle describing the middle 30x10 pixels of a rectangle which may itself
        /// have any size:
        /// <code>
        /// Rectangle someRectangle = someRectItem.Rect;
        /// someRectItem.SubRect = new Rectangle(-15, -5, 30, 10);
        /// someRectItem.SubRectAlign = InternalContentAlign.Middle;  // default is Middle = 0.5f,0.5f
        /// Rectangle subRectangle = someRectItem.Rect;
        /// </code></example>
        public Rectangle SubRect
        {
            get { return _subRect; }
            set { _subRect = value; }
        }

        public InternalContentAlign SubRectAlign
        {
            get { return _subRectAlign; }
            set { _subRectAlign = value; }
        }

        public void ForceRefresh()
        {
            // A forced refresh ignores the interval but still returns without effect while a
            // refresh is already running.
            Refresh(true);
        }

        private void Refresh(bool forceUpdate = false)
        {
            // Only allow one thread to refresh at a time.
            lock (_sync)
            {
                // Monitor locks are reentrant, so this flag is what stops a RefreshItem that reads
                // a property of this same item from starting a nested refresh on the same thread;
                // the nested call returns at once and sees the data as it stands.
                if (_inRefresh)
                    return;
                _inRefresh = true;
                try
                {
                    // Only refresh if we are forcing it, we don't use polling, if the timer hasn't been started or if the time since last poll has passed
                    if (forceUpdate || (_refreshInterval == 0) || (!_timer.IsRunning) || (_timer.ElapsedMilliseconds > _refreshInterval))
                    {
                        RefreshItem();
                        // The timer restarts only after a successful RefreshItem. If RefreshItem
                        // throws, the timer keeps its old state, so the next access tries again.
                        if (_timer != null)
                            _timer.Restart();
                    }
                }
                finally
                {
                    _inRefresh = false;
                }
            }
        }

        private Rectangle ApplySubRect(Rectangle r)
        {
            if (!SubRect.IsEmpty)
            {
                // Calculate the new rectangle from the alignment point
                Rectangle nr = SubRect;
                // SubRect's location is an offset from the align point of the item rectangle, not
                // an absolute position. SubRect (-15,-5,30,10) at the point (200,90) becomes
                // (185,85,30,10).
                Point alignPoint = TutorialMethods.GetAlignPoint(r, SubRectAlign);
                nr.Offset(alignPoint);

                // Empty sizes indicate that the rectangle should resize with its parent
                if (nr.Size.IsEmpty)
                    nr.Size = r.Size;
                // A negative width or height is relative to the parent's size. -1 means the full
                // size. Any other negative value shrinks it: with a parent height of 80 and
                // nr.Height of -10, the result is 70. The checks after the size copy still apply,
                // so a width of -1 with a height of 0 gives the full width and a height of 0.
                if (nr.Height == -1)
                    nr.Height = r.Height;
                else if (nr.Height < 0)
                    nr.Height = r.Height + nr.Height;
                if (nr.Width == -1)
                    nr.Width = r.Width;
                else if (nr.Width < 0)
                    nr.Width = r.Width + nr.Width;

                r = nr;
            }
            return r;
        }

        /// <summary>
        /// Returns a value indacting whether the item is currently on the screen (i.e. if it's within a rectangle visible to the user).
        /// </summary>
        public bool IsShowing
        {
            get
            {
                // Only fetch and do not force if not due
                Refresh(false);

                if (Item.IsValid && !Item.Invisible)
                {
                    Rectangle r = Item.Rect;
                    // An empty size, such as the Mouse or Nowhere named rectangle, never counts as
                    // showing, even when its location is on a screen.
                    if (!r.Size.IsEmpty)
                        foreach (Screen s in Screen.AllScreens)
                            if (s.Bounds.IntersectsWith(r))
                                return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns true iff the <see cref="Rect"/> property does not throw an exception.
        /// Check the <see cref="Error"/> property if this method returns false to get the error message.
        /// </summary>
        public virtual bool IsValid
        {
            get
            {
                // Only fetch and do not force if not due
                Refresh(false);
                return Item.IsValid;
            }
        }

        /// <summary>
        /// Returns the exception that the <see cref="Rect"/> property would throw if accessed at the moment.
        /// Returns null if the item is valid, so <see cref="IsValid"/> would return true instead.
        /// </summary>
        public Exception Error
        {
            get
            {
                // Only fetch and do not force if not due
                Refresh(false);
                return Item.Error;
            }
        }

        /// <summary>
        /// Accesses the item and returns its current rectangle. Throws an exception if the item could not be found.
        /// </summary>
        public Rectangle Rect
        {
            get
            {
                // Only fetch and do not force if not due
                Refresh(false);

                if (Item.Error != null) throw new RectItemException(Item.Error.Message, Item.Error);
                // SubRect is applied only to the returned value. Item.Rect keeps the whole item,
                // which is what IsShowing and IsDirectlyUnderPoint test against.
                return ApplySubRect(Item.Rect);
            }
        }

        /// <summary>
        /// As <see cref="Rect"/>, except that instead of throwing an exception on errors it returns an empty rectangle (<see cref="Rectangle.Empty"/>).
        /// Use the result of <see cref="Error"/> to retrieve the exception instead.
        /// </summary>
        public Rectangle RectOrDefault
        {
            get
            {
                // Only fetch and do not force if not due
                Refresh(false);
                return (Item.Error != null) ? Rectangle.Empty : ApplySubRect(Item.Rect);
            }
        }

        /// <summary>Returns a <see cref="StaticRect"/> with the same properties as the current object, except
        /// that it resolves everything once; and returns this static object instead.</summary>
        /// <remarks>Useful when the <see cref="Rect"/> values must remain the same even when the current object is
        /// a dynamic object such as a UI element or a window.</remarks>
        public RectItem Cached
        {
            get
            {
                // Only fetch and do not force if not due
                Refresh(false);

                // Item is a struct, so the StaticRect gets its own copy of the fields. Its
                // RefreshItem does nothing, so these values never change afterwards. An Error
                // captured here stays reported forever.
                return new StaticRect { Item = Item, Description = Description, SubRect = SubRect, SubRectAlign = SubRectAlign };
            }
        }

        public string Description { get; set; }

        public override string ToString()
        {
            // ToString must not throw, including from a debugger or a log call. A failed refresh
            // still prints whatever Item held before.
            try
            {
                // Only fetch and do not force if not due
                Refresh(false);
            }
            catch
            {
            }
            return ItemToString();
        }

        private string ItemToString()
        {
            // RectItem has no access to the item properties, so we must create the description here
            string itemDesc = Item.Desc ??
                "Rect={0} Valid={1}".Fmt(Item.Rect, Item.IsValid ? "Yes" : "No");
            // The doubled braces are escapes that produce literal braces around the output.
            return "{{{0} {1} Desc={2}{3}}}".Fmt(GetType().Name, itemDesc, Description,
                SubRect.IsEmpty ? string.Empty : " [Sub: {0} @ {1}]".Fmt(SubRect.ConvertToString(), SubRectAlign));
        }

        /// <summary>Validates that a point is directly "over" the rectangle. If this verification fails, the
        /// coordinates in the rectangle are probably incorrect e.g. due to pop-up windows hiding it in the Z-order.</summary>
        /// <remarks>The sole purpose of this verification is to supply data to use when SendKeys mouse clicks
        /// happen at the wrong place; it cannot be used to verify that SendKeys usage in general will hit the
        /// correct coordinates. For example, some apps (like File Explorer) require a rectangle's top-left corner
        /// to be clicked, whereas the center or some othe point causes the mouse click to open a wrong menu etc
        /// (that e.g. is directly beneath the point where the mouse click occurred).</remarks>
        public bool IsDirectlyUnderPoint(Point p)
        {
            // Only fetch and do not force if not due
            Refresh(false);

            // This tests the whole item rectangle, without SubRect, and asks the subclass only
            // when the point lies inside it.
            return Item.Rect.Contains(p) && VerifyDirectlyUnderPoint(p);
        }

        /// <summary>
        /// Rect stays empty whenever Error is set, and Desc is used for ToString.
        /// </summary>
        protected struct ItemInfo
        {
            public Rectangle Rect;
            public bool Invisible;
            public Exception Error;
            public string Desc;

            public bool IsValid { get { return Error == null; } }
        }
    }

    class WindowRect : RectItem
    {
        protected SystemWindow Win;

        private string _prevClass = null;
        private string _prevText = null;

        public WindowRect(SystemWindow window)
        {
            if (window == null) throw new ArgumentNullException("window");

            Win = window;
            TryGetWinInfo();
        }

        private void TryGetWinInfo()
        {
            try
            {
                // So that we don't get an exception before we can even print any info...
                if (Win.Exists)
                {
                    // The text is cleared before the reads, so a throw while reading Text leaves
                    // both values null instead of stale.
                    _prevText = _prevClass = null;
                    _prevText = Win.Text;
                    _prevClass = Win.ClassName;
                }
            }
            catch
            {
                // Window was probably destroyed
            }
        }

        protected override void RefreshItem()
        {
            Item = new ItemInfo();

            // Make sure the window still has a corresponding HWND
            bool exists = Win.Exists;

            // Get current window information
            if (exists)
                TryGetWinInfo();

            // This uses the last known class and text, so a destroyed window is still identified
            // by what it was.
            string info = "{0} '{1}'".Fmt(_prevClass ?? "{UNKNOWN}", _prevText);

            // The window no longer exists
            if (!exists)
            {
                Item.Error = new RectItemException("The Window no longer exists. ({0})".Fmt(info));
                Item.Desc = "{0} DESTROYED".Fmt(info);
                return;
            }

            // Get window rectangle
            Item.Rect = Win.ScreenRectangle;

            // A window can exist with a valid rectangle while hidden. IsShowing reads Invisible to
            // exclude it.
            Item.Invisible = !Win.Visible;

            // Update info
            Item.Desc = "{0} {1} ({2})".Fmt(info, Item.Rect, Item.Invisible ? "Hidden" : "Visible");
        }

        public override bool VerifyDirectlyUnderPoint(Point p)
        {
            return Win.IsDirectlyUnderPoint(p);
        }
    }

    class UiElementRect : RectItem
    {
        protected AccessItem Ui;

        private string _prevInfo = null;

        public UiElementRect(AccessItem item)
        {
            if (item == null) throw new ArgumentNullException("item");

            Ui = item;
            TryGetInfo();
        }

        private void TryGetInfo()
        {
            try
            {
                // So that we don't get an exception before we can even print any info...
                if (Ui.Exists)
                    _prevInfo = "CtlType={0} Class={{{1}}} Name='{2}'".Fmt(Ui.ControlType, Ui.Class, Ui.Name);
            }
            catch
            {
                // Element was probably destroyed
            }
        }

        protected override void RefreshItem()
        {
            // A UI Automation element can vanish between the Exists check and the bounds query.
            // ElementNotAvailableException restarts the whole refresh, and the next Exists check
            // then records the element as destroyed. Any other exception still propagates to the
            // caller.
            while (true)
            {
                // Every pass starts from a fresh ItemInfo, so no partial data from an interrupted
                // pass survives.
                Item = new ItemInfo();

                // Make sure the UiElement still exists...
                bool exists = Ui.Exists;

                // Get current element information
                if (exists)
                    TryGetInfo();

                string info = _prevInfo;

                // The element no longer exists
                if (!exists)
                {
                    Item.Error = new RectItemException("The UiElement no longer exists. ({0})".Fmt(info));
                    Item.Desc = "{0} DESTROYED".Fmt(info);
                    break;
                }

                // Get UiElement rectangle
                try
                {
                    Exception ex;
                    Item.Rect = GetBoundedRect(out ex);

                    if (ex == null)
                    {
                        Item.Invisible = Ui.IsOffscreen;

                        // Update info
                        Item.Desc = "{0} {1} ({2})".Fmt(info, Item.Rect, Item.Invisible ? "Hidden" : "Visible");
                    }
                    else
                    {
                        Item.Error = ex;
                        // On a bounds error the rectangle is forced empty, so IsShowing and
                        // ToString never report coordinates from a failed query.
                        Item.Rect = Rectangle.Empty;
                    }
                }
                catch (ElementNotAvailableException)
                {
                    continue;
                }
                break;
            }
        }

        /// <summary>Tries to get the item's Rect, and clips it so that the
        /// returned rectangle will fit in the item's top-level window.</summary>
        protected Rectangle GetBoundedRect(out Exception ex)
        {
            // The clip is applied only when the bounds query succeeded. On failure the unclipped
            // value is returned together with ex.
            Rectangle r = Ui.GetBounds(out ex);
            if (ex == null)
            {
                // The clipping is optional, so failures here are ignored
                try
                {
                    AccessItem win = Ui.GetTopLevelParent();
                    Rectangle clipRect = Rectangle.Empty;
                    if (win != null) clipRect = win.Bounds;

                    // Only clip against a non-empty top-level rectangle
                    if (!clipRect.IsEmpty)
                        r = Rectangle.Intersect(r, clipRect);
                }
                catch { /* ok */ }
            }
            return r;
        }

        public override bool VerifyDirectlyUnderPoint(Point p)
        {
            // A destroyed element counts as not under the point instead of throwing out of
            // IsDirectlyUnderPoint.
            try
            {
                return Ui.IsDirectlyUnderPoint(p);
            }
            catch
            {
                return false;
            }
        }
    }

    class MenuItemRect : RectItem
    {
        protected SystemMenuItem Mnu;

        private string _prevInfo = null;

        public MenuItemRect(SystemMenuItem menuItem)
        {
            if (menuItem == null) throw new ArgumentNullException("menuItem");
            Mnu = menuItem;
            TryGetInfo();
        }

        private void TryGetInfo()
        {
            try
            {
                // So that we don't get an exception before we can even print any info...
                if (Mnu.Menu.Exists)
                    _prevInfo = "#{1} {0} ({2})".Fmt(Mnu.Text, Mnu.Position, Mnu.State);
            }
            catch
            {
                // Window was probably destroyed
            }
        }

        protected override void RefreshItem()
        {
            Item = new ItemInfo();

            // Make sure the HMENU still exists...
            bool exists = Mnu.Menu.Exists;

            // Get current menu information
            if (exists)
                TryGetInfo();

            string info = _prevInfo;

            // The menu no longer exists
            if (!exists)
            {
                Item.Error = new RectItemException("The menu item no longer exists. ({0})".Fmt(info));
                Item.Desc = "{0} DESTROYED".Fmt(info);
                return;
            }

            // Get menu item rectangle
            Item.Rect = Mnu.ScreenRectangle;

            // The above does not take menu visibility into account
            Item.Invisible = !Mnu.Menu.Window.Visible;

            // Update info
            Item.Desc = "{0} {1} ({2})".Fmt(info, Item.Rect, Item.Invisible ? "Hidden" : "Visible");
        }
        
        public override bool VerifyDirectlyUnderPoint(Point p)
        {
            return Mnu.Menu.Window.IsDirectlyUnderPoint(p);
        }
    }

    class StaticRect : RectItem
    {
        public StaticRect()
        {
        }

        public StaticRect(Rectangle r)
        {
            Item.Rect = r;
            Item.Desc = Item.Rect.ToString();
        }

        protected override void RefreshItem()
        {
            // Do nothing
        }

        public override bool VerifyDirectlyUnderPoint(Point p)
        {
            // A fixed rectangle has nothing that could cover it, so only the containment test in
            // IsDirectlyUnderPoint applies.
            return true;
        }
    }
    
    class NamedRect : RectItem
    {
        private SystemWindow _cachedWin = null;

        private NamedRectType _type;

        #region Static "constructors"
        public static NamedRect Mouse { get { return new NamedRect(NamedRectType.Mouse); } }
        public static NamedRect MainScreen { get { return new NamedRect(NamedRectType.Screen); } }
        public static NamedRect ActiveWin { get { return new NamedRect(NamedRectType.ActiveWin); } }
        public static NamedRect ActiveMenu { get { return new NamedRect(NamedRectType.ActiveMenu); } }
        public static NamedRect Nowhere { get { return new NamedRect(NamedRectType.Nowhere); } }
        public static NamedRect Everywhere { get { return new NamedRect(NamedRectType.Everywhere); } }
        #endregion

        public NamedRect(NamedRectType type)
        {
            // Guard against invalid values up front rather than failing on refresh.
            if (!Enum.IsDefined(typeof (NamedRectType), type))
                throw new RectItemException("Invalid NamedRect type: \"{0}\"".Fmt(type));

            _type = type;
        }

        protected override void RefreshItem()
        {
            Item = new ItemInfo();

            // Available default values
            Rectangle r = Rectangle.Empty;
            string info = null;
            switch (_type)
            {
                case NamedRectType.Nowhere:
                    break;  // OK
                case NamedRectType.Everywhere:
                    // The left and top edges are set so that Right and Bottom still fit in an int:
                    // -1073741823 + 2147483647 = 1073741824. An origin of int.MinValue or zero
                    // with int.MaxValue sizes would overflow or miss negative screen coordinates.
                    r = new Rectangle(-1073741823, -1073741823, int.MaxValue, int.MaxValue);
                    break;  // OK
                case NamedRectType.Mouse:
                    // The mouse is a zero-size rectangle at the cursor. It has a location but
                    // never counts as showing.
                    r = new Rectangle(Control.MousePosition, Size.Empty);
                    break;  // OK
                case NamedRectType.Screen:
                    r = Screen.PrimaryScreen.WorkingArea;
                    break;  // OK
                case NamedRectType.ActiveWin:
                    // The window is kept so that VerifyDirectlyUnderPoint tests the same window
                    // the rectangle came from, even if the foreground window changes in between.
                    SystemWindow win = _cachedWin = SystemWindow.ForegroundWindow;

                    // Items that require 'win' not to be null:
                    if (win != null)
                    {
                        r = win.ScreenRectangle;
                        Item.Invisible = !win.Visible;
                        info = "{0} '{1}' (0x{2:X})".Fmt(win.ClassName, win.Text, win.HWnd);
                    }
                    else
                        Item.Error = new RectItemException("There is no currently active window. (NamedRect.ActiveWin)");
                    break;
                case NamedRectType.ActiveMenu:
                    SystemMenu activemenu = SystemMenu.Active;
                    if (activemenu == null || !activemenu.Exists)
                        Item.Error = new RectItemException("There is no currently active menu. (NamedRect.ActiveWin)");
                    else
                    {
                        // The variable win is declared in the ActiveWin case, but switch cases
                        // share one scope, so it can be assigned here.
                        SystemWindow ownerwin = _cachedWin = win = activemenu.Window;

                        r = win.ScreenRectangle;
                        Item.Invisible = !win.Visible;
                        info = "{0} '{1}' (0x{2:X})".Fmt(ownerwin.ClassName, ownerwin.Text, ownerwin.HWnd);
                    }
                    break;
                default:
                    throw new NotImplementedException("Invalid NamedRect type: \"{0}\"".Fmt(_type));
            }

            Item.Rect = r;
            // Desc is built after the switch, so it reports the final rectangle and validity in
            // every case.
            Item.Desc = "'{0}' {1}{2}".Fmt(_type, Item.Rect, Item.IsValid ? string.Empty : " (INVALID)");
        }

        public override bool VerifyDirectlyUnderPoint(Point p)
        {
            switch (_type)
            {
                // Things made relative to the foreground window specifically.
                case NamedRectType.ActiveWin:
                case NamedRectType.ActiveMenu:
                    // _cachedWin is set only by a refresh that found a window. Callers reach this
                    // through IsDirectlyUnderPoint, which refreshes first.
                    return _cachedWin.IsDirectlyUnderPoint(p);
                default:
                    return true;
            }
        }
    }

    class ErrorRectItem : StaticRect
    {
        public ErrorRectItem(Exception ex)
        {
            if (ex == null)
                throw new ArgumentNullException("ex");

            // Error is set here and never cleared, because a StaticRect refresh changes nothing.
            // Rect always throws with this exception, and RectOrDefault always returns empty.
            Item.Error = ex;
            Item.Desc = "RectItem Error: " + ex.Message;
        }
    }
}
