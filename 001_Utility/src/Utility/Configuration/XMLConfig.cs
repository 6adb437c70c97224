/*
 * Stores and retrieves objects as named section elements inside one XML settings file, with
 * XmlSerializer writing and reading each section's content. Save rebuilds the whole save file
 * through a temporary file: it copies every other section, replaces or appends the named one, and
 * writes the root with XMLRootName whatever the old root was called. Load searches an ordered list
 * of load paths and takes the section from the first file that has it. Saves and loads on one
 * instance share a lock, so they do not interleave. By default, loads try the app-data file and
 * then the same name under AppInfo.Folder, and saves go to the first load path.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Diagnostics;
using Utility;
using Utility.IO;

namespace Utility.Configuration
{
	/// <summary>
	/// Provides methods for serializing objects to an external
	/// XML document and deserializing the objects later.
	/// Sections of the document can be reserved for different
	/// data objects.
	/// </summary>
	internal class XMLConfig : IConfig
	{
		const string DEF_ROOT = "settings";
		const string EXT_CONFIG = ".cfg";
		
		public static string DefaultFileName
		{
			// Both default locations use this one file name, AppInfo.ExeBaseName followed by
			// ".cfg".
			get { return AppInfo.ExeBaseName + XMLConfig.EXT_CONFIG; }
		}
		
		public static string DefaultPath
		{
			get { return AppInfo.GetAppDataFile(DefaultFileName); }
		}
		
		public static string[] GetDefaultLoadList()
		{
			// Order matters: Load stops at the first file that holds the section, so a section in
			// the app-data copy shadows the one under AppInfo.Folder.
			return new string[]{
				XMLConfig.DefaultPath, 
				Path.Combine(AppInfo.Folder, XMLConfig.DefaultFileName)};
		}
		
		readonly object _threadSync = new object();
		
		string _savePath = null;
		public string SavePath
		{
			// Without an explicit save path, writes go to the first load path, which loading
			// searches before any other. With the default list, that is the app-data file.
			get { return _savePath ?? (LoadPaths.NotEmpty() ? LoadPaths.FirstOrDefault() : DefaultPath); }
			set { _savePath = value; }
		}
		
		public string SingleLoadPath
		{
			// Returns null when several paths are set, and also while the defaults are in use,
			// because the defaults leave _loadPaths null.
			get { return _loadPaths != null && _loadPaths.Count() == 1 ? _loadPaths.First() : null; }
			set { _loadPaths = new string[]{value}; }
		}
		
		IEnumerable<string> _loadPaths = null;
		public IEnumerable<string> LoadPaths
		{
			get { return _loadPaths ?? GetDefaultLoadList(); }
			set { _loadPaths = value; }
		}
		
		string _xmlRootName; public string XMLRootName { get{return _xmlRootName;} set{_xmlRootName = value;} }
		
		public XMLConfig()
		{
			XMLRootName = XMLConfig.DEF_ROOT;
		}
		
		public XMLConfig(string filePath)
			: this()
		{
			// One file is both the only load path and the save target, so a later Load reads
			// exactly what Save wrote.
			SingleLoadPath = SavePath = filePath;
		}
		
		public XMLConfig(IEnumerable<string> loadPaths, string savePath)
			: this()
		{
			LoadPaths = loadPaths;
			SavePath = savePath;
		}
		
		#region Save and Load
		
		public void Save<T>(string section, T obj)
		{
			this.Save<T>(section, obj, null);
		}
		
		public void Save<T>(string section, T obj, Type[] requiredTypes)
		{
			Save(typeof(T), section, obj, requiredTypes);
		}
		
		public void Save(Type objType, string section, object obj, Type[] requiredTypes)
		{
			lock(_threadSync)
			{
				// The document is built in path + ".tmp" and swapped in only at the end, so a
				// failure while writing leaves the existing file as it was.
				string path = SavePath, pathTemp = path + ".tmp";
				
				// Directory creation
				string dir = Path.GetDirectoryName(path);
				// A bare file name gives an empty directory string, which must not reach
				// CreateDirectory.
				if(dir.Length != 0 &! Directory.Exists(dir))
					Directory.CreateDirectory(dir);
				
				if(requiredTypes == null) requiredTypes = new Type[0];
				XmlSerializer xmls = new XmlSerializer(objType, requiredTypes);
				XmlTextWriter xrw = new XmlTextWriter(pathTemp, Encoding.UTF8);
				XmlTextReader xr = null;
				StreamReader sr = null;
				
				xrw.Formatting = Formatting.Indented;
				
				bool closeSuccess = false;
				try
				{
					// A missing or zero-length file counts as a fresh document, with no sections
					// to copy.
					if(System.IO.File.Exists(path) &&
					   (new FileInfo(path)).Length != 0)
					{
						sr = new StreamReader(path, System.Text.Encoding.UTF8);
						xr = new XmlTextReader(sr);
						// A null resolver stops the reader from fetching external DTDs or entities
						// while copying.
						xr.XmlResolver = null;
						xr.WhitespaceHandling = WhitespaceHandling.Significant;
					}
					xrw.WriteStartElement(XMLRootName);
					
					#region Copy the other sections of the existing document
					
					// Nodes deeper than rootDepth are children of the root. Both copy loops stop
					// when the reader climbs back to the root's end tag or reaches the end of the
					// input.
					int rootDepth = -1;
					if(xr != null)
					{
						rootDepth = xr.Depth;
						xr.ReadStartElement();
						xr.MoveToContent();
						
						// WriteNode copies the current node with its subtree and advances the
						// reader, so each pass handles one child. If no section matches, every
						// child is copied here and the new section ends up last.
						while(rootDepth < xr.Depth && xr.NodeType != XmlNodeType.None)
						{
							if(xr.NodeType == XmlNodeType.Element &&
							   xr.Name == "section" &&
							   xr.GetAttribute("name") == section)
							{
								// Skip drops the old copy of the section, and the new one is
								// written in its place, so it keeps its position among the others.
								xr.Skip();
								break;
							}
							else
							{
								xrw.WriteNode(xr, true);
							}
						}
					}
					#endregion
					
					
					xrw.Formatting = Formatting.Indented;
					xrw.WriteStartElement("section");
					xrw.WriteAttributeString("name", section);
					xmls.Serialize(xrw, obj, new XmlSerializerNamespaces());
					xrw.WriteEndElement();
					
					// Copies the nodes that followed a replaced section. After a full copy with no
					// match, the reader is already past the children and nothing more is written.
					if(xr != null)
						while(rootDepth < xr.Depth && xr.NodeType != XmlNodeType.None)
							xrw.WriteNode(xr, true);
					
					xrw.WriteEndElement();
					// This is set only after the root is closed, so any exception above skips the
					// swap below and leaves the .tmp file behind.
					closeSuccess = true;
				}
				finally
				{
					if(xr != null)
						xr.Close();
					
					if(sr != null)
						sr.Close();
					
					xrw.Close();
					
					if(closeSuccess)
					{
						// Swap temp and real config files
						System.IO.File.Delete(path);
						System.IO.File.Move(pathTemp, path);
					}
				}
			}
		}
		
		
		public T Load<T>(string section)
			where T : new()
		{
			return Load<T>(section, null);
		}
		/// <summary>
		/// A missing section, or one that deserializes to null, makes this return a newly
		/// constructed T for reference types instead of null.
		/// </summary>
		public T Load<T>(string section, Type[] requiredTypes)
			where T : new()
		{
			object raw = Load(typeof(T), section, requiredTypes);
			T o = raw == null ? default(T) : (T)raw;
			if(o == null)
			{
				T v = default(T); if(v != null) v = default(T); else v = new T();
				o = v;
			}
			return o;
		}
		
		public object Load(Type objType, string section, Type[] requiredTypes)
		{
			bool found;
			object retVal = null;
			
			// Search Each load path until the section is found
			if(LoadPaths != null)
				foreach(var path in LoadPaths)
				{
					// Paths are tried in LoadPaths order, and the first file in which the section
					// is found and fully read wins.
					retVal = LoadSinglePath(path, objType, section, requiredTypes, out found);
					if(found) { break; }
				}
			
			return retVal;
		}
		
		private object LoadSinglePath(string path, Type objType, string section, Type[] requiredTypes,
		                              out bool sectionFoundAndLoaded)
		{
			object retObj = null;
			sectionFoundAndLoaded = false;
			
			lock(_threadSync)
			{
				if(File.Exists(path))
				{
					if(requiredTypes == null) requiredTypes = new Type[0];
					XmlSerializer xmls = new XmlSerializer(objType, requiredTypes);
					
					using(StreamReader sr = new StreamReader(path, System.Text.Encoding.UTF8))
					using(XmlTextReader xr = new XmlTextReader(sr))
					{
						xr.XmlResolver = null;
						try
						{
							// Finds the first section element below the root, then walks its
							// siblings comparing the name attribute.
							xr.ReadToDescendant("section");
							do{
								if(xr.GetAttribute("name") == section)
								{
									// Steps inside the section so the serializer starts at the
									// object's own element, then consumes the section's end tag
									// before the read counts as found.
									xr.ReadStartElement();
									xr.MoveToContent();
									retObj = xmls.Deserialize(xr);
									xr.ReadEndElement();
									sectionFoundAndLoaded = true;
									break;
								}
							}while(xr.ReadToNextSibling("section"));
						}
						catch(Exception x)
						{
							// Read and deserialization errors go only to debug output. The flag
							// stays false, so Load moves on to the next path.
							Debug.WriteLine(String.Format("XMLConfig.Load Exception: {0} ({1})",
							                              x.Message, x.InnerException == null ? String.Empty : x.InnerException.Message));
						}
					}
				}
				return retObj;
			}
		}
		#endregion
	}
}
