/*
 * Reflection helpers that ScriptVar uses so tutorial scripts can read, write and call members of
 * any object by name, matching names case-insensitively. Overloads and indexers are chosen by
 * BestParameterMatch, which scores each candidate parameter list against the runtime types of the
 * arguments. ConvertArgs then casts the arguments to the chosen parameter types through
 * TypeHelper.Cast. Get/SetMemberValue dispatch on whether the member found is a field, property or
 * method, so a method can serve where a script reads a property or indexer. Problems are raised as
 * TutorialException, tagged Syntax, or Runtime when an argument cannot be converted.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using Utility;

namespace WindowsTutorial
{
	static class VarTools
	{
		public static DestType Cast<DestType>(object value)
		{
			// Values already of the target type skip conversion. A null conversion result becomes
			// default(DestType), so a value type gets its zero value rather than a cast exception.
			if(value is DestType) return (DestType)value;
			object cast = Cast(typeof(DestType), value);
			if(cast == null) return default(DestType);
			else return (DestType)cast;
		}
		
		public static object Cast(Type destType, object value)
		{
			try{
				// Any conversion failure is rethrown as a Syntax error, with the original as the
				// inner exception.
				return Utility.TypeHelper.Cast(value, destType);
			}catch(Exception x)
			{
				throw new TutorialException("Invalid cast: "+x.Message, TutorialError.Syntax, x);
			}
		}
		
		public static object GetIndexedPropertyValue(object source, object index)
		{
			object[] indices;
			MemberInfo prop = GetIndexedProperty(source, index, out indices);
			return GetMemberValue(source, prop, indices);
		}
		
		public static MemberInfo GetIndexedProperty(object source, object index,
		                                            out object[] args)
		{
			var type = source.GetType();
			
			// An object[] is taken as the full argument list, and any other value becomes a single
			// argument.
			if(index is object[])
				args = index as object[];
			else
				args = new object[]{index};
			
			var indexedProps = new List<PropertyInfo>();
			var indexedPropsParams = new List<ParameterInfo[]>();
			// The only candidates are public properties whose index-parameter count equals the
			// argument count; their parameter types are then scored by BestParameterMatch.
			var props = type.GetProperties();
			foreach(var p in props)
			{
				ParameterInfo[] parms = p.GetIndexParameters();
				if(parms.Length == args.Length)
				{
					indexedProps.Add(p);
					indexedPropsParams.Add(parms);
				}
			}
			
			// Arrays have no indexer property, so their GetValue method is returned, and
			// GetMemberValue invokes it as a method. IList types without a matching indexer fall
			// back to IList.Item.
			if(indexedProps.Count == 0)
			{
				// Indexing methods
				if(source is System.Array)
					return GetVarMethod(source, "GetValue", args);
				else if(source is System.Collections.IList)
				{
					return typeof(System.Collections.IList).GetProperties()
						.First(pi => pi.Name == "Item");
				}
				else
					throw new TutorialException("The specified {0} object has no indexed properties that take {1} argument(s)."
					                            .Fmt(source.GetType().Name,args.Length), TutorialError.Syntax);
			}
			
			int bestMatch = BestParameterMatch(indexedPropsParams, args);
			if(bestMatch == -1)
				throw new TutorialException("No suitable indexed property was found.", TutorialError.Syntax);
			
			return indexedProps[bestMatch];
		}
		
		public static object GetPropertyValue(object obj, string propName)
		{
			MemberInfo prop = GetProperty(obj, propName);
			return GetMemberValue(obj, prop, null);
		}
		
		public static MemberInfo GetProperty(object obj, string propName)
		{
			var members = obj.GetType().GetMembers();
			string find = propName.ToLower();
			// Any public member kind can match, and the first match in GetMembers order is used;
			// kinds other than field, property and method fail later in Get/SetMemberValue.
			MemberInfo member = members.FirstOrDefault(p => p.Name.ToLower() == find);
			if(member == null)
				throw new TutorialException("Property not found: "+propName, TutorialError.Syntax);
			
			return member;
		}
		
		public static void SetMemberValue(object obj, MemberInfo mi, object[] index, object value)
		{
			if(mi.MemberType == MemberTypes.Field)
				((mi as FieldInfo)).SetValue(obj, value);
			else if(mi.MemberType == MemberTypes.Property)
			{
				var pi = (mi as PropertyInfo);
				var parms = pi.GetIndexParameters();
				// A non-indexed property ignores any index given. For an indexer, the index values
				// are first converted to its parameter types.
				if(parms.Length == 0)
					index = null;
				else if(index != null)
					index = ConvertArgs(pi.Name, parms, index);
				
				// The value is converted to the property type before SetValue, so it need not
				// already have that type.
				value = VarTools.Cast(pi.PropertyType, value);
				pi.SetValue(obj, value, index);
			}
			else if(mi.MemberType == MemberTypes.Method)
			{
				var mtd = (mi as MethodInfo);

				var parms = mtd.GetParameters();
				// A method used as a setter takes the value as an argument: a one-parameter method
				// receives only the value, and otherwise the value is added to the index arguments
				// before conversion.
				if(parms.Length == 1)
					index = new object[]{value};
				else if(index != null)
					index = index.Append(new object[]{value});
				
				mtd.Invoke(obj, ConvertArgs(mtd.Name, parms, index));
			}
			else
				throw new TutorialException("Object Member was found, but a value cannot be set {0} Type: {1}".Fmt(mi.Name, mi.MemberType),
				                            TutorialError.Syntax);
		}
		
		public static object GetMemberValue(object obj, MemberInfo mi, object[] index)
		{
			if(mi.MemberType == MemberTypes.Field)
				return (mi as FieldInfo).GetValue(obj);
			else if(mi.MemberType == MemberTypes.Property)
			{
				var pi = (mi as PropertyInfo);
				var parms = pi.GetIndexParameters();
				if(parms.Length == 0)
					index = null;
				else if(index != null)
					index = ConvertArgs(pi.Name, parms, index);
				
				return (mi as PropertyInfo).GetValue(obj, index);
			}
			else if(mi.MemberType == MemberTypes.Method)
			{
				MethodInfo mtd = (mi as MethodInfo);
				
				var parms = mtd.GetParameters();
				// A parameterless method is read like a property; otherwise the index supplies its
				// arguments.
				if(parms.Length == 0)
					index = null;
				else if(index != null)
					index = ConvertArgs(mtd.Name, parms, index);
				
				return mtd.Invoke(obj, index);
			}
			else
				throw new TutorialException("Object Member was found, but a value cannot be retrieved {0} Type: {1}".Fmt(mi.Name, mi.MemberType),
				                            TutorialError.Syntax);
		}
		
		public static object InvokeObjMethod(object obj, string methodName, object[] args)
		{
			var mi = GetVarMethod(obj, methodName, args);
			return Invoke(obj, mi, args);
		}
		
		public static object Invoke(object obj, MemberInfo mi, object[] args)
		{
			// A field or property found by name is rejected here, since only a MethodInfo can be
			// invoked.
			if((mi as MethodInfo) == null)
				throw new TutorialException("The requested invoke member {0} is not a method.".Fmt(mi.Name),
				                            TutorialError.Syntax);
			
			var mtd = (mi as MethodInfo);
			var parms = mtd.GetParameters();
			var newArgs = ConvertArgs(mtd.Name, parms, args);

			return mtd.Invoke(obj, newArgs);
		}
		
		public static MemberInfo GetVarMethod(object var, string methodName, object[] args)
		{
			MethodInfo[] methods = var.GetType().GetMethods().ToArray();
			string find = methodName.ToLower();
			
			// Find methods that match
			MethodInfo[] matches = methods.Where((MethodInfo member) => member.Name.ToLower() == find).ToArray();
			if(matches.Length == 0)
				throw new TutorialException("The {0} object has no method or function called \"{1}\"."
				                            .Fmt(var.GetType().Name, find),
				                            TutorialError.Syntax);

			// Filter methods that match by argument count
			matches = matches.Where((MethodInfo member) => member.GetParameters().Length == args.Length).ToArray();
			if(matches.Length == 0)
				throw new TutorialException("The {0} object has at least one method called \"{1}\" but none take {2} arguments."
				                            .Fmt(var.GetType().Name, find, args.Length),
				                            TutorialError.Syntax);
			
			// Find best matched parameters
			List<ParameterInfo[]> parameterLists = new List<ParameterInfo[]>(matches.Length);
			foreach(MethodInfo member in matches)
				parameterLists.Add(member.GetParameters());
			int bestMemberIndex = BestParameterMatch(parameterLists, args);
			
			if(bestMemberIndex == -1)
				throw new TutorialException("No suitable method {0} was found.".Fmt(find), 
				                            TutorialError.Syntax);
			
			// The index refers to the arity-filtered matches, which are in the same order as
			// parameterLists.
			return matches[bestMemberIndex];
		}
		
		/// <summary>
		/// Returns args after converting them to the parameter types.
		/// </summary>
		public static object[] ConvertArgs(string methodName, IList<ParameterInfo> paramList, IList<object> args)
		{
			object[] newArgs = new object[paramList.Count];
			
			// Arity is checked before conversion, so a missing argument is reported by count
			// rather than as a cast error.
			if(paramList.Count != args.Count)
				throw new TutorialException("Wrong number of arguments to function, method or property {0}. Expected: {1} Found: {2}"
				                            .Fmt(methodName, paramList.Count, args.Count),
				                            TutorialError.Syntax);
			
			for(int i = 0; i < paramList.Count; i++)
			{
				try
				{
					// Null arguments are passed through without conversion.
					if(args[i] == null)
						newArgs[i] = null;
					else
						newArgs[i] = Cast(paramList[i].ParameterType, args[i]);
				}
				catch(Exception x)
				{
					// The argument number in the message is 1-based. Failures from Cast, already a
					// TutorialException, are wrapped again as Runtime errors.
					throw new TutorialException("Cannot covert argument {0} type from {1} to {2} when calling {3}: {4}"
					                            .Fmt(i+1, args[i]==null ? "null" : args[i].GetType().Name,
					                                 paramList[i].ParameterType.Name, methodName, x.Message),
					                            TutorialError.Runtime, x);
				}
			}
			
			return newArgs;
		}
		
		public static int BestParameterMatch(IList<ParameterInfo[]> methods, IList<object> args)
		{
			int bestMatchIndex = -1;
			int bestMatchScore = 0;
			
			// With no arguments, the first candidate is chosen without checking its length.
			if(args.Count == 0)
				return (methods.Count == 0) ? -1 : 0;

			Type[] argTypes = new Type[args.Count];
			for(int i = 0; i < args.Count; i++)
				if(args[i] == null)
					argTypes[i] = null;
				else
					argTypes[i] = args[i].GetType();
			
			for(int i = 0; i < methods.Count; i++)
			{
				ParameterInfo[] meth = methods[i];
				if(meth.Length != args.Count) continue;
				
				int score = 0;
				for(int j = 0; j < meth.Length; j++)
				{
					Type param = meth[j].ParameterType;
					// Points per argument: 100 for null to a reference-type parameter, 120 for an
					// exact type, 110 for an assignable type, 105 when a TypeConverter can
					// convert, and 0 otherwise, including null to a value type. A 0 does not
					// disqualify the list.
					if(args[j] == null &! meth[j].ParameterType.IsValueType)
						score += 100;
					else if(param == argTypes[j])
						score += 120;
					else if(param.IsAssignableFrom(argTypes[j]))
						score += 110;
					else if(argTypes[j] != null &&
					        (TypeDescriptor.GetConverter(param).CanConvertFrom(argTypes[j]) ||
					         TypeDescriptor.GetConverter(argTypes[j]).CanConvertTo(param)))
						score += 105;
					
					// This compares the candidate's running total after each argument. Points
					// never go negative, so the winner is the list with the highest total, the
					// earliest on ties, and -1 if every total is 0. Example: for arguments "5" and
					// 3, (int,int) scores 105 + 120 = 225 and (string,int) scores 120 + 120 = 240,
					// so (string,int) wins.
					if(score > bestMatchScore)
					{
						bestMatchIndex = i;
						bestMatchScore = score;
					}
				}
			}
			
			return bestMatchIndex;
		}
	}
}
