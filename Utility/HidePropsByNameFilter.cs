/*
 * Drops properties whose names are in Names and passes the rest through in their original order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Utility
{
    public class HidePropsByNameFilter : IPropertyFilter
    {
        public HidePropsByNameFilter()
        {

        }
        public HidePropsByNameFilter(params string[] names)
        {
            Names = new HashSet<string>(names);
        }
        public HashSet<string> Names { get; set; }

        IEnumerable<PropertyDescriptor> IPropertyFilter.FilterProperties(object component, IEnumerable<PropertyDescriptor> props)
        {
            // With a null set, every property passes; for sets built by the params constructor,
            // matching is case-sensitive, so "Name" does not hide "name".
            if (Names == null)
                return props;

            return props.Where(pd => !Names.Contains(pd.Name));
        }
    }
}
