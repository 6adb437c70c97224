using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Utility.Configuration {
	internal partial class XConfig : IXConfig {
		#region Constants

		private const string EXT_CONFIG = ".cfg";
		private const string DEF_ROOT = "settings";

		#endregion

		#region Static

		/// <summary>
        /// Contains names and locations for possible types for a type that wasn't explicitly
        /// specificed.
        /// </summary>
        private struct PropInfo {
            public PropertyDescriptor Prop;
            /// <summary>
            /// If this class is wrapping an individual item in a collection, then there should be
            /// no property descriptor for the item. However, we still want to cache the type of
            /// item so we don't have to duplicate the work of figuring out what type it is.
            /// </summary>
            public Type ItemType {
                get {
                    // Item entries carry an explicit type and property entries don't, so an
                    // explicit type always wins over the property's declared type.
                    return _specifyItemType ?? PropType;
                }
                set { _specifyItemType = value; }
            }
            private Type _specifyItemType;
            /// <summary>
            /// Nesting of the collection or list. If a XmlArrayItem attribute has the same value
            /// as this nesting field, then the type may be specified in the Type field of the
            /// attribute.
            /// </summary>
            public int Nesting;

            public PropInfo(PropertyDescriptor pd) : this() {
                Prop = pd;
                Nesting = 0;
                _specifyItemType = null;
            }

            private Type PropType {
                get { return Prop == null ? null : Prop.PropertyType; }
            }

            /// <summary>
            /// Attempts to clone the containing property being serialized/deserialized, but with
            /// information pertaining to the next descriptor.
            /// </summary>
            /// <returns>A new PropInfo object.</returns>
            public PropInfo Next(PropertyDescriptor nextDescriptor) {
                return new PropInfo { Prop = nextDescriptor };
            }

            /// <summary>
            /// Attempts to clone the containing property being serialized/deserialized, but with
            /// type information specifically for items of the List.
            /// </summary>
            /// <returns>A new PropInfo object.</returns>
            public PropInfo Next(Type listItemType) {
                // Each step into a collection keeps the same property and raises Nesting by one.
                // An XmlArrayItemAttribute with NestingLevel 0 describes the outermost items, 1
                // the items of those items, and so on. A null item type becomes object, which
                // later forces DeserializeValue to need an xcfg:type attribute.
                return new PropInfo {
                    Prop = Prop,
                    Nesting = Nesting + 1,
                    _specifyItemType = listItemType ?? _typeObj
                };
            }

            /// <summary>
            /// Searches for the XmlArrayAttribute applied to this property, but filters out those
            /// with a non-matching Nesting value.
            /// </summary>
            /// <returns>The XmlArrayAttribute that we're looking for, otherwise null.</returns>
            public XmlArrayItemAttribute FindArrayAttr() {
                var nesting = Nesting;
                if (Prop == null) return null;

	            // Only the attribute whose NestingLevel equals this depth applies. With no
	            // property, as for top-level values from IXConfig.Serialize, no attribute is ever
	            // found.
	            return Prop.Attributes.OfType<XmlArrayItemAttribute>().Find(a => a.NestingLevel == nesting);
            }
        }

        private interface IGenericHelper {
            object ItemRef { get; set; }
        }

		/// <summary>
        /// Collection that allows for two-way conversion from/to IList
        /// </summary>
        /// <typeparam name="T"></typeparam>
        private class GenericCollection<T> : ListBase<T>, IGenericCollection, IGenericHelper {
            public ICollection<T> Collection { get; set; }

            public override IEnumerator<T> GetEnumerator() {
                foreach (var i in Collection) {
                    yield return i;
                }
            }

            public override void Add(T item) {
                Collection.Add(item);
            }

            public override void Clear() {
                Collection.Clear();
            }

            public override int IndexOf(T item) {
                throw new NotImplementedException();
            }

            public override int Count {
                get { return Collection.Count; }
            }

            public override void Insert(int index, T item) {
                throw new NotImplementedException();
            }

            public override bool IsReadOnly {
                get { return Collection.IsReadOnly; }
            }

            public override bool Remove(T item) {
                return Collection.Remove(item);
            }

            public override void RemoveAt(int index) {
                throw new NotImplementedException();
            }

            public override T this[int index] {
                get { throw new NotImplementedException(); }
                set { throw new NotImplementedException(); }
            }

            public override bool IsSynchronized {
                get { throw new NotImplementedException(); }
            }

            public override object SyncRoot {
                get { throw new NotImplementedException(); }
            }

            public override bool IsFixedSize {
                get { return false; }
            }

            public virtual object ItemRef {
                get { return Collection; }
                set { Collection = (ICollection<T>)value; }
            }
        }

		/// <summary>
        /// Collection that allows for two-way conversion from/to IDictionary
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TVal"></typeparam>
        private class GenericDictionary<TKey, TVal> : GenericCollection<KeyValuePair<TKey, TVal>>, IGenericDictionary, IGenericHelper, IList {
            public IDictionary<TKey, TVal> Dictionary { get; set; }

            public override object ItemRef {
                get { return Dictionary; }
                set {
                    Dictionary = (IDictionary<TKey, TVal>)value;
                    base.ItemRef = value;
                }
            }

            public void Add(object key, object value) {
                Dictionary.Add((TKey)key, (TVal)value);
            }

            /// <summary>
            /// The non-generic enumerator yields SerializableKeyValuePair values rather than
            /// KeyValuePair, so each entry serializes as an object with Key and Value members.
            /// </summary>
            IEnumerator IEnumerable.GetEnumerator() {
                foreach (KeyValuePair<TKey, TVal> t in Dictionary) {
                    yield return new SerializableKeyValuePair<TKey, TVal>() { Key = t.Key, Value = t.Value };
                }
            }

            /// <summary>
            /// This is the reverse of the enumerator above: it expects SerializableKeyValuePair
            /// items from DeserializeList. The returned index is always 0 and carries no meaning.
            /// </summary>
            int IList.Add(object o) {
                var skv = (SerializableKeyValuePair<TKey, TVal>)o;
                Add(new KeyValuePair<TKey, TVal>(skv.Key, skv.Value));
                return 0;
            }
        }

        /// <summary>
        /// Struct that can be deserialized. This is used because KeyValuePair can
        /// not be deserialized.
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TVal"></typeparam>
        private struct SerializableKeyValuePair<TKey, TVal> {
            public TKey Key;
            public TVal Value;
        }

		/// <summary>
        /// Wrapper for generic interfaces
        /// </summary>
        private static class GenericHelper {
            /// <summary>
            /// The cache is keyed by the closed generic interface. A helper instance is shared by
            /// every value of that interface type, and ItemRef is overwritten on each CreateFor
            /// call. Nothing here locks, so concurrent use would share one helper.
            /// </summary>
            static Dictionary<Type, IGenericHelper> _known = new Dictionary<Type, IGenericHelper>();

            // Some helper types that are used to determine what generic classes to
            // create.
            static Type _typGenDic = typeof(GenericDictionary<,>);
            static Type _typGenCol = typeof(GenericCollection<>);

            public static IGenericHelper CreateForDic(Type itemType, Type genericDefIfKnown = null) {
                IGenericHelper helper;
                var genDefinition = genericDefIfKnown ?? itemType.GetGenericInterface(_typeIDictG);
                if (!_known.TryGetValue(genDefinition, out helper)) {
                    // The generic arguments of the closed IDictionary<K,V> interface close
                    // GenericDictionary<K,V>. For example, IDictionary<string,int> gives
                    // GenericDictionary<string,int>.
                    helper = Activator.CreateInstance(_typGenDic.MakeGenericType(genDefinition.GetGenericArguments())) as IGenericHelper;
                    _known.Add(genDefinition, helper);
                }
                return helper;
            }

            public static IGenericHelper CreateForCol(Type itemType, Type genericDefIfKnown = null) {
                IGenericHelper helper;
                var genDefinition = genericDefIfKnown ?? itemType.GetGenericInterface(_typeIDictG);
                if (!_known.TryGetValue(genDefinition, out helper)) {
                    helper = Activator.CreateInstance(_typGenCol.MakeGenericType(genDefinition.GetGenericArguments())) as IGenericHelper;
                    _known.Add(genDefinition, helper);
                }
                return helper;
            }

            public static IGenericHelper CreateFor(object value, Type typeIfKnown = null) {
                IGenericHelper helper = null;
                if (value == null) throw new ArgumentNullException("value");

                typeIfKnown = typeIfKnown ?? value.GetType();
                Type genDefinition;
                if ((genDefinition = typeIfKnown.GetGenericInterface(_typeIDictG)) != null)
                    helper = CreateForDic(null, genDefinition);
                else if ((genDefinition = typeIfKnown.GetGenericInterface(_typeIColG)) != null)
                    helper = CreateForCol(null, genDefinition);
                else
                    return null;

                // The helper wraps the caller's own collection, so items added through it land in
                // the original object.
                helper.ItemRef = value;
                return helper;
            }
        }

		#endregion

		public XConfig() : this(null, null) { }

        public string SavePath {
            get {
                if (_savePath != null) return _savePath;

                var loadable = LoadPaths;
                // With no explicit save path, settings are saved to the last load path. With the
                // default list, that is the application-data file, not the one beside the
                // executable.
                if (loadable != null && loadable.NotEmpty()) return loadable.LastOrDefault();

                return DefaultPath;
            }
            set { _savePath = value; }
        }

        public string SingleLoadPath {
            get {
                // A value exists only when exactly one load path is set. Zero paths or several
                // give null.
                if (_loadPaths != null && _loadPaths.Count() == 1) return _loadPaths.First();
                return null;
            }
            set {
                if(value == null) throw new ArgumentNullException("SingleLoadPath", "SingleLoadPath cannot be set to null. Instead set LoadPaths to null or to a desired list of paths.");
                _loadPaths = new[] {value};
            }
        }

        public IEnumerable<string> LoadPaths {
            get { return _loadPaths ?? GetDefaultLoadList(); }
            set { _loadPaths = value; }
        }

        

        public static string DefaultFileName {
            get { return AppInfo.ExeBaseName + EXT_CONFIG; }
        }

        public static string DefaultPath {
            get {
                return AppInfo.GetAppDataFile(DefaultFileName);
            }
        }

        public static string[] GetDefaultLoadList() {
            return new[]{
                                Path.Combine(AppInfo.Folder, DefaultFileName),
                                DefaultPath
                            };
        }

		public string XMLRootName {
			get => _xmlRootName;
			set => _xmlRootName = value;
		}

		private string _xmlRootName;
		/// <summary>
        /// Allows a Type to be serialized in some way other than checking IXmlSerializable or
        /// building complex objects.
        /// </summary>
		public Dictionary<Type, IXConfigSerializer> CustomSerializers {
			get => _customSerializer;
			private set => _customSerializer = value;
		}

		private Dictionary<Type, IXConfigSerializer> _customSerializer = default;

		/// <summary>
        /// Include comments on each serialized element from the DisplayName and Description
        /// attributes. If WriteDefaultMembers is false, the comments will be useless.
        /// </summary>
		public bool WriteDescriptionComments {
			get => _commentDesc;
			set => _commentDesc = value;
		}

		private  bool _commentDesc;

		/// <summary>
        /// If enabled, the serializer uses the DisplayName attribute for element names.
        /// </summary>
		public bool UseDisplayNames {
			get => _useDName;
			set => _useDName = value;
		}

		private  bool _useDName;

		/// <summary>
		/// If enabled, then properties that match the values assigned in the properties' DefaultValueAttribute will be serialized.
		/// This will automatically save new default values if the user settings don't specify a value.
		/// </summary>
		public bool WriteDefaultMembers {
			get => _writeDef;
			set => _writeDef = value;
		}

		private bool _writeDef;

		/// <summary>
		/// If disabled, then all properties that are equal to their DefaultValueAttributes assignments will be reset to their defaults, except
		/// and unserialized properties. Useful to use with WriteDefaultMembers to preserve changes to the DefaultValues between versions even
		/// if the user previously used the old defaults.
		/// </summary>
		public bool ReadDefaultMembers {
			get => _readDef;
			set => _readDef = value;
		}

		private bool _readDef;

		public string Comment { get => _comment; set => _comment = value; }

		private string _comment;

		private readonly object _threadSync = new object();
        private string _savePath = null;
        private IEnumerable<string> _loadPaths = null;

        public XConfig(string fileName, string xmlRoot) {
            // A file name given here is used both for saving and as the only load path.
            if (fileName != null) SingleLoadPath = SavePath = fileName;
            _xmlRootName = xmlRoot ?? DEF_ROOT;
            _commentDesc = true;
            _useDName = true;
            _customSerializer = new Dictionary<Type, IXConfigSerializer>();
        }
        
        /// <summary>
        /// Inits the default values in the properties in each object if the prop is read-write
        /// and has a DefaultValueAttribute.
        /// </summary>
        public void InitDefaultValues(params object[] objList) {
            foreach (var obj in objList) InitDefaultValues(obj);
        }

        /// <summary>
        /// Inits the default values in the properties in the object if the prop is read-write and
        /// has a DefaultValueAttribute.
        /// </summary>
        public void InitDefaultValues(object obj) {
            var pdc = GetSerializableProps(obj);

            foreach (var pd in pdc) {
                TypeHelper.TrySetDefaultPropertyValue(obj, pd);
            }
        }

        public void Load(params object[] objList) {
            objList.ForEach(o => Load(o));
        }

        public void Load(IEnumerable<string> paths, params object[] objList) {
            objList.ForEach(o => Load(o, o.GetType().Name, paths));
        }

        public void Load(string path, params object[] objList) {
            objList.ForEach(o => Load(o, o.GetType().Name, path));
        }

        /// <summary>
        /// Repopulates the passed object with the saved values from the configuration file.
        /// </summary>
        /// <param name="obj">The object to load the settings into, must be serializable.</param>
        public void Load(object obj) {
            Load(obj, obj.GetType().Name, LoadPaths);
        }

        public void Load(object obj, string tagName) {
            Load(obj, tagName, LoadPaths);
        }

        /// <summary>
        /// Repopulates the passed object with the saved values from the configuration file.
        /// </summary>
        /// <param name="obj">The object to load the settings into, must be serializable.</param>
        /// <param name="path">The path for the serialized object.</param>
        public void Load(object obj, string tagName, string path) {
            Load(obj, tagName, new[] { path });
        }

        /// <summary>
        /// Repopulates the passed object with the saved values from the configuration file.
        /// </summary>
        /// <param name="obj">The object to load the settings into, must be serializable.</param>
        /// <param name="fileName">Name of the file in the search paths.</param>
        /// <param name="searchFolders">Folders to search for the settings file in.</param>
        public void Load(object obj, string tagName, string fileName, IEnumerable<string> searchFolders) {
            Load(obj, tagName, searchFolders.Select(p => Path.Combine(p, fileName)));
        }

        /// <summary>
        /// Repopulates the passed object with the saved values from the configuration file.
        /// </summary>
        /// <param name="obj">The object to load the settings into, must be serializable.</param>
        /// <param name="paths">Paths to look for the serialized object in.</param>
        public void Load(object obj, string tagName, IEnumerable<string> paths) {
            foreach (var path in paths) {
                if (!File.Exists(path)) continue;

                using (var sr = new StreamReader(path, Encoding.UTF8))
                using (var tr = new XmlTextReader(sr)) {
                    // The resolver is cleared so DTDs and external entities in the settings file
                    // are not fetched.
                    tr.XmlResolver = null;

                    // A file without the tag is skipped. Every file that has it is applied in
                    // order, so later paths override values from earlier ones.
                    if (!tr.ReadToDescendant(tagName)) continue;

                    var xml = new XmlDocument();
                    xml.XmlResolver = null;
                    xml.LoadXml(tr.ReadOuterXml());

                    DeserializeProps(xml.DocumentElement, obj);
                }
            }
        }

        public void Save(params object[] objList) {
            foreach(var obj in objList) Save(obj);
        }

        public void Save(string savePath, params object[] objList)
        {
            foreach (var obj in objList) Save(obj, obj.GetType().Name, savePath);
        }

        /// <summary>
        /// Saves all of the settings for the specified object.
        /// </summary>
        /// <param name="obj">The object to save, must be serializable.</param>
        public void Save(object obj) {
            Save(obj, obj.GetType().Name, SavePath);
        }

        public void Save(object obj, string tagName) {
            Save(obj, tagName, SavePath);
        }

        /// <summary>
        /// Saves all of the settings for the specified object.
        /// </summary>
        /// <param name="obj">The object to save, must be serializable.</param>
        /// <param name="path">The path to save the object settings to.</param>
        public void Save(object obj, string tagName, string path) {
            lock (_threadSync) {
                // Output goes to a side file first, so a failure part-way never leaves a
                // half-written settings file at the target path.
                var tmpFile = path + ".tmp";

                var dir = Path.GetDirectoryName(path);
                // A bare file name has an empty directory part, and nothing needs creating for it.
                if (dir.Length != 0 && !Directory.Exists(dir)) Directory.CreateDirectory(dir);

                var tw = new XmlTextWriter(tmpFile, Encoding.UTF8);

                XmlTextReader tr = null;
                StreamReader sr = null;
                tw.Formatting = Formatting.Indented;
                var ok = false;

                try {
                    // top-level tag where config resides
                    if (File.Exists(path) && new FileInfo(path).Length != 0) {
                        sr = new StreamReader(path, Encoding.UTF8);
                        tr = new XmlTextReader(sr);
                        tr.XmlResolver = null;
                        // Only significant whitespace is read, so copied sections are re-indented
                        // by the writer instead of gaining extra blank lines.
                        tr.WhitespaceHandling = WhitespaceHandling.Significant; // PRESERVE!
                    }

                    tw.WriteStartDocument(true);
                    tw.WriteStartElement(XMLRootName);
                    tw.WriteAttributeString("xmlns", "xcfg", null, "http://xconfig.example/2012/XConfig");


                    // The depth of the old root element. Copying continues only while the reader
                    // is deeper than this, which means still inside the root.
                    var endDepth = -1;
                    // write out the configurations that are not modified
                    if (tr != null) {
                        // skip the top level element, we already have that
                        endDepth = tr.Depth;
                        tr.ReadStartElement();
                        tr.MoveToContent();

                        // Sibling sections before this object's tag are copied unchanged. At the
                        // first element with the same tag, the old copy is skipped and copying
                        // pauses, so the new content takes its place in the same position.
                        while (endDepth < tr.Depth && tr.NodeType != XmlNodeType.None) {
                            // skip the elements we want to write ourselves
                            if (tr.NodeType != XmlNodeType.Element || tr.Name != tagName) tw.WriteNode(tr, true);
                            // use the file settings provided by the user
                            else {
                                tr.Skip();
                                break;
                            }
                        }
                    }

                    // write each config class' serializable props
                    tw.Formatting = Formatting.Indented;
                    tw.WriteStartElement(tagName);
                    // Continuation lines of a multi-line comment are indented two levels to line
                    // up inside the section element.
                    if (this.Comment.NotEmpty()) tw.WriteComment(Comment.Replace("\n", "\n" + new string(tw.IndentChar, tw.Indentation * 2)));
                    
                    SerializeProps(tw, obj);
                    tw.WriteEndElement();

                    // write out all other configurations
                    if (tr != null) while (endDepth < tr.Depth && tr.NodeType != XmlNodeType.None) tw.WriteNode(tr, true);

                    tw.WriteEndElement();
                    tw.WriteEndDocument();

                    ok = true;
                } finally {
                    if (tr != null) tr.Close();
                    if (sr != null) sr.Close();
                    tw.Close();

                    // The target is replaced only after a complete write. If writing fails, the
                    // original file stays and the .tmp file remains beside it. Between the Delete
                    // and the Move, no file exists at the path.
                    if (ok) {
                        File.Delete(path);
                        File.Move(tmpFile, path);
                    }
                }
            }
        }

        private void SerializeProps(XmlTextWriter tw, object obj) {
            var objType = obj.GetType();

            // Properties are written in the order given by GetSerializableProps: public fields,
            // then component properties, then opted-in non-public members.
            foreach (var pd in GetSerializableProps(obj)) SerializeProp(tw, obj, new PropInfo(pd));
        }

        void IXConfig.Serialize(XmlTextWriter tw, object obj) {
            SerializeValue(tw, obj, false, new PropInfo(), false);
        }

        T IXConfig.Deserialize<T>(XmlElement xml, T currentValue) {
            return (T)DeserializeValue(xml, currentValue, new PropInfo { ItemType = typeof(T) });
        }

        private IEnumerable<PropertyDescriptor> GetSerializableProps(object obj) {
            var lpd = new System.Collections.Generic.List<PropertyDescriptor>();
            var type = obj.GetType();

            // Public fields come first, wrapped so that they can be handled as property
            // descriptors.
            lpd.AddRange(
                type.GetFields(BindingFlags.Public | BindingFlags.Instance)
                    .Select(f => new FieldPropertyDescriptor(f))
                );
            lpd.AddRange(
                TypeDescriptor.GetProperties(obj).Cast<PropertyDescriptor>()
                );
            var fpdc = type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                    .Select(f => new FieldPropertyDescriptor(f));
            var ppdc = type.GetProperties(BindingFlags.NonPublic | BindingFlags.Instance)
                    .Select(p => new PropertyInfoDescriptor(p));

            // Non-public fields and properties are included only when they carry XmlAllowInclude
            // with Allowed set.
            lpd.AddRange(GetPropsWithAttr<XmlAllowIncludeAttribute>(fpdc, attr => attr.Allowed));
            lpd.AddRange(GetPropsWithAttr<XmlAllowIncludeAttribute>(ppdc, attr => attr.Allowed));

            return lpd;
        }

        public IEnumerable<PropertyDescriptor> GetPropsWithAttr<TAttr>(IEnumerable<PropertyDescriptor> pdc, Predicate<TAttr> match) where TAttr : Attribute {
            return pdc.Where(pd => pd.Attributes.FindOfType(match) != null);
        }

        /// <summary>
        /// Serializes an individual property and its value into XML.
        /// </summary>
        private void SerializeProp(XmlTextWriter tw, object obj, PropInfo pi) {
            var pd = pi.Prop;

            // An XmlAllowInclude attribute decides inclusion when present. Otherwise the usual
            // read-only, hidden and XmlIgnore rules decide.
            var xai = pd.Attributes.FindOfType<XmlAllowIncludeAttribute>();

            if (xai != null) {
                if (!xai.Allowed) return;
            } else {
                if (pd.IsReadOnly || pd.SerializationVisibility == DesignerSerializationVisibility.Hidden) return;
                if (pd.Attributes.HasItemOfType<XmlIgnoreAttribute>()) return;
            }

            var writeDefaultHash = false;
            object defaultValue = null;

            var currentValue = pd.GetValue(obj);
            var defaultNotNull = TypeHelper.TryGetDefaultPropertyValue(obj, pd, out defaultValue);
            // A property counts as default only when it has a non-null default that equals its
            // current value.
            var isDefault = defaultNotNull && object.Equals(defaultValue, currentValue);

            if (isDefault) {
                // A default value is written only when defaults are being written or the member
                // always serializes. It is then marked so that a later load can tell whether the
                // user changed it.
                writeDefaultHash = WriteDefaultMembers || pd.Attributes.HasItemOfType<XmlAlwaysSerializeAttribute>();
                if (!writeDefaultHash) return;
            }

            // A member that declines serialization is still written when it is read-only or at its
            // default.
            if (!pd.ShouldSerializeValue(obj) && !pd.IsReadOnly && !isDefault) return;

            if (WriteDescriptionComments) {
                if (pd.Description.NotEmpty()) tw.WriteComment(pd.DisplayName + ": " + pd.Description);
            }

            var elemName = GetPropertyTagName(pd);

            tw.WriteStartElement(elemName);
            if (writeDefaultHash) {
                string nextHash;

                if (currentValue == null) {
                    nextHash = "null";
                } else {
                    nextHash = currentValue.GetHashCode().ToString();
                }

                // The marker holds the hash of the default as written, for example "true:42", or
                // "true:null" for a null value. On load, an unchanged hash means the user never
                // changed the default.
                tw.WriteAttributeString("xcfg:default", "true:" + nextHash);
            }

            var useCData = pd.Attributes.HasItemOfType<XmlUseCDataAttribute>();
            var writeTypeAttr = pd.Attributes.FindOfType<XmlExplicitTypeAttribute>() != null;

            SerializeValue(tw, currentValue, useCData, pi, writeTypeAttr);

            tw.WriteEndElement();
        }

        private string GetPropertyTagName(PropertyDescriptor pd) {
            string elemName;
            var xea = pd.Attributes.FindOfType<XmlElementAttribute>();
            if (xea != null && xea.ElementName.NotEmpty()) elemName = xea.ElementName;
            else if (UseDisplayNames && pd.DisplayName.NotEmpty()) {
                // A display name is used only when spaces-to-underscores makes it a valid XML
                // name. Otherwise the property name is used.
                elemName = GetSafeElementName(pd.DisplayName, true) ?? pd.Name;
            }
            else elemName = pd.Name;

            return elemName;
        }

        private string GetSafeElementName(string displayName, bool onlyReplaceSpaces = true) {
            if (onlyReplaceSpaces) {
                displayName = displayName.Replace(' ', '_');

                try {
                    return XmlConvert.VerifyName(displayName);
                } catch (XmlException) {
                    return null;
                }
            } else return XmlConvert.EncodeLocalName(displayName);
        }

        /// <summary>
        /// Serializes and inserts the value into the passed XmlTextWriter.
        /// </summary>
        /// <remarks>
        /// Helper function used for all serializations.
        /// </remarks>
        /// <param name="tw">The XML stream to write the serialized item into .</param>
        /// <param name="value">The object to serialize.</param>
        /// <param name="useCData">Whether to place string values in a CData node.</param>
        /// <param name="pi">The PropInfo holding information about the value.</param>
        /// <param name="writeTypeAttr">Write out the type attribute specifying the type that will be deserialized.</param>
        private void SerializeValue(XmlTextWriter tw, object value, bool useCData, PropInfo pi, bool writeTypeAttr) {
            // A null value is recorded as an attribute on the already-open element, with no
            // content, and DeserializeValue checks it first.
            if (value == null) {
                tw.WriteAttributeString("xcfg:null", "true");
                return;
            }

            var vType = value.GetType();

            IXConfigSerializer cs;

            // A custom serializer is looked up by the exact runtime type, so it does not apply to
            // derived types.
            if (CustomSerializers.TryGetValue(vType, out cs)) cs.Serialize(this, tw, value, pi.Prop);
            else {
                // For cases where the values were explicitly typed, this attribute notes that so as to ensure
                // that when deserialized the whole type can be recreated, otherwise, the programmer sepcifies
                // the data type in the property signature and this is unneccessary
                if (writeTypeAttr)
                    tw.WriteAttributeString("xcfg:type", vType.FullName);
                
                if (value is IXmlSerializable) {
                    (value as IXmlSerializable).WriteXml(tw);
                    return;
                }
                if (value.IsStringConvertible()) {
                    if (useCData) tw.WriteCData(value.ConvertToString());
                    else tw.WriteString(value.ConvertToString());

                    return;
                }

                var genDefinition = vType.GetGenericInterface(_typeIDictG);
                // Store dictionaries in a userdefined, serializable container temporailiy. When
                // deserialized, we will load the items back into the original dictionary. This container
                // which can be understood by the XMLSerializer.
                if (genDefinition != null) {
                    // Dictionaries are wrapped so that they enumerate as key/value structs and are
                    // then written as an item list below.
                    value = GenericHelper.CreateFor(value, null);
                }

                // Strings were handled above, so only true collections reach this point.
                if (value is IEnumerable) {
                    SerializeArray(tw, value as IEnumerable, useCData, pi.Next(_typeObj));
                    return;
                }

                // Must be a class object.
                SerializeProps(tw, value);
            }
        }

        /// <summary>
        /// Serializes a collection into an indexed list, where each element  is #ed. Any object can be serialized into the
        /// list, but the collection itself must be an IList.
        /// </summary>
        /// <param name="tw">The XML stream to write the serialized item into .</param>
        /// <param name="array">The collection to serialize.</param>
        /// <param name="useCdata">Whether to place string values in a CData node.</param>
        /// <param name="pi"></param>
        private void SerializeArray(XmlTextWriter tw, IEnumerable array, bool useCdata, PropInfo pi) {
            var elemName = "item";
            var prop = pi.Prop;

            var writeTypeAttr = prop != null && prop.Attributes.FindOfType<XmlExplicitListItemTypeAttribute>() != null;
            var xaa = pi.FindArrayAttr();

            if (xaa != null && xaa.ElementName.NotEmpty()) elemName = xaa.ElementName;

            foreach (var o in array) {
                tw.WriteStartElement(elemName);
                SerializeValue(tw, o, useCdata, pi, writeTypeAttr);
                tw.WriteEndElement();
            }
        }

        /// <summary>
        /// Loads a named section from a single file, handles lock
        /// </summary>
        private object LoadSinglePath(string path, Type objType, string section, Type[] requiredTypes, out bool sectionFoundAndLoaded) {

            lock(_threadSync) {
                object obj = null;
                sectionFoundAndLoaded = false;

                if (File.Exists(path)) {
                    if (requiredTypes == null) requiredTypes = new Type[0];
                    var xs = new XmlSerializer(objType, requiredTypes);

                    using (var sr = new StreamReader(path, Encoding.UTF8))
                    using (var tr = new XmlTextReader(sr)) {
                        tr.XmlResolver = null;
                        try {
                            tr.ReadToDescendant("section");

                            do {
                                // Sections are matched by their name attribute. Only the first
                                // section with a matching name is deserialized.
                                if (tr.GetAttribute("name") == section) {
                                    tr.ReadStartElement();
                                    tr.MoveToContent();
                                    obj = xs.Deserialize(tr);
                                    tr.ReadEndElement();

                                    sectionFoundAndLoaded = true;
                                    break;
                                }
                            } while (tr.ReadToNextSibling("section"));
                        } catch (Exception e) {
                            // Read errors are only traced. The caller sees a null object and a
                            // false flag.
                            Debug.WriteLine("XMLConfig.Load Exception: {0} ({1})", e.Message, e.InnerException == null ? string.Empty : e.InnerException.Message);
                        }
                    }
                }

                return obj;
            }
        }

        /// <summary>
        /// Deserializes the Xml into the object
        /// </summary>
        /// <param name="obj"></param>
        private void DeserializeProps(XmlElement xml, object obj) {
            var pdc = GetSerializableProps(obj);

            foreach (var pd in pdc) {
                try {
                    DeserializeProp(xml, obj, new PropInfo(pd));
                } catch (Exception e) { throw new XmlSerializationException("Error serializing the {0} property. {1}".Fmt(pd.Name, e.Message), e); }
            }
        }

        /// <summary>
        /// Replaces the value of a property with the value provided by the XML
        /// </summary>
        /// <param name="xml">Tag that contains the properties</param>
        /// <param name="obj">Object to which the tags apply</param>
        private void DeserializeProp(XmlElement xml, object obj, PropInfo pi) {
            var pd = pi.Prop;

            #region Verify tags can be deserialized

            var xai = pd.Attributes.FindOfType<XmlAllowIncludeAttribute>();
            if (xai != null) {
                if (!xai.Allowed) return;
            } else {
                if (pd.IsReadOnly && pd.PropertyType.IsPrimitive || pd.SerializationVisibility == DesignerSerializationVisibility.Hidden) return;
                if (pd.Attributes.HasItemOfType<XmlIgnoreAttribute>()) return;
            }

            #endregion

            #region Determine the item name and type

            string name = null;

            var xea = pd.Attributes.FindOfType<XmlElementAttribute>();

            if (xea != null) {
                // change the name to use if one is available
                if (xea.ElementName.NotEmpty()) name = xea.ElementName;
                // or if the type is available, use a specific type
                if (xea.Type != null) pi.ItemType = xea.Type;
            }

            // If the property is serialized as an array/collection/list, it will return an array attr that specifies the name,
            // where as specifying a element attr does not specify the name this way
            var xaa = pd.Attributes.FindOfType<XmlArrayAttribute>();
            if (xaa != null && xaa.ElementName.NotEmpty()) name = name ?? xaa.ElementName;

            name = name ?? GetPropertyTagName(pd);

            #endregion

            //create the new object and populate it with props
            var el = xml.GetChildElements().FirstOrDefault(e => e.Name == name);
            if (el == null) return;

            string hash = null;
            int oldHash = 0;

            if(!ReadDefaultMembers) {
                // When default members are not re-read, an element carrying the default marker is
                // treated specially so that changed defaults can take effect.
                var defn = el.GetAttribute("xcfg:default").ToLower();

                if (defn.StartsWith("true")) {
                    hash = defn.Mid(6).Trim();
                    // An empty or unparseable hash leaves the property at its current value.
                    if (hash.IsEmpty()) return;
                    if (hash != "null" && !int.TryParse(hash, out oldHash)) return;
                }
            }

            // The existing value is passed so that collections and objects can be filled in place.
            var val = DeserializeValue(el, pd.GetValue(obj), pi);

            if (hash != null) {
                // If the read value hashes the same as the default recorded at save time, the user
                // never changed it, so the in-memory default, possibly newer, is kept.
                if (val == null && hash == "null") return;
                else if (val != null && hash != "null" && oldHash == val.GetHashCode()) return;
            }

            // A read-only property can still have its existing object filled in place by
            // DeserializeValue, so only the assignment is skipped.
            if (!pd.IsReadOnly) pd.SetValue(obj, val);
        }

        /// <summary>
        /// Deserializes an Xml item into an object
        /// </summary>
        /// <param name="x">XmlElement to deserialize</param>
        /// <param name="existingValue">current value of the Xml's associated property. This value is filled into the deserialized value and named existing</param>
        /// <param name="pi">Holds the type information about what is being deserialized</param>
        /// <returns>The deserialized object</returns>
        private object DeserializeValue(XmlElement x, object existingValue, PropInfo pi) {
            // This matches the marker written by SerializeValue for null values.
            if (x.GetAttribute("xcfg:null").ToLower() == "true") return null;

            // Make sure we get the highest level type to deserialize into. This means that using XmlExplicitType or XmlExplicitListItemType
            // will not work for inline serialization since we will always have to cast down anyway.
            var t = pi.ItemType;
            var attrType = x.GetAttribute("xcfg:type"); // only when attr is explicit
            object val;

            IXConfigSerializer cs;

            if (CustomSerializers.TryGetValue(t, out cs)) {
                return cs.Deserialize(this, x, existingValue, pi.Prop);
            }
                        
            // must perform null or abstract types or interface check because we may have forced the t value during a recursive call
            if (t == null || t == _typeObj || t.IsAbstract || t.IsInterface) {
                // With no usable declared type, the type must come from the xcfg:type attribute
                // written for explicitly typed members.
                if (attrType.IsEmpty()) throw new XmlSerializationException( // Empty may have been passed during a recursive call (below)
                    "The item type is an object, an abstract type, an interface, or an unknown type. Additional type information must be provided. Consider applying the XmlArray, XmlArrayItem, XmlElement, XmlSpecifyType or XmlExplicitListItemType attributes."
                    );

                t = TypeHelper.GetType(attrType, true, true, false);
            }

            // IXmlSerializable takes priority over string conversion and collection handling,
            // mirroring the order used on write.
            if (_typeIXmlSer.IsAssignableFrom(t)) {
                val = NewInstance(t);
                XmlDeserialize(val, x);
                return val;
            }
            
            if (t.IsStringConvertible()) {
                val = TypeHelper.ConvertFromString(x.InnerText, t);
                return val;
            }

            var isList = _typeIList.IsAssignableFrom(t);
            var gDef = t.GetGenericInterface(_typeIColG);

            if (isList || gDef != null) {
                var elemName = "item";

                Type pit;
                // Arrays give their element type directly. Generic collections fall back to their
                // ICollection<T> argument below.
                if (t.HasElementType) pit = t.GetElementType();
                else pit = null;

                // If nested more than most outer collection, see if they have specified that this one can be typed explcitly.
                var xaie = pi.FindArrayAttr();
                if (xaie != null) {
                    if (xaie.Type != null) pit = xaie.Type;
                    if (xaie.ElementName.NotEmpty()) elemName = xaie.ElementName;
                }

                // If they didn't explicitly specify the type (above), see if it was generic and use that
                if (pit == null && gDef != null) pit = gDef.GetGenericArguments().Single();

                // An array is built from a temporary ArrayList because its length is not known
                // until every item has been read.
                if (t.IsArray) {
                    var arrayHolder = new System.Collections.ArrayList();
                    DeserializeList(x, arrayHolder, pi.Next(pit));
                    val = arrayHolder.ToArray(pit);
                } else if (isList) {
                    // An existing list is reused and refilled, so the property keeps its instance.
                    val = existingValue ?? NewInstance(t);
                    DeserializeList(x, val as IList, pi.Next(pit));
                }
                else {
                    //Create generic collection by helper
                    val = existingValue ?? NewInstance(t);
                    var helper = GenericHelper.CreateFor(val, t);
                    // Dictionary items are read as SerializableKeyValuePair<K,V>, matching what
                    // the dictionary helper enumerated when saving.
                    if (helper is IGenericDictionary) pit = _typeSKVG.MakeGenericType(t.GetGenericInterface(_typeIDictG).GetGenericArguments());
                    DeserializeList(x, helper as IList, pi.Next(pit));
                }

                return val;
            }

            // This must be a object. Create an instance and deserialize props into it

            val = existingValue ?? NewInstance(t);
            DeserializeProps(x, val);

            return val;
        }

        /// <summary>
        /// Creates new instances of items for deserialization. Accounts for structs, and fields
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        private object NewInstance(Type t) {
            try {
                // TypeDescriptor creation also covers value types, which have no declared
                // constructor.
                return TypeDescriptor.CreateInstance(null, t, null, null);
            } catch (Exception e) {
                throw new XmlSerializationException("An object of type {0} cannot be created using a default constructor. This means its properties can only be deserialized if it already exists. You can use the XmlExplicitType, XmlExplicitListItemType, or XmlElement Attributes to specify the type of this item or items in a list.".Fmt(t.FullName), e);
            }
        }

        /// <summary>
        /// Creates a well-formated Exception specifically for this condition.
        /// </summary>
        /// <returns></returns>
        private Exception ItemTypeUnknownException() {
            return new XmlSerializationException("The type of elements in the List or Collection cannot be determined. Consider using a XmlArrayItem or XmlExplicitListItemType Attribute to specify the element type.");
        }

        /// <summary>
        /// Deserializes collections of objects into the list
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="list"></param>
        /// <param name="pi"></param>
        private void DeserializeList(XmlElement xml, IList list, PropInfo pi) {
            var elems = xml.GetChildElements();

            try {
                // If we can clear the list, it probably means we didn't override its values with defaults.
                if (list.Count != 0) list.Clear();
            } catch { }

            // Items are created fresh, because no existing item is matched to an element.
            foreach (var el in elems) list.Add(DeserializeValue(el, null, pi));
        }

        /// <summary>
        /// Passes the values of an XmlElement to an IXmlSerializable
        /// </summary>
        private void XmlDeserialize(object val, XmlElement x) {
            StringReader sr = null;
            XmlReader xr = null;

            try {
                // The reader is given the whole element, including its own start tag, as ReadXml
                // expects.
                sr = new StringReader(x.OuterXml);
                xr = XmlReader.Create(sr);
                (val as IXmlSerializable).ReadXml(xr);
            } finally {
                if (sr != null) sr.Close();
                if (xr != null) xr.Close();
            }
        }

		static readonly Type _typeIList = typeof(IList);
        static readonly Type _typeIColG = typeof(ICollection<>);
        static readonly Type _typeIDictG = typeof(IDictionary<,>);
        static readonly Type _typeSKVG = typeof(SerializableKeyValuePair<,>);
        static readonly Type _typeIXmlSer = typeof(IXmlSerializable);
        static readonly Type _typeObj = typeof(object);
	}
}
