/*
 * Marker attribute for properties and fields; its shared Default instance is what the property
 * editor form hands to a HidePropsByAttributeFilter.
 */
using System;
using System.Windows.Forms;
namespace Utility
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    internal sealed class AdvancedUsersOnlyAttribute : Attribute
    {
        public AdvancedUsersOnlyAttribute() { }
        public static AdvancedUsersOnlyAttribute Default = new AdvancedUsersOnlyAttribute();
    }
}
