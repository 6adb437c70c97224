using System;
using System.ComponentModel;
using System.Xml;
using System.Windows.Forms;

namespace Utility.Configuration {
	internal interface IConfig {
		/// <summary>
		/// The new() constraint lets an implementation create a T itself; Save has no such limit.
		/// </summary>
		T Load<T>(string section) where T:new();
		void Save<T>(string section, T obj);
	}

	[Flags()]
	internal enum ConfigWindowRectFlags {
		LoadLocation = 1,
		LoadSize = 2,
		AllowMinState = 4,
		AllowMaxState = 8,
		/// <summary>
		/// DefaultFlags is 11 = LoadLocation | LoadSize | AllowMaxState (1+2+8); AllowMinState is
		/// left out.
		/// </summary>
		DefaultFlags = 11
	}

	/// <summary>1) Processes Element (or Object) XML into an object.<br />2) Create proper XML for an object.</summary>
	internal interface IXConfig {
		///<summary>Serializes an XMLText Object into another XMLText Writer Instance.</summary>
		void Serialize(XmlTextWriter xmlWriter, object currentValue);   
		///<summary>Deserializes an XMLText Element into current Value.</summary>
		T Deserialize<T>(XmlElement xml, T currentValue);
	}
	internal interface IXConfigSerializer {
		object Deserialize(IXConfig serializer, XmlElement xml, object currentValue, PropertyDescriptor prop);
		void Serialize(IXConfig serializer, XmlTextWriter xmlWriter, object currentValue, PropertyDescriptor prop);
	}
}
