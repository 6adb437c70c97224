/*
 * Lets the PropertyGrid expand dictionaries: each entry becomes a read-only child row labelled by
 * index and key, followed by the dictionary's own properties under a Main category. The
 * non-generic converter takes each row's type and attributes from the entry's runtime value, while
 * the generic one uses V for every row. Both reuse ListConverter's attribute builder and
 * registration, and the descriptor classes BasicPropertyDescriptor and PropertyDescriptorWrapper.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;

namespace Utility
{
    /// <summary>
    /// A TypeConverter that will provide a flexible GUI interface for use in the PropertyGrid.
    /// </summary>
    public class DictionaryConverter : ExpandableObjectConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object component, Attribute[] attributes)
        {
            var props = new PropertyDescriptorCollection(null);
            // A null component yields an empty collection, so the grid has nothing to expand.
            if (component == null)
                return props;

            if (!(component is IDictionary dict))
                throw new InvalidCastException("The ListConverter<T> can only be applied to types that implement IEnumerable<T>");

            Type collectionType = component.GetType();

            Attribute[] topAttributes = new Attribute[]
            {
                new TypeConverterAttribute(typeof(ExpandableObjectConverter)),
                new CategoryAttribute("Items"),
            };
            Attribute[] itemAttributes = new CategoryAttribute[]
            {
                new CategoryAttribute("Items"),     // Keep all the items in a nice little category.
            };

            var mappings = new List<string>();
            int i = 0;
            foreach (DictionaryEntry kv in dict)
            {
                Type propType;
                object value = kv.Value;

                mappings.Add("[{0}] {1}".Fmt(i, kv.Key));

                // BasicPropertyDescriptor throws when both the value and its type are null, so a
                // null entry gets the fixed type from TypeHelper and only the Items category.
                if (value == null)
                {
                    propType = TypeHelper.TObj;
                    topAttributes = itemAttributes;
                }
                else
                {
                    propType = value.GetType();
                    topAttributes = ListConverter.GetObjAttributes(propType, true);
                }

                // The row holds the entry's value as read here; the descriptor is read-only and
                // its SetValue only replaces its own stored value, so nothing is written back to
                // the dictionary.
                props.Add(new BasicPropertyDescriptor(mappings[i], component, value, collectionType, propType, topAttributes));
                i++;
            }

            // Passing true bypasses a custom type descriptor on the component. Each property that
            // comes back is rewrapped with its own attributes kept and the Main category added.
            var existing = TypeDescriptor.GetProperties(component, attributes, true);

            topAttributes = new Attribute[]
            {
                new CategoryAttribute("Main"),
            };
            foreach (PropertyDescriptor pd in existing)
            {
                props.Add(new PropertyDescriptorWrapper(pd.Name, pd, topAttributes));
            }

            // Sort puts the entry labels first in enumeration order, then the remaining properties
            // in the collection's default order, which is usually alphabetical.
            return props.Sort(mappings.ToArray());
        }

        public static void Register(object type)
        {
            ListConverter.AddConverter(type, typeof(DictionaryConverter));
        }

        public static void RegisterAllDictionaries()
        {
            Register(typeof(IDictionary));
        }
    }

    /// <summary>
    /// A TypeConverter that will provide a flexible GUI interface for use in the PropertyGrid.
    /// </summary>
    public class DictionaryConverter<K, V> : ExpandableObjectConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object component, Attribute[] attributes)
        {
            try
            {
                var props = new PropertyDescriptorCollection(null);
                if (component == null)
                    return props;

                if (!(component is IDictionary<K, V> dict))
                    throw new InvalidCastException("The DictionaryConverter<K,V> can only be applied to types that implement IDictionary<K, V>");

                Type collectionType = component.GetType();

                Type vType = typeof(V);
                // Attributes are read from the declared type V once and shared by every row, so a
                // null value still has a type for its descriptor.
                var valueAttrs = ListConverter.GetObjAttributes(vType, true);

                var mappings = new List<string>();
                int i = 0;
                foreach (KeyValuePair<K, V> kv in dict)
                {
                    mappings.Add("[{0}] {1}".Fmt(i, kv.Key));
                    props.Add(new BasicPropertyDescriptor(mappings[i], component, kv.Value, collectionType, vType, valueAttrs));
                    i++;
                }

                var existing = TypeDescriptor.GetProperties(component, attributes, true);

                valueAttrs = new Attribute[] { new CategoryAttribute("Main"), };
                foreach (PropertyDescriptor pd in existing)
                {
                    props.Add(new PropertyDescriptorWrapper(pd.Name, pd, valueAttrs));
                }

                return props.Sort(mappings.ToArray());
            }
            catch(Exception e)
            {
                // Logs the exception to debug output through its FullHierarchy extension; the bare
                // throw then rethrows it with its original stack trace.
                Debug.Print("Error in DictionaryConverter<K,V>.GetProperties()\r\n" + e.FullHierarchy());
                throw;
            }
        }

        public static void Register(object type)
        {
            ListConverter.AddConverter(type, typeof(DictionaryConverter<K, V>));
        }

        /// <summary>
        /// The converter is attached to the IEnumerable&lt;KeyValuePair&lt;K, V&gt;&gt; interface
        /// type, not to IDictionary&lt;K, V&gt;.
        /// </summary>
        internal static void RegisterDictionary()
        {
            DictionaryConverter<K, V>.Register(typeof(IEnumerable<KeyValuePair<K, V>>));
        }
    }
}
