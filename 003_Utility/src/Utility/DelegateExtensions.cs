using System;

namespace Utility
{
    internal static class DelegateExtensions
    {
        /// <summary>
        /// Transforms a Delegate instance into a more specific type - one inheriting from Delegate.
        /// </summary>
        public static T CastDelegate<T>(this Delegate src, bool throwErrorOnBindFailure) where T : class
        {
            // Rebinds the same target and method to delegate type T; signatures must be
            // compatible, and a multicast src keeps only its last method.
            return (T)(object)Delegate.CreateDelegate(typeof(T), src.Target, src.Method, throwErrorOnBindFailure);
        }

        /// <summary>
        /// Transforms a Delegate instance into a more specific type - one inheriting from Delegate.
        /// Throws exceptions on binding failure.
        /// </summary>
        public static T CastDelegate<T>(this Delegate src) where T : class
        {
            return CastDelegate<T>(src, true);
        }

        /// <summary>
        /// Transforms a Delegate instance into a more specific type - one inheriting from Delegate.
        /// Returns null on binding failure.
        /// </summary>
        public static T TryCastDelegate<T>(this Delegate src) where T : class
        {
            // Null is returned instead of an exception only for binding failures; other argument
            // errors still throw.
            return CastDelegate<T>(src, false);
        }
    }
}
