// Stands in for System.Windows.Automation.AutomationElement (UIAutomationClient), which Mono
// does not ship. On this host the only windows are the program's own, so the tree is built
// from them: the root's children are the open top-level forms, below them the child controls,
// and the items of menus/tool strips, tree views, list views, list boxes and combo boxes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Rectangle = System.Drawing.Rectangle;

namespace System.Windows.Automation
{
	/// <summary>
	/// This stub builds its tree only from the program's own forms and their items. The real class
	/// reaches the UI of every process on the desktop, and it also has FindFirst, FindAll and
	/// cached-property members, which this class does not.
	/// </summary>
	public sealed class AutomationElement
	{
		#region Properties
		public static readonly object NotSupported = new object();

		static readonly int _processId = Process.GetCurrentProcess().Id;

		static AutomationProperty Prop(int id, string name, object defaultValue, Func<AutomationElement, object> getter)
		{
			return new AutomationProperty(id, "AutomationElementIdentifiers." + name + "Property", null, defaultValue, getter);
		}

		internal static readonly AutomationProperty BoundingRectangleProperty = Prop(30001, "BoundingRectangle", new Rect(0, 0, 0, 0), e => ToRect(e.ScreenBounds()));
		internal static readonly AutomationProperty ProcessIdProperty = Prop(30002, "ProcessId", 0, e => _processId);
		internal static readonly AutomationProperty ControlTypeProperty = Prop(30003, "ControlType", ControlType.Custom, e => e.GetControlType());
		internal static readonly AutomationProperty NameProperty = Prop(30005, "Name", "", e => e.GetName());
		internal static readonly AutomationProperty AcceleratorKeyProperty = Prop(30006, "AcceleratorKey", "", e => e.GetAcceleratorKey());
		internal static readonly AutomationProperty AccessKeyProperty = Prop(30007, "AccessKey", "", e => e.GetAccessKey());
		internal static readonly AutomationProperty HasKeyboardFocusProperty = Prop(30008, "HasKeyboardFocus", false, e => e.GetHasFocus());
		internal static readonly AutomationProperty IsKeyboardFocusableProperty = Prop(30009, "IsKeyboardFocusable", false, e => e.Item is ToolStripItem ? ((ToolStripItem)e.Item).CanSelect : e.Host != null && e.Host.CanSelect);
		internal static readonly AutomationProperty IsEnabledProperty = Prop(30010, "IsEnabled", false, e => e.Item is ToolStripItem ? ((ToolStripItem)e.Item).Enabled : e.Host == null || e.Host.Enabled);
		internal static readonly AutomationProperty AutomationIdProperty = Prop(30011, "AutomationId", "", e => e.GetAutomationId());
		internal static readonly AutomationProperty ClassNameProperty = Prop(30012, "ClassName", "", e => e.Item == null || e.Index >= 0 ? "" : e.Item.GetType().Name);
		internal static readonly AutomationProperty HelpTextProperty = Prop(30013, "HelpText", "", e => e.GetHelpText());
		/// <summary>
		/// In this stub IsControlElement is always true. In UI Automation each provider reports it,
		/// so some elements there are not control elements.
		/// </summary>
		internal static readonly AutomationProperty IsControlElementProperty = Prop(30016, "IsControlElement", true, e => true);
		internal static readonly AutomationProperty IsContentElementProperty = Prop(30017, "IsContentElement", true, e => !(e.Item is ToolStripSeparator));
		internal static readonly AutomationProperty LabeledByProperty = Prop(30018, "LabeledBy", null, e => e.GetLabel());
		internal static readonly AutomationProperty IsPasswordProperty = Prop(30019, "IsPassword", false, e => e.Item is TextBox && (((TextBox)e.Item).UseSystemPasswordChar || ((TextBox)e.Item).PasswordChar != '\0'));
		internal static readonly AutomationProperty NativeWindowHandleProperty = Prop(30020, "NativeWindowHandle", 0, e => e.Index < 0 && e.Item is Control && ((Control)e.Item).IsHandleCreated ? (int)((Control)e.Item).Handle.ToInt64() : 0);
		internal static readonly AutomationProperty ItemTypeProperty = Prop(30021, "ItemType", "", e => "");
		internal static readonly AutomationProperty IsOffscreenProperty = Prop(30022, "IsOffscreen", false, e => e.GetIsOffscreen());
		internal static readonly AutomationProperty OrientationProperty = Prop(30023, "Orientation", OrientationType.None, e => e.GetOrientation());
		internal static readonly AutomationProperty FrameworkIdProperty = Prop(30024, "FrameworkId", "", e => e.Item == null ? "" : "WinForm");
		internal static readonly AutomationProperty IsRequiredForFormProperty = Prop(30025, "IsRequiredForForm", false, e => false);
		internal static readonly AutomationProperty ItemStatusProperty = Prop(30026, "ItemStatus", "", e => "");

		static readonly AutomationProperty[] _properties = {
			BoundingRectangleProperty, ProcessIdProperty, ControlTypeProperty, NameProperty, AcceleratorKeyProperty, AccessKeyProperty, HasKeyboardFocusProperty, IsKeyboardFocusableProperty, IsEnabledProperty, AutomationIdProperty, ClassNameProperty, HelpTextProperty, IsControlElementProperty, IsContentElementProperty, LabeledByProperty, IsPasswordProperty, NativeWindowHandleProperty, ItemTypeProperty, IsOffscreenProperty, OrientationProperty, FrameworkIdProperty, IsRequiredForFormProperty, ItemStatusProperty };

		/// <summary>
		/// This stub offers only six patterns. UI Automation also has patterns such as
		/// ExpandCollapse, Toggle and Scroll.
		/// </summary>
		static AutomationPattern[] Patterns
		{
			get {
				return new[] { InvokePattern.Pattern, ValuePattern.Pattern, RangeValuePattern.Pattern, TextPattern.Pattern,
					SelectionPattern.Pattern, SelectionItemPattern.Pattern };
			}
		}
		static AutomationProperty[] PatternProperties
		{
			get {
				return new[] { ValuePattern.ValueProperty, ValuePattern.IsReadOnlyProperty,
					RangeValuePattern.ValueProperty, RangeValuePattern.IsReadOnlyProperty, RangeValuePattern.MinimumProperty,
					RangeValuePattern.MaximumProperty, RangeValuePattern.LargeChangeProperty, RangeValuePattern.SmallChangeProperty,
					SelectionItemPattern.IsSelectedProperty };
			}
		}
		#endregion

		#region Element identity
		// The root has Item null. Otherwise Item is a Control, ToolStripItem, TreeNode or
		// ListViewItem; or, with Index >= 0, the ListBox/ComboBox whose entry Index this is.
		internal readonly object Item;
		internal readonly int Index;

		internal AutomationElement(object item, int index = -1)
		{
			Item = item;
			Index = index;
		}

		static AutomationElement Of(object item)
		{
			return item == null ? null : new AutomationElement(item);
		}

		/// <summary>The control that owns the element's item (the control itself for a control).</summary>
		internal Control Host
		{
			get {
				if (Item is Control) return (Control)Item;
				if (Item is TreeNode) return ((TreeNode)Item).TreeView;
				if (Item is ListViewItem) return ((ListViewItem)Item).ListView;
				ToolStripItem t = Item as ToolStripItem;
				while (t != null && t.Owner == null && t.OwnerItem != null) t = t.OwnerItem;
				return t == null ? null : t.Owner;
			}
		}

		/// <summary>
		/// Two elements are equal here when they wrap the same item with the same list index. The
		/// real class compares the elements' runtime IDs instead.
		/// </summary>
		public override bool Equals(object obj)
		{
			AutomationElement e = obj as AutomationElement;
			return (object)e != null && e.Item == Item && e.Index == Index;
		}
		public override int GetHashCode()
		{
			return (Item == null ? 0 : RuntimeHelpers.GetHashCode(Item)) ^ Index;
		}
		public static bool operator ==(AutomationElement a, AutomationElement b)
		{
			return (object)a == null ? (object)b == null : a.Equals(b);
		}
		public static bool operator !=(AutomationElement a, AutomationElement b)
		{
			return !(a == b);
		}

		public int[] GetRuntimeId()
		{
			int hwnd = (int)GetCurrentPropertyValue(NativeWindowHandleProperty, false);
			if (hwnd != 0) return new[] { 42, hwnd };
			return new[] { GetHashCode(), Index };
		}

		/// <summary>Runs f on the thread of the element's control.</summary>
		internal T OnUi<T>(Func<T> f)
		{
			Control c = Host;
			if (c != null && c.IsHandleCreated && !c.IsDisposed && c.InvokeRequired)
			{
				try {
					return (T)c.Invoke(f);
				} catch (ObjectDisposedException) {
					throw new ElementNotAvailableException("The element no longer exists.");
				}
			}
			return f();
		}

		internal void CheckAvailable()
		{
			bool gone;
			if (Item == null) gone = false;
			else if (Index >= 0) gone = ((Control)Item).IsDisposed || Index >= ListItems(Item).Count;
			else if (Item is Control) gone = ((Control)Item).IsDisposed;
			else if (Item is ToolStripItem) gone = ((ToolStripItem)Item).IsDisposed;
			else gone = Host == null || Host.IsDisposed;
			if (gone) throw new ElementNotAvailableException("The element no longer exists.");
		}
		#endregion

		#region Static entry points
		public static AutomationElement RootElement { get { return new AutomationElement(null); } }

		/// <summary>The deepest focused element of the active form (the root when no form has focus).</summary>
		public static AutomationElement FocusedElement
		{
			get {
				// This stub looks for focus only among this program's forms and gives the root
				// when none has it. The real property gives the focused element of whichever
				// application holds focus.
				Form f = Form.ActiveForm ?? Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.ContainsFocus);
				if (f == null) return RootElement;
				return new AutomationElement(f).OnUi(() => {
					Control c = f;
					ContainerControl cc;
					while ((cc = c as ContainerControl) != null && cc.ActiveControl != null) c = cc.ActiveControl;
					if (c is TreeView && ((TreeView)c).SelectedNode != null) return Of(((TreeView)c).SelectedNode);
					if (c is ListView && ((ListView)c).FocusedItem != null) return Of(((ListView)c).FocusedItem);
					return Of(c);
				});
			}
		}

		public static AutomationElement FromHandle(IntPtr hwnd)
		{
			Control c = Control.FromHandle(hwnd);
			// Only windows of this program are found here. The real FromHandle builds an element
			// for a window of any process.
			if (c == null || c.IsDisposed) throw new ElementNotAvailableException("No window of this program has the handle " + hwnd + ".");
			return Of(c);
		}

		/// <summary>The deepest visible element whose bounds hold the screen point, else the root.</summary>
		public static AutomationElement FromPoint(Point pt)
		{
			System.Drawing.Point p = new System.Drawing.Point((int)pt.X, (int)pt.Y);
			AutomationElement e = RootElement;
			while (true)
			{
				// At each level this takes the first visible child, in child order, whose bounds
				// hold the point. Overlapping siblings are therefore settled by list order, not by
				// which one is drawn on top, as UI Automation's hit test does.
				AutomationElement hit = e.OnUi(() => e.GetChildren().FirstOrDefault(ch => !ch.GetIsOffscreen() && ch.ScreenBounds().Contains(p)));
				if (hit == null) return e;
				e = hit;
			}
		}
		#endregion

		#region Current values
		public AutomationElementInformation Current { get { return new AutomationElementInformation(this); } }

		public object GetCurrentPropertyValue(AutomationProperty property, bool ignoreDefaultValue)
		{
			return OnUi(() => {
				CheckAvailable();
				if (property.Pattern != null && !property.Pattern.Supports(this))
					return ignoreDefaultValue ? NotSupported : property.DefaultValue;
				return property.Getter(this);
			});
		}

		public bool TryGetCurrentPattern(AutomationPattern pattern, out object patternObject)
		{
			CheckAvailable();
			patternObject = pattern.Create != null && pattern.Supports(this) ? pattern.Create(this) : null;
			return patternObject != null;
		}

		public AutomationProperty[] GetSupportedProperties()
		{
			CheckAvailable();
			return _properties.Concat(PatternProperties.Where(p => p.Pattern.Supports(this))).ToArray();
		}

		public AutomationPattern[] GetSupportedPatterns()
		{
			CheckAvailable();
			return Patterns.Where(p => p.Supports(this)).ToArray();
		}

		string GetName()
		{
			if (Item == null) return "Desktop";
			if (Index >= 0) return ((ListControl)Item).GetItemText(ListItems(Item)[Index]);
			if (Item is TreeNode) return ((TreeNode)Item).Text;
			if (Item is ListViewItem) return ((ListViewItem)Item).Text;
			ToolStripItem t = Item as ToolStripItem;
			if (t != null) return t.AccessibleName ?? StripMnemonic(t.Text);
			Control c = (Control)Item;
			if (c.AccessibleName != null) return c.AccessibleName;
			if (c is Form) return c.Text ?? "";
			// The text of an edit, list or range control is its value: the name comes from its label.
			if (c is TextBoxBase || c is ListControl || c is UpDownBase || c is TrackBar || c is ProgressBar || c is ScrollBar)
			{
				AutomationElement label = GetLabel();
				return label == null ? "" : label.GetName();
			}
			return StripMnemonic(c.Text);
		}

		static string StripMnemonic(string s)
		{
			if (string.IsNullOrEmpty(s) || s.IndexOf('&') < 0) return s ?? "";
			return s.Replace("&&", "\0").Replace("&", "").Replace('\0', '&');
		}

		static char Mnemonic(string s)
		{
			if (s == null) return '\0';
			for (int i = 0; i < s.Length - 1; i++)
			{
				if (s[i] != '&') continue;
				if (s[i + 1] != '&') return char.ToUpper(s[i + 1]);
				i++;
			}
			return '\0';
		}

		string GetAccessKey()
		{
			string text = Item is ToolStripItem ? ((ToolStripItem)Item).Text
				: Item is ButtonBase || Item is Label || Item is GroupBox ? ((Control)Item).Text : null;
			char m = Mnemonic(text);
			return m == '\0' ? "" : "Alt+" + m;
		}

		string GetAcceleratorKey()
		{
			ToolStripMenuItem mi = Item as ToolStripMenuItem;
			if (mi == null || mi.ShortcutKeys == Keys.None) return "";
			return mi.ShortcutKeyDisplayString ?? new KeysConverter().ConvertToString(mi.ShortcutKeys);
		}

		string GetAutomationId()
		{
			if (Item is Control && Index < 0) return ((Control)Item).Name ?? "";
			if (Item is ToolStripItem) return ((ToolStripItem)Item).Name ?? "";
			if (Item is TreeNode) return ((TreeNode)Item).Name ?? "";
			if (Item is ListViewItem) return ((ListViewItem)Item).Name ?? "";
			return "";
		}

		string GetHelpText()
		{
			if (Item is ToolStripItem) return ((ToolStripItem)Item).ToolTipText ?? "";
			if (Item is TreeNode) return ((TreeNode)Item).ToolTipText ?? "";
			if (Item is ListViewItem) return ((ListViewItem)Item).ToolTipText ?? "";
			if (Item is Control && Index < 0) return ((Control)Item).AccessibleDescription ?? "";
			return "";
		}

		/// <summary>The Label just before the control in tab order, as Windows labels a control.</summary>
		AutomationElement GetLabel()
		{
			Control c = Item as Control;
			if (c == null || Index >= 0 || c is Label || c.Parent == null) return null;
			foreach (Control sib in c.Parent.Controls)
				if (sib is Label && sib.TabIndex == c.TabIndex - 1) return Of(sib);
			return null;
		}

		bool GetHasFocus()
		{
			Control h = Host;
			if (Item is ToolStripItem) return ((ToolStripItem)Item).Selected;
			if (h == null || !h.Focused) return false;
			if (Item is Control && Index < 0) return true;
			if (Item is TreeNode) return ((TreeNode)Item).IsSelected;
			if (Item is ListViewItem) return ((ListViewItem)Item).Focused;
			return SelectionItemPattern.IsSelected(this);
		}

		OrientationType GetOrientation()
		{
			if (Item is HScrollBar) return OrientationType.Horizontal;
			if (Item is VScrollBar) return OrientationType.Vertical;
			if (Item is TrackBar) return ((TrackBar)Item).Orientation == Orientation.Vertical ? OrientationType.Vertical : OrientationType.Horizontal;
			if (Item is ToolStrip) return ((ToolStrip)Item).Orientation == Orientation.Vertical ? OrientationType.Vertical : OrientationType.Horizontal;
			if (Item is ProgressBar) return OrientationType.Horizontal;
			return OrientationType.None;
		}

		ControlType GetControlType()
		{
			object o = Item;
			if (o == null) return ControlType.Pane;
			if (Index >= 0 || o is ListViewItem) return ControlType.ListItem;
			if (o is TreeNode) return ControlType.TreeItem;
			if (o is ToolStripItem)
			{
				if (o is ToolStripSeparator) return ControlType.Separator;
				if (o is ToolStripMenuItem) return ControlType.MenuItem;
				if (o is ToolStripSplitButton) return ControlType.SplitButton;
				if (o is ToolStripButton || o is ToolStripDropDownButton) return ControlType.Button;
				if (o is ToolStripLabel) return ControlType.Text;
				if (o is ToolStripComboBox) return ControlType.ComboBox;
				if (o is ToolStripTextBox) return ControlType.Edit;
				if (o is ToolStripProgressBar) return ControlType.ProgressBar;
				return ControlType.Custom;
			}
			if (o is Form) return ControlType.Window;
			if (o is Button) return ControlType.Button;
			if (o is CheckBox) return ControlType.CheckBox;
			if (o is RadioButton) return ControlType.RadioButton;
			if (o is LinkLabel) return ControlType.Hyperlink;
			if (o is Label) return ControlType.Text;
			if (o is RichTextBox) return ControlType.Document;
			if (o is TextBoxBase) return ControlType.Edit;
			if (o is ComboBox) return ControlType.ComboBox;
			if (o is ListBox || o is ListView) return ControlType.List;
			if (o is TreeView) return ControlType.Tree;
			if (o is MenuStrip) return ControlType.MenuBar;
			if (o is StatusStrip) return ControlType.StatusBar;
			if (o is ToolStripDropDown) return ControlType.Menu;
			if (o is ToolStrip) return ControlType.ToolBar;
			if (o is TabControl) return ControlType.Tab;
			if (o is TabPage) return ControlType.TabItem;
			if (o is GroupBox) return ControlType.Group;
			if (o is ProgressBar) return ControlType.ProgressBar;
			if (o is TrackBar) return ControlType.Slider;
			if (o is ScrollBar) return ControlType.ScrollBar;
			if (o is UpDownBase) return ControlType.Spinner;
			if (o is PictureBox) return ControlType.Image;
			if (o is DataGridView) return ControlType.DataGrid;
			return ControlType.Pane;
		}
		#endregion

		#region Bounds
		static Rect ToRect(Rectangle r)
		{
			return new Rect(r.X, r.Y, r.Width, r.Height);
		}

		/// <summary>Screen bounds; empty for an element that is not shown.</summary>
		internal Rectangle ScreenBounds()
		{
			if (Item == null) return SystemInformation.VirtualScreen;
			Control h = Host;
			if (h == null || !h.Visible) return Rectangle.Empty;
			Control c = Item as Control;
			if (c != null && Index < 0) return c.Parent == null ? c.Bounds : c.Parent.RectangleToScreen(c.Bounds);
			Rectangle r;
			if (Item is ToolStripItem)
			{
				ToolStripItem t = (ToolStripItem)Item;
				if (!t.Visible || t.Owner != h) return Rectangle.Empty;
				r = t.Bounds;
			}
			else if (Item is TreeNode)
			{
				if (!((TreeNode)Item).IsVisible) return Rectangle.Empty;
				r = ((TreeNode)Item).Bounds;
			}
			else if (Item is ListViewItem) r = ((ListViewItem)Item).Bounds;
			else if (Item is ListBox) r = ((ListBox)Item).GetItemRectangle(Index);
			else return Rectangle.Empty;	// a combo box entry: its list is not a control of ours
			if (!r.IntersectsWith(h.ClientRectangle)) return Rectangle.Empty;
			return h.RectangleToScreen(r);
		}

		internal bool GetIsOffscreen()
		{
			if (Item == null) return false;
			if (Item is Control && Index < 0) return !((Control)Item).Visible;
			return ScreenBounds().IsEmpty;
		}
		#endregion

		#region Tree
		static System.Collections.IList ListItems(object listControl)
		{
			if (listControl is ListBox) return ((ListBox)listControl).Items;
			return ((ComboBox)listControl).Items;
		}

		/// <summary>Top-level forms, topmost and active first (the likely z-order), else in reverse opening order.</summary>
		static IEnumerable<Form> TopForms()
		{
			Form active = Form.ActiveForm;
			return Application.OpenForms.Cast<Form>()
				.Where(f => f.TopLevel && !f.IsDisposed && f.Visible)
				.Reverse()
				.OrderBy(f => f.TopMost ? 0 : f == active ? 1 : 2);
		}

		internal List<AutomationElement> GetChildren()
		{
			CheckAvailable();
			IEnumerable<object> items = Enumerable.Empty<object>();
			if (Item == null) items = TopForms();
			else if (Index >= 0) { }
			else if (Item is ListBox || Item is ComboBox)
				return Enumerable.Range(0, ListItems(Item).Count).Select(i => new AutomationElement(Item, i)).ToList();
			else if (Item is ToolStrip) items = ((ToolStrip)Item).Items.Cast<object>();
			else if (Item is TreeView) items = ((TreeView)Item).Nodes.Cast<object>();
			else if (Item is ListView) items = ((ListView)Item).Items.Cast<object>();
			else if (Item is Control) items = ((Control)Item).Controls.Cast<object>();
			else if (Item is ToolStripDropDownItem) items = ((ToolStripDropDownItem)Item).DropDownItems.Cast<object>();
			else if (Item is TreeNode) items = ((TreeNode)Item).Nodes.Cast<object>();
			return items.Select(Of).ToList();
		}

		internal AutomationElement GetParent()
		{
			CheckAvailable();
			if (Item == null) return null;
			if (Index >= 0 || Item is ListViewItem) return Of(Host);
			if (Item is TreeNode) return Of((object)((TreeNode)Item).Parent ?? Host);
			ToolStripItem t = Item as ToolStripItem;
			if (t != null) return Of((object)t.OwnerItem ?? t.Owner);
			Control c = (Control)Item;
			if (c.Parent != null) return Of(c.Parent);
			ToolStripDropDown dd = c as ToolStripDropDown;
			if (dd != null && dd.OwnerItem != null) return Of(dd.OwnerItem);
			return RootElement;
		}

		internal AutomationElement GetSibling(int step)
		{
			AutomationElement parent = GetParent();
			if (parent == null) return null;
			List<AutomationElement> list = parent.OnUi(() => parent.GetChildren());
			int i = list.IndexOf(this);
			if (i < 0) return null;
			i += step;
			return i >= 0 && i < list.Count ? list[i] : null;
		}
		#endregion
	}

	/// <summary>The current property values of an element, read when asked.</summary>
	public struct AutomationElementInformation
	{
		readonly AutomationElement _e;

		internal AutomationElementInformation(AutomationElement e) { _e = e; }

		T Get<T>(AutomationProperty property)
		{
			return (T)_e.GetCurrentPropertyValue(property, false);
		}

		public string AcceleratorKey { get { return Get<string>(AutomationElement.AcceleratorKeyProperty); } }
		public string AccessKey { get { return Get<string>(AutomationElement.AccessKeyProperty); } }
		public string AutomationId { get { return Get<string>(AutomationElement.AutomationIdProperty); } }
		public Rect BoundingRectangle { get { return Get<Rect>(AutomationElement.BoundingRectangleProperty); } }
		public string ClassName { get { return Get<string>(AutomationElement.ClassNameProperty); } }
		public ControlType ControlType { get { return Get<ControlType>(AutomationElement.ControlTypeProperty); } }
		public string FrameworkId { get { return Get<string>(AutomationElement.FrameworkIdProperty); } }
		public bool HasKeyboardFocus { get { return Get<bool>(AutomationElement.HasKeyboardFocusProperty); } }
		public string HelpText { get { return Get<string>(AutomationElement.HelpTextProperty); } }
		public bool IsContentElement { get { return Get<bool>(AutomationElement.IsContentElementProperty); } }
		public bool IsControlElement { get { return Get<bool>(AutomationElement.IsControlElementProperty); } }
		public bool IsEnabled { get { return Get<bool>(AutomationElement.IsEnabledProperty); } }
		public bool IsKeyboardFocusable { get { return Get<bool>(AutomationElement.IsKeyboardFocusableProperty); } }
		public bool IsOffscreen { get { return Get<bool>(AutomationElement.IsOffscreenProperty); } }
		public bool IsPassword { get { return Get<bool>(AutomationElement.IsPasswordProperty); } }
		public bool IsRequiredForForm { get { return Get<bool>(AutomationElement.IsRequiredForFormProperty); } }
		public string ItemStatus { get { return Get<string>(AutomationElement.ItemStatusProperty); } }
		public string ItemType { get { return Get<string>(AutomationElement.ItemTypeProperty); } }
		public AutomationElement LabeledBy { get { return Get<AutomationElement>(AutomationElement.LabeledByProperty); } }
		public string Name { get { return Get<string>(AutomationElement.NameProperty); } }
		public int NativeWindowHandle { get { return Get<int>(AutomationElement.NativeWindowHandleProperty); } }
		public OrientationType Orientation { get { return Get<OrientationType>(AutomationElement.OrientationProperty); } }
		public int ProcessId { get { return Get<int>(AutomationElement.ProcessIdProperty); } }
	}
}
