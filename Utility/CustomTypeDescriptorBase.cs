/*
 * Describes a selected object to ICustomTypeDescriptor consumers by forwarding each query to
 * TypeDescriptor for that object. The property collection is built by the overridable GetPropsCore
 * and cached until SelectedObject is set to a different object or InvalidateCache is called.
 * GetProperties(attributes) filters that cached set again on every call and does not cache the
 * filtered result. The static PropertyIsMatch and FilterByAttributes helpers do the attribute
 * filtering, and other descriptors reuse them.
 */
using System;
using System.ComponentModel;

namespace Utility
{
    public class CustomTypeDescriptorBase : ICustomTypeDescriptor
    {
        private object _obj = null;
        /// <summary>
        /// Holds the last GetPropsCore result; null means the next GetProperties call rebuilds it.
        /// </summary>
        private PropertyDescriptorCollection _cache = null;

        public void InvalidateCache()
        {
            _cache = null;
        }

        /// <summary>
        /// Returns true only when, for each requested attribute, the property carries an attribute
        /// of exactly the same type that Match accepts; an empty array therefore matches every
        /// property.
        /// </summary>
        public static bool PropertyIsMatch(PropertyDescriptor pd, Attribute[] attrs)
        {

            AttributeCollection pdAttrs = pd.Attributes;
            int length = attrs.Length;

            for (int i = 0; i < length; i++)
            {
                Attribute attr = attrs[i];
                Attribute attr2 = pd.Attributes[attr.GetType()];
                // For example, requesting BrowsableAttribute.Yes on a property marked
                // Browsable(false) finds an attribute of that type, but Match rejects it, so the
                // property is excluded.
                if ((attr2 == null) || !attr.Match(attr2))
                {
                    return false;
                }
            }

            return true;
        }
        public static PropertyDescriptorCollection FilterByAttributes(PropertyDescriptorCollection props, Attribute[] attrs)
        {
            int length;
            // A null or empty attribute array means no filtering, and the given collection
            // instance itself is returned.
            if (((attrs != null) && (0 != (length = attrs.Length))))
            {
                // Matches go into a new collection, so the source, which may be the cache, is not
                // altered.
                PropertyDescriptorCollection result = new PropertyDescriptorCollection(null, false);
                foreach (PropertyDescriptor pd in props)
                {
                    if (PropertyIsMatch(pd, attrs))
                    {
                        result.Add(pd);
                    }
                }
                return result;
            }
            return props;
        }
        #region System.ComponentModel.ICustomTypeDescriptor Members

        public object SelectedObject
        {
            get
            {
                return _obj;
            }
            set
            {
                // Only a different reference clears the cache; assigning the same object again
                // keeps the cached properties.
                if (_obj != value)
                {
                    _obj = value;
                    InvalidateCache();
                }
            }
        }
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return FilterByAttributes(GetProperties(), attributes);
        }

        public PropertyDescriptorCollection GetProperties()
        {
            // Built lazily; a subclass whose GetPropsCore output can change without a new
            // SelectedObject must call InvalidateCache.
            if (_cache == null)
                _cache = GetPropsCore();

            return _cache;
        }

        protected virtual PropertyDescriptorCollection GetPropsCore()
        {
            // Passing true makes TypeDescriptor ignore any custom type descriptor on the object
            // and describe it from its type's metadata.
            return TypeDescriptor.GetProperties(_obj, true);
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(_obj, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(_obj, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(_obj, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(_obj, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(_obj, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(_obj, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(_obj, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(_obj, true);
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return _obj;
        }
        #endregion System.ComponentModel.ICustomTypeDescriptor Members
    }
}
