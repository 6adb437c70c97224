/*
 * Removes from a property sequence every property whose attributes match any of the configured
 * Attributes, and keeps the rest in their original order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Utility
{
    public class HidePropsByAttributeFilter : IPropertyFilter
    {
        public HidePropsByAttributeFilter()
        {

        }
        public HidePropsByAttributeFilter(params Attribute[] attributes)
        {
            Attributes = attributes;
        }
        public IEnumerable<Attribute> Attributes { get; set; }

        /// <summary>
        /// The yield iterator runs lazily, so Attributes is read only when the result is
        /// enumerated; with an empty Attributes list, every property is kept.
        /// </summary>
        IEnumerable<PropertyDescriptor> IPropertyFilter.FilterProperties(object component, IEnumerable<PropertyDescriptor> props)
        {
            foreach (var pd in props)
            {
                bool attrMatch = false;

                foreach (var attr in Attributes)
                {
                    if (pd.Attributes.Matches(attr))
                    {
                        attrMatch = true;
                        break;
                    }
                }

                if (attrMatch == true) continue;

                yield return pd;
            }
        }
    }
}
