using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using System.Collections;

namespace Utility
{
    /// <summary>
    /// This class really isn't necessary, you can just use TypeDescriptor.GetProperties(component, true);
    /// That method also takes into account attributes from a ICustomTypeDescriptor.
    /// </summary>
    public class FieldPropertyDescriptor : ReflectedPropertyDescriptor<FieldInfo>
    {
        public FieldPropertyDescriptor(FieldInfo field)
            : base(field)
        {
        }

        public FieldInfo Field => Member;

        /// <summary>
        /// Readonly and const fields cannot be set through the grid.
        /// </summary>
        public override bool IsReadOnly => Member.IsInitOnly | Member.IsLiteral;

        public override object GetValue(object component)
        {
            return Member.GetValue(component);
        }

        public override Type PropertyType => Member.FieldType;

        public override void SetValue(object component, object value)
        {
            Member.SetValue(component, value);
            // ValueChanged is raised even when the new value equals the old one.
            this.OnValueChanged(component, EventArgs.Empty);
        }

        /// <summary>
        /// Only fields are wrapped. Properties of the object are not included.
        /// </summary>
        public static PropertyDescriptorCollection GetProperties(object obj, BindingFlags bindingAttr)
        {
            return GetProperties(obj.GetType().GetFields(bindingAttr));
        }

        public static PropertyDescriptorCollection GetProperties(object obj)
        {
            // GetFields() with no flags returns public instance and static fields only.
            return GetProperties(obj.GetType().GetFields());
        }

        public static PropertyDescriptorCollection GetProperties(FieldInfo[] fields)
        {
            PropertyDescriptorCollection props = new PropertyDescriptorCollection(null);
            foreach (FieldInfo fi in fields)
                props.Add(new FieldPropertyDescriptor(fi));

            return props;
        }
    }

    /// <summary>
    /// This class really isn't necessary, you can just use TypeDescriptor.GetProperties(component, true);
    /// That method also takes into account attributes from a ICustomTypeDescriptor.
    /// </summary>
    public class PropertyInfoDescriptor : ReflectedPropertyDescriptor<PropertyInfo>
    {
        public PropertyInfoDescriptor(PropertyInfo field)
            : base(field)
        {
        }

        public PropertyInfo Property => Member;

        public override bool IsReadOnly => Member.CanWrite == false;

        public override Type PropertyType => Member.PropertyType;

        public override object GetValue(object component)
        {
            return Member.GetValue(component, null);
        }

        public override void SetValue(object component, object value)
        {
            // The null index means indexers are not supported here.
            Member.SetValue(component, value, null);
            this.OnValueChanged(component, EventArgs.Empty);
        }
    }

    /// <summary>
    /// All behaviour is forwarded to the inner descriptor. Only the name and attributes differ.
    /// </summary>
    class PropertyDescriptorWrapper : PropertyDescriptor
    {
        private PropertyDescriptor _pd;

        /// <summary>
        /// Creates a new PropertyDescriptor by decorating another PropertyDescriptor with a new name and additional attributes.
        /// </summary>
        /// <param name="inner">The PropertyDescriptor to decorate</param>
        /// <param name="name">The new name to give this member</param>
        /// <param name="attributes">
        /// Additional attributes to add to this property.  These attributes will be combined with the attributes
        /// in the original member unless includeExistingAttributes is false.
        /// </param>
        /// <param name="includeExistingAttributes">If false then the attributes in <paramref name="attributes"/>  will
        /// replace the original attributes in the member.</param>
        public PropertyDescriptorWrapper(string name, PropertyDescriptor inner, Attribute[] attributes = null, bool includeExistingAttributes = true)
            : base(name, BuildAttrArr(attributes, includeExistingAttributes, inner))
        {
            _pd = inner;
        }

        static Attribute[] BuildAttrArr(Attribute[] add, bool includeOriginal, PropertyDescriptor pd)
        {
            // When the originals are excluded, null attributes stay null and the descriptor gets
            // none.
            if (!includeOriginal)
                return add;
            else
                return pd.Attributes.Cast<Attribute>().Concat(add ?? new Attribute[0]).ToArray();
        }

        public override Type ComponentType => _pd.ComponentType;

        public override object GetValue(object component)
        {
            return _pd.GetValue(component);
        }

        public override bool IsReadOnly => _pd.IsReadOnly;

        public override Type PropertyType => _pd.PropertyType;

        public override bool CanResetValue(object component)
        {
            return _pd.CanResetValue(component);
        }

        public override void ResetValue(object component)
        {
            _pd.ResetValue(component);
        }

        public override void SetValue(object component, object value)
        {
            _pd.SetValue(component, value);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return _pd.ShouldSerializeValue(component);
        }
    }

    /// <summary>
    /// A basic IEnumerable member that has a value and component for use in TypeConverter's that deal
    /// with data types that use multiple components inside the class.  Really intended to be used for
    /// elements in lists/collections/arrays.
    /// </summary>
    class BasicPropertyDescriptor : PropertyDescriptor
    {
        public object Component { get; set; }
        public object Value { get; set; }
        private Type _componentType;
        private Type _propertyType;

        /// <summary>
        /// Explicit types are needed when the component or value is null, because the type would
        /// otherwise come from GetType().
        /// </summary>
        public BasicPropertyDescriptor(string name, object component, object value, Type componentType = null, Type propertyType = null, Attribute[] attributes = null)
            : base(name, attributes)
        {
            if (component == null && componentType == null)
                throw new ArgumentNullException("componentType", "The component and the componentType cannot both be null.");
            if (value == null && propertyType == null)
                throw new ArgumentNullException("propertyType", "The value and the propertyType cannot both be null.");

            this.Value = value;
            this.Component = component;
            _componentType = componentType ?? Component.GetType();
            _propertyType = propertyType ?? Value.GetType();
        }

        /// <summary>
        /// This is true only when the current value differs from the default, and def.Equals
        /// throws if the default is null.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            if (GetDefaultValue(out var def))
                return !def.Equals(GetValue(component));
            else
                return false;
        }

        public override void ResetValue(object component)
        {
            if (GetDefaultValue(out var def))
                this.SetValue(component, def);
        }

        public bool GetDefaultValue(out object defaultValue)
        {
            return TypeHelper.TryGetDefaultPropertyValue(Component, this, out defaultValue);
        }

        /// <summary>
        /// Only the stored Value changes. The collection item the descriptor came from is not
        /// written back.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            this.Value = value;
        }

        public override object GetValue(object component)
        {
            return this.Value;
        }

        public override bool ShouldSerializeValue(object component)
        {
            return this.CanResetValue(component);
        }

        public override Type ComponentType => _componentType;

        /// <summary>
        /// The grid shows items as read-only, even though SetValue and ResetValue still change
        /// Value.
        /// </summary>
        public override bool IsReadOnly => true;

        public override Type PropertyType => _propertyType;
    }
}
