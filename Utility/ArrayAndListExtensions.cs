using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Utility {
    static class ArrayAndListExtensions {
        public static bool ItemsEqual<T>(this IList<T> subject, IList<T> compareTo, int thisOffset, int compareOffset, int count) {
            if (count == 0) return true;
            // Lengths are clamped to what each list has past its offset, so a count past the end
            // still compares equal when both lists end at the same relative point. Example: Counts
            // 5 and 7, offsets 2 and 4, count 10 both give 3, and then three items are compared.
            var thisLength = Math.Min(count, subject.Count - thisOffset);
            var otherLength = Math.Min(count, compareTo.Count - compareOffset);
            if (thisLength != otherLength) return false;
            for (int i = 0; i < otherLength; i++) {
                // object.Equals treats two nulls as equal and uses the items' own Equals override;
                // value types are boxed here.
                if (!object.Equals(subject[i + thisOffset], compareTo[i + compareOffset])) return false;
            }
            return true;
        }
        public static T Try<T>(this IList<T> array, int index) {
            if (index > -1 && array.Count > index) return array[index];
            return default(T);
        }
        public static T Try<T>(this IList<T> array, int index, T defaultValue) {
            if (index > -1 && array.Count > index) return array[index];
            return defaultValue;
        }
        /// <summary>Turns array into a List interface.</summary>
        public static IList<T> AsList<T>(this T[] arr) {
            return arr;
        }
        /// <summary>Copies the first "length" items from this array into the target array, beginning at the given indices.</summary>
        public static void CopyTo<T>(this T[] srcArr, T[] dstArr, int srcIndex, int dstIndex, int length) {
            for (int i = 0; i < length; i++) {
                dstArr[dstIndex + i] = srcArr[srcIndex + i];
            }
        }
        /// <summary>Copies the first "length" items from this list into the target list, beginning at the given indices.</summary>
        public static void CopyTo<T>(this IList<T> srcArr, IList<T> dstArr, int srcIndex, int dstIndex, int length) {
            for (int i = 0; i < length; i++) {
                dstArr[dstIndex + i] = srcArr[srcIndex + i];
            }
        }
        /// <summary>Appends the second array to the end of the list and returns the result as an array.</summary>
        public static T[] Append<T>(this IList<T> arr, params T[] arr2) {
            T[] ret = new T[arr.Count + arr2.Length];
            // IList.CopyTo copies the whole list into ret at the given index; the Count checks
            // skip the call when there is nothing to copy.
            if (arr.Count != 0) arr.CopyTo(ret, 0);
            if (arr2.Length != 0) arr2.CopyTo(ret, arr.Count);
            return ret;
        }
        /// <summary>Prepends the second array to the beginning of the list and returns the result as an array.</summary>
        public static T[] Prepend<T>(this IList<T> arr, params T[] arr2) {
            T[] ret = new T[arr.Count + arr2.Length];
            if (arr2.Length != 0) arr2.CopyTo(ret, 0);
            if (arr.Count != 0) arr.CopyTo(ret, arr2.Length);
            return ret;
        }
        public static T[] Push<T>(this IList<T> arr, T value) {
            T[] ret = new T[arr.Count + 1];
            arr.CopyTo(ret, 0);
            ret[ret.Length - 1] = value;
            return ret;
        }
        /// <summary>Sets all items in arr to value.</summary>
        public static void Fill<T>(this IList<T> arr, T value) {
            for (int i = 0; i < arr.Count; i++) arr[i] = value;
        }
        /// <summary>Sets all items in arr to value, beginning at index start.</summary>
        public static void Fill<T>(this IList<T> arr, T value, int start) {
            Fill(arr, value, start, -1);
        }
        /// <summary>Sets all items within arr between index start and index start + length - 1 inclusive to value.</summary>
        public static void Fill<T>(this IList<T> arr, T value, int start, int length) {
            // A length of -1 means "to the end of the list"; any other negative length fills
            // nothing.
            if (length == -1) length = arr.Count - start;
            for (int i = 0; i < length; i++) arr[i + start] = value;
        }
        public static T[] PushFirst<T>(this IList<T> arr, T value) {
            T[] ret = new T[arr.Count + 1];
            // Existing items shift one place right to leave index 0 for value.
            if (arr.Count != 0) arr.CopyTo(ret, 1);
            ret[0] = value;
            return ret;
        }
        /// <summary>Returns the range indices [start, start + length - 1] inclusive as a sequence. Returns zero elements if there are no items.</summary>
        public static IEnumerable<T> Range<T>(this IList<T> arr, int start, int count) {
            // No bounds clamping: the indexer throws on the first index past the end, but only
            // when enumeration reaches it, since this is a lazy iterator.
            for (int i = start; i < start + count; i++)
                yield return arr[i];
        }
        /// <summary>
        /// Yields every item outside [start, start + count - 1]. Example: 6 items, start 1, count 2
        /// give indices 0, 3, 4, 5.
        /// </summary>
        public static IEnumerable<T> ExceptRange<T>(this IList<T> arr, int start, int count) {
            for (int i = 0; i < start; i++)
                yield return arr[i];
            for (int i = start + count; i < arr.Count; i++)
                yield return arr[i];
        }
        /// <summary>Returns the range indices [start, start + length - 1] inclusive as a new array. Returns zero elements if there are no items.</summary>
        public static T[] SubArray<T>(this IList<T> arr, int start) { return SubArray(arr, start, arr.Count - start); }
        /// <summary>Returns the range indices [start, start + length - 1] inclusive as a new array. Returns zero elements if there are no items.</summary>
        public static T[] SubArray<T>(this IList<T> arr, int start, int count) {
            T[] ret = new T[count];
            for (int i = 0; i < count; i++) ret[i] = arr[i + start];
            return ret;
        }
        public static T[] Remove<T>(this T[] arr, int start, int count) {
            // The result is always count items shorter, so start + count must not exceed the array
            // length.
            T[] ret = new T[arr.Length - count];
            int i;
            for (i = 0; i < start; i++) ret[i] = arr[i];
            // Items after the removed block shift left by count, so ret stays densely packed.
            for (i = start + count; i < arr.Length; i++) ret[i - count] = arr[i];
            return ret;
        }
        public static int IndexOf<T>(this T[] arr, T value) {
            return IndexOf(arr, value, 0);
        }
        public static int IndexOf<T>(this T[] arr, T value, int start) {
            return Array.IndexOf(arr, value, start);
        }
        public static int IndexOf<T>(this IList<T> arr, Predicate<T> find) {
            return IndexOf(arr, find, 0);
        }
        public static int IndexOf<T>(this IList<T> arr, Predicate<T> find, int start) {
            for (int i = start; i < arr.Count; i++) if (find(arr[i])) return i;
            return -1;
        }
        /// <summary>Calls ToString and pastes separator inbetween each item. Make sure you call it on IEnumerable where T is string for correct results.</summary>
        public static string Join<T>(this IEnumerable<T> list, string separator) {
            // The reported parameter name is "col", not "list".
            if (list == null) throw new ArgumentNullException("col");
            if (separator == null) throw new ArgumentNullException("separator");
            var sb = new StringBuilder();
            foreach (var item in list) {
                if (item != null) sb.Append(item.ToString()); // no need to append null
                sb.Append(separator);
            }
            // Removing one separator length is correct only because every item, including a null
            // one, appended a separator; an empty input leaves the builder empty and returns an
            // empty string.
            if (sb.Length != 0) sb.Length -= separator.Length; // cut off the trailing separator
            return sb.ToString();
        }
        /// <summary>Calls the provided function and pastes separator between each item. Make certain the function handles nulls.</summary>
        public static string Join<T>(this IEnumerable<T> list, string separator, Func<T, string> objToString) {
            if (list == null) throw new ArgumentNullException("col");
            if (objToString == null) throw new ArgumentNullException("objToString");
            if (separator == null) throw new ArgumentNullException("separator");
            var sb = new StringBuilder();
            foreach (var item in list) {
                sb.Append(objToString(item));
                sb.Append(separator);
            }
            if (sb.Length != 0) sb.Length -= separator.Length; // cut off the trailing separator
            return sb.ToString();
        }
        /// <summary>
        /// Children of every element are searched, not only of elements that pass the selector, so
        /// a failing parent can still yield matching descendants. Results come breadth-first per
        /// level: all matches at this level, then each child subtree in order.
        /// </summary>
        public static IEnumerable<TSource> SelectRecursive<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> selectorFunction, Func<TSource, IEnumerable<TSource>> getChildrenFunction) {
            var result = source.Where(selectorFunction);
            foreach (TSource element in source) {
                // getChildrenFunction is called eagerly for every element while the query is
                // built, and must return an empty sequence, never null, for leaves.
                result = result.Concat(SelectRecursive(getChildrenFunction(element), selectorFunction, getChildrenFunction));
            }
            return result;
        }
        public static IEnumerable<TSource> SelectRecursive<TSource>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TSource>> getChildrenFunction) {
            // Every element is returned, parents before their descendants; getChildrenFunction is
            // called eagerly while building, and returning null for a leaf throws.
            var result = source;
            foreach (TSource element in source) {
                result = result.Concat(SelectRecursive(getChildrenFunction(element), getChildrenFunction));
            }
            return result;
        }
        /// <summary>Returns true if the collection has no items.</summary>
        public static bool IsEmpty(this IEnumerable list) {
            // Only the first item is fetched, so a lazy or infinite sequence is not walked in
            // full.
            foreach (var item in list) return false;
            return true;
        }
        /// <summary>Returns true if the collection has at least one item.</summary>
        public static bool NotEmpty(this IEnumerable list) {
            foreach (var item in list) return true;
            return false;
        }
    }
}
