using System;

namespace Utility
{
    /// <summary>
    /// A convenient way of creating objects that are similar in purpose to those
    /// found in out-of-box languages, such as Python. A tuple can hold any number
    /// of read-only properties, which are provided here as ItemN where N is some number.
    /// </summary>
    public static class Tuple
    {
        public static Tuple<T1, T2> New<T1, T2>( T1 v1, T2 v2 )
        {
            // The generic Tuple types are built with object initializers, so their Item properties
            // need setters reachable from this class.
            return new Tuple<T1, T2>() { Item1 = v1, Item2 = v2 };
        }

        public static Tuple<T1, T2, T3> New<T1, T2, T3>( T1 v1, T2 v2, T3 v3 )
        {
            return new Tuple<T1, T2, T3>() { Item1 = v1, Item2 = v2, Item3 = v3 };
        }

        public static Tuple<T1, T2, T3, T4> Create<T1, T2, T3, T4>( T1 v1, T2 v2, T3 v3, T4 v4 )
        {
            return New(v1, v2, v3, v4);
        }

        public static Tuple<T1, T2, T3, T4> New<T1, T2, T3, T4>( T1 v1, T2 v2, T3 v3, T4 v4 )
        {
            return new Tuple<T1, T2, T3, T4>() { Item1 = v1, Item2 = v2, Item3 = v3, Item4 = v4 };
        }
    }
}
