/*
 * Acts as a type descriptor for SelectedObject, whose property list is narrowed by an ordered
 * chain of IPropertyFilter instances held in this collection. GetPropsCore reads the object's
 * properties, passes them through each filter in list order, and caches the result. Adding,
 * removing, replacing or clearing filters, or assigning SelectedObject, clears that cache. Other
 * descriptor queries go directly to TypeDescriptor for the selected object.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace Utility
{
    public class ObjectPropertyFilter : ObservableCollection<IPropertyFilter>, ICustomTypeDescriptor
    {
        private object _obj = null;
        private PropertyDescriptorCollection _cache = null;

        public object SelectedObject
        {
            get
            {
                return _obj;
            }
            set
            {
                // Every assignment clears the cache, even when the same object is assigned again.
                _obj = value;
                InvalidateCache();
            }
        }

        #region ICustomTypeDescriptor Members

        public virtual AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(_obj, true);
        }

        public virtual string GetClassName()
        {
            return TypeDescriptor.GetClassName(_obj, true);
        }

        public virtual string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(_obj, true);
        }

        public virtual TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(_obj, true);
        }

        public virtual EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(_obj, true);
        }

        public virtual PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(_obj, true);
        }

        public virtual object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(_obj, editorBaseType, true);
        }

        public virtual EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(_obj, true);
        }

        public virtual EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(_obj, true);
        }

        public virtual PropertyDescriptorCollection GetProperties()
        {
            return GetPropsCore();
        }

        public virtual PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetPropsCore(attributes);
        }

        public virtual object GetPropertyOwner(PropertyDescriptor pd)
        {
            return _obj;
        }

        #endregion
        protected override void OnListChanged(ListChangedEventArgs e)
        {
            // The cache is cleared before listeners are notified, so a handler that reads
            // properties already sees the new filter set.
            InvalidateCache();
            base.OnListChanged(e);
        }
        private void InvalidateCache()
        {
            _cache = null;
        }
        protected PropertyDescriptorCollection GetPropsCore(Attribute[] attr = null)
        {
            if (_cache == null)
            {
                // This overload omits the noCustomTypeDesc flag, so a custom descriptor on the
                // object itself is honored.
                var props = TypeDescriptor.GetProperties(SelectedObject).Cast<PropertyDescriptor>();

                // Each filter receives the output of the one before it; for example, a name-hiding
                // filter followed by an attribute-including filter yields only properties that
                // pass both.
                foreach (var filter in this)
                    props = filter.FilterProperties(_obj, props);


                // ToArray runs the lazy chain once, so the filters are not re-evaluated on later
                // reads.
                _cache = new PropertyDescriptorCollection(props.ToArray());
            }

            // Attribute filtering is applied on top of the cache on every call, and its result is
            // not cached.
            if (attr == null)
                return _cache;
            else
                return CustomTypeDescriptorBase.FilterByAttributes(_cache, attr);
        }
    }
}
