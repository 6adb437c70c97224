/*
 * Declares three interfaces: section-based loading and saving, XML serialization of a value, and a
 * per-property serializer hook.
 */
using System.Xml;
using System.ComponentModel;

namespace Utility.Configuration
{
    internal interface IConfig
    {
        /// <summary>
        /// The new() constraint lets implementations create a T when they need one.
        /// </summary>
        T Load<T>(string section) where T : new();
        void Save<T>(string section, T obj);
    }

    internal interface IXConfigSerializer
    {
        /// <summary>
        /// Receives the calling IXConfig, the current value and the property's descriptor.
        /// </summary>
        object Deserialize(IXConfig serializer, XmlElement xml, object currentValue, PropertyDescriptor prop);
        void Serialize(IXConfig serializer, XmlTextWriter xmlWriter, object currentValue, PropertyDescriptor prop);
    }

    internal interface IXConfig
    {
        void Serialize(XmlTextWriter xmlWriter, object currentValue);
        T Deserialize<T>(XmlElement xml, T currentValue);
    }
}
