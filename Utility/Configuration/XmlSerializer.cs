using System;
using System.Reflection;
using System.Collections;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Collections.Generic;
using System.Linq;

namespace Utility.Configuration
{
    #region Attributes

    /// <summary>
    /// By default, null values are suppressed from being serialized.  If specified for a member then a null will also be serialized as a NIL node with the member name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field,
                    Inherited = true, AllowMultiple = false)]
    internal class XmlAlwaysSerializeAttribute : Attribute { }

    /// <summary>
    /// If specified for a member that is serialized to to a string value, the string's contents will be written into a CDATA section.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field,
                    Inherited = true, AllowMultiple = false)]
    internal class XmlUseCDataAttribute : Attribute { }

    /// <summary>
    /// If false is specified (or the attribute is omitted), any type files will not be included in serialization, otherwise if true then.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field,
                    Inherited = true, AllowMultiple = false)]
    internal sealed class XmlAllowIncludeAttribute : Attribute
    {
        private bool m_Allowed;

        public XmlAllowIncludeAttribute() : this(true) { }
        public XmlAllowIncludeAttribute(bool allowed) { Allowed = allowed; }

        public bool Allowed { get { return m_Allowed; } set { m_Allowed = value; } }
    }

    /// <summary>
    /// Specifies that the Type's (or property's/field's) full name should be provided as a separate xsi:Type attribute regardless of whether the object is a series of arrays.
    /// Aids in deserialization and legible XML.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field,
                    Inherited = true, AllowMultiple = false)]
    internal sealed class XmlExplicitTypeAttribute : Attribute { }

    /// <summary>
    /// Specifies that for properties that are arrays, the element Type name should be provided as an xsi:Type attribute regardless of whether the array has elements or not.
    /// Aids in deserialization when XML output.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field,
                    Inherited = true, AllowMultiple = false)]
    internal sealed class XmlExplicitListItemTypeAttribute : Attribute { }

    #endregion

    #region Exceptions

    /// <summary>
    /// An exception that occurs while serializing an object to an xml file
    /// </summary>
    [Serializable]
    internal class XmlSerializationException : Exception
    {
        /// <summary>
        /// Constructs a new XmlSerializationException instance.
        /// </summary>
        public XmlSerializationException() : base() { }

        /// <summary>
        /// Constructs a new XmlSerializationException instance.
        /// </summary>
        /// <param name="message">Message describing the Exception.</param>
        public XmlSerializationException(string message) : base(message) { }

        /// <summary>
        /// Constructs a new XmlSerializationException instance.
        /// </summary>
        /// <param name="message">Message describing the Exception.</param>
        /// <param name="inner">An Exception instance that caused the exception.</param>
        public XmlSerializationException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Constructs a new XmlSerializationException instance.
        /// </summary>
        /// <param name="info">SerializationInfo</param>
        /// <param name="context">StreamingContext</param>
        protected XmlSerializationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// An exception that is thrown while loading or saving persisted properties of a user interface control.
    /// </summary>
    [Serializable]
    internal class PropertyPersistorException : ApplicationException
    {
        /// <summary>
        /// Constructs a new PropertyPersistorException instance.
        /// </summary>
        public PropertyPersistorException() : base() { }

        /// <summary>
        /// Constructs a new PropertyPersistorException instance.
        /// </summary>
        /// <param name="message">Message describing the Exception.</param>
        public PropertyPersistorException(string message) : base(message) { }

        /// <summary>
        /// Constructs a new PropertyPersistorException instance.
        /// </summary>
        /// <param name="message">Message describing the Exception.</param>
        /// <param name="inner">An Exception instance that caused the exception.</param>
        public PropertyPersistorException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Constructs a new PropertyPersistorException instance.
        /// </summary>
        /// <param name="info">SerializationInfo</param>
        /// <param name="context">StreamingContext</param>
        protected PropertyPersistorException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    #endregion

    #region Property Persistence

    /// <summary>
    /// An item that can be persisted by the PropertyPersistor.  Controls that users have added to the interface that require their properties to be persisted are wrapped in this class.
    /// </summary>
    /// <seealso cref="PropertyPersistor"/>
    internal class PropertyPersistedItem
    {
        /// <summary>
        /// The object that contains the properties to be persisted.
        /// </summary>
        public object Reference { get; set; }

        /// <summary>
        /// The key with which to identify the persisted item in the persistence data file.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// The properties on the object to be persisted.
        /// </summary>
        public string[] Properties { get; set; }

        /// <summary>
        /// Constructs a PropertyPersistedItem instance.
        /// </summary>
        /// <param name="obj">The object to persist.</param>
        /// <param name="key">The key by which the persisted object's values are identified.</param>
        public PropertyPersistedItem(object obj, string key)
        {
            Reference = obj;
            Key = key;
            Properties = null;
        }

        /// <summary>
        /// Constructs a PropertyPersistedItem instance.
        /// </summary>
        /// <param name="obj">The object to persist.</param>
        /// <param name="key">The key by which the persisted object's values are identified.</param>
        /// <param name="props">Which properties of the object should be persisted on save or applied on load.  Can end in = and then name another property upon which to write to for load if there's a naming mismatch.</param>
        public PropertyPersistedItem(object obj, string key, params string[] props)
            : this(obj, key)
        {
            Properties = props;
        }
    }

    /// <summary>
    /// PropertyPersistor Methods
    /// </summary>
    internal static class PropertyPersistor
    {
        /// <summary>
        /// Applies loaded persisted property values to the objects specified.
        /// </summary>
        /// <param name="obj">The object containing the properties to load.</param>
        /// <param name="propNames">The persisted object to assign values to.</param>
        /// <param name="propVals">The property values to assign to the persisted object.</param>
        /// <param name="ignoreErrors">If true, errors converting property values will be ignored.  Useful for scenarios where type names have changed between versions.</param>
        public static void Load(object obj, IList<string> propNames, IDictionary<string, string> propVals, bool ignoreErrors)
        {
            // With no names given, the type's default properties are used, e.g. SelectedIndex for
            // list controls.
            if (propNames == null || propNames.Count == 0) propNames = GetDefaultObjProps(obj);

            //Obtain all properties of this object
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(obj);

            //For each property name specified, apply its stored value
            string save, load, write;
            bool forceSave;
            foreach (string p in propNames)
            {
                // Values are looked up by the write name and assigned through the load name; the
                // save name is not used when loading.
                SplitPropName(p, out save, out load, out write, out forceSave); //SAVE WILL BE DISCARDED (XML FILE IS BEING LOADED)

                string value;
                if (propVals.TryGetValue(write, out value))
                {
                    //Perform the load
                    PropertyDescriptor prop = props.Find(load, true);
                    if (prop != null)
                    {
                        try
                        {
                            // Values are stored as strings and turned back through the property
                            // type's TypeConverter, the same one Save used.
                            object propVal = TypeDescriptor.GetConverter(prop.PropertyType).ConvertFromString(value);
                            prop.SetValue(obj, propVal);
                        }
                        catch(Exception ex)
                        {
                            // With ignoreErrors, a value that fails to convert or set is skipped
                            // and the property keeps its current value.
                            if (!ignoreErrors) throw new ApplicationException(string.Format("Error loading persisted object property {0}: {1}", load, ex.Message), ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the values of the specified properties in a dictionary.
        /// </summary>
        /// <param name="obj">The object containing the properties to save.</param>
        /// <param name="propNames">A properties to save.</param>
        /// <param name="propVals">The dictionary to store the property values in.</param>
        public static void Save(object obj, IList<string> propNames, IDictionary<string, string> propVals)
        {
            if (propNames == null || propNames.Count == 0) propNames = GetDefaultObjProps(obj);

            //Obtain all properties of this object
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(obj);

            //For each property name specified, add its value to the list
            string save, load, write;
            bool forceSave;
            foreach (string p in propNames)
            {
                SplitPropName(p, out save, out load, out write, out forceSave);

                //Get the property
                PropertyDescriptor prop = props.Find(save, true);
                // A leading ! forces saving even when ShouldSerializeValue reports the default;
                // otherwise default values are not written.
                if (prop != null && (forceSave || prop.ShouldSerializeValue(obj)))
                {
                    object propVal = prop.GetValue(obj);

                    //Replace the stored value if it already exists, otherwise add it
                    string parsedValue = TypeDescriptor.GetConverter(prop.PropertyType).ConvertToString(propVal);
                    // Overwrites an existing key, so saving several times into one dictionary
                    // keeps the latest value.
                    if (propVals.ContainsKey(write))
                        propVals[write] = parsedValue;
                    else
                        propVals.Add(write, parsedValue);
                }
            }
        }

        /// <summary>
        /// Splits a property spec into the names used to read on save, to set on load, and as the
        /// dictionary key. Missing parts fall back in order: load to save, and write to load.
        /// </summary>
        private static void SplitPropName(string subject, out string save, out string load, out string write, out bool forceSave)
        {
            // DivStr gives back the text after the separator first, so in "a=b" the save part is
            // "b" and the write key is "a".
            DivStr(subject, '=', out save, out write);
            DivStr(save, '/', out save, out load);

            // The ! prefix is checked after the split, so it must sit on the part that becomes the
            // save name.
            forceSave = save.StartsWith("!");
            if (forceSave) save = save.Substring(1);

            if (load == null) load = save;
            if (write == null) write = load;
        }

        private static void DivStr(string subject, char find, out string afterSeparator, out string beforeSeparator)
        {
            int i = subject.IndexOf(find);
            // With no separator the whole string is returned as the first part and the second is
            // null, which SplitPropName then fills with a default.
            if (i == -1) { afterSeparator = subject; beforeSeparator = null; }
            else
            {
                afterSeparator = subject.Substring(i + 1);
                beforeSeparator = subject.Substring(0, i);
            }
        }

        /// <summary>
        /// Obtains a default key value for objects that don't have a column name associated with them (i.e. not a ColumnHeader).
        /// </summary>
        /// <param name="obj">The object being persisted.</param>
        /// <returns>For controls in general, the Name property value of the Control instance is returned.  Otherwise, the result of the obj.ToString() call is returned.</returns>
        public static string GetDefaultObjName(object obj)
        {
            // Non-control objects are keyed by ToString(), so two such objects with the same text
            // share one key.
            return obj is System.Windows.Forms.Control ? ((System.Windows.Forms.Control)obj).Name : obj.ToString();
        }

        /// <summary>
        /// Fetches the default property names to be stored.
        /// </summary>
        /// <param name="obj">The object being persisted.</param>
        /// <returns>SelectedIndex for list controls, Checked for menu items, SplitterDistance for split containers.  Otherwise, the name of the object's default property.</returns>
        public static string[] GetDefaultObjProps(object obj)
        {
            if (obj is System.Windows.Forms.ListControl) return new string[] { "SelectedIndex" };
            if (obj is System.Windows.Forms.ToolStripMenuItem) return new string[] { "Checked" };
            if (obj is System.Windows.Forms.SplitContainer) return new string[] { "SplitterDistance" };

            PropertyDescriptor node = TypeDescriptor.GetDefaultProperty(obj);
            // GetDefaultProperty returns null for types with no default property, so such objects
            // need their property names given explicitly.
            return new string[] { node.Name };
        }

        /// <summary>
        /// Gets all properties of an object.
        /// </summary>
        /// <param name="obj">The object who's properties to fetch.</param>
        /// <returns>An aray of the object's property names.</returns>
        public static string[] GetAllObjProps(object obj)
        {
            PropertyDescriptorCollection searchProps = TypeDescriptor.GetProperties(obj);
            string[] names = new string[searchProps.Count];

            int i = 0;
            foreach (PropertyDescriptor prop in searchProps)
                names[i++] = prop.Name;

            return names;
        }
    }

    /// <summary>
    /// A list of controls that can be checked for persistence.  Contains methods to add objects to the collection.
    /// </summary>
    /// <seealso cref="PropertyPersistedItem"/>
    internal class PropertyPersistedItemList : List<PropertyPersistedItem>
    {
        /// <summary>
        /// Adds the object specified to the list of persisted items, using defaults for key and properties.
        /// </summary>
        /// <param name="obj">The object to persist.</param>
        /// <returns>Reference to this PropertyPersistedItemList instance.</returns>
        public PropertyPersistedItemList Add(object obj)
        {
            return Add(obj, null, null);
        }

        /// <summary>
        /// Adds the object specified to the list of persisted items, using defaults for key and properties.
        /// </summary>
        /// <param name="obj">The object to persist.</param>
        /// <param name="key">The key by which the persisted object's values are identified.</param>
        /// <returns>Reference to this PropertyPersistedItemList instance.</returns>
        public PropertyPersistedItemList Add(object obj, string key)
        {
            return Add(obj, key, null);
        }

        /// <summary>
        /// Adds the object specified to the list of persisted items.
        /// </summary>
        /// <param name="obj">The object to persist.</param>
        /// <param name="key">The key by which the persisted object's values are identified.</param>
        /// <param name="properties">Which properties of the object should be persisted on save or applied on load.  Can end in = and then name another property upon which to write to for load if there's a naming mismatch.</param>
        /// <returns>Reference to this PropertyPersistedItemList instance.</returns>
        public PropertyPersistedItemList Add(object obj, string key, params string[] properties)
        {
            // A null key or a null property list falls back to the defaults; an empty property
            // list is kept here, and Save and Load then use the defaults too.
            if (key == null) key = PropertyPersistor.GetDefaultObjName(obj);
            if (properties == null) properties = PropertyPersistor.GetDefaultObjProps(obj);

            base.Add(new PropertyPersistedItem(obj, key, properties));
            return this;
        }

        /// <summary>
        /// Removes the PropertyPersistedItem that contains the specified object.  Used to end persistence.
        /// </summary>
        /// <remarks>The object must contain the exact same memory reference.</remarks>
        /// <param name="obj">The object instance to remove from the persistor.</param>
        public void RemoveObj(object obj)
        {
            // Matches by reference, not by equality, and removes only the first match.
            int index = FindIndex(p => p.Reference == obj);
            if (index != -1) RemoveAt(index);
        }

        /// <summary>
        /// Removes the PropertyPersistedItem defined by the key specified.  Used to end persistence.
        /// </summary>
        /// <param name="key">The persisted object defined by the key to remove from the persistor.</param>
        public void RemoveKey(string key)
        {
            // Key comparison is ordinal and case-sensitive; only the first item with that key is
            // removed.
            int index = FindIndex(p => p.Key == key);
            if (index != -1) RemoveAt(index);
        }
    }
    #endregion
}
