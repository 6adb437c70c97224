using System;
using System.Reflection;

namespace Utility
{
    /* WARNING:
     * This library only works if there is some level of type matching for the target, which must be a T.
     * This only works if T is a MulticastDelegate type with a matching signature.
     */
    internal static class DelegateExtensions
    {
        /// <summary>
        /// Figures out which MethodInfo can be called for the specified delegate. For more information, see https://msdn.microsoft.com/en-us/library/system.delegate.method
        /// This function only works if the delegate belongs to the same class as the function it is calling.
        /// </summary>
        public static T CastDelegate<T>(this Delegate src, bool throwErrorOnBindFailure)
            where T : class
        {
            // Builds a delegate of type T over the same target and method. When
            // throwErrorOnBindFailure is false, a mismatched signature returns null instead of
            // throwing.
            return (T)(object)Delegate.CreateDelegate(
                typeof(T), src.Target, src.Method, throwErrorOnBindFailure
            );
        }

        /// <summary>
        /// Figures out which MethodInfo can be called for the specified delegate. For more information, see https://msdn.microsoft.com/en-us/library/system.delegate.method
        /// This function only works if the delegate belongs to the same class as the function it is calling.
        /// </summary>
        public static T CastDelegate<T>(this Delegate src)
            where T : class
        {
            return src.CastDelegate<T>(true);
        }

        /// <summary>
        /// Figures out which MethodInfo can be called for the specified delegate. For more information, see https://msdn.microsoft.com/en-us/library/system.delegate.method
        /// No exception is raised, and null is returned, if the delegate cannot be cast to T.
        /// This function only works if the delegate belongs to the same class as the function it is calling.
        /// </summary>
        public static T TryCastDelegate<T>(this Delegate src)
            where T : class
        {
            // Returns null rather than throwing when the signature does not bind to T.
            return src.CastDelegate<T>(false);
        }
    }
}
