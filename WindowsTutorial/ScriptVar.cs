using System.Reflection;

using Utility;

namespace WindowsTutorial
{
	/// <summary>
	/// Represents a tutorial-script variable or expression.
	/// A variable will typically consists of a top level object referenced
	/// by its name in local context of the generating function, followed by a chain of
	/// properties. The properties are reflected using System.Reflection.
	/// </summary>
	class ScriptVar
	{
		public ScriptVar(object source)
		{
			Source = source;
			Property = null;
			PropIndex = null;
		}
		
		object _source; public object Source { get{return _source;} private set{_source = value;} }
		
		MemberInfo _property; public MemberInfo Property { get{return _property;} private set{_property = value;} }
		object[] _propIndex; public object[] PropIndex { get{return _propIndex;} private set{_propIndex = value;} }
		
		public ScriptVar GetIndexedProperty(object index)
		{
			ScriptVar v = new ScriptVar(Value);
			v.RetrieveIndexedProperty(index);
			return v;
		}
		
		/// <summary>
		/// Evaluates this variable once and uses the result as the source of the new one, so each
		/// chain step reads its parent only at creation.
		/// </summary>
		public ScriptVar GetProperty(string name)
		{
			ScriptVar v = new ScriptVar(Value);
			v.RetrieveProperty(name);
			return v;
		}
		
		/// <summary>
		/// With no member, this is a plain value. Otherwise every read or write goes through the
		/// member on Source, so the value is always current.
		/// </summary>
		public object Value
		{
			get
			{
				if(Property == null)
					return Source;
				else
					return VarTools.GetMemberValue(Source, Property, PropIndex);
			}
			set
			{
				if(Property == null)
					Source = value;
				else
					VarTools.SetMemberValue(Source, Property, PropIndex, value);
			}
		}
		
		void RetrieveIndexedProperty(object index)
		{
			object[] ip;
			Property = VarTools.GetIndexedProperty(Source, index, out ip);
			PropIndex = ip;
		}
		
		void RetrieveProperty(string name)
		{
			PropIndex = null;
			Property = VarTools.GetProperty(Source, name);
		}
		
		internal object Invoke(string methodName, object[] args)
		{
			return VarTools.InvokeObjMethod(Value, methodName, args);
		}
	}
}
