/*
 * Reflection and TypeDescriptor helpers for converting values between types, resolving and
 * applying property defaults, copying members between objects, finding types by name and reading
 * properties without throwing. The default-value path runs InitPropertiesToDefaults, then
 * GetWriteableProps, then TrySetDefaultPropertyValue, which asks TryGetDefaultPropertyValue first,
 * falls back to the descriptor's own reset, and writes the result through SetPropVal. String
 * conversion in both directions goes through GetStringConvertType, which sorts each Type into a
 * StringConvertType and keeps the result in a static dictionary for the life of the process.
 * Type-name lookup uses a second static dictionary that is filled lazily and only grows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;

namespace Utility
{
	public static class TypeHelper
	{
		/// <summary>
		/// Stands in for a property value when reading it throws, so GetProperties and GetProperty
		/// can return the failure as an ordinary dictionary value instead of aborting the whole
		/// read.
		/// </summary>
		public class PropertyGetError
		{
			public PropertyGetError(string propName, Exception ex)
			{
				this.PropName = propName;
				this.Error = ex;
			}
			private Exception _error;
			public Exception Error
			{
				get { return _error; }
				private set { _error = value; }
			}
			private string _propName;
			public string PropName
			{
				get { return _propName; }
				private set { _propName = value; }
			}
			public override string ToString()
			{
				// A getter that threw NullReferenceException("x") on property Foo renders as
				// "Error getting property 'Foo'. NullReferenceException: x".
				return "Error getting property '{0}'. {1}: {2}".Fmt(this.PropName, this.Error.GetType().Name, this.Error.Message);
			}
		} //  class
		#region Implements

		/// <summary>
		/// Cached Type instances used in reference comparisons during the default-function search.
		/// </summary>
		public static readonly Type TString = typeof (string);
		public static readonly Type TObj = typeof (object);
		public static readonly Type TVoid = typeof (void);

		/// <summary>
		/// Needs a parameterless constructor for reference types; for value types it yields the
		/// zeroed value.
		/// </summary>
		public static object DefaultInstance(Type t)
		{
			return Activator.CreateInstance(t);
		}
		
		/// <summary>
		/// Returns true with defaultValue filled in, or false with null. A DefaultValueAttribute on
		/// the descriptor wins outright and needs no component. Otherwise, with a non-null
		/// component, it looks for a method or property getter that produces the default and
		/// invokes the first one whose signature it accepts.
		/// </summary>
		public static bool TryGetDefaultPropertyValue(object component, PropertyDescriptor pd, out object defaultValue)
		{
			defaultValue = null;
			// A DefaultValueAttribute whose Value is null still counts as found, so null becomes
			// the default.
			DefaultValueAttribute attrib = pd.Attributes.FindOfType<DefaultValueAttribute>();
			if (attrib != null)
			{
				defaultValue = attrib.Value;
				return true;
			}
			else if (component != null)
			{
				Type componentType = pd.ComponentType;
				Type propType = pd.PropertyType;
				string name;
				Type callFrom = null;
				
				// The member-level attribute must have AppliesToMembers false and is checked
				// first. Only if it is absent is a type-level attribute with AppliesToMembers true
				// used.
				DefaultValueFunctionAttribute dfnAttrib = pd.Attributes.FindOfType<DefaultValueFunctionAttribute>((a) => !a.AppliesToMembers);
				if (dfnAttrib == null) dfnAttrib = componentType.GetCustomAttributes(true).FindOfType<DefaultValueFunctionAttribute>((a) => a.AppliesToMembers);
				if (dfnAttrib == null)
				{
					// Convention name when no attribute is present: property "Width" looks for
					// "GetDefaultWidth".
					name = "GetDefault" + pd.Name;
				}
				else
				{
					name = dfnAttrib.Function;
					if (dfnAttrib.CallFromType != null) callFrom = dfnAttrib.CallFromType;
				}

				// When CallFromType is set, only static methods on that type are searched.
				// Otherwise instance methods of the component's type are included too.
				BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
				if (callFrom == null) flags |= BindingFlags.Instance;
				
				Type callOnType = callFrom ?? componentType;
				// Also matches the compiler-generated getter "get_" + name, so a property named
				// GetDefaultWidth works as well as a method.
				MethodInfo[] methods = (from m in callOnType.GetMethods(flags) where (m.Name == name | m.Name == "get_"+name) select m).ToArray();

				object[] args = null;
				// funcOrProp only describes the lookup in error messages, e.g. "GetDefaultWidth
				// method" or "DefaultValueFunctionAttribute defined on Ns.Foo member Width".
				string funcOrProp = componentType.FullName;
				const string member = " member ";
				if (dfnAttrib == null) funcOrProp = name + " method";
				else
				{
					if (!dfnAttrib.AppliesToMembers) funcOrProp += member + pd.Name;
					funcOrProp = "{0} defined on {1}".Fmt(dfnAttrib.GetType().Name, funcOrProp);
				}

				// Accepted signatures are (), (string property name), (PropertyDescriptor),
				// (component-compatible type) and (component-compatible type, string). Void
				// methods and any other shapes are skipped. The first accepted method in
				// GetMethods order decides the result.
				foreach (MethodInfo m in methods)
				{
					if (m.ReturnType == TVoid) continue;
					Type[] types = (from p in m.GetParameters() select p.ParameterType).ToArray();
					switch (types.Length)
					{
						case 0: args = Type.EmptyTypes; break;
						case 1: 
							if (types[0] == TString) args = new string[] { pd.Name };
							else if (types[0] == typeof(PropertyDescriptor)) args = new PropertyDescriptor[] { pd };
							else if (types[0].IsAssignableFrom(componentType)) args = new object[] { component };
							break;
						case 2:
							if (types[0].IsAssignableFrom(componentType) & types[1] == TString) args = new object[] { component, pd.Name }; 
							break;
					}

					if (args != null) //invoke a method of the component's type (the definer of pd), or the CallFromType. 
					{
						if (!m.IsStatic & !(callFrom == null))
						{
							throw new InvalidOperationException("The {0} was improperly defined. The CallFromType must be null for Static methods.".Fmt(funcOrProp));
						}
						// The component is passed as the target. For static methods the target is
						// ignored and only args matter.
						try { defaultValue = m.Invoke(component, args); }
						catch (TargetInvocationException ex) when (ex.InnerException is NotImplementedException)
						{
							// A method that throws NotImplementedException (wrapped by Invoke) counts
							// as "no default here", and the search moves on to the next overload. The
							// args reset keeps the next method from reusing this signature's
							// arguments.
							args = null;
							continue;
						}
						catch (Exception ex)
						{
							// Any other failure is rethrown with the property name, the lookup
							// description and the method that was tried.
							throw new TargetInvocationException("Error getting the default value of {0} using the {1}.\r\nError: {2}\r\nMethod: {3}.{4}".Fmt(pd.Name, funcOrProp, ex.InnerException.Message, callOnType.FullName, m), ex.InnerException);
						}
						return true;
					}
					
				}
				if (dfnAttrib != null)  //if you get here, you have specified a function/property to use, but no matching method has been defined.
				{
					throw new TargetException("The {0} could not be associated with any function or property. Please make sure the specified function exists and has a valid signature.\r\nFunction: \"{1}\"\r\nCallFromType: {2}".Fmt(funcOrProp, dfnAttrib.Function, callOnType.FullName));
				}
				// A missing convention method is not an error: false lets
				// TrySetDefaultPropertyValue try the descriptor's reset instead.
				return false;
			}
			else return false;
		}

		/// <summary>
		/// Returns the method only when its return type can be assigned to returnType; a method
		/// found with an incompatible return type yields null, the same as no method.
		/// </summary>
		public static MethodInfo GetFunction(this Type searchInType, string name, Type returnType, BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public, Type[] types = null)
		{
			MethodInfo retVal = null;
			retVal = searchInType.GetMethod(name, bindingFlags, null,  types, null);
			if (retVal != null && returnType.IsAssignableFrom(retVal.ReturnType))
				return retVal;
			return null;
		}

		/// <summary>
		/// Resets value the property value to the default using either the DefaultValueAttribute, the appropriate ShouldSerializePropName()/ResetPropName() methods, OR GetDefaultPropName() methods to determine the default value.  
		/// 1) If a [DefaultValue] is attached to the property (pd), it's Value will be used to set the default value.  
		/// 2) Next it checks the property for a [DefaultValueFunction] with AppliesToMembers = false, then the Type attributes (not property) for a [DefaultValueFunction(defaultFunctionName.. with AppliesToMembers = true, then invokes "defaultFunctionName".
		/// 3) Next it looks for a function called "GetDefault<propName>" on the type.
		/// 4) Otherwise if you have the "ShouldSerializePropName()/ResetPropName()" methods defined (like TextBox.Text), it resets the value to the defaults. 
		/// 5) Otherwise if you have the "ResetPropName()" defined, it resets the value to the defaults. 
		/// If any of the above succeed, this function returns true.  If no means of setting the default value is found, this function return false.
		/// </summary>
		/// <param name="component"></param>
		/// <param name="pd"></param>
		/// <returns></returns>
		public static bool TrySetDefaultPropertyValue(object component, PropertyDescriptor pd)
		{
			object defaultValue;
			// The empty branch is deliberate: a found default falls through to SetPropVal below.
			// Only when no default is found is ResetValue tried, and that path returns without
			// converting anything.
			if (TryGetDefaultPropertyValue(component, pd, out defaultValue)) { }
				
			else if (pd.CanResetValue(component))
			{
				pd.ResetValue(component);
				return true;
			}
			else return false;
				

			// Conversion or setter failures surface as InvalidCastException naming the property
			// and the component's runtime type.
			try { SetPropVal(pd, component, defaultValue); }
			catch (Exception ex) { throw new InvalidCastException("Error setting the default value of {0} defined in {1}: {2}".Fmt(pd.Name, component.GetType().FullName, ex.Message), ex); }
			return true;

		}

		/// <summary>
		/// Tries in order: direct assignment when the value already fits, string parsing through
		/// ConvertFromString, the target type's converter, then the value's own converter. For
		/// example, "12" for an int property takes the second branch and becomes 12 through
		/// Convert.ChangeType.
		/// </summary>
		public static void SetPropVal(PropertyDescriptor pd, object component, object value)
		{
			// A null is only written directly to properties that can hold it (reference, interface
			// and nullable types). A null aimed at any other value type falls to the final throw.
			if ((value == null & (!pd.PropertyType.IsValueType || Nullable.GetUnderlyingType(pd.PropertyType) != null)) || (value != null && pd.PropertyType.IsAssignableFrom(value.GetType())))
				pd.SetValue(component, value);
			else if (value is string && IsStringConvertible(pd.PropertyType))
				pd.SetValue(component, ConvertFromString((string)value, pd.PropertyType));
			else if (value != null)
			{
				TypeConverter conv = TypeDescriptor.GetConverter(pd.PropertyType);
				if (conv != null && conv.CanConvertFrom(value.GetType())) pd.SetValue(component, conv.ConvertFrom(value));
				else
				{
					conv = TypeDescriptor.GetConverter(value);
					if (conv != null && conv.CanConvertTo(pd.PropertyType)) pd.SetValue(component, conv.ConvertTo(value, pd.PropertyType));
				}
			}
			else throw new InvalidCastException("An object of type {0} cannot be converted to a {1}".Fmt(value == null ? "null" : value.GetType().Name, pd.PropertyType.FullName));
		}

		/// <summary>
		/// Same rules as the non-generic Cast; throws when no conversion applies.
		/// </summary>
		public static T Cast<T>(object obj)
		{
			return (T)TypeHelper.Cast(obj, typeof(T));
		}

		/// <summary>
		/// Tries in order: null becomes the default of destType, an identical type is returned as
		/// is, strings are parsed into enums ignoring case, numbers are mapped to enums,
		/// IConvertible pairs are converted, then the target's TypeConverter, then IntPtr handling.
		/// For example, "friday" to DayOfWeek gives Friday, and 3 to DayOfWeek gives Wednesday.
		/// </summary>
		public static object Cast(object value, Type destType)
		{
			Type srcType;
			object newValue;
			if (value == null)
			{
				if (destType.IsValueType) // value-type
					newValue = Activator.CreateInstance(destType);
				else newValue = null;// ref-type
				return newValue;
			}
			srcType = value.GetType();
			if (srcType == destType) return value;

			//auto-parse enums
			if (destType.IsEnum && value is string)
			{
				try { return Enum.Parse(destType, (string)value, true); }
				catch (Exception ex) { throw new InvalidOperationException("The value \"{0}\" is not a valid member of the {1} enumeration".Fmt(value, destType.Name), ex); }
			}

			//impliedly convertable via IConvertible
			if (destType.IsEnum)
			{
				// A failed numeric-to-enum mapping is swallowed so the later converters still get
				// a chance.
				try { return Enum.ToObject(destType, value); }
				catch { } //we'll attempt to use TypeConverters below.
			}
			bool convertableViaIConvertable = destType.GetInterfaces().Contains(typeof(IConvertible));
			if (value is IConvertible && convertableViaIConvertable)
				return (value as IConvertible).ToType(destType, null);

			// check for custom converters
			TypeConverter conv = null;
			conv = TypeDescriptor.GetConverter(destType);
			if (conv != null && conv.CanConvertFrom(srcType))
				return conv.ConvertFrom(value);

			// IntPtr is handled here through a long in both directions: an int 42 becomes new
			// IntPtr(42), and an IntPtr goes to long before ToType converts it to the target.
			if (destType == typeof(IntPtr) & value is IConvertible)
			{
				return new IntPtr((value as IConvertible).ToInt64(null));
			}
			else if (value is IntPtr & convertableViaIConvertable)
			{
				return ((IConvertible)((IntPtr)value).ToInt64()).ToType(destType, null);
			}
			//last attempt
			else if (destType == typeof(object)) return value;
			
			throw new InvalidOperationException("Cannot convert from {0} to {1}".Fmt(srcType.Name, destType.Name));
		}

		/// <summary>
		/// Any exception from Cast becomes false, with result set to default(T).
		/// </summary>
		public static bool TryCast<T>(object obj, out T result)
		{
			object tempResult;
			bool retVal = TryCast(obj, typeof(T), out tempResult);
			if (retVal) result = (T)tempResult;
			else result = default(T);
			return retVal;
		}
		public static bool TryCast(object obj, Type toType, out object result)
		{
			try
			{
				result = TypeHelper.Cast(obj, toType);
				return true;
			}
			catch
			{
				result = null;
				return false;
			}
		}


		/// <summary>
		/// Converts from a string to another primitive type. Arrays are not supported.
		/// </summary>
		/// <param name="objString"></param>
		/// <param name="typeConvertTo"></param>
		/// <returns></returns>
		public static object ConvertFromString(string objString, Type typeConvertTo)
		{
			object retVal;
			Boolean isEmpty = objString.IsEmpty();
			switch (GetStringConvertType(typeConvertTo))
			{
				case StringConvertType.String:
					retVal = objString;
					break;

				case StringConvertType.Enum:
					if (isEmpty)
						retVal = Enum.ToObject(typeConvertTo, 0);
					else
						retVal = Enum.Parse(typeConvertTo, objString, true);
					break;

				case StringConvertType.IConvertible:
					if (isEmpty)
						retVal = Activator.CreateInstance(typeConvertTo);
					else
						retVal = Convert.ChangeType(objString, typeConvertTo);
					break;

				case StringConvertType.Converter:
					if (isEmpty)
					{
						try { retVal = TypeDescriptor.CreateInstance(null, typeConvertTo, null, null); }
						catch { retVal = null; }
					}
					else
					{
						// Non-empty strings go through the type's TypeConverter, whose parse
						// errors propagate to the caller.
						TypeConverter tc = TypeDescriptor.GetConverter(typeConvertTo);
						retVal = tc.ConvertFromString(objString);
					}
					break;

				case StringConvertType.None:
				default:
					throw new InvalidCastException("The type {0} cannot be created from a string.".Fmt(typeConvertTo.Name));
			}

			return retVal;
		}

		/// <summary>
		/// Converts from a string to another primitive type. Arrays are not supported. Throws an exception if the conversion cannot be performed
		/// </summary>
		/// <param name="objString"></param>
		/// <returns></returns>
		public static T ConvertFromString<T>(string objString)
		{
			return (T)ConvertFromString(objString, typeof(T));
		}

		public static String ConvertToString(object obj)
		{
			return ConvertToString(obj, String.Empty, false);
		}

		public static String ConvertToString(object obj, string valueIfNull)
		{
			return ConvertToString(obj, valueIfNull, false);
		}
		/// <summary>
		/// A null input returns valueIfNull without checking the type. With
		/// returnToStringIfNoConverter true, types with no string conversion fall back to ToString
		/// instead of throwing.
		/// </summary>
		public static String ConvertToString(object obj, string valueIfNull, bool returnToStringIfNoConverter)
		{
			if (obj == null) return valueIfNull;
			Type type = obj.GetType();
			switch (GetStringConvertType(type))
			{
				case StringConvertType.String:
					return (string)obj;

				case StringConvertType.Enum:
					return obj.ToString();

				case StringConvertType.IConvertible:
					return (obj as IConvertible).ToString();

				case StringConvertType.Converter:
					TypeConverter tc = TypeDescriptor.GetConverter(obj);
					return tc.ConvertToString(obj);

				case StringConvertType.None:
				default:
					if (returnToStringIfNoConverter)
						return obj.ToString();
					else
						throw new InvalidCastException("The type {0} cannot be converted to a string.".Fmt(type.Name));
			}
		}

		public static bool IsStringConvertible(this Type type)
		{
			return !(GetStringConvertType(type) == StringConvertType.None);
		}

		#region StringConvertCaching

		/// <summary>
		/// Categories are tested in the declared order after None: exact string, enum,
		/// IConvertible, then a TypeConverter that converts both to and from string.
		/// </summary>
		public enum StringConvertType { None, String, Enum, IConvertible, Converter }

		/// <summary>
		/// One entry per Type ever asked about; entries are never removed.
		/// </summary>
		private static Dictionary<Type, StringConvertType> _stringConvertCache = new Dictionary<Type, StringConvertType>();

		/// <summary>
		/// Enums are tested before IConvertible because enums implement IConvertible but need
		/// Enum.Parse to read member names. A converter that works in only one direction leaves the
		/// type as None.
		/// </summary>
		public static StringConvertType GetStringConvertType(Type type)
		{
			if (!_stringConvertCache.ContainsKey(type))
			{
				StringConvertType retVal = StringConvertType.None;
				Type strType = typeof(String);
				if (type == strType)
				{
					retVal = StringConvertType.String;
				}
				else if (type.IsEnum)
				{
					retVal = StringConvertType.Enum;
				}
				else if (typeof(IConvertible).IsAssignableFrom(type))
				{
					retVal = StringConvertType.IConvertible;
				}
				else
				{
					TypeConverter tc = TypeDescriptor.GetConverter(type);
					if (tc.CanConvertTo(strType) & tc.CanConvertFrom(strType))
						retVal = StringConvertType.Converter;
				}
				_stringConvertCache.Add(type, retVal);
				return retVal;
			}
			else
				return _stringConvertCache[type];
		}

		/// <summary>
		/// A null object counts as not string-convertible.
		/// </summary>
		public static bool IsStringConvertible(this object obj)
		{
			if (obj == null)
				return false;
			return IsStringConvertible(obj.GetType());
		}

		#endregion
		#endregion //methods

		#region Clone/PropertyMapping
		/// <summary>
		/// Uses ICloneable when available. Otherwise it creates a new instance through the
		/// parameterless constructor and copies properties and public fields by assignment, so
		/// nested reference values are shared, not duplicated.
		/// </summary>
		public static object Clone(object source)
		{
			if (source == null) throw new ArgumentNullException("source");
			if (source is ICloneable) return (source as ICloneable).Clone();
			object retVal = null;
			Type type = source.GetType();
			try { retVal = Activator.CreateInstance(type); }
			catch (Exception ex) { throw new InvalidOperationException("Could not clone object of type {0} because no parameterless constructor exists.".Fmt(type.Name), ex); }
			Clone(source, retVal);
			return retVal;
		}

		public static void Clone(object source, object destCopy)
		{
			Clone(source, destCopy, true, null, null);
		}

		/// <summary>
		/// Properties skipped when a Control is cloned and the caller passes neither an include
		/// list nor an exclude list.
		/// </summary>
		public static string[] ControlCloneExclude = "Region,WindowTarget,Capture,Bounds,ClientSize,Location,Size".Split(',');

		/// <summary>
		/// Both lists match properties and fields by name. The include check runs first, so a name
		/// in both lists is skipped. Read-only, design-time and FieldPropertyDescriptor properties
		/// are skipped; fields are handled only in the second loop and only when includeFields is
		/// true. Each member that fails to copy is logged with Debug.Print and skipped.
		/// </summary>
		public static void Clone(object source, object destCopy, bool includeFields, ICollection<string> includeProps, ICollection<string> excludeProps)
		{
			if (source == null) throw new ArgumentNullException("source");
			if (destCopy == null) throw new ArgumentNullException("dest");
			if (source is Control && excludeProps == null && includeProps == null)
				excludeProps = ControlCloneExclude;
			bool useIncludes = !(includeProps == null);
			bool useExcludes = !(excludeProps == null);
			PropertyDescriptorCollection sourceProps = TypeDescriptor.GetProperties(source);
			foreach (PropertyDescriptor pd in sourceProps)
			{
				if (useIncludes && !includeProps.Contains(pd.Name)) continue;
				if (useExcludes && excludeProps.Contains(pd.Name)) continue;
				if (pd.IsReadOnly | pd.DesignTimeOnly | pd is FieldPropertyDescriptor)
					continue;
				try
				{
					pd.SetValue(destCopy, pd.GetValue(source));
				}
				catch (Exception ex)
				{
					Debug.Print("Error Cloning {2} {{{3}}}. Property: {0} Error: {1}".Fmt(pd.Name, ex.Message, source.GetType().Name, source.ToString()));
				}

			}

			if (!includeFields) return;
			FieldInfo[] sourceFields = source.GetType().GetFields();
			foreach (FieldInfo fi in sourceFields)
			{
				if (useIncludes && !includeProps.Contains(fi.Name)) continue;
				if (useExcludes && excludeProps.Contains(fi.Name)) continue;
				// Static and readonly fields are left alone; GetFields() already limits the loop
				// to public fields.
				if (fi.IsInitOnly | fi.IsStatic)
					continue;
				try
				{
					fi.SetValue(destCopy, fi.GetValue(source));
				}
				catch (Exception ex)
				{
					Debug.Print("Error Cloning {2} {{{3}}}. Field: {0} Error: {1}".Fmt(fi.Name, ex.Message, source.GetType().Name, source.ToString()));
				}
			}
		}

		#endregion

		#region GetType/TypeCache
		/// <summary>
		/// Built on first use and keyed by lowercase name. It starts with short aliases ("float" is
		/// mapped to double here) and then caches every type found by name.
		/// </summary>
		private static Dictionary<string, Type> _typeCache = null;
		private static void BuildTypeCache()
		{
			_typeCache = new Dictionary<string, Type>();
			_typeCache.Add("string", typeof(string));
			_typeCache.Add("int", typeof(int));
			_typeCache.Add("double", typeof(double));
			_typeCache.Add("float", typeof(double));
			_typeCache.Add("rectangle", typeof(Rectangle));
			_typeCache.Add("point", typeof(Point));
			_typeCache.Add("size", typeof(Size));

		}
		/// <summary>
		/// Lowercases the name before every lookup, and the later lookups ignore case. The order is
		/// alias cache, Type.GetType, then each assembly the entry assembly references. A found
		/// type is cached under the lowercase key; a miss is not cached and either throws or
		/// returns null. Example: "System.Int32" becomes "system.int32" and resolves to Int32 on
		/// the Type.GetType step.
		/// </summary>
		public static Type GetType(string typeName, bool throwErrorIfNotFound, bool searchReferencedAssemblies, bool loadForReflectionOnly = false)
		{
			string key = typeName.ToLower();
			if (_typeCache == null) BuildTypeCache();
			if (_typeCache.ContainsKey(key))
				return _typeCache[key];

			Type finalType = null;
			finalType = Type.GetType(key, false, true);
			if (finalType == null)
			{
				if (searchReferencedAssemblies)
				{
					Assembly assembly;
					// Only direct references of the entry assembly are searched, and each one is
					// loaded in turn until the type turns up.
					AssemblyName[] refAssemblies = Assembly.GetEntryAssembly().GetReferencedAssemblies();
					foreach (AssemblyName an in refAssemblies)
					{
						if (loadForReflectionOnly)
							assembly = Assembly.ReflectionOnlyLoad(an.FullName);
						else
							assembly = Assembly.Load(an);
						finalType = assembly.GetType(key, false, true);
						if (finalType != null) break;
					}
				}
				if (finalType == null)
				{
					if (throwErrorIfNotFound)
						throw new ApplicationException("The specified type could not be found: " + typeName);
					else
						return null;
				}
			}
			_typeCache.Add(key, finalType);
			return finalType;
		}
		#endregion

		#region AsNumber

		/// <summary>
		/// Uses Double.TryParse with the current culture; unparsable text gives NaN, e.g. "abc"
		/// yields NaN.
		/// </summary>
		public static double AsNumber(string s)
		{
			double d;
			if (Double.TryParse(s, out d)) return d;
			return Double.NaN;
		}

		/// <summary>
		/// Same parsing as above, but returns the caller's fallback in place of NaN.
		/// </summary>
		public static double AsNumber(string s, double valueIfNaN)
		{
			double d;
			if (Double.TryParse(s, out d)) return d;
			return valueIfNaN;
		}

		public static bool IsNumeric(string s)
		{
			double d;
			return Double.TryParse(s, out d);
		}

		#endregion

		#region GetProperties
		/// <summary>
		/// The three overloads share one rule: a getter exception is caught and returned as a
		/// PropertyGetError value, never thrown.
		/// </summary>
		private static object GetPropVal(PropertyDescriptor p, object obj)
		{
			try
			{
				return p.GetValue(obj);
			}
			catch (Exception ex)
			{
				return new PropertyGetError(p.Name, ex);
			}
		}
		private static object GetPropVal(PropertyInfo p, object obj)
		{
			try
			{
				return p.GetValue(obj, null);
			}
			catch (Exception ex)
			{
				return new PropertyGetError(p.Name, ex);
			}
		}
		private static object GetPropVal(FieldInfo p, object obj)
		{
			try
			{
				return p.GetValue(obj);
			}
			catch (Exception ex)
			{
				return new PropertyGetError(p.Name, ex);
			}
		}

		/// <summary>
		/// Properties are added first, and fields are added only when their name is free, so a
		/// property hides a field with the same name.
		/// </summary>
		public static Dictionary<string, PropertyDescriptor> GetPropertyDescriptors(object obj, bool includeFields)
		{
			PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(obj);
			Dictionary<string, PropertyDescriptor> retVal = new Dictionary<string, PropertyDescriptor>(pdc.Count);
			PropertyDescriptor p;
			foreach (object o in pdc)
			{
				p = (PropertyDescriptor)o;
				retVal.Add(p.Name, p);
			}
			if (includeFields)
				foreach (object o in FieldPropertyDescriptor.GetProperties(obj))
				{
					p = (PropertyDescriptor)o;
					if (!retVal.ContainsKey(p.Name))
						retVal.Add(p.Name, p);
				}
			return retVal;
		}

		/// <summary>
		/// Same property-then-field order and name shadowing as GetPropertyDescriptors, but it
		/// stores values, with PropertyGetError in place of any getter that threw.
		/// </summary>
		public static Dictionary<string, object> GetProperties(object obj, bool includeFields)
		{
			PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(obj);
			Dictionary<string, object> retVal = new Dictionary<string, object>(pdc.Count);
			PropertyDescriptor p;
			foreach (object o in pdc)
			{
				p = (PropertyDescriptor)o;
				retVal.Add(p.Name, GetPropVal(p, obj));
			}
			if (includeFields)
				foreach (object o in FieldPropertyDescriptor.GetProperties(obj))
				{
					p = (PropertyDescriptor)o;
					if (!retVal.ContainsKey(p.Name))
						retVal.Add(p.Name, GetPropVal(p, obj));
				}
			return retVal;
		}

		public static object GetProperty(object obj, string propertyName)
		{
			return GetProperty(obj, propertyName, false, false);
		}

		/// <summary>
		/// Lookup order is TypeDescriptor properties, then non-public instance properties
		/// (allowPrivate), then public instance fields and, with allowPrivate, non-public ones
		/// (allowField). With both flags set, a miss reads "...does not correspond to any public or
		/// private property or field of the Foo type."
		/// </summary>
		public static object GetProperty(object obj, string propertyName, bool allowField, bool allowPrivate)
		{
			if (obj == null) throw new ArgumentNullException("obj");
			PropertyDescriptor pd;
			FieldInfo fieldInfo;
			PropertyInfo propInfo;
			Type t = obj.GetType();

			pd = TypeDescriptor.GetProperties(obj)[propertyName];
			if (pd != null) return GetPropVal(pd, obj);

			if (allowPrivate)
			{
				propInfo = t.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.NonPublic);
				if (propInfo != null) return GetPropVal(propInfo, obj);
			}

			if (allowField)
			{
				fieldInfo = t.GetField(propertyName, BindingFlags.Instance | BindingFlags.Public);
				if (fieldInfo != null) return GetPropVal(fieldInfo, obj);
				if (allowPrivate)
				{
					fieldInfo = t.GetField(propertyName, BindingFlags.Instance | BindingFlags.NonPublic);
					if (fieldInfo != null) return GetPropVal(fieldInfo, obj);
				}
			}
			string exDesc = "public";
			if (allowPrivate) exDesc += " or private";
			string exDesc2 = "property";
			if (allowField) exDesc2 += " or field";
			throw new KeyNotFoundException("The specified name does not correspond to any {1} {2} of the {0} type.".Fmt(obj.GetType().Name, exDesc, exDesc2));

		}
		#endregion

		#region TypesUtils

		/// <summary>
		/// Determines whether this Type (either Class or Interface) implements a specific interface.
		/// </summary>
		/// <param name="t"></param>
		/// <param name="interfaceType"></param>
		/// <returns></returns>
		public static bool ImplementsInterface(this Type t, Type interfaceType)
		{
			if (!interfaceType.IsInterface) throw new ArgumentException("The interfaceType argument must be an Interface type.");
			// Because this uses IsAssignableFrom, an interface type counts as implementing itself.
			return interfaceType.IsAssignableFrom(t);
		}

		// genericInterfaceDefinition should be "typeof(INumeric<>), etc
		public static bool ImplementsGenericInterface(this Type t, Type genericInterfaceDefinition)
		{
			return GetGenericInterface(t, genericInterfaceDefinition) != null;
		}

		/// <summary>
		/// Returns the first constructed interface whose definition matches, in GetInterfaces
		/// order. An interface type itself is not in its own GetInterfaces list, so
		/// typeof(IList&lt;int&gt;) checked against IList&lt;&gt; returns null.
		/// </summary>
		public static Type GetGenericInterface(this Type t, Type genericInterfaceDefinition)
		{
			if (!genericInterfaceDefinition.IsGenericTypeDefinition) throw new ArgumentException("The genericInterfaceDefinition argument must be a Generic Type Definition, such as IList<> (NOT a Generic Type, e.g. IList<T>)");
			Type[] interfaces = t.GetInterfaces();
			foreach (Type i in interfaces)
			{
				if (i.IsGenericType && i.GetGenericTypeDefinition() == genericInterfaceDefinition)
					return i;
			}
			return null;
		}

		#endregion //TypeUtils

		#region TypeCode Utils

		/// <summary>
		/// Only the integral and floating-point codes count; Char, Boolean, DateTime and String do
		/// not.
		/// </summary>
		public static bool IsTypeNumeric(TypeCode code)
		{
			switch (code)
			{
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					return true;
			}
			return false;
		}

		public static bool IsTypeNumeric(Type type)
		{
			// Type.GetTypeCode reports an enum's underlying type, so enum types count as numeric
			// here.
			return IsTypeNumeric(Type.GetTypeCode(type));
		}
		#endregion //TypeCode Utils

		/// <summary>
		/// Each object is processed on its own, in argument order.
		/// </summary>
		public static void InitPropertiesToDefaults(bool includeFields, params object[] objList)
		{
			foreach (object o in objList)
				InitPropertiesToDefaults(o, includeFields);
		}

		/// <summary>
		/// The boolean result per property is ignored, so properties with no default are left as
		/// they are. Exceptions from misconfigured default functions or failed conversions still
		/// propagate and stop the loop.
		/// </summary>
		public static void InitPropertiesToDefaults(object obj, bool includeFields)
		{
			IList<PropertyDescriptor> props = GetWriteableProps(obj, includeFields);
			foreach (PropertyDescriptor p in props)
				TypeHelper.TrySetDefaultPropertyValue(obj, p);
		}

		/// <summary>
		/// Public fields, wrapped as FieldPropertyDescriptor, come before the TypeDescriptor
		/// properties. Read-only and design-time entries are then dropped, and the result is a
		/// fixed-size array.
		/// </summary>
		public static IList<PropertyDescriptor> GetWriteableProps(object obj, bool includeFields)
		{
			List<PropertyDescriptor> retv = new List<PropertyDescriptor>();
			Type type = obj.GetType();
			if (includeFields) retv.AddRange(type.GetFields().Select(f => (PropertyDescriptor)new FieldPropertyDescriptor(f)));
			retv.AddRange(TypeDescriptor.GetProperties(obj).Cast<PropertyDescriptor>());
			return (from p in retv where !(p.IsReadOnly | p.DesignTimeOnly) select p).ToArray();
		}
	}
}
