/*
 * Keeps only the properties that carry an attribute matching at least one entry of Attributes, in
 * their original order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Utility
{
    public class IncludePropsByAttributeFilter : IPropertyFilter
    {
        public IncludePropsByAttributeFilter()
        {

        }
        public IncludePropsByAttributeFilter(params Attribute[] attributes)
        {
            Attributes = attributes;
        }
        public IEnumerable<Attribute> Attributes { get; set; }

        IEnumerable<PropertyDescriptor> IPropertyFilter.FilterProperties(object component, IEnumerable<PropertyDescriptor> props)
        {
            // A null list keeps all properties, but an empty list keeps none, because Any then
            // finds no match.
            if (Attributes == null)
                return props;

            return props.Where(pd => Attributes.Any(a => pd.Attributes.Matches(a)));
        }
    }
}
