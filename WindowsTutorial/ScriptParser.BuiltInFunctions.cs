/*
 * Dispatches a script's built-in function calls, matched by lowercased name, to handlers that
 * query UI elements, windows, mouse and keyboard state, files, folders, timers and types. Each
 * handler returns an object result to the script. Every call first builds a string copy of the
 * arguments beside the raw objects, and most cases then check the argument count with
 * VerifyFuncArgs before acting. Private helpers turn script values into windows, merge control
 * bounds into one rectangle relative to a parent window, and find the largest free rectangle
 * inside a UI element. Failures are raised as TutorialException with a Syntax or Runtime type,
 * though some cases instead report through script variables such as $uierr or $ExistsErr, or
 * return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Utility;
using Microsoft.Win32;
using System.IO;
using Utility.Algorithms;
using Utility.Native;
using System.Drawing;
using Utility.Accessibility;
using Utility.Threading;
using Utility.IO;
using System.Web;
using System.Security.Cryptography;
using System.Collections;
using System.Security.Principal;
using System.Text.RegularExpressions;
using ManagedWinapi;
using ManagedWinapi.Windows;
using KeysConverterAlias = System.Windows.Forms.KeysConverter;

namespace WindowsTutorial
{
    /// <summary>
    /// Parses script for lesson player. Built-in function handling portion.
    /// </summary>
    public partial class ScriptParser
    {
        /// <summary>
        /// Matches func case-insensitively against the cases below and returns the handler's
        /// result. A name with no case throws a Syntax TutorialException.
        /// </summary>
        private object CallBuiltInFunction(string func, object[] oArgs)
        {
            // The string copy turns null into an empty string, so text-based handlers never see
            // null. oArgs keeps the original objects for handlers that depend on type, such as
            // rectangles, windows and AccessItems.
            string[] args = new string[oArgs.Length];
            for (int i = 0; i < oArgs.Length; i++)
            {
                if (oArgs[i] == null)
                    args[i] = string.Empty;
                else
                    args[i] = oArgs[i].ToString();
            }

            // The first two arguments are read once, in string and raw form, so each case can use
            // them by name.
            string arg0 = args.Try(0);
            string arg1 = args.Try(1);
            object obj0 = oArgs.Try(0);
            object obj1 = oArgs.Try(1);

            // Because the name is lowercased, "UiWin", "uiwin" and "UIWIN" all reach the same
            // case.
            switch (func.ToLower())
            {
                // -------------------
                // UI Funcs
                // -------------------
                case "ui":
                    VerifyFuncArgs(func, args, 1, 3);
                    // The first argument is the element search; the remaining one or two raw
                    // arguments are passed on unchanged.
                    return GetAutomationElement(arg0, oArgs.SubArray(1));
                case "uichild":
                    VerifyFuncArgs(func, args, 2);
                    // obj0 is cast directly here, unlike in uiwin, so the first argument must
                    // already be an AccessItem.
                    return AccessItem.Find(arg1, (AccessItem)obj0);
                case "uiwin":
                    VerifyFuncArgs(func, args, 1);
                    AccessItem ui = obj0 as AccessItem;
                    if (ui == null)
                        throw new TutorialException("UiWin requires a valid UI element.", TutorialError.Runtime);
                    // A zero handle means the element has no window of its own, so it is rejected
                    // instead of being wrapped as a SystemWindow.
                    if (ui.Handle.ToInt64() == 0)
                        throw new TutorialException("The UI element passed to UiWin does not have a valid handle.", TutorialError.Runtime);
                    return new SystemWindow(ui.Handle);


                // -------------------
                // Validation
                // -------------------
                case "getuirect":
                    {
                        VerifyFuncArgs(func, args, 1);
                        // Failures do not throw here: the rectangle comes back as Rectangle.Empty
                        // and the reason is stored in $uierr for the script to read.
                        Rectangle rect = GetUiRect(obj0 as AccessItem, out Exception error);
                        if (error != null)
                            SetVar("$uierr", error.Message);
                        return rect;
                    }
                case "isrootfile":
                    VerifyFuncArgs(func, args, 0);
                    // True only when the active line comes from the file at index 0.
                    return ActiveLine.FileIndex == 0;
                case "overlap":
                    VerifyFuncArgs(func, args, 2);
                    // Both arguments are parsed as rectangle expressions and then tested for any
                    // overlap.
                    return _methods.ParseRect(arg0).IntersectsWith(_methods.ParseRect(arg1));
                case "winstate":
                    VerifyFuncArgs(func, args, 1);
                    return _methods.GetWindowState(arg0);
                case "iswinstate":
                    VerifyFuncArgs(func, args, 2);
                    {
                        // arg1 must name a FormWindowState value, and the error message lists the
                        // valid names taken from the enum itself.
                        if (!EnumHelper.TryParse(arg1, out FormWindowState state))
                            throw new TutorialException("Invalid Window State: {0}. Valid values are {1}.".Fmt(arg1, string.Join(", ", Enum.GetNames(typeof(FormWindowState)))), TutorialError.Syntax);
                        return _methods.GetWindowState(arg0) == state;
                    }
                case "mousebuttondown":
                    VerifyFuncArgs(func, args, 0);
                    return Control.MouseButtons;
                case "ismousebuttondown":
                    VerifyFuncArgs(func, args, 1);
                    {

                        MouseButtons buttons = EnumHelper.Parse<MouseButtons>(arg0);
                        // MouseButtons is a flags value, so the test needs an exact match: asking
                        // for "Left" gives false while Left and Right are both held.
                        return Control.MouseButtons == buttons;
                    }
                case "mousepos":
                    VerifyFuncArgs(func, args, 0);
                    return Control.MousePosition;
                case "ismousein":
                    VerifyFuncArgs(func, args, 1);
                    {
                        Rectangle rect;
                        // Types are tried in order: a Rectangle, then a RectItem's Rect, then any
                        // value TypeHelper can cast, and only last the text parsed as a rectangle
                        // expression.
                        if (obj0 is Rectangle)
                        {
                            rect = (Rectangle)obj0;
                        }
                        else if (obj0 is RectItem)
                        {
                            rect = ((RectItem)obj0).Rect;
                        }
                        else if (!TypeHelper.TryCast(obj0, out Rectangle r))
                        {
                            rect = _methods.ParseRect(arg0);
                        }
                        else
                            rect = r;
                        // Control.MousePosition is in screen coordinates, so the rectangle must be
                        // in screen coordinates too.
                        return rect.Contains(Control.MousePosition);
                    }
                case "iskeydown":
                    {
                        // No argument check is done here; the optional second argument is read as
                        // a bool and defaults to false.
                        KeyCombination keys = KeyCombination.Parse(arg0);
                        return KeyCombination.IsKeyPressed(keys, Cast<bool>(oArgs.Try(1, false)));
                    }
                case "winactive":
                    VerifyFuncArgs(func, args, 0);
                    return _methods.FindWin("<active>");
                case "iswinactive":
                    VerifyFuncArgs(func, args, 1);
                    return _methods.IsWinActive(arg0);
                case "exists":
                    VerifyFuncArgs(func, args, 1);
                    try
                    {
                        // On success this returns the parsed Rectangle, not true, and clears
                        // $ExistsErr. An error reported through the out value is stored in
                        // $ExistsErr.
                        Rectangle ret = _methods.ParseRect(arg0, out Exception error);
                        if (error == null)
                            SetVar("$ExistsErr", string.Empty);
                        else
                            SetVar("$ExistsErr", error.Message);

                        return ret;
                    }
                    catch (TutorialException ex)
                    {
                        // A Runtime failure means "not found" and gives false; any other error
                        // type is thrown again with the same message and type.
                        if (ex.ErrorType == TutorialError.Runtime)
                            return false;
                        throw new TutorialException(ex.Message, ex.ErrorType, ex);
                    }
                case "userinfo":
                    VerifyFuncArgs(func, args, 0, 1);
                    arg0 = arg0.IfEmpty(string.Empty).ToLower();
                    WindowsIdentity user = WindowsIdentity.GetCurrent();
                    if (arg0 == "fullname")
                        return user.Name;
                    else if (arg0 == "name")
                    {
                        if (user.Name.Contains('\\'))
                            return user.Name.Substring((user.Name.LastIndexOf('\\') + 1));
                        else
                            return user.Name;
                    }
                    else
                        return user;

                // -------------------
                // Misc Funcs
                // -------------------
                case "getctlbounds":
                    // No argument check is done here. The optional third argument is converted to
                    // a window without throwing, so it becomes null when it cannot be resolved.
                    return GetControlListBoundsInWindow(obj0 as IEnumerable, arg1, ToWin(oArgs.Try(2), false));
                case "escaperegex":
                    VerifyFuncArgs(func, args, 1);
                    return Regex.Escape(arg0);
                case "unescaperegex":
                    VerifyFuncArgs(func, args, 1);
                    return Regex.Unescape(arg0);
                case "escape":
                    VerifyFuncArgs(func, args, 1, 2);
                    {
                        // The escape character defaults to a backslash when no second argument is
                        // given.
                        char escChar = Cast<char>(oArgs.Try(1, '\\'));
                        return StringHelper.Escape(arg0, escChar);
                    }
                case "unescape":
                    VerifyFuncArgs(func, args, 1, 2);
                    {
                        char escChar = Cast<char>(oArgs.Try(1, '\\'));
                        return StringHelper.Unescape(arg0, escChar);
                    }
                case "mode":
                    VerifyFuncArgs(func, args, 0);
                    return Mode;
                case "osver":
                    VerifyFuncArgs(func, args, 0);
                    return AppInfo.GetOsVer();
                case "isosver":
                    VerifyFuncArgs(func, args, 1);
                    return EnumHelper.Parse<WinOs>(arg0) == AppInfo.GetOsVer();
                case "ismode":
                    VerifyFuncArgs(func, args, 1);
                    return EnumHelper.Parse<TutorialMode>(arg0) == Mode;
                case "menu":
                    VerifyFuncArgs(func, args, 0);
                    return _methods.FindWin("<menu>");
                case "menuitem":
                    VerifyFuncArgs(func, args, 1);
                    // The item name is wrapped in a "menuitem [...]" rectangle expression and
                    // resolved like any other area.
                    return _methods.ParseRect("menuitem [{0}]".Fmt(arg0));
                case "message":
                case "msg":
                    VerifyFuncArgs(func, args, 1,4);
                    return ShowMessage(args);
                case "ismsg":
                    VerifyFuncArgs(func, args, 2,5);
                    // The first argument is the expected DialogResult and the rest go to
                    // ShowMessage, so the 2 to 5 argument range is msg's 1 to 4 plus one.
                    return EnumHelper.Parse<DialogResult>(arg0) == ShowMessage(args.SubArray(1));
                case "bool":
                    VerifyFuncArgs(func, args, 1);
                    return AsBool(oArgs[0]);
                case "equal":
                    VerifyFuncArgs(func, args, 2);
                    return TestObjEqual(obj0, obj1);
                case "copytext":
                    VerifyFuncArgs(func, args, 1, 2);
                    // The second argument names a TextDataFormat; the copied text is returned so
                    // the call can be used in an expression.
                    Clipboard.SetText(arg0, EnumHelper.Parse<TextDataFormat>(arg1 ?? "text"));
                    return arg0;
                case "int":
                    VerifyFuncArgs(func, args, 1);
                    return Cast<int>(obj0);
                case "num":
                    VerifyFuncArgs(func, args, 1);
                    return Cast<double>(obj0);
                case "rect":
                    VerifyFuncArgs(func, args, 1);
                    return Cast<Rectangle>(obj0);
                case "point":
                    VerifyFuncArgs(func, args, 1);
                    return Cast<Point>(obj0);
                case "area":
                    {
                        VerifyFuncArgs(func, args, 1, 4);
                        // Cast failures are not reported; whatever value each TryCast leaves is
                        // passed on as the base bounds and alignment.
                        TypeHelper.TryCast(oArgs.Try(2), out Rectangle baseBounds);
                        TypeHelper.TryCast(oArgs.Try(3), out InternalContentAlign align);
                        RectItem result = _methods.CreateRectItemSafe(obj0, baseBounds, align);
                        // An invalid area only throws when the second argument is false. A true
                        // second argument returns the invalid RectItem so the script can test it
                        // itself.
                        if (!result.IsValid && !AsBool(obj1))
                            throw new TutorialException("Error in built-in function 'Area'" + ": " + result.Error.Message, TutorialMethods.TryGetErrorType(result.Error), result.Error);
                        return result;
                    }

                case "win":
                    VerifyFuncArgs(func, args, 1, 2);
                    // Visibility is required by default because the second argument defaults to
                    // true.
                    return ToWin(obj0, false, AsBool(oArgs.Try(1,true)));
                case "listwin":
                    {
                        VerifyFuncArgs(func, args, 1, 2);
                        SystemWindow[] wins = _methods.FindAllWins(arg0);
                        // When no second argument is given, the visible-only filter follows the
                        // parser state's FindWinVisMode.
                        bool onlyShowVisible = AsBool(oArgs.Try(1, _state.FindWinVisMode));
                        if (onlyShowVisible)
                            wins = wins.Where(w => w.Visible).ToArray();
                        return wins;
                    }
                case "ctl":
                    VerifyFuncArgs(func, args, 2);
                    // ToWin is asked to throw here, so a window that cannot be resolved stops the
                    // call before the control search.
                    SystemWindow ctlWin = ToWin(obj0, true);
                    return _methods.FindCtl(ctlWin, arg1);
                case "wintoctl":
                    VerifyFuncArgs(func, args, 2);
                    ctlWin = ToWin(obj0, true);
                    return _methods.ConvertWindow(ctlWin, arg1);
                case "type":
                    {
                        VerifyFuncArgs(func, args, 1, 2);
                        bool full = AsBool(obj1);
                        if (full)
                            return obj0.GetType().FullName;
                        else
                            return obj0.GetType().Name;
                    }
                case "isvar":
                    VerifyFuncArgs(func, args, 1);
                    // GetVarSimple is used only as a probe: any exception it raises counts as "not
                    // a variable".
                    try
                    {
                        GetVarSimple(arg0);
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                case "starttimer":
                    VerifyFuncArgs(func, args, 0, 1);
                    {
                        // The ticks are read before the restart, so the value returned is the
                        // elapsed count of the timer's previous run.
                        int prevTicks = GetUserTimerTicks(arg0, false);
                        StartUserTimer(arg0);
                        return prevTicks;
                    }
                case "ret":
                    VerifyFuncArgs(func, args, 1);
                    return obj0;
                case "deftype":
                    VerifyFuncArgs(func, args, 2);
                    {
                        var type = TypeHelper.GetType(arg1, true, true);
                        _types.AddOrReplace(arg0, type);
                        return type;
                    }
                case "timer":
                    VerifyFuncArgs(func, args, 0, 1);
                    return GetUserTimerTicks(arg0, true);
                case "array":
                    // The element type comes from the first argument, and every argument is stored
                    // in order. With an Int32 first argument, two arguments give an int[] of
                    // length 2, and a later value of another type makes SetValue throw.
                    Array arr = Array.CreateInstance(obj0.GetType(), oArgs.Length);
                    int pos = 0;
                    foreach (var val in oArgs)
                    {
                        arr.SetValue(val, pos++);
                    }
                    return arr;
                case "cast":
                    VerifyFuncArgs(func, args, 2);
                    {
                        Type type;
                        // Names registered through deftype are checked first, using the lowercased
                        // name. Otherwise TypeHelper resolves the text as a type name.
                        if (_types.ContainsKey(arg1.ToLower()))
                            type = _types[arg1.ToLower()];
                        else
                            type = TypeHelper.GetType(arg1, true, true);
                        return Cast(type, obj0);
                    }
                case "cstr":
                    VerifyFuncArgs(func, args, 1);
                    return TypeHelper.ConvertToString(obj0);
                case "cline":
                    VerifyFuncArgs(func, args, 0, 1);
                    return ActiveLineIndex;
                case "line":
                    VerifyFuncArgs(func, args, 0, 1);
                    // A true argument returns the numeric CurrentLineIndex; otherwise the active
                    // line is returned as formatted text.
                    if (AsBool(obj0))
                        return CurrentLineIndex;
                    else
                        return FmtLine(ActiveLine);
                case "ticks":
                    VerifyFuncArgs(func, args, 0);
                    // Environment.TickCount counts milliseconds since the system started and wraps
                    // to negative after about 24.9 days.
                    return Environment.TickCount;

                // Documents
                case "copydocfolder":
                    VerifyFuncArgs(func, args, 1, 3);
                    return CopyDocFolder(arg0, arg1, AsBool(oArgs.Try(2, false)));
                case "copyuserdoc":
                case "userdocpath":
                    VerifyFuncArgs(func, args, 1);
                    // Both names run the same copy, and the path it returns is handed back to the
                    // script.
                    return CopyUserDoc(arg0);
                case "removefileext":
                    VerifyFuncArgs(func, args, 1);
                    return Path.GetFileNameWithoutExtension(arg0);
                case "removeuserdoc":
                    return DeleteUserDoc(arg0);
                case "new":
                    VerifyFuncArgs(func, args, 1);
                    return CreateNewObject(arg0, oArgs.SubArray(1));

                // Timing
                case "arewaitscomplete":
                    VerifyFuncArgs(func, args, 2);
                    // Wait names may be separated by commas, spaces or both, with empty entries
                    // dropped, so "a, b" gives ["a", "b"]. Passing "any" in any letter case as the
                    // second argument sends true.
                    return AreWaitsComplete(arg0.Replace(',', ' ').Split(' ', StringSplitOptions.RemoveEmptyEntries), arg1.ToLower() == "any");

                // Misc
                case "findemptyarea":
                    // Methods for finding unoccupied space to place UI elements in a window.
                    VerifyFuncArgs(func, args, 1, 2);
                    return FindEmptyArea(obj0 as AccessItem, arg1);
                case "getfolder":
                case "folder":
                    {
                        VerifyFuncArgs(func, args, 1, 2);
                        string result = null;
                        try
                        {
                            // Before Windows 7 the name must match an Environment.SpecialFolder
                            // member; from Windows 7 on it is looked up as a known folder name.
                            // Any exception is swallowed, and the null result then raises a Syntax
                            // error.
                            if (AppInfo.GetOsVer() < WinOs.Win7)
                                result = Environment.GetFolderPath(EnumHelper.Parse<Environment.SpecialFolder>(arg0));
                            else
                                result = KnownFolder.GetPathByName(arg0);
                        }
                        catch
                        {
                        }
                        if (result == null)
                            throw new TutorialException("Unknown Special Folder Name: " + arg0, TutorialError.Syntax);
                        // A non-empty second argument is joined onto the folder path as a relative
                        // path.
                        if (arg1.NotEmpty())
                            result = Path.Combine(result, arg1);
                        return result;
                    }
                case "isfolder":
                    VerifyFuncArgs(func, args, 1);
                    return Directory.Exists(arg0);
                case "isfile":
                    VerifyFuncArgs(func, args, 1);
                    return File.Exists(arg0);
                case "delfile":
                    VerifyFuncArgs(func, args, 1);
                    try
                    {
                        // File.Delete does not throw for a missing file, so this returns true in
                        // that case; any exception gives false.
                        File.Delete(arg0);
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                case "delfolder":
                    VerifyFuncArgs(func, args, 1);
                    try
                    {
                        // The delete is recursive, so all contents are removed along with the
                        // folder.
                        Directory.Delete(arg0, true);
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                case "mkdir":
                    VerifyFuncArgs(func, args, 1);
                    // The DirectoryInfo is returned, and a folder that already exists is not an
                    // error.
                    return Directory.CreateDirectory(arg0);
                case "recycle":
                    VerifyFuncArgs(func, args, 1);
                    return RecycleBin.SendSilent(arg0);
                case "keydelay":
                    VerifyFuncArgs(func, args, 0);
                    // The result is in seconds with a fractional part, counted from the last
                    // keyboard input.
                    return (DateTime.Now - _methods.LastKeyboardInput).TotalSeconds;
                case "mousedelay":
                    VerifyFuncArgs(func, args, 0);
                    return (DateTime.Now - _methods.LastMouseInput).TotalSeconds;
                case "inputdelay":
                    VerifyFuncArgs(func, args, 0);
                    // The later of the two input times is used, so this measures the time since
                    // any input at all.
                    return (DateTime.Now - DateHelper.Max(_methods.LastMouseInput, _methods.LastKeyboardInput)).TotalSeconds;



                default:
                    throw new TutorialException("Built-in-Function not found: " + func, TutorialError.Syntax);
            }
        }
        /// <summary>
        /// Never throws for a null, missing or failing element: it returns Rectangle.Empty and puts
        /// the reason in error, which is null only on success.
        /// </summary>
        public static Rectangle GetUiRect(AccessItem item, out Exception error)
        {
            error = null;
            if (item == null)
                error = new ArgumentNullException("UiElement is null");
            else if(!item.Exists)
                error = new Exception("The UiElement no longer exists.");
            else
            {
                try
                {
                    return item.Bounds;
                }
                catch(Exception ex)
                {
                    error = ex;
                }
            }
            return Rectangle.Empty;
        }
        /// <summary>
        /// Converts a collection of controls to a rectangle
        /// </summary>
        private Rectangle GetControlListBoundsInWindow(IEnumerable ctlList, string ctlClass, SystemWindow parentWindow)
        {
            // The bounds of the matching visible items are merged into one rectangle. It is then
            // clipped to the parent window and moved into that window's coordinates.
            Rectangle rect = Rectangle.Empty;
            Predicate<string> classMatches;
            // An empty class name accepts every item.
            if (ctlClass.IsEmpty())
                classMatches = s => true;
            else
                classMatches = s => s.EqualsNC(ctlClass);
            foreach (object obj in ctlList)
            {
                Rectangle bounds;
                if (obj is SystemWindow)
                {
                    SystemWindow sw = obj as SystemWindow;
                    if (!classMatches(sw.ClassName))
                        continue;
                    if (!sw.Visible)
                        continue;
                    bounds = sw.ScreenRectangle;

                    // When no usable parent window is given, the root parent of the first matching
                    // window becomes the reference window for clipping.
                    if (parentWindow == null || !parentWindow.Exists)
                        parentWindow = sw.RootParent;
                }
                else if (obj is AccessItem)
                {
                    AccessItem da = (AccessItem)obj;
                    try
                    {
                        // An AccessItem is kept when either its Class or its ControlType matches.
                        if (!classMatches(da.Class) && !classMatches(da.ControlType))
                            continue;
                        if (da.IsOffscreen)
                            continue;
                        bounds = da.Bounds;
                        if (parentWindow == null || !parentWindow.Exists)
                            parentWindow = new SystemWindow(da.GetTopLevelParent().Handle);
                    }
                    catch
                    {
                        // An item that fails while being read adds nothing and is skipped.
                        continue;
                    }
                }
                else
                    continue;
                // The first bounds seed the result instead of being merged with Empty. Union with
                // Empty at the origin would stretch the result to (0,0): Union(Empty,
                // (100,100,10,10)) gives (0,0,110,110).
                if (rect.IsEmpty) rect = bounds; else rect = Rectangle.Union(rect, bounds);
            }

            // The merged rectangle is clipped to the parent and then shifted by its location. A
            // parent at (200,100) with a union of (250,150,50,20) gives (50,50,50,20). If no item
            // matched and no parent was given, Empty is returned.
            if (parentWindow != null)
            {
                Rectangle pwr = parentWindow.ScreenRectangle;
                rect.Intersect(pwr);
                rect.Offset(pwr.Location.Neg());
            }

            return rect;
        }
        private SystemWindow ToWin(object obj, bool throwErrorIfNotFound)
        {
            return ToWin(obj, throwErrorIfNotFound, _state.FindWinVisMode);
        }
        private SystemWindow ToWin(object obj, bool throwErrorIfNotFound, bool requireVisible)
        {
            // A SystemWindow is returned as is, a string is searched for as a window, and an
            // AccessItem is used through its handle. Anything else is treated as not found.
            if (obj is SystemWindow) return obj as SystemWindow;
            if (obj is string) return _methods.FindWin((string)obj, throwErrorIfNotFound, requireVisible);
            if (obj is AccessItem)
            {
                AccessItem ui = obj as AccessItem;
                // An AccessItem with a zero handle falls through to the not-found handling.
                if (ui.Handle != IntPtr.Zero)
                    return new SystemWindow(ui.Handle);
            }
            if (throwErrorIfNotFound)
                throw new TutorialException("The specified window was not found: " + obj, TutorialError.Runtime);
            return null;
        }
        private Rectangle FindEmptyArea(AccessItem ui, string include)
        {
            // All direct children count as filled space unless a search path is given. In that
            // case only its first segment's scope and criteria select the items.
            IList<AccessItem> children = ui.Children;
            if (include.NotEmpty())
            {
                var info = AccessItem.ParseSearchPath(include);
                if (info.Count > 0)
                {
                    var firstInfo = info[0];
                    children = AccessItem.FindAll(ui, firstInfo.scope, firstInfo.criteria);
                }
            }
            // The error from GetBounds is not used; an element with an empty size simply gives
            // Rectangle.Empty.
            Rectangle uiBounds = ui.GetBounds(out Exception error);
            if (uiBounds.Size.IsEmpty)
                return Rectangle.Empty;
            Point neg = uiBounds.Location.Neg();
            // With nothing inside, the whole element is free and is returned in its own
            // coordinates, as (0,0,width,height).
            if (children.Count == 0)
                return uiBounds.GetOffsetBy(neg);

            Rectangle[] filledRects = new Rectangle[children.Count];
            for (int i = 0; i < filledRects.Length; i++)
                filledRects[i] = Rectangle.Intersect(uiBounds, children[i].Bounds).GetOffsetBy(neg);
            MaximalEmptyRectFinder finder = new MaximalEmptyRectFinder()
            {
                ContainerSize = uiBounds.Size,
                FilledRects = filledRects
            };
            // The largest free rectangle is returned in element-local coordinates, not screen
            // coordinates.
            return finder.FindMaximalEmptyRect();
        }


    }
}
