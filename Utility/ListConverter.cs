/*
 * Lets the PropertyGrid expand any enumerable: every item becomes a read-only row labelled by its
 * position, followed by the collection's own properties under a Main category. The non-generic
 * converter reads each item's runtime type, while the generic one uses T for every row.
 * Registration attaches a TypeConverterAttribute through TypeDescriptor to a type or a single
 * instance. GetObjAttributes and AddConverter are shared with the dictionary converters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace Utility
{
    /// <summary>
    /// A TypeConverter that will provide a flexible GUI interface for use in the PropertyGrid.
    /// </summary>
    public class ListConverter : ExpandableObjectConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object component, Attribute[] attributes)
        {
            var props = new PropertyDescriptorCollection(null);
            if (component == null)
                return props;

            if (!(component is IEnumerable list))
                throw new InvalidCastException("The ListConverter can only be applied to types that implement IEnumerable");

            Type collectionType = component.GetType();

            // Used only for null items, which have no type to read attributes from.
            CategoryAttribute[] itemAttributes = new CategoryAttribute[]
            {
                new CategoryAttribute("Items"),     // Keep all the items in a nice little category.
            };

            var mappings = new List<string>();
            int i = 0;
            // Both are reassigned for every item, and extraAttributes is then reused for the Main
            // category.
            Type propType;
            Attribute[] extraAttributes;

            // Add each item in the collection.
            foreach (object item in list)
            {
                // Labels are positions in enumeration order, so an unordered collection shows
                // whatever order its enumerator gives at that moment.
                mappings.Add("[{0}]".Fmt(i));
                if (item == null)
                {
                    // BasicPropertyDescriptor throws when both the value and its type are null, so
                    // a null item needs an explicit type here.
                    propType = TypeHelper.TObj;
                    extraAttributes = itemAttributes;
                }
                else
                {
                    propType = item.GetType();
                    extraAttributes = GetObjAttributes(propType, true);
                }

                props.Add(new BasicPropertyDescriptor(mappings[i], component, item, collectionType, propType, extraAttributes));
                i++;
            }

            // Add the collection methods that were registered using TypeDescriptor.AddAttributes()
            var existing = TypeDescriptor.GetProperties(component, attributes, true);
            extraAttributes = new Attribute[]
            {
                new CategoryAttribute("Main"),
            };
            foreach (PropertyDescriptor pd in existing)
            {
                props.Add(new PropertyDescriptorWrapper(pd.Name, pd, extraAttributes));
            }

            // Sort lists the item labels first in the order given, then the remaining properties
            // in the collection's default order, usually alphabetical.
            return props.Sort(mappings.ToArray());
        }

        /// <summary>
        /// Takes the type's own attributes, inherited ones included, and fills two gaps. A
        /// non-primitive type without a TypeConverterAttribute gets ExpandableObjectConverter so it
        /// can open in the grid, and a type without a CategoryAttribute gets Items. A class with
        /// neither attribute ends up with both, while int, being primitive, only gains the Items
        /// category.
        /// </summary>
        public static Attribute[] GetObjAttributes(Type t, bool addExpandableConverter)
        {
            var attrs = t.GetCustomAttributes(true).Cast<Attribute>().ToList();
            if (!t.IsPrimitive && addExpandableConverter && attrs.FindOfType<TypeConverterAttribute>() == null)
                attrs.Add(new TypeConverterAttribute(typeof(ExpandableObjectConverter)));
            if (attrs.FindOfType<CategoryAttribute>() == null)
                attrs.Add(new CategoryAttribute("Items"));
            return attrs.ToArray();
        }

        public static void Register(object type)
        {
            AddConverter(type, typeof(ListConverter));
        }

        /// <summary>
        /// Gives the converter to a type when a Type is passed, otherwise to that one instance.
        /// </summary>
        internal static void AddConverter(object typeOrInstance, Type converterType)
        {
            var attr = new TypeConverterAttribute(converterType);
            if (typeOrInstance is Type t)
                TypeDescriptor.AddAttributes(t, attr);
            else
                TypeDescriptor.AddAttributes(typeOrInstance, attr);
        }

        public static void RegisterAllLists()
        {
            // This covers every enumerable; string implements IEnumerable too, so it gets its own
            // text converter back and is edited as text.
            Register(typeof(IEnumerable));
            TypeDescriptor.AddAttributes(typeof(string), new TypeConverterAttribute(typeof(StringConverter)));
        }
    }

    /// <summary>
    /// A TypeConverter that will provide a flexible GUI interface for use in the PropertyGrid.
    /// </summary>
    public class ListConverter<T> : ExpandableObjectConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object component, Attribute[] attributes)
        {
            var props = new PropertyDescriptorCollection(null);
            if (component == null)
                return props;

            if (!(component is IEnumerable<T> list))
                throw new InvalidCastException("The ListConverter<T> can only be applied to types that implement IEnumerable<T>");

            Type collectionType = component.GetType();

            Type vType = typeof(T);
            // Attributes are read from T once and shared by every row, so items of a derived type
            // still show as T and null items need no special case.
            var valueAttrs = ListConverter.GetObjAttributes(vType, true);

            var mappings = new List<string>();
            int i = 0;
            foreach (T item in list)
            {
                mappings.Add("[{0}]".Fmt(i));
                props.Add(new BasicPropertyDescriptor(mappings[i], component, item, collectionType, vType, valueAttrs));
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

        public static void Register(object type)
        {
            ListConverter.AddConverter(type, typeof(ListConverter<T>));
        }

        public static void RegisterList()
        {
            ListConverter<T>.Register(typeof(IEnumerable<T>));
        }
    }
}
