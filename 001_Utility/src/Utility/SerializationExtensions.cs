using System.Linq;
using System.Runtime.Serialization;

namespace Utility
{
    internal static class SerializationExtensions
    {
        /// <summary>
        /// Shorthand-name version of (T)info.GetValue( name, typeof(T) ), for use only when T is known ahead of time.
        /// </summary>
        public static T GetValue<T>(this SerializationInfo info, string name)
        {
            return (T)info.GetValue(name, typeof(T));
        }

        /// <summary>
        /// Combination function for Serialization. If called with load=true, the variable is populated with the
        /// read value. If called with load=false, the variable passed to the value parameter is written and so
        /// nothing is returned from the function call.
        /// </summary>
        public static T DoValue<T>(this SerializationInfo info, string name, T value, bool load)
        {
            if (load)
                value = (T)info.GetValue(name, typeof(T));
            else
                info.AddValue(name, (object)value);

            return value;
        }
    }
}
