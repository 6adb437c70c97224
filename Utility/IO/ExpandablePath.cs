using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Drawing.Design;
using System.IO;
using System.Xml.Serialization;

namespace Utility.IO
{
	/// <summary>
	/// Represents a file system path that may contain environment or internally defined variables that will be expanded into the absolute string at use.
	/// </summary>
	[TypeConverter(typeof(ExpandablePathConverter))]
	public class ExpandablePath
	{
		#region Fields and Definitions

		/// <summary>
		/// For readability use "%" for delimiters - before and after var name.
		/// </summary>
		private static readonly string DELIMITER = Regex.Escape("%");
		/// <summary>
		/// Matches names made of word characters between percent signs, e.g. %Data% in
		/// "%Data%\x.txt"; unknown names are left as they stand.
		/// </summary>
		private static Regex _expandPathRegex = new Regex(DELIMITER + @"([\w]+)" + DELIMITER);
		/// <summary>
		/// Variable names are looked up without regard to case under the current culture.
		/// </summary>
		private static Dictionary<string, string> _pathVars = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);

		#endregion Fields and Definitions

		#region Operator Overloads

		public override string ToString()
		{
			return _path;
		}

		public string Combine(string path)
		{
			return System.IO.Path.Combine(Path, path);
		}

		/// <summary>
		/// Gets or sets the absolute form of path that has variables expanded. Use this property to get the absolute path that can be used for directory/file operations.
		/// </summary>
		public string Path
		{
			get
			{
				return Expand(_path);
			}
			set
			{
				_path = value;
			}
		}

		/// <summary>
		/// Gets or sets the raw path that may contain variables but is typically stored in file configuration. If modified through this property, all variables should have been already expanded before being set.
		/// </summary>
		public string ShortPath
		{
			get
			{
				return _path;
			}
			set
			{
				_path = value;
			}
		}

		public bool Exists
		{
			get
			{
				string path = Path;
				try
				{
					return File.Exists(path) || Directory.Exists(path);
				}
				catch
				{
					return false;
				}
			}
		}

		public FileSystemInfo GetInfo()
		{
			string path = Path;

			try
			{
				if (File.Exists(path))
					return new FileInfo(path);
				if (Directory.Exists(path))
					return new DirectoryInfo(path);
			}
			catch
			{ }

			return null;
		}

		public static Dictionary<string, string> PathVars
		{
			get { return _pathVars; }
		}

		/// <summary>
		/// Expands all variables contained in the specified path.
		/// </summary>
		/// <param name="path">The path string that may contain variables.</param>
		/// <returns>The expanded path that has no variables in it.</returns>
		public static string Expand(string path)
		{
			// Environment variables are expanded first, so an environment variable with the same
			// name as an internal one takes precedence.
			path = Environment.ExpandEnvironmentVariables(path);
			path = _expandPathRegex.Replace(path, ExpandPathVar);
			return path;
		}

		private static string ExpandPathVar(Match m)
		{
			string prop;
			if (_pathVars.TryGetValue(m.Groups[1].Value, out prop)) return prop;
			return m.Value;
		}

		#endregion Operator Overloads

		private string _path = String.Empty;

		#region Comparability

		public override bool Equals(object obj)
		{
			if (obj is string)
				return Equals(obj as string);
			else if (obj is ExpandablePath)
				return Equals(obj as ExpandablePath);
			else
				return false;
		}

		public bool Equals(string obj)
		{
			// Matches when either the raw or the expanded form equals the string, ignoring case; a
			// null argument throws.
			return _path.ToLower() == obj.ToLower() || Path.ToLower() == obj.ToLower();
		}

		public bool Equals(ExpandablePath obj)
		{
			return Equals(obj._path);
		}

		/// <summary>
		/// The hash uses the raw text ignoring case, as equality does.
		/// </summary>
		public override int GetHashCode()
		{
			return _path.ToLower().GetHashCode();
		}

		public static bool operator ==(ExpandablePath p1, ExpandablePath p2)
		{
			if (Object.ReferenceEquals(p1, p2)) return true;
			else if ((object)p1 == null | (object)p2 == null) return false;
			else return p1.Equals(p2);
		}

		public static bool operator !=(ExpandablePath p1, ExpandablePath p2)
		{
			return !(p1 == p2);
		}

		#endregion Comparability

		#region Conversions

		public static implicit operator string(ExpandablePath rhs)
		{
			return rhs._path;
		}

		public static implicit operator ExpandablePath(string rhs)
		{
			return new ExpandablePath { _path = rhs };
		}

		#endregion Conversions
	}

    #region Converter

    class ExpandablePathConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                // The string is stored as given; Path only expands on read, so this is the same as
                // setting ShortPath.
                return new ExpandablePath { Path = (string)value };
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // The raw form with variables is written out, so stored settings keep their
                // variables.
                return (value as ExpandablePath).ShortPath;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
    #endregion Converter
}
