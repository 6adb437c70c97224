using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

using System.Drawing;
using System.Diagnostics;
using System.Threading;

using System.Windows;
using System.Windows.Automation;

using System.Text.RegularExpressions;
using System.ComponentModel;

using Point = System.Drawing.Point;

namespace Utility.Accessibility {
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class AccessItem {
		#region +++++ Instance Members +++++

		// These fields are used by the search mechanism.
		internal struct SearchInfo {
			/// <summary>
			/// One step of a parsed path: the scope relative to the previous match, and the
			/// criteria items in that scope must meet.
			/// </summary>
			public SearchScope scope;
			public IEnumerable<KeyValuePair<string, string>> criteria;

			public bool IsEmpty { get { return scope == SearchScope.None && criteria == null; } }
			public static SearchInfo Empty { get { return new SearchInfo { scope = SearchScope.None, criteria = null }; } }

			public override string ToString() {
				return GetType().Name + " " + scope.ToString() + ": " + criteria.Join(",");
			}
		}

		private AutomationElement _ae = null;
		private AccessItem _parent = null;
		private bool _parentSet = false;
		private ValuePattern _patternVal = null;
		private bool _patternValSet = false;
		private RangeInfo _range = null;
		private InvokePattern _patternInvoke = null;
		private TextInfo _textInfo = null;
		private IList<AccessItem> _children = null;
		private IList<AccessProperty> _props = null;
		private IList<AccessPattern> _patterns = null;

		#region +++++ Constructor and Properties +++++

		private AccessItem(AutomationElement ae) {
			if (ae == null) throw new ArgumentNullException();
			_ae = ae;
		}

		#endregion

		#region +++++ Basic Properties +++++

		///<summary>Gets the encapsulated AutomationElement.</summary>
		internal AutomationElement AutomationElement { get { return _ae; } }

		/// <summary>Gets the shortcut key combinations for this element.</summary>
		public string AcceleratorKey { get { return _ae.Current.AcceleratorKey; } }

		/// <summary>Gets the access key for this element.</summary>
		public string AccessKey { get { return _ae.Current.AccessKey; } }

		/// <summary>Gets the UI Automation identifier (ID) for this element.</summary>
		/// <exception cref="System.Windows.Automation.ElementNotAvailableException">This exception typically occurs in situations such as the following: The element is not available; for example, the target process has exited.  The automation element is out of date.</exception>
		public string AutomationId { get { return _ae.Current.AutomationId; } }

		/// <summary>Gets the bounding rectangle in screen coordinates.</summary>
		/// <returns>A <see cref="System.Drawing.Rectangle">Rectangle</see> structure that specifies the coordinates of the bounding rectangle.</returns>
		/// <remarks>Items that are currently scrolled off screen and/or offscreen (on another monitor) may have a huge negative or positive bounds. This is normal and allowable. You can check for this using <see cref="IsOffscreen"/>.</remarks>
		/// <exception cref="ElementNotAvailableException">Thrown if the item no longer exists. Use <see cref="GetBounds(out Exception)"/> to access the rectangle without throwing an exception.</exception>
		public Rectangle Bounds {
			get {
				// UI Automation reports physical pixels. Where conversion applies, both corners
				// are converted separately to logical coordinates and the rectangle is rebuilt
				// from them. This makes the result line up with System.Drawing and Windows Forms
				// coordinates. The int casts truncate fractional coordinates toward zero.
				Rect r = _ae.Current.BoundingRectangle;

				Win32.POINT topleft = new Utility.Accessibility.AccessItem.Win32.POINT((int)r.Left, (int)r.Top);
				Win32.POINT bottomright = new Utility.Accessibility.AccessItem.Win32.POINT((int)r.Right, (int)r.Bottom);
				if (IsCoordConversionRequired()) {
					IntPtr hWnd = Win32.GetDesktopWindow();
					Win32.PhysicalToLogicalPoint(hWnd, ref topleft);
					Win32.PhysicalToLogicalPoint(hWnd, ref bottomright);
				}

				return Rectangle.FromLTRB(topleft.X, topleft.Y, bottomright.X, bottomright.Y);
			}
		}
		/// <summary>Gets the bounding rectangle in screen coordinates.</summary>
		/// <param name="accessError">If an error occurred while retrieving coordinates (e.g. item is destroyed) the AccessException object is returned, otherwise null.</param>
		/// <returns>A (possibly empty) <see cref="System.Drawing.Rectangle">Rectangle</see> structure that specifies the coordinates of the bounding rectangle.</returns>
		public Rectangle GetBounds(out Exception accessError) {
			accessError = null;
			try {
				return Bounds;
			} catch (Exception ex) {
				accessError = ex;
				return Rectangle.Empty;
			}
		}

		/// <summary>Gets the class name of the item.</summary>
		public string Class { 
			get { 
				// Returns placeholder text instead of throwing, so ToString, GetPath and searches
				// can still format an item whose element has gone away.
				try { 
					return _ae.Current.ClassName; 
				} catch (ElementNotAvailableException) { 
					return "{{element no longer exists}}"; 
				} catch (Exception ex) {
					return "{{Error getting element ClassName: {0} - {1}}}".Fmt(ex.GetType(), ex.Message);
				}
			} 
		}

		/// <summary>Gets a value indicating whether the item is a Top-Level window.</summary>
		public bool IsTopLevelWindow { 
			get {
				if (Handle == IntPtr.Zero) return false;
				return Win32.GetAncestor(Handle, Win32.WindowAncestor.Parent) == IntPtr.Zero;
			} 
		}

		/// <summary>Gets a value that indicates the type of the item.</summary>
		public string ControlType { get { return _ae.Current.ControlType.LocalizedControlType; } }

		/// <summary>Gets the identifier of the items framework.</summary>
		public string FrameworkId { get { return _ae.Current.FrameworkId; } }

		/// <summary>Gets a value indicating whether the item has keyboard focus.</summary>
		public bool IsFocused { get { return _ae.Current.HasKeyboardFocus; } }

		/// <summary>Gets the help text associated with the item.</summary>
		public string HelpText { get { return _ae.Current.HelpText; } }

		/// <summary>Gets a value that indicates whether the item is a content element. Content elements contain data.</summary>
		public bool IsContent { get { return _ae.Current.IsContentElement; } }

		/// <summary>Gets a value that indicates whether the item is a control element. Control elements are elements that a user can interact with.</summary>
		public bool IsControl { get { return _ae.Current.IsControlElement; } }

		/// <summary>Gets a value that indicates whether the item is enabled.</summary>
		public bool IsEnabled { get { return _ae.Current.IsEnabled; } }

		/// <summary>Gets a value indicating whether the item can accept keyboard focus.</summary>
		public bool CanFocus { get { return _ae.Current.IsKeyboardFocusable; } }

		/// <summary>Gets a value indicating whether the item might be offscreen.</summary>
		public bool IsOffscreen { get { return _ae.Current.IsOffscreen; } }

		/// <summary>Gets a value indicating whether the item can be used to display passwords (i.e. displayed in '*' mode).</summary>
		public bool IsPassword { get { return _ae.Current.IsPassword; } }

		/// <summary>Gets a value indicating whether the item must be filled in for a form that contains it to validate.</summary>
		public bool IsRequired { get { return _ae.Current.IsRequiredForForm; } }

		/// <summary>Gets a string that communicates the visual status of the item (for example, "Not Responding", "Saving", "Editing", and so on).</summary>
		public string Status { get { return _ae.Current.ItemStatus; } }

		/// <summary>Gets a description of the type of item that the UI displays.</summary>
		public string Type { get { return _ae.Current.ItemType; } }

		/// <summary>Gets the label that should be found next to or in front of this item.</summary>
		public AccessItem LabelItem { get { return CreateOrNull(_ae.Current.LabeledBy); } }

		/// <summary>Gets the name of the item.</summary>
		public string Name { get {
				// Same placeholder handling as Class.
				try {
					return _ae.Current.Name;
				} catch (ElementNotAvailableException) {
					return "{{element no longer exists}}";
				} catch (Exception ex) {
					return "{{Error getting element name: {0} - {1}}}".Fmt(ex.GetType(), ex.Message);
				}

			} 
		}

		/// <summary>Gets the underlying Win32 window handle, if any. If not available, then this will be <see cref="IntPtr.Zero"/>.</summary>
		public IntPtr Handle { get { return new IntPtr(_ae.Current.NativeWindowHandle); } }

		/// <summary>Gets a value indicating whether the item is oriented horizontally or vertically.</summary>
		public bool VerticalOrientation { get { return _ae.Current.Orientation == OrientationType.Vertical; } }

		/// <summary>Gets the ProcessId of the "process" that the winform is associated with.</summary>
		/// <remarks>If unavailable, this will be 0.</remarks>
		public int ProcessId { get { return _ae.Current.ProcessId; } }

		/// <summary>Gets a runtimeId which uniquely identifies the element. This "ID" may only be valid while the item is still alive. The id is invalidated once the item is destroyed.</summary>
		public int[] RunTimeId { get { return _ae.GetRuntimeId(); } }

		/// <summary>Gets a value indicating whether this element still exists (ie. has not been disposed).</summary>
		public bool Exists { get { return ElementIsValid(_ae); } }

		#endregion

		#region +++++ Relational Members +++++

		/// <summary>Gets the parent item of this item. If this item appears to be a top-level window, this will probably be the root item <see cref="AccessItem.Root"/>.</summary>
		public AccessItem Parent { 
			get { 
				// _parentSet lets a null parent be cached too. A failed lookup is cached as null
				// until Refresh.
				if (!_parentSet) {
					try {
						AutomationElement parent = TreeNav.GetParent(_ae);
						_parent = CreateOrNull(parent);
					} catch {
						_parent = null;
					}
					_parentSet = true;
				}

				return _parent;
			} 
		}

		#endregion

		#region +++++ Pattern Members +++++

		/// <summary>Gets a value indicating whether the item exposes a Value pattern. (<see cref="IsValueReadOnly"/> and <see cref="Value"/>).</summary>
		public bool HasValue {
			get {
				if (!_patternValSet) {
					// The flag is set before the lookup, so a missing pattern is cached as null
					// and not requested again.
					_patternValSet = true;
					_patternVal = GetPattern<ValuePattern>(ValuePattern.Pattern);
				}
				return null != _patternVal;
			}
		}

		/// <summary>Gets a value indicating whether the <see cref="Value"/> property is read-only.</summary>
		public bool IsValueReadOnly {
			get {
				// An item without a Value pattern counts as read-only.
				if (!HasValue) return true;
				return _patternVal.Current.IsReadOnly;
			}
		}

		/// <summary>Gets or sets the value of this item. If <see cref="HasValue"/> is <c>false</c>, or <see cref="IsValueReadOnly"/> is <c>true</c>, this property will return <c>null</c> and setting it will cause an exception.</summary>
		/// <exception cref="System.ArgumentException">If Value is null or an empty string.</exception>
		/// <exception cref="System.Windows.Automation.ElementNotEnabledException">If the item is not enabled.</exception>
		/// <exception cref="System.InvalidOperationException">Setting the value is not allowed on this item (e.g. <see cref="HasValue"/> or <see cref="IsValueReadOnly"/> are false).</exception>
		/// <exception cref="System.TimeoutException">The underlying process is blocked or not responding.</exception>
		public string Value {
			get {
				if (!HasValue) return null;
				return _patternVal.Current.Value;
			}
			set {
				// Only a missing Value pattern is rejected here. A read-only or disabled control
				// is left for ValuePattern.SetValue to reject.
				if (!HasValue) throw new InvalidOperationException("This item does not have a read/write Value property.");
				_patternVal.SetValue(value);
			}
		}

		/// <summary>Gets a class that contains information about the Range-value information about this item. If the item does not support this property, an empty object will be returned.  Pattern ID: Range</summary>
		public RangeInfo Range { get { if (_range == null) _range = new RangeInfo(this); return _range; } }

		/// <summary>Gets a value indicating whether the item supports the <see cref="AccessItem.Invoke"/> action.</summary>
		public bool CanInvoke { 
			get {
				// Only a found pattern is cached, so an item without it repeats the query on every
				// call.
				if (_patternInvoke == null) _patternInvoke = GetPattern<InvokePattern>(InvokePattern.Pattern);
				return (_patternInvoke != null);
			}
		}

		/// <summary>For items that support invocation, requests that the control initiate its action.</summary>
		/// <exception cref="System.InvalidOperationException">If the item does not support the pattern or is not enabled. See Remarks.</exception>
		/// <exception cref="System.Windows.Automation.ElementNotEnabledException">The element is disabled.</exception>
		/// <exception cref="System.Windows.Automation.NoClickablePointException">The element does not currently have a clickable point.</exception>
		/// <exception cref="System.Windows.Automation.OperationCancelledException">An event handler cancelled the automation event.</exception>
		public void Invoke() { if (!CanInvoke) throw new InvalidOperationException("The item does not support invoking actions."); _patternInvoke.Invoke(); }

		/// <summary>Gets a class that contains information in the Text pattern about this item. If the item does not support this property, an empty object will be returned. Pattern ID: Text</summary>
		public TextInfo Text { get { if (_textInfo == null) _textInfo = new TextInfo(this); return _textInfo; } }

		#endregion

		#region +++++ Tree Navigation Members +++++

		/// <summary>Gets this element's first child in the Automation tree, if any. Returns <c>null</c> if no children are available.</summary>
		public AccessItem FirstChild { get { return CreateOrNull(TreeNav.GetFirstChild(_ae)); } }

		/// <summary>Gets the next sibling for this element within a UIAutomation tree, if any. Returns null if no sibling is available.</summary>
		public AccessItem NextSibling { get { return CreateOrNull(TreeNav.GetNextSibling(_ae)); } }
		
		/// <summary>Gets a collection of child items for this item.</summary>
		[TypeConverter(typeof(ListConverter))]
		public IList<AccessItem> Children {
			get {
				if (_children == null) _children = GetChildren();
				// Debug-only consistency check on the first child; it compares elements, not
				// wrapper instances.
				if (_children.Count > 0 && _children[0].Parent != this) Debug.Print("Parent-Child Mismatch: this child ({0}) has parent ({1}) not equal to this ({2})".Fmt(_children[0], _children[0].Parent, this));
				return _children;
			}
		}

		public void Refresh() {
			// Clears the tree, property and pattern-list caches. The Value, Invoke, Range and Text
			// pattern objects stay as they are.
			_children = null;
			_parentSet = false;
			_parent = null;
			_props = null;
			_patterns = null;
		}

		#endregion

		

		#region +++++ ToString, Equals, and GetHashCode +++++

		///<summary>Returns a string representation of this item.</summary>
		public override string ToString() {
			return ToString(true);
		}

		///<summary>Returns a string representation of this item.</summary>
		public string ToString(bool includeClassName) {
			try {
				StringBuilder sb = new StringBuilder();
				if (includeClassName) sb.Append(GetType().Name);

				sb.AppendFormat(" '{0}'", Name);
				sb.Append(" [");
				// old marks the position just after " [", to tell whether any field was appended.
				int old = sb.Length;

				if (Class.NotEmpty()) sb.Append("Class=" + Class + ", ");
				if (Type.NotEmpty()) sb.Append("Type=" + Type + ", ");
				if (ControlType.NotEmpty()) sb.Append("Control=" + ControlType + ", ");
				if (Status.NotEmpty()) sb.Append("Status=" + Status + ", ");

				// With no fields, the " [" just added is dropped. Otherwise the trailing ", " is
				// dropped and the bracket is closed. Example: " 'OK' [Class=Button,
				// Control=button]", preceded by the type name when includeClassName is true.
				if (sb.Length == old) sb.Length -= 2;
				else {
					sb.Length -= 2;
					sb.Append(']');
				}

				return sb.ToString();
			} catch {
				return base.ToString();
			}
		}
		#endregion

		#region +++++ Properties and Values +++++

		/// <summary>Determines if the supplied property is supported by the item.</summary>
		public bool IsPropertySupported(AccessProperty p) { return _ae.GetCurrentPropertyValue(p.Property, true) != AutomationElement.NotSupported; }

		/// <summary>Tries to finds the named property or retuns null.</summary>
		/// <returns>The matching property, or null if the item does not support the property.</returns>
		public AccessProperty? TryGetProperty(string name) {
			foreach (AccessProperty p in GetProperties()) if (p.Name == name) return p;
			return null;
		}

		/// <summary>Gets the specified property value. Not all item support every single property value and each supports custom values. Use <see cref="IsPropertySupported"/> to determine if the value is suppoted.</summary>
		public object GetValue(AccessProperty p) {
			// false makes UI Automation return the property's default value instead of the
			// NotSupported marker when the item lacks the property.
			return _ae.GetCurrentPropertyValue(p.Property, false);
		}
		/// <summary>Gets the specified property value, or the default value if the item is not supported. Not all item support every single property value and each supports custom values. Use <see cref="IsPropertySupported"/> to determine if the value is suppoted.</summary>
		public object GetValue(AccessProperty p, object defaultValue) {
			object ret = _ae.GetCurrentPropertyValue(p.Property, true);
			if (ret == AutomationElement.NotSupported) return defaultValue;
			return ret;
		}
		#endregion

		#region +++++ Selection Members +++++

		/// <summary>Gets a value indicating whether the item is selected.</summary>
		public bool IsSelected {
			get {
				SelectionItemPattern p = GetPattern<SelectionItemPattern>(SelectionItemPattern.Pattern);
				if (p == null) return false;
				return p.Current.IsSelected;
			}
		}

		internal TPattern GetPattern<TPattern>(AutomationPattern pattern) where TPattern : BasePattern {
			object val;
			if (_ae.TryGetCurrentPattern(pattern, out val)) return val as TPattern;
			return default(TPattern);
		}

		/// <summary>Selects the item (if it supports selection).</summary>
		public void Select() {
			SelectionItemPattern p = GetPattern<SelectionItemPattern>(SelectionItemPattern.Pattern);
			if (p == null) throw new InvalidOperationException("Select is not supported on this item.");
			p.Select();
		}

		/// <summary>Gets all the selected items underneath this one. If the item does not support selected items, this property will be null.</summary>
		public AccessItem[] SelectedItems {
			get {
				SelectionPattern p = GetPattern<SelectionPattern>(SelectionPattern.Pattern);
				if (p == null) return null;

				return CastList(p.Current.GetSelection());
			}
		}
		/// <summary>Gets all the selected items underneath this one. If the item does not support selected items, this will throw an exception.</summary>
		/// <exception cref="System.InvalidOperationException">If the item does not property the selection pattern.</exception>
		public AccessItem[] GetSelectedItems() {
			SelectionPattern p = GetPattern<SelectionPattern>(SelectionPattern.Pattern);
			if (p == null) throw new InvalidOperationException("Selected Items are not supported on this item.");

			return CastList(p.Current.GetSelection());
		}

		#endregion


		/// <summary>
		/// The raw view includes every element, not only control or content elements, so paths and
		/// searches see the full tree.
		/// </summary>
		private static TreeWalker TreeNav { get { return TreeWalker.RawViewWalker; } }

		private IList<AccessItem> GetChildren() {
			_children = new List<AccessItem>();
			TreeWalker cwalker = TreeNav;

			AutomationElement child = cwalker.GetFirstChild(_ae);
			while (child != null) {
				_children.Add(new AccessItem(child));
				child = cwalker.GetNextSibling(child);
			}

			return _children;
		}

		private static bool IsCoordConversionRequired() {
			// A major version above 5 means Windows Vista or later, the first version with the
			// logical/physical point functions.
			return Environment.OSVersion.Version.Major > 5;
		}

		///<summary>Gets a collection of information about all properties supported by this item.</summary>
		public IList<AccessProperty> GetProperties() { return GetProperties(true); }
		///<summary>Gets a collection of information about all properties supported by this item.</summary>
		public IList<AccessProperty> GetProperties(bool includeStandardProperties) {
			if (_props == null) _props = _ae.GetSupportedProperties().Select(ap => new AccessProperty(ap)).ToArray();
			if (includeStandardProperties) return _props;
			else return _props.Where(ap => ap.FullName.StartsWith("AutomationElementIdentifiers")).ToArray();
		}

		/// <summary>Gets a collection of information about all patterns supported by this item.</summary>
		public IList<AccessPattern> GetPatterns() {
			if (_patterns == null) _patterns = _ae.GetSupportedPatterns().Select(ap => new AccessPattern(ap)).ToArray();
			return _patterns;
		}

		/// <summary>Determines if this item is a descendant of the specified item (anywhere up the chain).</summary>
		public bool IsDescentantOf(AccessItem Ui) {
			AccessItem p = Parent;
			// Starts at the parent, so an item is never its own descendant.
			while (p != null) {
				if (p == Ui) return true;
				p = p.Parent;
			}
			return false;
		}

		/// <summary>Gets the first-most top-level parent of this item. If this item already is a top-level window, it will be returned.</summary>
		/// <returns>The top-level window, if the actual root item cannot be resolved to a top-level window, or another window item (or itself) that most likely <i>is</i> the actual root window, or null if no window item is available in the hierarchy.</returns>
		public AccessItem GetTopLevelParent() {
			// Prefers the Win32 root ancestor of the nearest window-backed item. Failing that, it
			// walks up the automation tree until it finds a top-level window or the next parent is
			// the desktop root. The p == item check stops a parent chain that loops back onto
			// itself.
			AccessItem p = GetParentWindow();
			if (p != null) {
				IntPtr hWnd = Win32.GetAncestor(p.Handle, Win32.WindowAncestor.Root);
				if (hWnd != IntPtr.Zero) {
					p = FromHandle(hWnd);
					if (p != null) return p;
				}
			}

			AccessItem item = this;
			while (!item.IsTopLevelWindow) {
				p = item.Parent;
				if (p == null || p == Root || p == item) return item;
				item = p;
			}

			return item;
		}

		/// <summary>Gets the first-most top-level window that <i>owns</i> this item.</summary>
		/// <returns>The top-level window that owns this item, if the actual root item cannot be resolved to a top-level window, or another window item (or itself) that most likely <i>is</i> the actual root window, or null if no window item is available in the hierarchy.</returns>
		public AccessItem GetTopLevelOwner() {
			// Same as GetTopLevelParent, but RootOwner follows the owner chain, so an owned dialog
			// resolves to its owner window. The fallback ignores IsTopLevelWindow and returns the
			// last item below the desktop root.
			AccessItem p = GetParentWindow();
			if (p != null) {
				IntPtr hWnd = Win32.GetAncestor(p.Handle, Win32.WindowAncestor.RootOwner);
				if (hWnd != IntPtr.Zero) {
					p = FromHandle(hWnd);
					if (p != null) return p;
				}
			}

			AccessItem item = this;
			while (true) {
				p = item.Parent;
				if (p == null || p == Root || p == item) return item;
				item = p;
			}
		}

		/// <summary>Gets the first item in the parent chain with an OS Windows HWND.</summary>
		/// <returns>The first window item, or null if no window item is available.</returns>
		public AccessItem GetParentWindow() {
			AccessItem p = this;
			while (p != null && p.Handle == IntPtr.Zero) p = p.Parent;
			return p;
		}

		/// <summary>Finds the item with the specified path, searching from this item.</summary>
		/// <param name="path">The path to search for. See the documentation for the search path syntax.</param>
		public AccessItem Find(string path) {
			return Find(path, this, null);
		}

		/// <summary>Gets a path that represents this item and all the parents.</summary>
		public string GetPath() {
			return GetPath(this, new string[0]);
		}

		/// <summary>Gets a path that represents this item and all the parents.</summary>
		/// <param name="addProperties">Addition properties to include in the path.</param>
		public string GetPath(params string[] addProperties) {
			return GetPath(this, addProperties);
		}

		/// <summary>Determines if this item (or one of its descendants) is the item directly under the specified point.</summary>
		public bool IsDirectlyUnderPoint(Point p) {
			AccessItem item = FromPoint(p);
			return item != null && (Equals(item) || item.IsDescentantOf(this));
		}

		#endregion

		#region +++++ Static Members +++++

		private static readonly object _syncDebug = new object();

		#region +++++ Basic Static Properties +++++

		/// <summary>Gets or sets a value indicating whether changes of element visibility or status during searches should throw an exception.</summary>
		public static bool NotifySearchElementDestroyed { get; set; }

		/// <summary>Gets the root item of the current user's desktop.</summary>
		public static AccessItem Root { get { return CreateOrNull(AutomationElement.RootElement); } }

		/// <summary>Gets the item which currently has keyboard focus. May be <c>null</c>.</summary>
		public static AccessItem Focused { get { return CreateOrNull(AutomationElement.FocusedElement); } }

		/// <summary>Gets the active window if one exists, would be same as <see cref="Focused"/>.GetTopLevelParent().</summary>
		public static AccessItem ActiveWindow { get { return FromHandle(Win32.GetForegroundWindow()); } }

		#endregion

		private static Dictionary<string, PropertyDescriptor> _standardProperties = null;
		private static Dictionary<string, AutomationProperty> _extendedProperties = null;

		/// <summary>Gets a path that represents this item and all the parents.</summary>
		/// <param name="item">The item to get the path for.</param>
		/// <param name="otherProps">Addition properties to include in the path.</param>
		public static string GetPath(AccessItem item, params string[] otherProps) {
			// Builds one segment per item, from this item up to but excluding the desktop root.
			// The segments are then reversed so the path reads top-down, in the syntax
			// ParseSearchPath accepts. Example: "Window 'Main' > Button 'OK'".
			List<string> items = new List<string>();
			Regex charTest = new Regex(@"[{}\s#<|>=""]");
			if (_standardProperties == null) LoadProperties();

			while (true) {
				try {
					// A null item means the parent chain ended before the root. The path then gets
					// "<null>", which becomes the first segment after reversal.
					if (item == null) {
						items.Add("<null>");
						break;
					} else {
						if (item == Root) break;
						StringBuilder sb = new StringBuilder();

						if (item.Class.NotEmpty()) {
							// A class containing whitespace, braces, quotes, '#', '<', '|', '>' or
							// '=' is wrapped in braces. That is the form the parser reads as a
							// class holding any character except '}'.
							if (charTest.IsMatch(item.Class)) sb.AppendFormat("{{{0}}} ", item.Class);
							else sb.AppendFormat("{0} ", item.Class);
						}
						string itemName = item.Name;
						if (itemName.Contains("'")) sb.AppendFormat("\"{0}\"", itemName);
						else sb.AppendFormat("'{0}'", itemName);

						string val;
						foreach (string name in otherProps) {
							if (name.IsEmpty()) continue;
							val = GetProp(item, name);
							if (val.NotEmpty()) {
								sb.Append(' ');
								sb.Append(name + "=");
								if (charTest.IsMatch(val)) sb.AppendFormat("'{1}'", name, val);
								else sb.AppendFormat("{1}", name, val);
							}
						}

						// A length of 2 means the segment is only the empty name "''", with no
						// class and no extra property. The control type is added so the segment
						// still narrows the search.
						if (sb.Length == 2 && item.ControlType.NotEmpty()) sb.AppendFormat(" ControlType='{0}'", item.ControlType);
						items.Add(sb.ToString());
					}
				} catch (Exception ex) {
					// An error in one segment is recorded in the path, and the walk continues with
					// the parent.
					items.Add("<error {0}>".Fmt(ex.Message));
				}

				item = item.Parent;
			}
			
			items.Reverse();

			return items.Join(" > ");
		}


		#region +++++ Searching Code +++++

		/// <summary>Finds the item with the specified path.</summary>
		/// <param name="path">The path to search for. See the documentation for the search path syntax.</param>
		/// <param name="searchRoot">The item to search from, same as calling <c>searchRoot.Find(path)</c>. If null, the search starts at <see cref="Root"/>.</param>
		/// <returns></returns>
		/// <exception cref="System.ArgumentException">If the path if formatted improperly or uses an unsupported scope operator. </exception>
		public static AccessItem Find(string path, AccessItem searchRoot) {
			// A null root here means the whole desktop. The three-argument overload throws
			// instead.
			if (searchRoot == null) searchRoot = Root;
			return Find(path, searchRoot, null);
		}

		/// <summary>Finds the item with the specified path.</summary>
		/// <param name="path">The path to search for. See the documentation for the search path syntax.</param>
		/// <param name="searchRoot">The item to search from, same as calling <c>searchRoot.Find(path)</c>.</param>
		/// <returns></returns>
		/// <exception cref="System.ArgumentException">If the path if formatted improperly or uses an unsupported scope operator. </exception>
		/// <exception cref="System.ArgumentNullException">If the searchRoot was unspecified (null).</exception>
		public static AccessItem Find(string path, AccessItem searchRoot, AccessItem startFrom) {
			return Find(ParseSearchPath(path), searchRoot, startFrom);
		}

		internal static AccessItem[] CastList(IEnumerable<AutomationElement> aeList) {
			return (from AutomationElement ae in aeList select new AccessItem(ae)).ToArray();
		}

		/// <summary>Parses the specified search string into a list of search instructions.</summary>
		internal static IList<SearchInfo> ParseSearchPath(string path) {
			if (string.IsNullOrEmpty(path)) throw new ArgumentException("Path must not be null or empty.", "path");
			int Ptr = 0;
			IList<SearchInfo> ret = new List<SearchInfo>();
			// Each relational operator closes the criteria collected so far into one step and sets
			// the scope of the next step. The first step defaults to Children. Example: "Window
			// 'Main' >> Edit #2" gives [Children: Class=Window, Name=Main] then [Descendants:
			// Class=Edit, #=2].
			SearchScope currentScope = SearchScope.Children;
			Dictionary<string, string> currentCriteria = new Dictionary<string, string>();
			bool critFound = false;

			// Alternatives are tried in order, so prop=value wins over a bare class word. The rel
			// group takes up to three of the characters <|> at once, so ">>" is read as one
			// operator, not two.
			Regex r = new Regex(@"^(
			#always force match FIRST char and onwards.
				((?<prop>\w+)\s*=\s*(		#match prop=""value"" OR prop=value
					""(?<val>[^""]*)"" |	#quoted values can contain ANYTHING (except double-quotes)
					'(?<val>[^']*)'	|		#quoted values can contain ANYTHING (except singe-quote)
					(?<val>[^\s<|>]+)		#un-quoted values cannot contain whitepsace or any relation-type char: <|>
				))					|
			    (?<ws>\s+)			|		#ignore whitepace
				(?<rel>[<|>]{1,3})  |		#relational operators: | = Self, |> = SiblingsAfter, <| = SiblingsBefore, <> = Siblings, <|> = Siblings or Self, > = Children, >> = Descendants, < = Parent, << = Ancestors, |>> = Descendants or Self, <<| = Ancestors or Self
				\#(?<index>\d+)		|		#index. e.g. ListClass > #4
				""(?<name>[^""]*)"" |		#quoted name by itself. name can contain any characters and will be matched against the name of the ae.
				'(?<name>[^']*)'	|		#quoted name by itself. name can contain any characters and will be matched against the name of the ae.
				\{(?<class>[^}]+)\} |		#brace-enclosed class. e.g. {CabinetWClass} class can contain any characters except }
				(?<class>[^\s<|>=]+)		#class e.g. {CabinetWClass} class cannot contain whitespace, relational operators (e.g. <|>) or equals (=).
			)", RegexOptions.IgnorePatternWhitespace | RegexOptions.ExplicitCapture);

			try {
				while (Ptr < path.Length) {
					// With this overload the ^ anchor applies to the start of the given range, so
					// each token must begin exactly at Ptr. Text that none of the alternatives can
					// match is malformed.
					Match m = r.Match(path, Ptr, path.Length - Ptr);
					if (!m.Success) throw new ArgumentException("Search path is malformed.".Fmt(Ptr));

					if (m.Groups["prop"].Success || m.Groups["class"].Success || m.Groups["index"].Success || m.Groups["name"].Success) {
						critFound = true;

						string pn, pv;
						if (m.Groups["prop"].Success) {
							pn = m.Groups["prop"].Value;
							pv = m.Groups["val"].Value;
						} else if (m.Groups["index"].Success) {
							int index = 0;
							pn = "#";
							pv = m.Groups["index"].Value;
							// TryParse also fails for digit runs too large for an int.
							if (!int.TryParse(pv, out index)) throw new ArgumentException("The index specifier (#) must be followed by a valid whole number.");
							if (index < 1) throw new ArgumentException("The index specifier (#) must be followed by a whole number greater than zero.");
						} else if (m.Groups["class"].Success) {
							pn = "Class";
							pv = m.Groups["class"].Value;
						} else if (m.Groups["name"].Success) {
							pn = "Name";
							pv = m.Groups["name"].Value;
						} else throw new NotImplementedException("Unknown regex match.");

						// A bare class and "Class=x" both use the key Class, so giving both in one
						// step throws. Keys are case-sensitive here, so "class=x" is stored under
						// a different key.
						if (currentCriteria.ContainsKey(pn)) throw new ArgumentException("The property {0} was specified more than once.".Fmt(pn));
						currentCriteria.Add(pn, pv);

					} else if (m.Groups["ws"].Success) {
						// just ignore it.
					} else if (m.Groups["rel"].Success) {
						// critFound is false only before the first token, so a leading operator
						// just sets the first step's scope. After any operator it is set to true,
						// so two operators separated by whitespace yield a step with no criteria,
						// and that step matches any item in its scope.
						if (critFound) {
							ret.Add(new SearchInfo { criteria = currentCriteria, scope = currentScope });
							currentCriteria = new Dictionary<string, string>();
						}
						try {
							currentScope = GetScopeFromString(m.Groups["rel"].Value);
						} catch (Exception exi) {
							throw new ArgumentException("Search relative-scope operator {0} at position {1} is not supported.".Fmt(m.Groups["rel"].Value, Ptr), exi);
						}
						critFound = true;
					}

					Ptr = m.Index + m.Length;
				}
			} catch (Exception ex) {
				// Every error in the loop, including the ArgumentExceptions above, is rethrown as
				// ArgumentException with the position appended. Callers only need to catch
				// ArgumentException.
				throw new ArgumentException(ex.Message + " At position {0}".Fmt(Ptr), ex);
			}
			// The last step is always added, even with empty criteria, so a trailing operator
			// produces a final step that matches any item in that scope.
			ret.Add(new SearchInfo { criteria = currentCriteria, scope = currentScope });
			return ret;
		}

		/// <summary>
		/// Backtracking search over the parsed steps. found[i] holds the item matched by step i-1,
		/// with found[0] being the root. found[i+1] is passed back as the point to resume from, so
		/// when a later step fails, the earlier step is retried for its next match after the one it
		/// already gave. Example for "A &gt; B": if the first A has no child B, the search goes on
		/// with the next A after it. The array has one slot more than there are steps, so found[ptr
		/// + 1] is always in range.
		/// </summary>
		private static AccessItem Find(IList<SearchInfo> searchInfo, AccessItem searchRoot, AccessItem startFrom) {
			if (searchRoot == null) throw new ArgumentNullException("The searchRoot item cannot be null. The static members Root, Focused, FromPoint, or FromHandle can be used as root items.");
			AccessItem[] found = new AccessItem[searchInfo.Count + 1];
			int ptr = 0;
			found[0] = searchRoot;

			while (ptr != -1) {
				SearchInfo crit = searchInfo[ptr];
				AccessItem item = FindFirst(found[ptr], crit.scope, crit.criteria, found[ptr + 1]);
				if (item == null) {
					// search failed, backup.
					ptr--;
					Debug.Print("Ui Find Failed at {0} - {1}: {2}".Fmt(ptr, crit.scope, crit.criteria.Join("=", "; ")));
				} else {
					ptr++;
					// Reaching the last slot means every step matched; the final item is returned
					// without being stored.
					if (ptr == (found.Length - 1)) return item;
					found[ptr] = item;
					// Clearing the next slot makes the following step start fresh under the new
					// item instead of resuming from an item found under a different one.
					found[ptr + 1] = null;
				}
			}
			
			return null;
		}

		private static SearchScope GetScopeFromString(string scope) {
			switch (scope) {
				case "|": return SearchScope.Self;
				case "|>": return SearchScope.SiblingsAfter;
				case "<|": return SearchScope.SiblingsBefore;
				case "<>": return SearchScope.Siblings;
				case "<|>": return SearchScope.Self | SearchScope.SiblingsAfter | SearchScope.SiblingsBefore;
				case ">": return SearchScope.Children;
				case ">>": return SearchScope.Descendants;
				case "<": return SearchScope.Parent;
				case "<<": return SearchScope.Ancestors;
				case "|>>": return SearchScope.Self | SearchScope.Descendants;
				case "<<|": return SearchScope.Self | SearchScope.Ancestors;
				default: throw new ArgumentException("Search relative-scope operator {0} is not supported.".Fmt(scope));
			}
		}

		/// <summary>Searches for the nth item that matches the specified criteria.</summary>
		public static AccessItem FindNth(AccessItem searchRoot, SearchScope scope, IEnumerable<KeyValuePair<string, string>> criteria, int index) {
			if (index < 1) throw new ArgumentException("Index starts at 1 for the first item found. Numbers below 1 are invalid.");
			// The match limit equals index, so the search stops at the wanted item. A "#" in
			// criteria is skipped by IsMatch and does not change the index here.
			var items = FindAll(searchRoot, scope, criteria, index, null);
			if (items.Count < index) return null;
			return items[index - 1];
		}

		/// <summary>Search for an item using the specified parameters.</summary>
		/// <param name="startFrom">The item to start searching from.</param>
		/// <param name="scope">The scope of children and siblings and parents to search through.</param>
		/// <param name="criteria">The key=value pairs to match against the items.</param>
		/// <exception cref="System.ArgumentNullException">If searchRoot is null.</exception>
		/// <returns>The first matching item, or null.</returns>
		public static AccessItem FindFirst(AccessItem searchRoot, SearchScope scope, IEnumerable<KeyValuePair<string, string>> criteria, AccessItem startFrom) {
			// The "#" criterion picks the nth match, counting from 1, and is also passed as the
			// match limit. The search stops as soon as that many items are found. Example: "#3"
			// collects at most three matches and returns the third. Without "#" the first match is
			// returned.
			int index = 1;
			foreach (var kvp in criteria) if (kvp.Key == "#") {
				if (!int.TryParse(kvp.Value, out index)) throw new ArgumentException("The item index (criteria '#') must be a valid number.");
				if (index < 1) throw new ArgumentException("The item index (criteria '#') must be a whole number greater than zero.");
			}
			
			var items = FindAll(searchRoot, scope, criteria, index, startFrom);
			if (items.Count < index) return null;
			return items[index - 1];
		}

		/// <summary>Searches for all items that match the sepecifed criteria.</summary>
		/// <returns>An array of found elements.</returns>
		public static IList<AccessItem> FindAll(AccessItem startFrom, SearchScope scope, IEnumerable<KeyValuePair<string, string>> criteria) {
			return FindAll(startFrom, scope, criteria, 0, null);
		}

		/// <summary>Searches for all items that match the sepecifed criteria.</summary>
		/// <param name="maxMatches">The maximum number of matching items to return. If zero, there is no maximum.</param>
		/// <returns>An array of found elements.</returns>
		public static IList<AccessItem> FindAll(AccessItem searchRoot, SearchScope scope, IEnumerable<KeyValuePair<string, string>> criteria, int maxMatches, AccessItem startFrom) {
			if (searchRoot == null) throw new ArgumentNullException("The searchRoot item cannot be null. The static members Root, Focused, FromPoint, or FromHandle can be used as root items.");

			AutomationElement ae = searchRoot._ae;
			AutomationElement aeStartFrom = startFrom == null ? null : startFrom._ae;

			// Scopes are collected in a fixed order: ancestors (or parent), self, siblings before,
			// siblings after, then descendants (or children). With a match limit, this order
			// decides which items count first. Ancestors supersedes Parent, and Descendants
			// supersedes Children, when both bits are set.
			List<AutomationElement> matched = new List<AutomationElement>();
			int retry = 0;
			while (true) {
				try {
					if ((scope & SearchScope.Ancestors) != 0) AddAllFound(matched, ae, SearchScope.Ancestors, criteria, maxMatches, aeStartFrom);
					else if ((scope & SearchScope.Parent) != 0) AddAllFound(matched, ae, SearchScope.Parent, criteria, maxMatches, aeStartFrom);

					if ((scope & SearchScope.Self) != 0) AddAllFound(matched, ae, SearchScope.Self, criteria, maxMatches, aeStartFrom);

					if ((scope & SearchScope.SiblingsBefore) != 0) AddAllFound(matched, ae, SearchScope.SiblingsBefore, criteria, maxMatches, aeStartFrom);
					if ((scope & SearchScope.SiblingsAfter) != 0) AddAllFound(matched, ae, SearchScope.SiblingsAfter, criteria, maxMatches, aeStartFrom);

					if ((scope & SearchScope.Descendants) != 0) AddAllFound(matched, ae, SearchScope.Descendants, criteria, maxMatches, aeStartFrom);
					else if ((scope & SearchScope.Children) != 0) AddAllFound(matched, ae, SearchScope.Children, criteria, maxMatches, aeStartFrom);
				} catch (ElementSearchException) {
					Debug.Print("ElementSearchException in search. retrying.");
					// A destroyed node aborts the pass, and the whole search is redone from
					// scratch up to three more times, four passes in all. Clearing the list keeps
					// a retried pass from duplicating matches. After the last retry the exception
					// only propagates when NotifySearchElementDestroyed is set. Otherwise the
					// matches from the interrupted pass are returned.
					if (retry++ < 3) {
						matched.Clear();
						continue;
					} else {
						if (NotifySearchElementDestroyed) throw;
					}
				}
				break;
			}

			return (from AutomationElement m in matched select new AccessItem(m)).ToArray();
		}

		internal static bool ElementWasDestroyed(AutomationElement ae) {
			// Reading two current properties forces a query to the provider, and a removed element
			// throws ElementNotAvailableException. The values read are discarded. Other exceptions
			// propagate to the caller.
			try {
				int procId = ae.Current.ProcessId;
				Rect bounds = ae.Current.BoundingRectangle;
			} catch (ElementNotAvailableException) {
				return true;
			}
			return false;
		}

		internal static bool ElementIsValid(AutomationElement ae) { return ElementIsValid(ae, false); }
		internal static bool ElementIsValid(AutomationElement ae, bool isErrorCheck) {
			// An element counts as valid only if it is still listed among its parent's children in
			// the raw tree. The root has no parent and is accepted directly. Any error counts as
			// invalid.
			AutomationElement root = AutomationElement.RootElement;
			try {
				TreeWalker nav = TreeNav;

				if (ElementWasDestroyed(ae)) return false;
				if (ae == root) return true;
				AutomationElement p = nav.GetParent(ae);
				if (p == null) return false;

				p = nav.GetFirstChild(p);
				while (p != null) {
					if (p == ae) return true;
					p = nav.GetNextSibling(p);
				}

				return false;
			} catch {
				return false;
			}
		}
		internal static void DebugElementIsValid(object aeObj) {
			// The object parameter allows use as a single-argument thread or thread-pool callback.
			// The argument must be a Tuple of the captured stack trace and the element.
			Tuple<StackTrace, AutomationElement> t = aeObj as Tuple<StackTrace, AutomationElement>;
			AsyncTestElementIsValid(t.Item2, t.Item1);
		}
		[Conditional("DEBUG")]
		internal static void AsyncTestElementIsValid(AutomationElement ae, StackTrace trace) {
			// DEBUG-only diagnostic; with the Conditional attribute, calls to it are removed in
			// other builds. It polls every 20 ms for about 100 ms to see whether an element judged
			// invalid becomes valid again. If it does, the trace is printed and sounds are played.
			// The one-second TryEnter lets only one check run at a time; a caller that cannot get
			// the lock returns without checking.
			if (!Monitor.TryEnter(_syncDebug, 1000)) return;
			Stopwatch watch = new Stopwatch();
			watch.Start();
			try {
				while (true) {
					if (ElementIsValid(ae, true)) {
						AccessItem item = new AccessItem(ae);
						String msg = "AccessItem {0} '{1}' became valid again after {2} ms. This usually indicates a cross-thread locking issue. The full stack frame is on the Debug Output.".Fmt(item.Class, item.Name, watch.ElapsedMilliseconds);
						Debug.Print(new String('-', 50));
						Debug.Print(msg);
						Debug.Print("Original Trace: " + trace.ToString());
						Debug.Print(new String('-', 50));

						System.Media.SystemSounds.Asterisk.Play(); Thread.Sleep(250);
						System.Media.SystemSounds.Beep.Play(); Thread.Sleep(250);
						System.Media.SystemSounds.Hand.Play(); Thread.Sleep(500);
						break;
					} else {
						if (watch.ElapsedMilliseconds > 100) {
							break;
						}
					}

					Thread.Sleep(20);
				}
			} finally {
				Monitor.Exit(_syncDebug);
			}
		}

		internal static bool AddAllFound(List<AutomationElement> list, AutomationElement searchRoot, SearchScope singleScope, IEnumerable<KeyValuePair<string, string>> criteria, int maxMatches, AutomationElement continueFromPriorSearch) {
			TreeWalker nav = TreeNav;
			AutomationElement ae = searchRoot;
			// Returns true only when the list has reached maxMatches, where 0 means no limit. That
			// also happens at once if the list is already full on entry. A non-null
			// continueFromPriorSearch other than searchRoot skips every item up to and including
			// it, so a repeated call yields the next match after the one returned before.
			if (maxMatches != 0 && list.Count >= maxMatches) return true;

			// Use an iterative breadth-first search.
			if (singleScope == SearchScope.Descendants) {

				Queue<AutomationElement> buffCurr = new Queue<AutomationElement>();
				Queue<AutomationElement> buffNext = new Queue<AutomationElement>();
				// Resuming from the root itself is the same as starting fresh.
				if (continueFromPriorSearch == searchRoot) continueFromPriorSearch = null;
				
				bool hasContinue = continueFromPriorSearch != null;
				ae = nav.GetFirstChild(searchRoot);

				// Level-by-level walk. Each item in the current sibling chain is queued in
				// buffNext. When the chain ends, the next parent is taken from buffCurr, and the
				// queues swap once buffCurr runs out. So all items at depth 1 are tested before
				// depth 2, and so on. The walk ends with false when both queues are empty.
				while (true) {
					if (ae == null) {
						if (buffCurr.Count == 0) {
							if (buffNext.Count == 0) return false;

							Queue<AutomationElement> swap = buffCurr;
							buffCurr = buffNext;
							buffNext = swap;
						}

						AutomationElement p = buffCurr.Dequeue();
						ae = nav.GetFirstChild(p);
						if (ae == null)
							continue;
					}

					if (ElementWasDestroyed(ae)) throw new ElementSearchException("A search node was destroyed during the search.");
					// Every node is queued, including those skipped before the resume point, so
					// their subtrees are still searched after it.
					buffNext.Enqueue(ae);
					if (hasContinue) {
						// The prior match itself is not tested again; matching resumes with the
						// next item in breadth-first order. If the prior item is never met,
						// nothing matches.
						if (continueFromPriorSearch == ae) hasContinue = false;
					} else {
						if (IsMatch(ae, criteria)) {
							list.Add(ae);
							if (maxMatches != 0 && list.Count >= maxMatches) return true;
						}
					}


					ae = nav.GetNextSibling(ae);
				}
			} 
			
			// For the other scopes ae moves one step per pass. For Children it first moves to the
			// first child and then along the siblings. When resuming, it starts at the previous
			// match and moves on to its next sibling.
			bool loop = true;
			bool childSearch = true;
			if (continueFromPriorSearch != null && continueFromPriorSearch != searchRoot) {
				if (singleScope == SearchScope.Self) {
					// Self comes after ancestors but before siblings and descendants, so the item
					// itself is still pending only when the prior match was one of its ancestors.
					AutomationElement a = nav.GetParent(searchRoot);
					while (a != null && a != continueFromPriorSearch) a = nav.GetParent(a);
					if (a == null) return false;
				} else {
					ae = continueFromPriorSearch;
					childSearch = false;
				}
			}
			do {
				if (ElementWasDestroyed(ae)) throw new ElementSearchException("A search node was destroyed during the search.");

				switch (singleScope) {
					case SearchScope.None: return false;
					// Self tests the current item once without moving.
					case SearchScope.Self: loop = false; break;
					case SearchScope.Children: //fallthrough
					case SearchScope.Descendants:
						if (childSearch) ae = nav.GetFirstChild(ae);
						else ae = nav.GetNextSibling(ae);
						break;
					// Parent moves one step and stops. Ancestors keeps moving up until GetParent
					// returns null above the root.
					case SearchScope.Parent: loop = false; ae = nav.GetParent(ae); break;
					case SearchScope.Ancestors: ae = nav.GetParent(ae); break;
					case SearchScope.SiblingsAfter: ae = nav.GetNextSibling(ae); break;
					case SearchScope.SiblingsBefore: ae = nav.GetPreviousSibling(ae); break;
					// Combined scope flags must be split up by the caller, as FindAll does.
					default: throw new ArgumentException("Only single-value scopes can be added.", "singleScope");
				}

				if (ae == null) return false;

				if (IsMatch(ae, criteria)) {
					list.Add(ae);
					if (maxMatches != 0 && list.Count >= maxMatches) return true;
				}

				childSearch = false;
			} while (loop);

			return false;
		}

		#endregion

		#region +++++ Find Criteria Matching Code +++++

		private static void LoadProperties() {
			// Every public property of AccessItem becomes a search and path property name, matched
			// case-insensitively, so adding a public property adds a criterion name. Both
			// dictionaries are static and shared. A null _standardProperties marks that neither
			// has been loaded.
			_standardProperties = new Dictionary<string, PropertyDescriptor>(StringComparer.CurrentCultureIgnoreCase);
			_extendedProperties = new Dictionary<string, AutomationProperty>(StringComparer.CurrentCultureIgnoreCase);

			PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(typeof(AccessItem));
			foreach (PropertyDescriptor pd in pdc) _standardProperties.Add(pd.Name.ToLower(), pd);
		}

		internal static bool IsMatch(AutomationElement item, IEnumerable<KeyValuePair<string, string>> criteria) {
			if (_standardProperties == null) LoadProperties();
			AccessItem ai = null;
			IEnumerable<AutomationProperty> props = null;
			string pv;

			foreach (KeyValuePair<string, string> kvp in criteria) {
				// ignore the # index specifier, not a property!
				if (kvp.Key == "#") continue;
				
				pv = GetProp(item, ref ai, kvp.Key, ref props);
				if (pv == null || !IsValMatch(pv, kvp.Value)) return false;
			}

			return true;
		}

		



		private static string GetProp(AutomationElement item, ref AccessItem ai, string propName, ref IEnumerable<AutomationProperty> props) {
			object prop;
			// A name is looked up first among AccessItem's own public properties, then among the
			// UI Automation properties the element supports, matched by simple name. Resolved UI
			// Automation properties are cached by lower-cased name for all later elements. Returns
			// null when the name is unknown or the property is not supported. Returns the text
			// "null" when the value itself is null.
			propName = propName.ToLower();
			if (_standardProperties.ContainsKey(propName)) {
				// ai and props are passed by ref, so one wrapper and one property list serve all
				// criteria for the same element.
				if (ai == null) ai = new AccessItem(item);
				// Standard properties are read through their PropertyDescriptor and compared as
				// text. Example: IsEnabled gives "True", which matches "true" after lower-casing.
				prop = _standardProperties[propName].GetValue(ai);
			} else {
				AutomationProperty prp = null;
				if (!_extendedProperties.TryGetValue(propName, out prp)) {
					if (props == null) props = item.GetSupportedProperties();
					prp = props.FirstOrDefault(ap => 
						AccessProperty.GetSimpleName(ap.ProgrammaticName, true).Equals(propName, StringComparison.CurrentCultureIgnoreCase)
						|| AccessProperty.GetSimpleName(ap.ProgrammaticName, false).Equals(propName, StringComparison.CurrentCultureIgnoreCase)
					);
					if (prp != null) _extendedProperties.Add(propName, prp);
					else return null;
				}

				prop = item.GetCurrentPropertyValue(prp, true);
				if (prop == AutomationElement.NotSupported) return null;
			}

			return (prop ?? "null").ToString();
		}

		private static string GetProp(AccessItem ai, string propName) {
			IEnumerable<AutomationProperty> props = null;
			return GetProp(ai._ae, ref ai, propName, ref props);
		}

		private static bool IsValMatch(string propVal, string test) {
			// Without a prefix the test is case-insensitive equality. A leading "!" plus an
			// operator selects another test. "!~" is a case-insensitive regex, "!^" is
			// starts-with, "!$" is ends-with and "!*" is contains, all on lower-cased text. "!="
			// is exact, case-sensitive equality. Example: "!^note" matches "Notepad", but "!=OK"
			// does not match "ok".
			string valueLower = propVal.ToLower();
			string testLower = test.ToLower();

			if (testLower.Length > 1 && testLower[0] == '!') {
				testLower = testLower.Substring(2);
				switch (test[1]) {
					case '~': test = test.Substring(2); return Regex.IsMatch(valueLower, test, RegexOptions.IgnoreCase);
					case '^': return valueLower.StartsWith(testLower);
					case '$': return valueLower.EndsWith(testLower);
					case '*': return valueLower.Contains(testLower);
					case '=': return propVal == test.Substring(2);
					default: return valueLower == test.ToLower();
				}
			}

			return valueLower == testLower;
		}

		///<summary>Determines if the specified AccessItem matches the search criteria.</summary>
		public static bool IsMatch(AccessItem item, IEnumerable<KeyValuePair<string, string>> criteria) {
			return IsMatch(item._ae, criteria);
		}

		#endregion
		#region +++++ Conversion/Creation Code +++++

		/// <summary>Creates an AccessItem wrapper around the specified UIAutomation.AutomationElement object. Throws an exception if the specified object is not an <c>AutomationElement</c> object.</summary>
		public static AccessItem FromAutomationElement(object ae) {
			if (ae == null) throw new ArgumentNullException();
			if (ae is AutomationElement) return new AccessItem(ae as AutomationElement);
			else throw new ArgumentException("The ae argument must be a valid AutomationElement");
		}

		/// <summary>Returns the item under the specified point or null if there is no item at the specified point.</summary>
		/// <param name="p">The point in screen coordinates. No other types of coordinates (Window, Universal, etc...) are supported.</param>
		/// <param name="searchAll">If true, all items under the specified coordinates (even if hidden by another window or item) will be returned.</param>
		/// <exception cref="System.Windows.Automation.ElementNotAvailableException">The automation element is no longer available. This typically occurs when the element is in a different process and that process has closed.</exception>
		public static IList<AccessItem> FromPointEx(Point p, bool searchAll) {
			List<AccessItem> ret = new List<AccessItem>();
			List<AccessItem> found = new List<AccessItem>();
			// Two passes. First come the root's children whose bounds contain the point. Then,
			// within each of them, the deepest items containing it.
			AddChildrenUnderPoint(Root, found, p, searchAll, false);
			foreach (AccessItem ai in found) AddChildrenUnderPoint(ai, ret, p, searchAll, true);

			return ret;
		}
		private static bool AddChildrenUnderPoint(AccessItem parent, List<AccessItem> list, Point p, bool searchAll, bool recurse) {
			// Returns true if any child contains the point. A child is added only when none of its
			// own children contains the point, so the list holds the deepest hits. With searchAll,
			// children whose bounds miss the point are still descended into. Offscreen items are
			// skipped, and an error on one item is ignored so the scan goes on.
			bool found = false;
			foreach (AccessItem ai in parent.Children) if (!ai.IsOffscreen) {
				try {
					if (ai.Bounds.Contains(p)) {
						found = true;
						if (!recurse || !AddChildrenUnderPoint(ai, list, p, searchAll, true)) list.Add(ai);
					} else if (recurse & searchAll) if (AddChildrenUnderPoint(ai, list, p, searchAll, true)) found = true;
				} catch { }
			}

			return found;
		}

		/// <summary>Returns only the first-most (near instance) item under the specified point or null if there is no item at the specified point.</summary>
		/// <param name="p">The point in screen coordinates. No other types of coordinates (Window, Universal, etc...) are supported.</param>
		/// <exception cref="System.Windows.Automation.ElementNotAvailableException">The automation element is no longer available. This typically occurs when the element is in a different process and that process has closed.</exception>
		public static AccessItem FromPoint(Point p) {
			// The reverse of Bounds: the logical point is converted to physical pixels before
			// asking UI Automation, so a point taken from Bounds hits the same element.
			Win32.POINT pt = p;
			if (IsCoordConversionRequired()) Win32.LogicalToPhysicalPoint(Win32.GetDesktopWindow(), ref pt);
			return CreateOrNull(AutomationElement.FromPoint(new System.Windows.Point(pt.X, pt.Y)));
		}

		/// <summary>Returns an AccessItem for the highest-level UI element of the window associated with the specified handle.</summary>
		/// <param name="handle">The handle of the window.</param>
		/// <exception cref="System.Windows.Automation.ElementNotAvailableException">The automation element is no longer available. This typically occurs when the element is in a different process and that process has closed.</exception>
		public static AccessItem FromHandle(IntPtr handle) {
			// A zero handle, or a window that has gone away, gives null instead of an exception.
			if (handle == IntPtr.Zero) return null;
			try {
				return CreateOrNull(AutomationElement.FromHandle(handle));
			} catch (ElementNotAvailableException) {
				return null; // the window was deactivated or otherwise lost
			}
		}

		#endregion
		#region +++++ Equality Members +++++

		public override bool Equals(object obj) {
			return Equals(obj as AccessItem);
		}
		public bool Equals(AccessItem obj) {
			if ((object)obj == null) return false;
			return _ae.Equals(obj._ae);
		}
		public static bool operator !=(AccessItem a, AccessItem b) { return !(a == b); }
		public static bool operator ==(AccessItem a, AccessItem b) {
			// Two wrappers created separately for the same element are equal, because the wrapped
			// AutomationElements are compared rather than the wrappers. Parent, IsDescentantOf,
			// GetPath and the search code rely on this with freshly created items. GetHashCode
			// uses the same element so it agrees.
			if (object.ReferenceEquals(a, b)) return true;
			if ((object)a == null || (object)b == null) return false; // one is null and the other is not
			return (a._ae == b._ae);
		}

		public override int GetHashCode() {
			return _ae.GetHashCode();
		}

		#endregion

		#region +++++ Global Helper Methods +++++

		private static AccessItem CreateOrNull(AutomationElement ae) {
			if (ae == null) return null;
			return new AccessItem(ae);
		}

		#endregion

		#endregion

		#region +++++ Helper Classes +++++

		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class RangeInfo {
			private AutomationElement _ae;
			private RangeValuePattern _p = null;

			internal RangeInfo(AccessItem subject) {
				_ae = subject._ae;
				// The pattern is fetched once. Members other than IsSupported read it directly, so
				// check IsSupported first.
				RefreshPattern();
			}
			private void RefreshPattern() {
				object o = null;
				_ae.TryGetCurrentPattern(RangeValuePattern.Pattern, out o);
				_p = o as RangeValuePattern;
			}

			/// <summary>Gets a value indicating whether the option is supported on this item. If true, all properties are valid.</summary>
			public bool IsSupported { get { return _p != null; } }
			/// <summary>Gets a value indicating whether the value of the element can be modified.</summary>
			public bool IsReadOnly { get { return _p.Current.IsReadOnly; } }
			/// <summary>Gets the value that is added to or subtracted from the current value of the control when a dedicated large-change notch is clicked.</summary>
			/// <returns>The value that is added to or subtracted from the current value of the control when a dedicated large-change notch is clicked.</returns>
			public double LargeChange { get { return _p.Current.LargeChange; } }
			/// <summary>Gets the value that is added to or subtracted from the current value of the control when a dedicated small-change notch is clicked.</summary>
			/// <returns>The value that is added to or subtracted from the current value of the control when a dedicated small-change notch is clicked.</returns>
			public double SmallChange { get { return _p.Current.SmallChange; } }
			/// <summary>Gets the minimum range value supported by the control.</summary>
			/// <returns>The minimum range value supported by the control.</returns>
			public double Min { get { return _p.Current.Minimum; } }
			/// <summary>Gets the maximum range value supported by the control.</summary>
			/// <returns>The maximum range value supported by the control.</returns>
			public double Max { get { return _p.Current.Maximum; } }
			/// <summary>Gets the value of the item. Value must be between <see cref="Min"/> and <see cref="Max"/> inclusive. Value must be rounded to the nearest multiple of <see cref="SmallChange"/>.</summary>
			/// <returns>The value of the item.</returns>
			/// <exception cref="System.ArgumentNullException">The supplied value is illegal.</exception>
			/// <exception cref="System.ArgumentOutOfRangeException">The supplied value is illegal.</exception>
			/// <exception cref="System.Windows.Automation.ElementNotEnabledException">The control is disabled (use <see cref="IsSupported"/> and <see cref="IsReadOnly"/>).</exception>
			/// <exception cref="System.TimeoutException">The underlying program is blocked.</exception>
			public double Value { get { return _p.Current.Value; } set { _p.SetValue(value); } }
		}

		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class TextInfo {
			private AutomationElement _ae;
			private TextPattern _tp = null;

			public TextInfo(AccessItem subject) {
				_ae = subject._ae;
				RefreshPattern();
			}

			private void RefreshPattern() {
				object o = null;
				_ae.TryGetCurrentPattern(TextPattern.Pattern, out o);
				_tp = o as TextPattern;
			}

			public void Release() {
				// Afterwards the object acts as unsupported: All, Selected and SelectedRanges
				// return null.
				_tp = null;
				GC.Collect();
			}

			/// <summary>Gets a value indicating whether the properties of this class are supported on this item. If false, all properties  return some default value.</summary>
			public bool IsSupported { get { return _tp != null; } }

			/// <summary>Gets the text in the document range.</summary>
			public string All { get { if (_tp == null) return null; return _tp.DocumentRange.GetText(-1); } }

			/// <summary>Gets a value indicating whether the item supports Text Selections.</summary>
			public bool IsSelectionSupported {
				get {
					if (_tp == null) return false;
					if (_tp.SupportedTextSelection == SupportedTextSelection.None) return false;
					return true;
				}
			}

			/// <summary>Gets a value indicating whether the item supports multiple Text Selections.</summary>
			public bool IsMultiSelectSupported {
				get {
					if (_tp == null) return false;
					return _tp.SupportedTextSelection == SupportedTextSelection.Multiple;
				}
			}

			/// <summary>Gets the selected text if any. If no text is selected, this value is null. If multiple ranges are selected, this value may be "[multiple selections: {0}]".Fmt(count).</summary>
			public string Selected {
				get {
					TextPattern tp = _tp; if (tp == null) return null;
					if (tp.SupportedTextSelection == SupportedTextSelection.None) return null;
					var sel = tp.GetSelection();

					// One range returns its full text, where -1 means no length limit. Several
					// ranges return a count summary instead of text.
					if (sel.Length == 0) return null; // no text selected.
					else if (sel.Length == 1) return sel[0].GetText(-1); // one selection
					else return "[multiple selections: {0}]".Fmt(sel.Length);
				}
			}

			/// <summary>Gets the selected ranges if any (an array of strings corresponds to the selections). If no text is selected, this value is null.</summary>
			/// <returns></returns>
			public string[] SelectedRanges {
				get {
					TextPattern tp = _tp; if (tp == null) return null;
					if (tp.SupportedTextSelection == SupportedTextSelection.None) return null;
					return tp.GetSelection().Select(tr => tr.GetText(-1)).ToArray();
				}
			}
		}

		private static class Win32 {
			[DllImport("user32.dll")]
			public static extern IntPtr GetDesktopWindow();

			[DllImport("user32.dll")]
			public static extern IntPtr GetForegroundWindow();

			[DllImport("user32.dll")]
			public static extern IntPtr GetAncestor(IntPtr hWnd, WindowAncestor uCmd);

			[DllImport("User32.dll")]
			public static extern bool LogicalToPhysicalPoint(IntPtr hWnd, ref POINT p);

			[DllImport("User32.dll")]
			public static extern bool PhysicalToLogicalPoint(IntPtr hWnd, ref POINT p);

			/// <summary>
			/// Two int fields in this order match the Win32 POINT layout passed by ref to the
			/// conversion functions. The implicit conversions let FromPoint assign a
			/// System.Drawing.Point directly.
			/// </summary>
			public struct POINT {
				public int X;
				public int Y;
				public POINT(int x, int y) { X = x; Y = y; }
				public static implicit operator Point(POINT p) { return new Point(p.X, p.Y); }
				public static implicit operator POINT(Point p) { return new POINT(p.X, p.Y); }
			}

			/// <summary>
			/// Values are the GA_PARENT, GA_ROOT and GA_ROOTOWNER flags of GetAncestor.
			/// </summary>
			public enum WindowAncestor : uint {
				Parent = 1,
				Root = 2,
				RootOwner = 3,
			}
		}

		#endregion
	}
}
