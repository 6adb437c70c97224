/*
 * Adds the component's field descriptors from FieldPropertyDescriptor.GetProperties to the
 * incoming properties, ahead of them when InsertFieldsFirst is set and after them otherwise;
 * Concat defers joining until enumeration.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Utility
{
    public class IncludeFieldsFilter : IPropertyFilter
    {
        public bool InsertFieldsFirst { get; set; }

        IEnumerable<PropertyDescriptor> IPropertyFilter.FilterProperties(object component, IEnumerable<PropertyDescriptor> props)
        {
            var mine = FieldPropertyDescriptor.GetProperties(component).Cast<PropertyDescriptor>();
            if (InsertFieldsFirst) return mine.Concat(props);
            else return props.Concat(mine);
        }
    }
}
