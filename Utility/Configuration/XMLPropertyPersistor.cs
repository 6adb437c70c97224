/*
 * Holds object properties as string maps keyed by item key and moves them between live objects and
 * XML. Load and Save pass each PropertyPersistedItem to PropertyPersistor, which reads from or
 * fills the inner map for that item's key. ReadXml rebuilds the whole store from item elements,
 * and WriteXml writes one element per key. The usual order is ReadXml then Load, or Save then
 * WriteXml. Errors during XML work are rethrown as PropertyPersistorException.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;


namespace Utility.Configuration
{
	internal class XMLPropertyPersistor : IXmlSerializable
	{

		string itemTag;
		public string ItemTag
		{
			get { return itemTag; }
			set { itemTag = value; }
		}

		string itemNameAttribute;
		public string ItemNameAttribute
		{
			get { return itemNameAttribute; }
			set { itemNameAttribute = value; }
		}

		bool useGroupedInlineProps;
		public bool UseGroupedInlineProps
		{
			get { return useGroupedInlineProps; }
			set { useGroupedInlineProps = value; }
		}

		/// <summary>
		/// The outer key is the item key, and the inner map goes from property name to string
		/// value. Load, Save, ReadXml and WriteXml all share this store.
		/// </summary>
		Dictionary<string, Dictionary<string, string>> _props = new Dictionary<string, Dictionary<string, string>>();

		public XMLPropertyPersistor()
		{
			// With these defaults each item is written as a setting element whose name attribute
			// holds the key.
			ItemTag = "setting";
			ItemNameAttribute = "name";
			UseGroupedInlineProps = false;
		}

		public void Load(IEnumerable<PropertyPersistedItem> piList)
		{
			HandleProps(piList, true);
		}

		public void Save(IEnumerable<PropertyPersistedItem> piList)
		{
			HandleProps(piList, false);
		}

		public void HandleProps(IEnumerable<PropertyPersistedItem> piList, bool load)
		{
			foreach (PropertyPersistedItem pi in piList)
				HandleProps(pi, load);
		}

		public void HandleProps(PropertyPersistedItem pi, bool load)
		{
			Dictionary<string, string> props;

			if (load)
			{
				// Items with no stored entry are skipped, so their properties are left as they
				// are.
				if (_props.ContainsKey(pi.Key))
				{
					props = _props[pi.Key];

					PropertyPersistor.Load(pi.Reference, pi.Properties, props, true);
				}
			}
			else
			{
				// The existing map for the key is reused, so a later Save writes into the same map
				// rather than replacing it.
				if (!_props.TryGetValue(pi.Key, out props))
				{
					props = new Dictionary<string, string>();
					_props.Add(pi.Key, props);
				}

				PropertyPersistor.Save(pi.Reference, pi.Properties, props);
			}
		}

		public void Clear()
		{
			_props.Clear();
		}

		#region IXmlSerializable Members

		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			try
			{
				// The store is replaced, so anything added earlier by Save is dropped.
				_props = new Dictionary<string, Dictionary<string, string>>();
				Dictionary<string, string> curItemPropDic;

				// The wrapper element's depth is kept so the end checks can tell when the reader
				// is back at it.
				int parentLevel = reader.Depth;

				if (reader.ReadToDescendant(ItemTag))
				{
					do
					{
						string key = reader.GetAttribute(ItemNameAttribute);

						// Elements without a name attribute are skipped. A duplicate name makes
						// Add throw, and that is wrapped below.
						if (!string.IsNullOrEmpty(key))
						{
							curItemPropDic = new Dictionary<string, string>();
							_props.Add(key, curItemPropDic);

							//Load the props
							reader.MoveToFirstAttribute();
							do
							{
								// Every other attribute becomes a property. For example, setting
								// name="win" width="10" gives key "win" with width mapped to "10".
								if (reader.Name != ItemNameAttribute)
									curItemPropDic.Add(reader.Name, reader.Value);
							} while (reader.MoveToNextAttribute());

						}
					} while (reader.ReadToNextSibling(ItemTag));
				}


				//If the reader is where we started we need to move it forward one 
				// to keep ReadXml and ReadSchema (should it get called) in sync
				// (a reader that doesn't do this will cause the
				// serializer to throw an exception)
				if (reader.NodeType == XmlNodeType.EndElement && reader.Depth == parentLevel)
					reader.ReadEndElement();
				else if (reader.NodeType == XmlNodeType.Element && reader.IsEmptyElement && reader.Depth == parentLevel)
					reader.Read();
			}
			catch (Exception ex)
			{
				throw new PropertyPersistorException("XMLPropertryPersistor Error reading object properties: " + ex.Message, ex);
			}

		}

		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			try
			{
				// Only the item elements are written here, because the serializer writes the
				// wrapper element itself.
				foreach (KeyValuePair<string, Dictionary<string, string>> kp in _props)
				{
					writer.WriteStartElement(ItemTag);
					writer.WriteAttributeString(ItemNameAttribute, kp.Key);

					foreach (KeyValuePair<string, string> pp in kp.Value)
						writer.WriteAttributeString(pp.Key, pp.Value);

					writer.WriteEndElement();
				}

			}
			catch (Exception ex)
			{
				throw new PropertyPersistorException("XMLPropertryPersistor Error writing object properties: " + ex.Message, ex);
			}

		}

		#endregion

	}
}
