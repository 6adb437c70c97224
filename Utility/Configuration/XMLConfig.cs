using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;

namespace Utility.Configuration
{
	/// <summary>
	/// Represents the application configuration saved as XML file.
	/// </summary>
	internal class XMLConfig : IConfig
	{
		#region Fields and Definitions

		private const string EXT_CONFIG = ".cfg";
		private const string DEF_ROOT = "settings";
		private const string SEC_NAME = "section";
		private const string ATT_NAME = "name";

		/// <summary>
		/// Used to ensure thread safety of operations performed by this class.
		/// </summary>
		private readonly object _threadSync = new object();

		private string _savePath = null;

		private IEnumerable<string> _loadPaths = null;

		/// <summary>
		/// The top-level name of the root element. May contain only alphanumeric characters and underscore. 
		/// </summary>
		private string _xmlRootName;
        #endregion Fields and Definitions

        #region Initialization and static defaults

        public XMLConfig()
		{
			XMLRootName = DEF_ROOT;
		}

        /// <summary>
        /// Creates an instance of the class; both LoadPaths and SavePath are set to filePath.
        /// </summary>
        public XMLConfig(string filePath) : this()
		{
            SingleLoadPath = SavePath = filePath;
		}

        public XMLConfig(IEnumerable<string> loadPaths, string savePath) : this()
		{
			LoadPaths = loadPaths;
			SavePath = savePath;
		}

		/// <summary>
		/// Default name of the file. Derived from the executable name.
		/// </summary>
		public static string DefaultFileName
		{
			get { return AppInfo.ExeBaseName + EXT_CONFIG; }
		}

		/// <summary>
		/// Path to the default configuration file located in the application data folder.
		/// </summary>
		public static string DefaultPath
		{
            get { return AppInfo.GetAppDataFile(DefaultFileName); }
		}

		/// <summary>
		/// Returns a list of searched paths by default.
		/// </summary>
		public static string[] GetDefaultLoadList()
		{
			return new string[] { DefaultPath, Path.Combine(AppInfo.Folder, DefaultFileName) };
		}

		#endregion Initialization and static defaults

        /// <summary>
        /// Gets or sets the path to the file where the configuration is being stored.
        /// </summary>
        public string SavePath
		{
			// With no explicit save path, the first load path wins, since loading searches that
			// path before any other.
			get { return _savePath ?? (LoadPaths != null && LoadPaths.NotEmpty() ? LoadPaths.FirstOrDefault() : DefaultPath); }
			set { _savePath = value; }
		}

        /// <summary>
        /// Gets or sets the only path where configuration is being loaded from. LoadPaths property gets replaced through setting this property.
        /// </summary>
        public string SingleLoadPath
        {
            get
            {
                // Returns null whenever more or fewer than one path is set, so it cannot be used
                // to read back a list.
                if (_loadPaths != null && _loadPaths.Count() == 1)
                    return _loadPaths.First();
                return null;
            }
            set { _loadPaths = new string[] { value }; }
        }

		/// <summary>
		/// Gets or sets the ordered collection of file paths in which settings should be searched for.
		/// </summary>
		public IEnumerable<string> LoadPaths
		{
			get { return _loadPaths ?? GetDefaultLoadList(); }
			set { _loadPaths = value; }
		}

        #region XML-specific members

        /// <summary>
		/// Gets or sets the top-level name of the root element. May contain only alphanumeric characters and underscore. Default value is "settings".
		/// </summary>
        public string XMLRootName
        {
            get { return _xmlRootName; }
            set { _xmlRootName = value; }
        } 

		#endregion XML-specific members

		#region Saving config

		public void Save<T>(string section, T obj)
		{
			Save<T>(section, obj, null);
		}

		public void Save<T>(string section, T obj, Type[] requiredTypes)
		{
			Save(typeof(T), section, obj, requiredTypes);
		}

		public void Save(Type objType, string section, object obj, Type[] requiredTypes)
		{
			// re (XmlException "The prefix xsi is already defined for another namespace.")
			// from website http://support.microsoft.com/kb/307670/en-us
			// The problem is due to XmlSerializer caching.
			// ... A code change to the constructor of XmlSerializer allows caching to work.
			// XmlSerializers is now strong typed for the XmlRootAttribute configured. 
			// The new XmlSerializer caches exactly the same as in the .NET Framework 1.0 build. 

			lock (_threadSync)
			{
				// The new file is written beside the old one and only moved over it once writing
				// succeeds, so a failure part-way leaves the previous file intact.
				string savePath = SavePath, tempPath = savePath + ".tmp";

				// create directory for saving (if non-existent)
				string savedir = Path.GetDirectoryName(savePath);
				// GetDirectoryName returns an empty string for a bare file name; that case means
				// the working folder and needs no creation.
				if (savedir.Length != 0 && !Directory.Exists(savedir)) Directory.CreateDirectory(savedir);

				if (requiredTypes == null) requiredTypes = new Type[0];

                XmlSerializer xmlSerializer = new XmlSerializer(objType, requiredTypes);

                XmlTextWriter xtWriter = new XmlTextWriter(tempPath, Encoding.UTF8);
				XmlTextReader xtReader = null;
				StreamReader streamReader = null;

				xtWriter.Formatting = Formatting.Indented;
				bool saveToFile = false;

				try
				{
					// Prepare to load existing file to rewrite (preserve) its content
					if (File.Exists(savePath) && new FileInfo(savePath).Length > 0)
					{
						streamReader = new StreamReader(savePath, Encoding.UTF8);
						xtReader = new XmlTextReader(streamReader);
						xtReader.XmlResolver = null;
						xtReader.WhitespaceHandling = WhitespaceHandling.Significant;
					}

                    // Write new section
					xtWriter.WriteStartElement(XMLRootName);
					int parentDpt = -1;
					if (xtReader != null)
					{
						// Rewrite existing sections in xml file of opened if any
						parentDpt = xtReader.Depth;
						xtReader.ReadStartElement();
						xtReader.MoveToContent();
						// The loop copies each sibling section verbatim until it meets the one
						// being replaced or leaves the root element; WriteNode advances the
						// reader, so no explicit Read is needed.
						while (parentDpt < xtReader.Depth && xtReader.NodeType != XmlNodeType.None)
						{
							// Check if section already exists and skip it if that's the case
							if (xtReader.NodeType == XmlNodeType.Element && xtReader.Name == SEC_NAME && xtReader.GetAttribute(ATT_NAME) == section)
							{
								// Skip moves past the old section, so the new content takes its
								// place in the same position; the copy of later sections resumes
								// after the new one is written.
								xtReader.Skip(); // go onto the next sibling
								break;
							}

							xtWriter.WriteNode(xtReader, true);
						}
					}
					// Write section with specified KeyValuePairs into the file
					xtWriter.Formatting = Formatting.Indented;
					xtWriter.WriteStartElement(SEC_NAME);
					xtWriter.WriteAttributeString(ATT_NAME, section);

					//Serialize root object
					xmlSerializer.Serialize(xtWriter, obj, new XmlSerializerNamespaces());

					xtWriter.WriteEndElement();

					// Write remaining sections after deletin
					if (xtReader != null) while (parentDpt < xtReader.Depth && xtReader.NodeType != XmlNodeType.None) xtWriter.WriteNode(xtReader, true);

					xtWriter.WriteEndElement();

					saveToFile = true;
				}

				finally // Close all files and streams
				{
					if (xtReader != null) xtReader.Close();
					if (streamReader != null) streamReader.Close();

					xtWriter.Close();

					// The old file is only replaced when every write completed; on an exception
					// the temporary file is left behind and the original stays.
					if (saveToFile)
					{
						File.Delete(savePath);
						File.Move(tempPath, savePath);
					}
				}
			}
		}

		#endregion Saving config

		#region Loading config

		public T Load<T>(string section) where T : new()
		{
			return Load<T>(section, null);
		}

		public T Load<T>(string section, Type[] requiredTypes) where T : new()
		{
			object raw = Load(typeof(T), section, requiredTypes);
			T loadedObj = raw == null ? default(T) : (T)raw;
			if (loadedObj == null)
			{
				// For reference types default(T) is null, so a missing section yields a new T;
				// value types keep their default.
				loadedObj = (default(T) is object) ? default(T) : new T();
			}
			return loadedObj;
		}

		public object Load(Type objType, string section, Type[] requiredTypes)
		{
			bool sectionLoaded;
			object loadedObject = null;

			// go through load path in preferential order and look for the section until found one
			if (LoadPaths != null)
			{
				// Paths are tried in order and the first file holding the section wins, even if
				// later files also contain it.
				foreach (string lp in LoadPaths)
				{
					loadedObject = LoadSinglePath(lp, objType, section, requiredTypes, out sectionLoaded);
					if (sectionLoaded) break;
				}
			}

			return loadedObject;
		}

		/// <summary>
		/// Tries to find the specified section in the specified path and loads it if possible.
		/// </summary>
		/// <param name="path">The path where to search in.</param>
		/// <param name="section">The section in the specified path to search the key for.</param>
		/// <param name="requiredTypes">
		/// An array of objects that are used by serializer besides the root object. Pass null when not applicable.
		/// </param>
		/// <param name="sectionFoundAndLoaded">
		/// An out parameter, a value that indicates whether the specifed section was found.
		/// </param>
		/// <returns>
		/// The only de-serialized object of the section; null if the section wasn't found.
		/// </returns>
		object LoadSinglePath(string path, Type objType, string section, Type[] requiredTypes, out bool sectionFoundAndLoaded)
		{
			object loadedObject = null;
			sectionFoundAndLoaded = false;

			// re (null cannot be converted to type...)
			// http://support.microsoft.com/kb/310629
			// re (XmlException "The prefix xsi is already defined for another namespace.")
			// http://support.microsoft.com/kb/307670/en-us
			// XmlSerializer caching issue	  
			// XmlSerializers is now strong typed for the XmlRootAttribute configured. 
			// The new XmlSerializer caches exactly the same as in the .NET Framework 1.0 
			//build. 

			lock (_threadSync)
			{// we don't want to serialize something while simultaneously preparing to save it or reading it from the same file

				if (File.Exists(path))
				{
					if (requiredTypes == null) requiredTypes = new Type[0];

					XmlSerializer xmlSerializer = new XmlSerializer(objType, requiredTypes);

					StreamReader streamReader = new StreamReader(path, Encoding.UTF8);
					XmlTextReader xtReader = new XmlTextReader(streamReader);
					xtReader.XmlResolver = null;
					try
					{
						// Jump directly to the first "section" element in the file
						xtReader.ReadToDescendant(SEC_NAME);

						// Go through all the sections to find the one with the specified name
						do
						{
							if (xtReader.GetAttribute(ATT_NAME) == section)
							{
								// Once correct section has been located
								// deserialize the object below it
								xtReader.ReadStartElement();
								xtReader.MoveToContent();
								loadedObject = xmlSerializer.Deserialize(xtReader);
								// A failure here is logged and swallowed, so a corrupt section
								// reads as not found and the next load path is tried.
								xtReader.ReadEndElement();

								sectionFoundAndLoaded = true;
								break;
							}
						} while (xtReader.ReadToNextSibling(SEC_NAME));
					}
					catch (Exception ex)
					{
						Debug.WriteLine(string.Format("XMLConfig.Load Exception: {0} ({1})", ex.Message, ex.InnerException == null ? string.Empty : ex.InnerException.Message));
					}
					finally
					{
						streamReader.Close();
						xtReader.Close();
					}
				}

				return loadedObject;
			}
		}

		#endregion Loading config
	}
}
