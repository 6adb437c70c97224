using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Utility {
    static class EnumerableExtensions {
        /// <summary>Returns the enumerable list cast stronlgy to the provided type.</summary>
        public static IEnumerable<T> ToType<T>(this IEnumerable list) {
            // The cast throws InvalidCastException for an item of another type, but only when that
            // item is reached during enumeration.
            foreach (var item in list)
                yield return (T)item;
        }
        /// <summary>Returns the indices of the items in arr which satisfy the test.</summary>
        public static IEnumerable<int> GetIndicesOf<T>(this IEnumerable<T> arr, Func<T, bool> test) {
            // Indices count every item, not only the matching ones, so they line up with positions
            // in the source.
            int index = 0;
            foreach (var item in arr) {
                if (test(item)) yield return index;
                index++;
            }
        }
        /// <summary>Returns the first element in the list which satifies the provided condition, or the type's default value if no such element is found.</summary>
        public static T Find<T>(this IEnumerable<T> list, Func<T, bool> match) {
            return System.Linq.Enumerable.FirstOrDefault(list, match);
        }
        /// <summary>Calls action for each item in the list.</summary>
        public static void ForEach<T>(this IEnumerable<T> list, Action<T> action) {
            foreach (var item in list)
                action(item);
        }
        /// <summary>Finds the first item in a collection with type T which meets the criteria of "match". If not found, returns null (or the value type's defalt value).</summary>
        public static T FindOfType<T>(this IEnumerable list, Predicate<T> match) {
            // The is test rejects nulls, so match is never called with null and a null item is
            // never returned as a match.
            foreach (var item in list) if (item is T && match((T)item)) return (T)item;
            return default(T);
        }
        /// <summary>Finds the first item in a collection with type T. If not found, returns null (or the value type's defalt value).</summary>
        public static T FindOfType<T>(this IEnumerable list) {
            foreach (var item in list) if (item is T) return (T)item;
            return default(T);
        }
        public static bool HasItemOfType<T>(this IEnumerable list) {
            foreach (var item in list) if (item is T) return true;
            return false;
        }
        public static bool HasItemOfType(this IEnumerable list, Type T) {
            // This is an exact type match: subclasses and implementers of T do not count, unlike
            // the generic HasItemOfType. Nulls are skipped.
            foreach (var item in list) if (item != null && item.GetType() == T) return true;
            return false;
        }
        public static bool HasItemOfAnyType(this IEnumerable list, params Type[] types) {
            // Exact type match against the given types, so base or interface types in types never
            // match a derived item.
            foreach (var item in list) if (item != null && types.Contains(item.GetType())) return true;
            return false;
        }
    }
}
