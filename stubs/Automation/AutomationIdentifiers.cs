// Stands in for the identifier types of System.Windows.Automation (UIAutomationClient/Types),
// which Mono does not ship: properties, patterns, control types, the tree walker and the
// exception, for the element tree over this program's own controls (AutomationElement.cs).
using System;
using System.Collections.Generic;

namespace System.Windows.Automation
{
	/// <summary>A property of an element; Getter reads it from a live element.</summary>
	public sealed class AutomationProperty
	{
		static readonly Dictionary<int, AutomationProperty> _byId = new Dictionary<int, AutomationProperty>();

		internal readonly AutomationPattern Pattern;	// null: a property of every element
		internal readonly object DefaultValue;
		internal readonly Func<AutomationElement, object> Getter;

		internal AutomationProperty(int id, string programmaticName, AutomationPattern pattern, object defaultValue, Func<AutomationElement, object> getter)
		{
			Id = id;
			ProgrammaticName = programmaticName;
			Pattern = pattern;
			DefaultValue = defaultValue;
			Getter = getter;
			lock (_byId) _byId[id] = this;
		}

		public int Id { get; private set; }
		public string ProgrammaticName { get; private set; }

		public static AutomationProperty LookupById(int id)
		{
			AutomationProperty p;
			lock (_byId) return _byId.TryGetValue(id, out p) ? p : null;
		}
	}

	/// <summary>A control pattern; Create is null for the patterns that are identifiers only.</summary>
	public sealed class AutomationPattern
	{
		static readonly Dictionary<int, AutomationPattern> _byId = new Dictionary<int, AutomationPattern>();

		internal readonly Func<AutomationElement, bool> Supports;
		internal readonly Func<AutomationElement, BasePattern> Create;

		internal AutomationPattern(int id, string name, Func<AutomationElement, bool> supports, Func<AutomationElement, BasePattern> create)
		{
			Id = id;
			ProgrammaticName = name + "PatternIdentifiers.Pattern";
			Supports = supports;
			Create = create;
			lock (_byId) _byId[id] = this;
		}

		public int Id { get; private set; }
		public string ProgrammaticName { get; private set; }

		public static AutomationPattern LookupById(int id)
		{
			AutomationPattern p;
			lock (_byId) return _byId.TryGetValue(id, out p) ? p : null;
		}
	}

	/// <summary>
	/// Unlike System.Windows.Automation, where ControlType derives from AutomationIdentifier with
	/// an Id and a ProgrammaticName and its types are public static fields, this stub's types are
	/// internal, it has neither of those members, and LocalizedControlType is a fixed English
	/// string.
	/// </summary>
	public sealed class ControlType
	{
		internal static readonly ControlType Button = new ControlType("Button", "button");
		internal static readonly ControlType CheckBox = new ControlType("CheckBox", "check box");
		internal static readonly ControlType ComboBox = new ControlType("ComboBox", "combo box");
		internal static readonly ControlType Custom = new ControlType("Custom", "custom");
		internal static readonly ControlType DataGrid = new ControlType("DataGrid", "data grid");
		internal static readonly ControlType Document = new ControlType("Document", "document");
		internal static readonly ControlType Edit = new ControlType("Edit", "edit");
		internal static readonly ControlType Group = new ControlType("Group", "group");
		internal static readonly ControlType Hyperlink = new ControlType("Hyperlink", "hyperlink");
		internal static readonly ControlType Image = new ControlType("Image", "image");
		internal static readonly ControlType List = new ControlType("List", "list");
		internal static readonly ControlType ListItem = new ControlType("ListItem", "list item");
		internal static readonly ControlType Menu = new ControlType("Menu", "menu");
		internal static readonly ControlType MenuBar = new ControlType("MenuBar", "menu bar");
		internal static readonly ControlType MenuItem = new ControlType("MenuItem", "menu item");
		internal static readonly ControlType Pane = new ControlType("Pane", "pane");
		internal static readonly ControlType ProgressBar = new ControlType("ProgressBar", "progress bar");
		internal static readonly ControlType RadioButton = new ControlType("RadioButton", "radio button");
		internal static readonly ControlType ScrollBar = new ControlType("ScrollBar", "scroll bar");
		internal static readonly ControlType Separator = new ControlType("Separator", "separator");
		internal static readonly ControlType Slider = new ControlType("Slider", "slider");
		internal static readonly ControlType Spinner = new ControlType("Spinner", "spinner");
		internal static readonly ControlType SplitButton = new ControlType("SplitButton", "split button");
		internal static readonly ControlType StatusBar = new ControlType("StatusBar", "status bar");
		internal static readonly ControlType Tab = new ControlType("Tab", "tab");
		internal static readonly ControlType TabItem = new ControlType("TabItem", "tab item");
		internal static readonly ControlType Text = new ControlType("Text", "text");
		internal static readonly ControlType ToolBar = new ControlType("ToolBar", "tool bar");
		internal static readonly ControlType Tree = new ControlType("Tree", "tree");
		internal static readonly ControlType TreeItem = new ControlType("TreeItem", "tree view item");
		internal static readonly ControlType Window = new ControlType("Window", "window");

		readonly string _name;

		ControlType(string name, string localized)
		{
			_name = "ControlType." + name;
			LocalizedControlType = localized;
		}

		public string LocalizedControlType { get; private set; }

		public override string ToString() { return _name; }
	}

	public enum OrientationType { None, Horizontal, Vertical }

	/// <summary>Thrown when the control or item behind an element is gone.</summary>
	public class ElementNotAvailableException : InvalidOperationException
	{
		public ElementNotAvailableException(string message) : base(message) { }
	}

	/// <summary>Walks the element tree; there is one view, the program's controls and their items.</summary>
	public sealed class TreeWalker
	{
		/// <summary>
		/// Only the raw view exists in this stub, whereas System.Windows.Automation also has
		/// ControlViewWalker, ContentViewWalker and a public constructor that takes a Condition.
		/// </summary>
		public static readonly TreeWalker RawViewWalker = new TreeWalker();

		TreeWalker() { }

		public AutomationElement GetParent(AutomationElement element)
		{
			return element.OnUi(() => element.GetParent());
		}

		public AutomationElement GetFirstChild(AutomationElement element)
		{
			return element.OnUi(() => {
				List<AutomationElement> list = element.GetChildren();
				return list.Count > 0 ? list[0] : null;
			});
		}

		public AutomationElement GetNextSibling(AutomationElement element)
		{
			return element.OnUi(() => element.GetSibling(1));
		}

		public AutomationElement GetPreviousSibling(AutomationElement element)
		{
			return element.OnUi(() => element.GetSibling(-1));
		}
	}
}
