/*
 * A string-keyed dictionary that by default compares keys ignoring case under the current culture.
 * Its indexer returns a configurable default for a missing key, or throws if
 * ThrowMissingKeyException is set. Writes through the indexer insert or replace. Add(string,
 * value) goes through the indexer and so replaces an existing key, while Add(KeyValuePair) calls
 * the base Add. AddRange merges pairs, and a MergeAction chooses replace, add-only or update-only;
 * the non-generic NamedArray fixes the value type to string.
 */
using System;
using System.Collections.Generic;

namespace Utility
{
    public class NamedArray<ValueType> : Dictionary<string, ValueType>
    {
        /// <summary>
        /// The indexer getter returns this for a missing key when throwing is off; it is
        /// default(ValueType) unless set.
        /// </summary>
        ValueType _defaultRetval = default(ValueType);
        bool _throwIfKeyMissing = false;

        // ========================== CONSTRUCTORS
        public NamedArray() : this(StringComparer.CurrentCultureIgnoreCase)
        {
        }

        /// <summary>
        /// The capacity and dictionary constructors also use the case-insensitive current-culture
        /// comparer; only the overloads that take a comparer change it.
        /// </summary>
        public NamedArray(int capacity)
            : base(capacity, StringComparer.CurrentCultureIgnoreCase)
        {
        }

        public NamedArray(IDictionary<string, ValueType> values)
            : base(values, StringComparer.CurrentCultureIgnoreCase)
        {
        }

        public NamedArray(IEqualityComparer<string> comparer)
            : base(comparer)
        {
        }

        public NamedArray(int capacity, IEqualityComparer<string> comparer)
            : base(capacity, comparer)
        {
        }

        // ========================== PROPERTIES AND INDEXERS
        public ValueType DefaultReturnValue
        {
            get { return _defaultRetval; }
            set { _defaultRetval = value; }
        }

        public bool ThrowMissingKeyException
        {
            get { return _throwIfKeyMissing; }
            set { _throwIfKeyMissing = value; }
        }

        // ========================== METHODS
        public void Add(string key, ValueType value)
        {
            // Goes through the indexer, so a duplicate key overwrites the value instead of
            // throwing as Dictionary.Add would.
            this[key] = value;
        }

        public void Add(KeyValuePair<string, ValueType> kv)
        {
            // Unlike Add(string, value), this base Add throws ArgumentException on an existing
            // key.
            base.Add(kv.Key, kv.Value);
        }

        /// <summary>
        /// Declared with new, so it applies only when the object is accessed as a NamedArray.
        /// Through a Dictionary or IDictionary reference the base indexer runs and throws
        /// KeyNotFoundException for a missing key.
        /// </summary>
        public new ValueType this[string key]
        {
            get
            {
                if (ContainsKey(key))
                    return base[key];
                else
                {
                    if (ThrowMissingKeyException)
                        throw new KeyNotFoundException(
                            "The requested key \"{0}\" was not found in the collection.".Fmt(key)
                        );
                    else
                        return DefaultReturnValue;
                }
            }
            set
            {
                if (ContainsKey(key))
                    base[key] = value;
                else
                    base.Add(key, value);
            }
        }

        public bool Exists(string key)
        {
            return ContainsKey(key);
        }

        public void RemoveIfExists(string key)
        {
            if (ContainsKey(key))
                Remove(key);
        }

        public void AddRange(IEnumerable<KeyValuePair<string, ValueType>> values)
        {
            foreach (KeyValuePair<string, ValueType> kv in values)
                this[kv.Key] = kv.Value;
        }

        /// <summary>
        /// A MergeAction value matching none of the three branches leaves the collection unchanged.
        /// </summary>
        public void AddRange(IEnumerable<KeyValuePair<string, ValueType>> values, MergeAction action)
        {
            if (action == MergeAction.AddAndReplace)
            {
                foreach (KeyValuePair<string, ValueType> kv in values)
                    this[kv.Key] = kv.Value;
            }
            else if (action == MergeAction.OnlyAddNew)
            {
                foreach (KeyValuePair<string, ValueType> kv in values)
                    if (!Exists(kv.Key))
                        this[kv.Key] = kv.Value;
            }
            else if (action == MergeAction.UpdateExisting)
            {
                foreach (KeyValuePair<string, ValueType> kv in values)
                    if (Exists(kv.Key))
                        this[kv.Key] = kv.Value;
            }
        }
    }

    public class NamedArray : NamedArray<string>
    {
        public NamedArray() : base() { }
        public NamedArray(int capacity) : base(capacity) { }
        public NamedArray(IDictionary<string, string> values) : base(values) { }
    }
}
