/*
 * Holds a file-system path whose text may contain %NAME% tokens, keeping the raw text in _path and
 * expanding it on every read of Path. Expansion applies process environment variables first and
 * then the shared, case-insensitive PathVars table, so an environment variable wins over a
 * PathVars entry of the same name, and unknown tokens stay as written. ShortPath, the implicit
 * string conversion and the type converter all hand back the raw text, so saving and reloading
 * keeps the tokens unexpanded.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace Utility.IO
{
	[TypeConverter(typeof(ExpandablePathConverter))]
	public class ExpandablePath
	{
		static readonly string DELIMITER = Regex.Escape("%");
		/// <summary>
		/// Matches one or more word characters between percent signs; group 1 is the PathVars key.
		/// </summary>
		static Regex _expandPathRegex = new Regex(DELIMITER+"([\\w]+)"+DELIMITER);
		/// <summary>
		/// Shared by all instances: changing an entry alters Path for every instance on its next
		/// read.
		/// </summary>
		static Dictionary<string,string> _pathVars = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
		public static Dictionary<string,string> PathVars
		{
			get{return _pathVars;}
		}
		
		string _path = String.Empty;
		
		public override string ToString()
		{
			return _path;
		}
		
		public string Combine(string path)
		{
			return System.IO.Path.Combine(this.Path, path);
		}
		
		public string Path
		{
			get{return Expand(_path);}
			set{_path = value;}
		}
		
		public string ShortPath
		{
			get{return _path;}
			set{_path = value;}
		}
		
		public bool Exists
		{
			get
			{
				string path = Path;
				// Any exception while checking counts as the path not existing.
				try{ return File.Exists(path) || Directory.Exists(path); }
				catch{ return false; }
			}
		}
		
		public FileSystemInfo GetInfo()
		{
			string path = Path;
			try{
				if(File.Exists(path)) return new FileInfo(path);
				if(Directory.Exists(path)) return new DirectoryInfo(path);
			}catch{}
			return null;
		}
		
		//--------------------------------------------------
		#region    Path Expand
		
		public static string Expand(string path)
		{
			path = Environment.ExpandEnvironmentVariables(path);
			// Example: with PathVars["data"] = "C:\d" and no environment variable named data,
			// "%Data%\x.txt" becomes "C:\d\x.txt".
			path = _expandPathRegex.Replace(path, ExpandPathVar);
			return path;
		}
		
		private static string ExpandPathVar(Match m)
		{
			string varValue;
			if(_pathVars.TryGetValue(m.Groups[1].Value, out varValue))
				return varValue;
			
			// Returning the whole match leaves an unknown token, percent signs included, in the
			// result.
			return m.Value;
		}
		#endregion
		
		//--------------------------------------------------
		#region    IEquatable
		
		public override bool Equals(object obj)
		{
			if(obj is string) return Equals(obj as string);
			if(obj is ExpandablePath) return Equals(obj as ExpandablePath);
			return false;
		}
		
		public bool Equals(string obj)
		{
			// The other text may equal either the raw or the expanded form of this path, ignoring
			// case, so "%Data%\x" equals "C:\d\x" when data expands to C:\d.
			return _path.ToLower() == obj.ToLower() ||  this.Path.ToLower() == obj.ToLower();
		}
		
		public bool Equals(ExpandablePath obj)
		{
			// Only the other instance's raw text is compared, so its own tokens are not expanded.
			return Equals(obj._path);
		}
		
		public override int GetHashCode()
		{
			return _path.ToLower().GetHashCode();
		}
		
		public static bool operator==(ExpandablePath p1, ExpandablePath p2)
		{
			if(ReferenceEquals(p1,p2)) return true;
			// Once the reference check has passed, a single null side means the two are unequal.
			if((object)p1 == null | (object)p2 == null) return false;
			return p1.Equals(p2);
		}
		
		public static bool operator!=(ExpandablePath p1, ExpandablePath p2)
		{
			return !(p1 == p2);
		}
		
		public static implicit operator string(ExpandablePath rhs)
		{
			return rhs._path;
		}
		
		public static implicit operator ExpandablePath(string rhs)
		{
			return new ExpandablePath(){_path = rhs};
		}
		#endregion
	}
	
	
	class ExpandablePathConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context,
		                                    Type sourceType)
		{
			if(sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}
		
		public override object ConvertFrom(ITypeDescriptorContext context,
		                                   System.Globalization.CultureInfo culture, object value)
		{
			if(value is string)
			{
				// The Path setter stores the text unexpanded, so tokens in the string survive
				// conversion.
				return new ExpandablePath(){Path = (string)value};
			}
			return base.ConvertFrom(context, culture, value);
		}
		
		public override object ConvertTo(ITypeDescriptorContext context,
		                                 System.Globalization.CultureInfo culture, object value,
		                                 Type destinationType)
		{
			if(destinationType == typeof(string))
			{
				return (value as ExpandablePath).ShortPath;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
