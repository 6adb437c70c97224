/*
 * Wraps a UI Automation property as a value type holding its id, with equality by id and names
 * resolved through AutomationProperty.LookupById.
 */
using System;
using System.Windows.Automation;
using System.Diagnostics.CodeAnalysis;

namespace Utility.Accessibility
{
	public struct AccessProperty : IAccessInfo
	{
		private int _apId;
		internal AccessProperty(AutomationProperty ap)
		{
			_apId = ap.Id;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is AccessProperty))
				return false;
			return Equals((AccessProperty)obj);
		}
		public bool Equals(AccessProperty obj)
		{
			return obj._apId == _apId;
		}
		public override int GetHashCode()
		{
			return _apId.GetHashCode();
		}
		public static bool operator==(AccessProperty a, AccessProperty b)
		{
			if (object.ReferenceEquals(a, b))
				return true;
			return a._apId == b._apId;
		}
		public static bool operator!=(AccessProperty a, AccessProperty b)
		{
			return !(a == b);
		}

		/// <summary>
		/// With removePattern, only the text after the last dot is kept; otherwise only the
		/// identifier-class prefixes are removed. A trailing Property is dropped in both cases, so
		/// ValuePatternIdentifiers.ValueProperty gives Value with removePattern and Value.Value
		/// without it, and AutomationElementIdentifiers.NameProperty gives Name.
		/// </summary>
		public static string GetSimpleName(string fullName, bool removePattern)
		{
			string result = fullName;
			if (removePattern)
			{
				int i = result.LastIndexOf('.');
				if (i != -1)
					result = result.Substring(i + 1);
			}
			else
			{
				result = result.Replace("AutomationElementIdentifiers.", string.Empty).Replace("PatternIdentifiers", string.Empty);
			}
			if(result.EndsWith("Property"))
				result = result.Substring(0, result.Length - "Property".Length);
			return result;
		}


		internal AutomationProperty Property
		{
			get{return AutomationProperty.LookupById(_apId);}
		}
		public string FullName
		{
			get{return Property.ProgrammaticName;}
		}
		public string Name
		{
			get{return GetSimpleName(Property.ProgrammaticName, false);}
		}
		public int Id
		{
			get{return _apId;}
		}
	}
}
