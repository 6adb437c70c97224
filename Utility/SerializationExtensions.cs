using System.Runtime.Serialization;

namespace Utility
{
    /// <summary>
    /// Helpers for ISerializable constructors and GetObjectData.
    /// </summary>
    internal static class SerializationExtensions
    {
        /// <summary>
        /// Gets a serialized value from info, attempting to cast it to type T.
        /// </summary>
        public static T GetValue<T>(this SerializationInfo info, string name)
        {
            // Throws when name is absent; the value must convert to T.
            return (T)info.GetValue(name, typeof(T));
        }

        /// <summary>
        /// Fills "value" from the SerializationInfo's provided name but only
        /// if "load" is 'true'. Helps reduce "if (load)..." lines.
        /// </summary>
        public static T DoValue<T>(this SerializationInfo info, string name, T value, bool load)
        {
            // One call site handles both directions, so reading and writing stay symmetric; on
            // save the passed value is returned unchanged.
            if (load)
                value = (T)info.GetValue(name, typeof(T));
            else
                info.AddValue(name, value);

            return value;
        }
    }
}
