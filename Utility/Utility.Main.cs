using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Utility {
	/// <summary>
	/// Custom Datetime.ToString() constants for Date or Time only.
	/// </summary>
	public static class DateTimeNamedFormats {
		///<summary>Same as Date.ToShortString()</summary>
		public const string ShortDate = "d";
		///<summary>Same as Date.ToLongString()</summary>
		public const string LongDate = "D";
		///<summary>Same as LongDate + " " + ShortTime</summary>
		public const string FullDateShortTime = "f";
		///<summary>Same as LongDate + " " + LongTime</summary>
		public const string FullDateLongTime = "F";
		///<summary>Same as ShortDate + " " + ShortTime</summary>
		public const string GeneralDateShortTime = "g";
		///<summary>Same as ShortDate + " " + LongTime</summary>
		public const string GeneralDateLongTime = "G";
		
		///<summary>MonthDay (e.g. June 2)</summary>
		public const string MonthDay = "M";
		///<summary>General Time (e.g. '2009-04-27T12:03:02.999+05:50')</summary>
		public const string RoundTrip = "O";
		///<summary>GMT Day (e.g. Sat, 27 Apr 2009 22:55:57 GMT)</summary>
		public const string Rfc1123 = "R";
		///<summary>ISO8601 Year (e.g. 2009-04-27T11:55:57)</summary>
		public const string SortableDateTime = "s";

		///<summary>Same as Date.ToShortTimeString()</summary>
		public const string ShortTime = "t";
		///<summary>Same as Date.ToLongTimeString()</summary>
		public const string LongTime = "T";

		///<summary>ISO8601 UTC Date\Time (e.g. 20090427115557.924)</summary>
		public const string UniversalSortableDateTime = "u";
		///<summary>Same as Date.ToLongString() + " " + Date.ToLongTimeString() in UTC</summary>
		public const string UniversalFullDateTime = "U"; //"Sunday, 26 April 2009 22:55:57"

		///<summary>Year and Month (e.g. April 2009)</summary>
		public const string YearMonth = "Y";
	}

	///<summary>Interface for adding properties to a TypeDescriptor for an object.</summary>
	public interface IPropertyFilter {
		/// <summary>
		/// Receives the descriptors found so far and returns the set to expose; returning props
		/// unchanged keeps all of them.
		/// </summary>
		System.Collections.Generic.IEnumerable<PropertyDescriptor> FilterProperties(object component, System.Collections.Generic.IEnumerable<PropertyDescriptor> props);
	}

	//Numeric Types
	internal enum RoundMethod { Round, RoundEven, Floor, Ceiling, Truncate, Augment,
		/// <summary>
		/// These aliases share values with Augment and Truncate, so a switch can't list an alias
		/// and its target as separate cases.
		/// </summary>
		AwayFromZero=Augment, TowardZero=Truncate }
	/// <summary>
	/// Each value is major*100 + minor*10 + a last digit, e.g. Win7 611 and WinServer2008R2 610, so
	/// numeric order follows version.
	/// </summary>
	internal enum WinOs { Unknown=0, Win7=600+10+1, WinServer2008R2=600+10,
		WinVista=600, WinServer2008=WinVista+1, WinServer2003R2=500+20+2, 
		/// <summary>
		/// WinXP64 and WinServer2003 are derived from WinServer2003R2 (522) as 520 and 521;
		/// changing 522 moves both.
		/// </summary>
		WinXP64=WinServer2003R2-2, WinServer2003=WinServer2003R2-1, WinXP=500+10, Win2000=WinXP-10 }
	/// <summary>Predefined behavior for merging collections of objects</summary>
	public enum MergeAction { 
		AddAndReplace,  ///<summary>adds new or replaces existing objects</summary>
		UpdateExisting, ///<summary>only updates existing objects</summary>
		OnlyAddNew      ///<summary>only adds new objects</summary>
	};
	/// <summary>
	/// Each option is its own bit and 4 and 8 are unassigned. Combine with OR, e.g. IncludeStart |
	/// ReturnNullIfEndNotFound = 33.
	/// </summary>
	[Flags()]
	internal enum StringSegmentOptions {
		None = 0,
		IncludeStart = 1,
		IncludeEnd = 2,
		ReturnNullIfStartNotFound = 16,
		ReturnNullIfEndNotFound = 32,
		ContinueIfStartNotFound = 64,
		ContinueIfEndNotFound = 128
	}
}

namespace Utility.Accessibility {
	public interface IAccessInfo {
		int Id { get; }
		string Name { get; }
	}
	[Flags()]
	public enum SearchScope : uint {
		None = 0,
		Self = 1,
		Children = 2,
		Descendants = 4,
		Parent = 8,
		Ancestors = 0x10,
		SiblingsAfter = 0x20,
		SiblingsBefore = 0x40,
		Siblings = SiblingsAfter + SiblingsBefore
	}
	public enum AccessPatternType {
		Dock,
		ExpandCollapse,
		Grid,
		GridItem,
		Invoke,
		MultipleView,
		RangeValue,
		Scroll,
		ScrollItem,
		Selection,
		SelectionItem,
		Table,
		TableItem,
		Text,
		Toggle,
		Transform,
		Value,
		Window
	}
}
