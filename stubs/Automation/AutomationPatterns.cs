// Stands in for the control patterns of System.Windows.Automation (UIAutomationClient), which
// Mono does not ship. The patterns that Utility.Accessibility.AccessItem calls (Invoke, Value,
// RangeValue, Text, Selection, SelectionItem) work on this program's own WinForms controls;
// the others are identifiers only (AccessPattern lists them by id).
using System;
using System.Linq;
using System.Windows.Automation.Text;
using System.Windows.Forms;

namespace System.Windows.Automation
{
	public class BasePattern
	{
		internal readonly AutomationElement Element;

		internal BasePattern(AutomationElement element) { Element = element; }

		internal static AutomationProperty Prop(AutomationPattern pattern, int id, string name, object defaultValue, Func<AutomationElement, object> getter)
		{
			string prefix = pattern.ProgrammaticName.Substring(0, pattern.ProgrammaticName.IndexOf('.'));
			return new AutomationProperty(id, prefix + "." + name + "Property", pattern, defaultValue, getter);
		}

		/// <summary>Checks that the element exists and is enabled, then runs the change on its thread.</summary>
		internal void Change(Action change)
		{
			// A disabled element raises a plain InvalidOperationException here, whereas
			// System.Windows.Automation raises ElementNotEnabledException, a subclass of it, so a
			// handler for that narrower type never sees it from this stub.
			if (!Element.Current.IsEnabled) throw new InvalidOperationException("The element is not enabled.");
			Element.OnUi(() => { change(); return 0; });
		}
	}

	public sealed class InvokePattern : BasePattern
	{
		public static readonly AutomationPattern Pattern = new AutomationPattern(10000, "Invoke", Supports, e => new InvokePattern(e));

		static bool Supports(AutomationElement e)
		{
			object o = e.Item;
			return e.Index < 0 && (o is Button || o is ToolStripButton || o is ToolStripSplitButton
				|| (o is ToolStripMenuItem && !((ToolStripMenuItem)o).HasDropDownItems));
		}

		InvokePattern(AutomationElement e) : base(e) { }

		/// <summary>Posts the click to the control's thread and returns at once, as UI Automation does.</summary>
		public void Invoke()
		{
			// As in Change, a disabled element gives a plain InvalidOperationException here, not
			// the library's ElementNotEnabledException.
			if (!Element.Current.IsEnabled) throw new InvalidOperationException("The element is not enabled.");
			object o = Element.Item;
			MethodInvoker click = () => {
				if (o is Button) ((Button)o).PerformClick();
				else if (o is ToolStripSplitButton) ((ToolStripSplitButton)o).PerformButtonClick();
				else ((ToolStripItem)o).PerformClick();
			};
			Control host = Element.Host;
			if (host != null && host.IsHandleCreated) host.BeginInvoke(click);
			else click();
		}
	}

	public sealed class ValuePattern : BasePattern
	{
		public static readonly AutomationPattern Pattern = new AutomationPattern(10002, "Value", Supports, e => new ValuePattern(e));
		/// <summary>
		/// These property identifiers are internal here, while the library exposes ValueProperty
		/// and IsReadOnlyProperty as public static fields of ValuePattern.
		/// </summary>
		internal static readonly AutomationProperty ValueProperty = Prop(Pattern, 30045, "Value", "", e => ((Control)e.Item).Text);
		internal static readonly AutomationProperty IsReadOnlyProperty = Prop(Pattern, 30046, "IsReadOnly", true, e => ReadOnly(e.Item));

		static bool Supports(AutomationElement e)
		{
			return e.Index < 0 && (e.Item is TextBoxBase || e.Item is ComboBox || e.Item is DomainUpDown);
		}

		static bool ReadOnly(object o)
		{
			if (o is TextBoxBase) return ((TextBoxBase)o).ReadOnly;
			if (o is ComboBox) return ((ComboBox)o).DropDownStyle == ComboBoxStyle.DropDownList;
			return ((DomainUpDown)o).ReadOnly;
		}

		ValuePattern(AutomationElement e) : base(e) { }

		public ValuePatternInformation Current { get { return new ValuePatternInformation(Element); } }

		public void SetValue(string value)
		{
			if (Current.IsReadOnly) throw new InvalidOperationException("The value is read-only.");
			Change(() => ((Control)Element.Item).Text = value);
		}

		public struct ValuePatternInformation
		{
			readonly AutomationElement _e;
			internal ValuePatternInformation(AutomationElement e) { _e = e; }
			public string Value { get { return (string)_e.GetCurrentPropertyValue(ValueProperty, false); } }
			public bool IsReadOnly { get { return (bool)_e.GetCurrentPropertyValue(IsReadOnlyProperty, false); } }
		}
	}

	public sealed class RangeValuePattern : BasePattern
	{
		public static readonly AutomationPattern Pattern = new AutomationPattern(10003, "RangeValue", Supports, e => new RangeValuePattern(e));
		internal static readonly AutomationProperty ValueProperty = Prop(Pattern, 30047, "Value", 0.0, e => Range(e.Item)[0]);
		internal static readonly AutomationProperty IsReadOnlyProperty = Prop(Pattern, 30048, "IsReadOnly", true, e => e.Item is ProgressBar);
		internal static readonly AutomationProperty MinimumProperty = Prop(Pattern, 30049, "Minimum", 0.0, e => Range(e.Item)[1]);
		internal static readonly AutomationProperty MaximumProperty = Prop(Pattern, 30050, "Maximum", 0.0, e => Range(e.Item)[2]);
		internal static readonly AutomationProperty LargeChangeProperty = Prop(Pattern, 30051, "LargeChange", 0.0, e => Range(e.Item)[4]);
		internal static readonly AutomationProperty SmallChangeProperty = Prop(Pattern, 30052, "SmallChange", 0.0, e => Range(e.Item)[3]);

		static bool Supports(AutomationElement e)
		{
			return e.Index < 0 && (e.Item is TrackBar || e.Item is ScrollBar || e.Item is ProgressBar || e.Item is NumericUpDown);
		}

		/// <summary>Value, minimum, maximum, small change, large change.</summary>
		static double[] Range(object o)
		{
			if (o is TrackBar) { TrackBar t = (TrackBar)o; return new double[] { t.Value, t.Minimum, t.Maximum, t.SmallChange, t.LargeChange }; }
			if (o is ScrollBar) { ScrollBar s = (ScrollBar)o; return new double[] { s.Value, s.Minimum, s.Maximum, s.SmallChange, s.LargeChange }; }
			if (o is ProgressBar) { ProgressBar p = (ProgressBar)o; return new double[] { p.Value, p.Minimum, p.Maximum, p.Step, p.Step }; }
			NumericUpDown n = (NumericUpDown)o;
			return new double[] { (double)n.Value, (double)n.Minimum, (double)n.Maximum, (double)n.Increment, (double)n.Increment };
		}

		RangeValuePattern(AutomationElement e) : base(e) { }

		public RangeValuePatternInformation Current { get { return new RangeValuePatternInformation(Element); } }

		public void SetValue(double value)
		{
			RangeValuePatternInformation cur = Current;
			if (cur.IsReadOnly) throw new InvalidOperationException("The value is read-only.");
			if (value < cur.Minimum || value > cur.Maximum) throw new ArgumentOutOfRangeException("value");
			object o = Element.Item;
			Change(() => {
				if (o is TrackBar) ((TrackBar)o).Value = (int)value;
				else if (o is ScrollBar) ((ScrollBar)o).Value = (int)value;
				else ((NumericUpDown)o).Value = (decimal)value;
			});
		}

		public struct RangeValuePatternInformation
		{
			readonly AutomationElement _e;
			internal RangeValuePatternInformation(AutomationElement e) { _e = e; }
			double Get(AutomationProperty p) { return (double)_e.GetCurrentPropertyValue(p, false); }
			public double Value { get { return Get(ValueProperty); } }
			public bool IsReadOnly { get { return (bool)_e.GetCurrentPropertyValue(IsReadOnlyProperty, false); } }
			public double Minimum { get { return Get(MinimumProperty); } }
			public double Maximum { get { return Get(MaximumProperty); } }
			public double LargeChange { get { return Get(LargeChangeProperty); } }
			public double SmallChange { get { return Get(SmallChangeProperty); } }
		}
	}

	public enum SupportedTextSelection { None, Single, Multiple }

	/// <summary>
	/// This stub's TextPattern has only DocumentRange, SupportedTextSelection and GetSelection, and
	/// its ranges have only GetText; the library's TextPattern also offers GetVisibleRanges,
	/// RangeFromPoint and RangeFromChild, and its TextPatternRange has many more members.
	/// </summary>
	public sealed class TextPattern : BasePattern
	{
		public static readonly AutomationPattern Pattern = new AutomationPattern(10014, "Text", e => e.Index < 0 && e.Item is TextBoxBase, e => new TextPattern(e));

		TextPattern(AutomationElement e) : base(e) { }

		TextBoxBase Box { get { return (TextBoxBase)Element.Item; } }

		public TextPatternRange DocumentRange { get { return new TextPatternRange(Element, 0, -1); } }

		public SupportedTextSelection SupportedTextSelection { get { return SupportedTextSelection.Single; } }

		/// <summary>The selected range, or none when no text is selected.</summary>
		public TextPatternRange[] GetSelection()
		{
			Element.CheckAvailable();
			return Element.OnUi(() => Box.SelectionLength > 0
				? new[] { new TextPatternRange(Element, Box.SelectionStart, Box.SelectionLength) }
				: new TextPatternRange[0]);
		}
	}

	public sealed class SelectionItemPattern : BasePattern
	{
		public static readonly AutomationPattern Pattern = new AutomationPattern(10010, "SelectionItem", Supports, e => new SelectionItemPattern(e));
		internal static readonly AutomationProperty IsSelectedProperty = Prop(Pattern, 30079, "IsSelected", false, e => IsSelected(e));

		static bool Supports(AutomationElement e)
		{
			object o = e.Item;
			return e.Index >= 0 || o is RadioButton || o is TabPage || o is TreeNode || o is ListViewItem;
		}

		internal static bool IsSelected(AutomationElement e)
		{
			object o = e.Item;
			if (e.Index >= 0) return o is ListBox ? ((ListBox)o).GetSelected(e.Index) : ((ComboBox)o).SelectedIndex == e.Index;
			if (o is RadioButton) return ((RadioButton)o).Checked;
			if (o is TabPage) { TabControl tc = ((TabPage)o).Parent as TabControl; return tc != null && tc.SelectedTab == o; }
			if (o is TreeNode) return ((TreeNode)o).IsSelected;
			return ((ListViewItem)o).Selected;
		}

		SelectionItemPattern(AutomationElement e) : base(e) { }

		/// <summary>
		/// Here Current exposes only IsSelected and the pattern has only Select, whereas
		/// System.Windows.Automation also gives AddToSelection, RemoveFromSelection and a
		/// SelectionContainer in the current information.
		/// </summary>
		public SelectionItemPatternInformation Current { get { return new SelectionItemPatternInformation(Element); } }

		/// <summary>Selects the item and deselects the others of its container.</summary>
		public void Select()
		{
			object o = Element.Item;
			int index = Element.Index;
			Change(() => {
				if (index >= 0 && o is ListBox)
				{
					ListBox lb = (ListBox)o;
					if (lb.SelectionMode == SelectionMode.MultiSimple || lb.SelectionMode == SelectionMode.MultiExtended) lb.ClearSelected();
					lb.SetSelected(index, true);
				}
				else if (index >= 0) ((ComboBox)o).SelectedIndex = index;
				else if (o is RadioButton) ((RadioButton)o).Checked = true;
				else if (o is TabPage) ((TabControl)((TabPage)o).Parent).SelectedTab = (TabPage)o;
				else if (o is TreeNode) ((TreeNode)o).TreeView.SelectedNode = (TreeNode)o;
				else
				{
					ListViewItem item = (ListViewItem)o;
					item.ListView.SelectedItems.Clear();
					item.Selected = true;
				}
			});
		}

		public struct SelectionItemPatternInformation
		{
			readonly AutomationElement _e;
			internal SelectionItemPatternInformation(AutomationElement e) { _e = e; }
			public bool IsSelected { get { return (bool)_e.GetCurrentPropertyValue(IsSelectedProperty, false); } }
		}
	}

	public sealed class SelectionPattern : BasePattern
	{
		public static readonly AutomationPattern Pattern = new AutomationPattern(10001, "Selection", Supports, e => new SelectionPattern(e));

		static bool Supports(AutomationElement e)
		{
			object o = e.Item;
			return e.Index < 0 && (o is ListBox || o is ComboBox || o is ListView || o is TreeView || o is TabControl);
		}

		SelectionPattern(AutomationElement e) : base(e) { }

		public SelectionPatternInformation Current { get { return new SelectionPatternInformation(Element); } }

		/// <summary>
		/// Only GetSelection exists here, while the library's SelectionPatternInformation also has
		/// CanSelectMultiple and IsSelectionRequired.
		/// </summary>
		public struct SelectionPatternInformation
		{
			readonly AutomationElement _e;
			internal SelectionPatternInformation(AutomationElement e) { _e = e; }

			public AutomationElement[] GetSelection()
			{
				AutomationElement e = _e;
				e.CheckAvailable();
				return e.OnUi(() => {
					object o = e.Item;
					if (o is ListBox) return ((ListBox)o).SelectedIndices.Cast<int>().Select(i => new AutomationElement(o, i)).ToArray();
					if (o is ComboBox)
					{
						int i = ((ComboBox)o).SelectedIndex;
						return i < 0 ? new AutomationElement[0] : new[] { new AutomationElement(o, i) };
					}
					if (o is ListView) return ((ListView)o).SelectedItems.Cast<ListViewItem>().Select(i => new AutomationElement(i)).ToArray();
					object sel = o is TreeView ? (object)((TreeView)o).SelectedNode : ((TabControl)o).SelectedTab;
					return sel == null ? new AutomationElement[0] : new[] { new AutomationElement(sel) };
				});
			}
		}
	}

	// Identifiers only: no code here calls these patterns, and no element reports them.
	public static class DockPattern { public static readonly AutomationPattern Pattern = new AutomationPattern(10011, "Dock", null, null); }
	public static class ExpandCollapsePattern { public static readonly AutomationPattern Pattern = new AutomationPattern(10005, "ExpandCollapse", null, null); }
	public static class GridPattern { public static readonly AutomationPattern Pattern = new AutomationPattern(10006, "Grid", null, null); }
	public static class GridItemPattern { public static readonly AutomationPattern Pattern = new AutomationPattern(10007, "GridItem", null, null); }
	public static class MultipleViewPattern { public static readonly AutomationPattern Pattern = new AutomationPattern(10008, "MultipleView", null, null); }
	public static class ScrollPattern { public static readonly AutomationPattern Pattern = new AutomationPattern(10004, "Scroll", null, null); }
	public static class ScrollItemPattern { public static readonly AutomationPattern Pattern = new AutomationPattern(10017, "ScrollItem", null, null); }
	public static class TablePattern { public static readonly AutomationPattern Pattern = new AutomationPattern(10012, "Table", null, null); }
	public static class TableItemPattern { public static readonly AutomationPattern Pattern = new AutomationPattern(10013, "TableItem", null, null); }
	public static class TogglePattern { public static readonly AutomationPattern Pattern = new AutomationPattern(10015, "Toggle", null, null); }
	public static class TransformPattern { public static readonly AutomationPattern Pattern = new AutomationPattern(10016, "Transform", null, null); }
	public static class WindowPattern { public static readonly AutomationPattern Pattern = new AutomationPattern(10009, "Window", null, null); }
}

namespace System.Windows.Automation.Text
{
	/// <summary>A span of a text box's text; length -1 runs to the end of the text.</summary>
	public class TextPatternRange
	{
		readonly AutomationElement _e;
		readonly int _start, _length;

		internal TextPatternRange(AutomationElement e, int start, int length)
		{
			_e = e;
			_start = start;
			_length = length;
		}

		/// <summary>The range's text, cut to maxLength characters unless maxLength is -1.</summary>
		public string GetText(int maxLength)
		{
			_e.CheckAvailable();
			string text = _e.OnUi(() => ((TextBoxBase)_e.Item).Text);
			int start = Math.Min(_start, text.Length);
			int length = _length < 0 ? text.Length - start : Math.Min(_length, text.Length - start);
			// Any negative maxLength means no limit in this stub, whereas
			// System.Windows.Automation throws ArgumentOutOfRangeException for a maxLength below
			// -1.
			if (maxLength >= 0 && length > maxLength) length = maxLength;
			return text.Substring(start, length);
		}
	}
}
