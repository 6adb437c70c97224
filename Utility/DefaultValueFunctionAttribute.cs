/*
 * Defines an attribute that names a method, and optionally the type holding it, from which a
 * default value for a property or field is obtained. The derived DefaultPropValuesAttribute sets
 * AppliesToMembers so that one named method serves every property of the decorated class.
 * TestGetDefaultValue builds two sample classes, one per style, and passes each property
 * descriptor of each instance to TypeHelper.TrySetDefaultPropertyValue.
 */
using System;
using System.Reflection;

namespace Utility
{
	/// <summary>
	/// Marks a single member and is not inherited; DefaultPropValuesAttribute declares its own
	/// usage covering all targets and inheritance.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
	public class DefaultValueFunctionAttribute : Attribute
	{
		#region Fields...

		private String function = null;

		/// <summary>
		/// Calling type
		/// </summary>
		private Type callFromType = null;

		/// <summary>
		/// False for per-member use; only the DefaultPropValuesAttribute constructors set it to
		/// true.
		/// </summary>
		private bool isMembersAttribute = false;

		#endregion

		#region Properties...

		/// <summary>
		/// Function name
		/// </summary>
		public String Function
		{
			get { return this.function; }
			set { this.function = value; }
		}

		/// <summary>
		/// Calling type
		/// </summary>
		public Type CallFromType
		{
			get { return this.callFromType; }
			set { this.callFromType = value; }
		}

		public bool AppliesToMembers
		{
			get { return this.isMembersAttribute; }
			set { this.isMembersAttribute = value; }
		}

		#endregion


		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="callFromType">type containing method to call</param>
		/// <param name="function">method's name</param>
		public DefaultValueFunctionAttribute(Type callFromType, String function)
			: this(function)
		{
			CallFromType = callFromType;
		}

		/// <param name="function">method's name in current class</param>
		public DefaultValueFunctionAttribute(String function)
		{
			// Only the function name is required; the single-argument form leaves CallFromType
			// null.
			if (function == null)
				throw new ArgumentNullException("function");

			Function = function;
		}

		/// <summary>
		/// Internal test
		/// </summary>
		public static void TestGetDefaultValue()
		{
			// Test marks individual properties, while Test2 marks the whole class, so both
			// attribute styles are exercised.
			Test t = new Test();
			Test2 t2 = new Test2();

			System.ComponentModel.PropertyDescriptorCollection props = System.ComponentModel.TypeDescriptor.GetProperties(t);
			foreach (System.ComponentModel.PropertyDescriptor pd in props)
			{
				TypeHelper.TrySetDefaultPropertyValue(t, pd);
			}

			props = System.ComponentModel.TypeDescriptor.GetProperties(t2);
			foreach (System.ComponentModel.PropertyDescriptor pd in props)
			{
				TypeHelper.TrySetDefaultPropertyValue(t2, pd);
			}
		}

		#region Internal classes...

		private class Test
		{
			private String strField;

			[DefaultValueFunction(typeof(System.Environment), @"CurrentDirectory")]
			public String StrField
			{
				get { return this.strField; }
				set { this.strField = value; }
			}

			private int intField = 0;

			[DefaultValueFunction("GetInt")]
			public int IntField
			{
				get { return this.intField; }
				set { this.intField = value; }
			}

			private int GetInt()
			{
				// The result depends on whether StrField was set first: null gives 0, and "Hello"
				// gives 5.
				return (this.StrField ?? String.Empty).Length;
			}

			private long longField = 0;

			public long LongField
			{
				get { return this.longField; }
				set { this.longField = value; }
			}

			private String GetDefaultLongField()
			{
				return null;
			}

			private String envField;
			[DefaultValueFunction("GetProp")]
			public String EnvField
			{
				get { return this.envField; }
				set { this.envField = value; }
			}

			/// <summary>
			/// Receives the property name and throws NotImplementedException for any name other
			/// than EnvField.
			/// </summary>
			public object GetProp(String name)
			{
				switch (name)
				{
					case "EnvField":
						return System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

					default:
						throw new NotImplementedException();
				}
			}
		}

		[DefaultPropValues("GetProp")]
		private class Test2
		{
			private String strField;

			public String StrField
			{
				get { return this.strField; }
				set { this.strField = value; }
			}

			private int intField = 0;

			public int IntField
			{
				get { return this.intField; }
				set { this.intField = value; }
			}

			private String envField;
			public String EnvField
			{
				get { return this.envField; }
				set { this.envField = value; }
			}

			/// <summary>
			/// A single lookup keyed by property name; IntField reads StrField, so its value
			/// follows whatever StrField holds at that moment.
			/// </summary>
			private object GetProp(String name)
			{
				switch (name)
				{
					case "StrField":
						return "Hello";

					case "IntField":
						return (this.StrField ?? String.Empty).Length;

					case "EnvField":
						return System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

					// Any property name not listed here throws.
					default:
						throw new NotImplementedException();
				}
			}
		}

		#endregion
	}
}
