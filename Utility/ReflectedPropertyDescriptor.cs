using System;
using System.ComponentModel;
using System.Reflection;

namespace Utility
{
    /// <summary>
    /// Decorator around MemberInfo that implements the PropertyDescriptor class to provide a flexible way
    /// to expose properties (fields, properties, value pairs or other values that should show up in the GUI as a property).
    /// This class supports the ShouldSerializeXXX(), ResetXXX() and GetDefaultXXX() methods.
    /// </summary>
    public abstract class ReflectedPropertyDescriptor<TMember> : PropertyDescriptor
        where TMember : MemberInfo
    {
        /// <summary>
        /// The descriptor's name is the member name and its attributes are every attribute on the
        /// member, inherited ones included, so DefaultValueAttribute and the rest are read once
        /// here.
        /// </summary>
        public ReflectedPropertyDescriptor(TMember member)
            : base(member.Name, (Attribute[])member.GetCustomAttributes(typeof(Attribute), true))
        {
            _member = member;
        }

        private TMember _member = null;

        /// <summary>
        /// Two descriptors are equal when they wrap the same member, so a collection treats
        /// duplicates for one member as one entry.
        /// </summary>
        public override bool Equals(object obj)
        {
            ReflectedPropertyDescriptor<TMember> other = obj as ReflectedPropertyDescriptor<TMember>;
            return other != null && other._member.Equals(_member);
        }

        public override int GetHashCode()
        {
            return _member.GetHashCode();
        }

        public TMember Member
        {
            get
            {
                return _member;
            }
        }

        public override System.Type ComponentType
        {
            get
            {
                return Member.DeclaringType;
            }
        }

        /// <summary>
        /// If a method named nameOfMethodWithNoArgumentsAndReturnsAValue exists in the class,
        /// then this method will return that method if the return type matches.
        /// </summary>
        public MethodInfo GetClassMethod(string name, Type returnType)
        {
            // Only a parameterless instance method, public or not, declared on or inherited by the
            // declaring type is found. An overload that takes arguments is ignored.
            MethodInfo method = ComponentType.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
            // The return type must match exactly. A GetDefaultXXX that returns int rather than
            // object is not used.
            if (method != null && method.ReturnType == returnType)
                return method;
            else
                return null;
        }

        /// <summary>
        /// The component argument is not used, because the attributes come from the member and not
        /// from the instance.
        /// </summary>
        public T GetAttr<T>(object component) where T : Attribute
        {
            return AttributeArray.FindOfType<T>();
        }

        public override void ResetValue(object component)
        {
            object curValue = GetValue(component);
            object defaultValue = null;

            // Precedence is DefaultValueAttribute first, then ResetXXX(), then GetDefaultXXX().
            // Reordering these checks changes which default wins when a class has more than one.
            if (GetAttr<DefaultValueAttribute>(component) is DefaultValueAttribute)
            {
                // Defined as an attribute, just reset the value explicitly.
                defaultValue = GetAttr<DefaultValueAttribute>(component).Value;
            }
            else
            {
                MethodInfo methodResetXXX = GetClassMethod("Reset" + Name, typeof(void));
                if (methodResetXXX != null)
                {
                    // The container will literally reset the value via invoking the class's ResetXXX() method.
                    methodResetXXX.Invoke(component, null);
                    // ResetXXX() sets the value itself, so no comparison or SetValue follows it.
                    return;
                }

                MethodInfo methodGetDefaultXXX = GetClassMethod("GetDefault" + Name, typeof(object));
                if (methodGetDefaultXXX != null)
                {
                    defaultValue = methodGetDefaultXXX.Invoke(component, null);
                }
                else
                    throw new InvalidOperationException("The property {0} cannot be reset.".Fmt(Name));
            }

            // SetValue is skipped when nothing would change, so no ValueChanged event fires for a
            // no-op reset.
            if (!object.Equals(curValue, defaultValue))
                SetValue(component, defaultValue);
        }

        /// <summary>
        /// This mirrors the precedence in ResetValue, so true here means ResetValue will not throw.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            object curValue = GetValue(component);

            if (GetAttr<DefaultValueAttribute>(component) is DefaultValueAttribute)
                return true;

            if (GetClassMethod("Reset" + Name, typeof(void)) is MethodInfo methodResetXXX)
                return true;

            if (GetClassMethod("GetDefault" + Name, typeof(object)) is MethodInfo methodGetDefaultXXX)
                return true;

            return false;
        }

        /// <summary>
        /// If this PropertyDescriptor can get the default value for the given component and it
        /// is different than the current value.
        /// </summary>
        public override bool ShouldSerializeValue(object component)
        {
            MethodInfo methodShouldSerializeXXX = GetClassMethod("ShouldSerialize" + Name, typeof(bool));
            if (methodShouldSerializeXXX != null)
                return (bool)methodShouldSerializeXXX.Invoke(component, null);

            object curValue = GetValue(component);
            MethodInfo methodGetDefaultXXX = GetClassMethod("GetDefault" + Name, typeof(object));
            if (methodGetDefaultXXX != null)
                return !object.Equals(curValue, methodGetDefaultXXX.Invoke(component, null));

            if (GetAttr<DefaultValueAttribute>(component) is DefaultValueAttribute)
                return !object.Equals(curValue, GetAttr<DefaultValueAttribute>(component).Value);

            return true;
        }
    }
}
