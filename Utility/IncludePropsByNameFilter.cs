/*
 * Keeps only the properties whose names are in Names, in their original order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Utility
{
    public class IncludePropsByNameFilter : IPropertyFilter
    {
        public IncludePropsByNameFilter()
        {

        }
        public IncludePropsByNameFilter(params string[] names)
        {
            Names = new HashSet<string>(names);
        }
        public HashSet<string> Names { get; set; }

        IEnumerable<PropertyDescriptor> IPropertyFilter.FilterProperties(object component, IEnumerable<PropertyDescriptor> props)
        {
            // A null set passes everything, while an empty set passes nothing; the Where is
            // evaluated lazily when the result is enumerated.
            if (Names == null)
                return props;

            return props.Where(pd => Names.Contains(pd.Name));
        }
    }
}
