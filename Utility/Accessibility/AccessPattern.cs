/*
 * Wraps a UI Automation pattern as a value type that holds only the pattern's integer id, so it
 * copies cheaply and compares by id. A static table, built once by the static constructor, pairs
 * each AccessPatternType with its AutomationPattern id and is read in both directions: the type
 * constructor maps a type to an id, and the Type property maps the id back. Pattern, Name and
 * FullName resolve the id through AutomationPattern.LookupById on each access.
 */
using System;
using System.Windows.Automation;
using System.Diagnostics.CodeAnalysis;

namespace Utility.Accessibility
{
	public struct AccessPattern : IAccessInfo
	{
		/// <summary>
		/// Shared by all instances and filled by the static constructor before any instance can use
		/// it.
		/// </summary>
		static DualDictionary<AccessPatternType, int> _patterns;
		private int _apId;
		static AccessPattern()
		{
			_patterns = null;
			BuildPatternList();
		}

		static void BuildPatternList()
		{
			_patterns = new DualDictionary<AccessPatternType, int>();
			_patterns.Add(AccessPatternType.Dock, DockPattern.Pattern.Id);
			_patterns.Add(AccessPatternType.ExpandCollapse, ExpandCollapsePattern.Pattern.Id);
			_patterns.Add(AccessPatternType.Grid, GridPattern.Pattern.Id);
			_patterns.Add(AccessPatternType.GridItem, GridItemPattern.Pattern.Id);
			_patterns.Add(AccessPatternType.Invoke, InvokePattern.Pattern.Id);
			_patterns.Add(AccessPatternType.MultipleView, MultipleViewPattern.Pattern.Id);
			_patterns.Add(AccessPatternType.RangeValue, RangeValuePattern.Pattern.Id);
			_patterns.Add(AccessPatternType.Scroll, ScrollPattern.Pattern.Id);
			_patterns.Add(AccessPatternType.ScrollItem, ScrollItemPattern.Pattern.Id);
			_patterns.Add(AccessPatternType.Selection, SelectionPattern.Pattern.Id);
			_patterns.Add(AccessPatternType.SelectionItem, SelectionItemPattern.Pattern.Id);
			_patterns.Add(AccessPatternType.Table, TablePattern.Pattern.Id);
			_patterns.Add(AccessPatternType.TableItem, TableItemPattern.Pattern.Id);
			_patterns.Add(AccessPatternType.Text, TextPattern.Pattern.Id);
			_patterns.Add(AccessPatternType.Toggle, TogglePattern.Pattern.Id);
			_patterns.Add(AccessPatternType.Transform, TransformPattern.Pattern.Id);
			_patterns.Add(AccessPatternType.Value, ValuePattern.Pattern.Id);
			_patterns.Add(AccessPatternType.Window, WindowPattern.Pattern.Id);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is AccessPattern))
				return false;
			return Equals((AccessPattern)obj);
		}
		/// <summary>
		/// Two values are equal exactly when their pattern ids match; GetHashCode hashes the same
		/// id, so equal values hash alike.
		/// </summary>
		public bool Equals(AccessPattern obj)
		{
			return obj._apId == _apId;
		}
		public override int GetHashCode()
		{
			return _apId.GetHashCode();
		}
		public static bool operator==(AccessPattern a, AccessPattern b)
		{
			if (object.ReferenceEquals(a, b))
				return true;
			return a._apId == b._apId;
		}
		public static bool operator!=(AccessPattern a, AccessPattern b)
		{
			return !(a == b);
		}


		/// <summary>
		/// Wraps an AutomationPattern directly by its id, without going through the type table.
		/// </summary>
		internal AccessPattern(AutomationPattern ap)
		{
			_apId = ap.Id;
		}
		internal AutomationPattern Pattern
		{
			get{return AutomationPattern.LookupById(_apId);}
		}
		/// <summary>
		/// The id comes from the static table, so only types added in BuildPatternList can be used
		/// here.
		/// </summary>
		public AccessPattern(AccessPatternType type)
		{
			_apId = _patterns[type];
		}
		public string FullName
		{
			get{return Pattern.ProgrammaticName;}
		}
		/// <summary>
		/// Removes a trailing PatternIdentifiers.Pattern, so InvokePatternIdentifiers.Pattern
		/// becomes Invoke; a name without that suffix is returned whole.
		/// </summary>
		public string Name
		{
			get
			{
				string name = Pattern.ProgrammaticName;
				if (name.EndsWith("PatternIdentifiers.Pattern"))
					name = name.Substring(0, name.Length - "PatternIdentifiers.Pattern".Length);
				return name;
			}
		}
		public int Id
		{
			get{return _apId;}
		}
		/// <summary>
		/// Reverse lookup from the stored id to its enum value.
		/// </summary>
		public AccessPatternType Type
		{
			get{return _patterns[_apId];}
		}
	}
}
