using System;

namespace Utility
{
	/// <summary>
	/// Specifies a method to call to retrieve default values for the Properties
	/// in the class that is decorated with this attribute.
	/// </summary>
	/// <remarks>
	/// Inheriting classes automatically inherit the attribute as well.
	/// </remarks>
	[AttributeUsage(AttributeTargets.All, Inherited = true, AllowMultiple = false)]
	public sealed class DefaultPropValuesAttribute : DefaultValueFunctionAttribute
	{
		/// <param name="callFromType">type containing method to call</param>
		/// <param name="function">method's name</param>
		public DefaultPropValuesAttribute(Type callFromType, String function)
			: base(callFromType, function)
		{
			// Forces class-level mode, so the function receives each property's name.
			this.AppliesToMembers = true;
		}

		/// <param name="function">method's name in current class</param>
		public DefaultPropValuesAttribute(String function)
			: base(function)
		{
			// Same as the other constructor; the function is looked up on the decorated class
			// itself.
			this.AppliesToMembers = true;
		}
	}
}
