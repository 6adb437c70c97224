using System;
using System.Text;
using System.Collections.Generic;
using System.IO;

namespace Utility {
    static class DictionaryExtensions {
        public static string Join<TKey, TVal>(this IEnumerable<KeyValuePair<TKey, TVal>> list, string keyValSep, string lineSep) {
            if (list == null) throw new ArgumentNullException("col");
            var sb = new StringBuilder();
            foreach (var item in list) {
                sb.Append(item.Key.ToString());
                sb.Append(keyValSep);
                // A null value leaves nothing after keyValSep, so the pair reads back as an empty
                // value; a null key throws on ToString.
                if (item.Value != null) sb.Append(item.Value.ToString());
                sb.Append(lineSep);
            }
            // Every pair appended a lineSep, so cutting one lineSep length off a non-empty builder
            // removes only the trailing one.
            if (sb.Length != 0) sb.Length -= lineSep.Length; // cut off the trailing lineSep
            return sb.ToString();
        }
        public static string Join<TKey, TVal>(this IEnumerable<KeyValuePair<TKey, TVal>> list, string keyValSep, string lineSep, Func<TKey, string> KeyConverter, Func<TVal, string> ValConverter) {
            if (list == null) throw new ArgumentNullException("col");
            var sb = new StringBuilder();
            foreach (var item in list) {
                sb.Append(KeyConverter(item.Key));
                sb.Append(keyValSep);
                if (item.Value != null) sb.Append(ValConverter(item.Value));
                sb.Append(lineSep);
            }
            if (sb.Length != 0) sb.Length -= lineSep.Length; // cut off the trailing lineSep
            return sb.ToString();
        }
        /// <summary>Returns the corresponding value for key.</summary>
        public static V GetOrDefault<T, V>(this IDictionary<T, V> list, T key) {
            V value;
            if (list.TryGetValue(key, out value)) return value;
            return default(V);
        }
        /// <summary>Returns the corresponding value for key.</summary>
        public static V GetOrDefault<T, V>(this IDictionary<T, V> list, T key, V defaultValue) {
            V value;
            if (list.TryGetValue(key, out value)) return value;
            return defaultValue;
        }
        /// <summary>Adds the corresponding key-value pair to the dictionary if not already in it. If it is, overrides the old value.</summary>
        public static void AddOrReplace<T, V>(this IDictionary<T, V> list, T key, V value) {
            // Checks then assigns, so a missing key gets Add and an existing key keeps its slot
            // with the new value.
            if (list.ContainsKey(key)) list[key] = value;
            else list.Add(key, value);
        }
        /// <summary>Adds the corresponding key-value pair to the dictionary if not already in it. If it is, overrides the old value.</summary>
        public static void AddOrReplace<T, V>(this IDictionary<T, V> list, KeyValuePair<T, V> item) {
            if (list.ContainsKey(item.Key)) list[item.Key] = item.Value;
            else list.Add(item);
        }
        /// <summary>Parses text in the format of Key Value Pairs.</summary>
        /// <param name="text">Text to parse.</param>
        /// <param name="keyValSep">String between each Key and its Value.</param>
        /// <param name="lineSep">String between each line.</param>
        public static Dictionary<TKey, TVal> Split<TKey, TVal>(string text, string keyValSep, string lineSep) {
            return Split<TKey, TVal>(text, keyValSep, lineSep, null, default(TVal));
        }
        /// <summary>Parses text in the format of Key Value Pairs.</summary>
        /// <param name="text">Text to parse.</param>
        /// <param name="keyValSep">String between each Key and its Value.</param>
        /// <param name="lineSep">String between each line.</param>
        /// <param name="comparer">Equality comparer to use, or null to use the default one.</param>
        public static Dictionary<TKey, TVal> Split<TKey, TVal>(string text, string keyValSep, string lineSep, IEqualityComparer<TKey> comparer) {
            return Split<TKey, TVal>(text, keyValSep, lineSep, comparer, default(TVal));
        }
        /// <summary>Parses text in the format of Key Value Pairs.</summary>
        /// <param name="text">Text to parse.</param>
        /// <param name="keyValSep">String between each Key and its Value.</param>
        /// <param name="lineSep">String between each line.</param>
        /// <param name="comparer">Equality comparer to use, or null to use the default one.</param>
        /// <param name="defaultForEmptyValue">Default value for Value (empty values are not allowed, but empty keys are).</param>
        public static Dictionary<TKey, TVal> Split<TKey, TVal>(string text, string keyValSep, string lineSep, IEqualityComparer<TKey> comparer, TVal defaultForEmptyValue) {
            // A null comparer gives the dictionary the default equality comparer for TKey.
            var dict = new Dictionary<TKey, TVal>(comparer);
            FillFromString(dict, text, keyValSep, lineSep, defaultForEmptyValue);
            return dict;
        }
        /// <summary>Parses text in the format of Key Value Pairs.</summary>
        /// <param name="text">Text to parse.</param>
        /// <param name="keyValSep">String between each Key and its Value.</param>
        /// <param name="lineSep">String between each line.</param>
        public static void FillFromString(this IDictionary<string, string> dict, string text, string keyValSep, string lineSep) {
            var lines = text.Split(lineSep);
            string key, val;
            foreach (string command in lines) {
                // Empty lines, including those from a trailing or doubled lineSep, are skipped
                // rather than rejected.
                if (command.Length == 0) continue;
                if (!command.Divide(keyValSep, out key, out val))
                    throw new InvalidDataException(StringExtensions.Fmt("The following line does not contain the Key-Value separator (\"{0}\") and cannot be split: \"{1}\".", keyValSep, command));
                // Add throws on a repeated key, so duplicate keys in the text fail instead of
                // overwriting.
                dict.Add(key, val);
            }
        }
        /// <summary>Parses text in the format of Key Value Pairs.</summary>
        /// <param name="text">Text to parse.</param>
        /// <param name="keyValSep">String between each Key and its Value.</param>
        /// <param name="lineSep">String between each line.</param>
        public static void FillFromString<TKey, TVal>(this IDictionary<TKey, TVal> dict, string text, string keyValSep, string lineSep, TVal defaultForEmptyValue) {
            var lines = text.Split(lineSep);
            string key, val;
            TVal valConverted;
            foreach (string command in lines) {
                if (command.Length == 0) continue;
                if (!command.Divide(keyValSep, out key, out val))
                    throw new InvalidDataException(StringExtensions.Fmt("The following line does not contain the Key-Value separator (\"{0}\") and cannot be split: \"{1}\".", keyValSep, command));
                // An empty value never reaches the converter and maps to defaultForEmptyValue;
                // empty keys are still converted and added.
                valConverted = (val.Length == 0) ? defaultForEmptyValue : TypeHelper.ConvertFromString<TVal>(val);
                // The value is converted before the key, so a bad value is reported first; a
                // duplicate key still throws from Add.
                dict.Add(TypeHelper.ConvertFromString<TKey>(key), valConverted);
            }
        }
        /// <summary>Parses text in the format of Key Value Pairs.</summary>
        /// <param name="text">Text to parse.</param>
        /// <param name="keyValSep">String between each Key and its Value.</param>
        /// <param name="lineSep">String between each line.</param>
        public static void FillFromString<TKey, TVal>(this IDictionary<TKey, TVal> dict, string text, string keyValSep, string lineSep, Func<string, TKey> KeyConverter, Func<string, TVal> ValConverter) {
            var lines = text.Split(lineSep);
            string key, val;
            TVal valConverted;
            TKey keyConverted;
            foreach (string command in lines) {
                if (command.Length == 0) continue;
                if (!command.Divide(keyValSep, out key, out val))
                    throw new InvalidDataException(StringExtensions.Fmt("The following line does not contain the Key-Value separator (\"{0}\") and cannot be split: \"{1}\".", keyValSep, command));
                // Both converters see empty strings unchanged, so empty handling is up to them.
                valConverted = ValConverter(val);
                keyConverted = KeyConverter(key);
                // A key converter returning null drops the line silently, letting the caller
                // filter keys; for a value-type TKey this check never skips.
                if (keyConverted != null) dict.Add(keyConverted, valConverted);
            }
        }
    }
}
