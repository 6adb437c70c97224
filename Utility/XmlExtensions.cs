using System.Xml;
using System.Collections.Generic;
using System;

namespace Utility
{
    /// <summary>
    /// Extension helpers over System.Xml nodes; every method expects a non-null receiver and
    /// dereferences it without a check.
    /// </summary>
    internal static class XmlExtensions
    {
        public static string GetAttributeOrDefault(this XmlElement xmlElement, string name)
        {
            return GetAttributeOrDefault(xmlElement, name, null);
        }

        /// <summary>
        /// HasAttribute is needed because GetAttribute returns an empty string for a missing
        /// attribute, so a present-but-empty attribute and an absent one would otherwise look the
        /// same.
        /// </summary>
        public static string GetAttributeOrDefault(this XmlElement xmlElement, string name, string defaultValue)
        {
            if (xmlElement.HasAttribute(name)) {
                return xmlElement.GetAttribute(name);
            } else {
                return defaultValue;
            }
        }

        /// <summary>
        /// Gets the sequence of XmlElements, in document order, which are child nodes of a specified parent XmlNode.
        /// </summary>
        public static IEnumerable<XmlElement> GetChildElements(this XmlNode xmlParentNode)
        {
            // Text, comment and whitespace nodes are skipped, so the sequence holds elements only;
            // it is lazy and re-reads ChildNodes on each enumeration.
            foreach (XmlNode xmlChildNode in xmlParentNode.ChildNodes)
                if (xmlChildNode is XmlElement)
                    yield return xmlChildNode as XmlElement;
        }

        /// <summary>
        /// Gets the sequence of XmlElements, in document order, (from the given
        /// XmlParentNode's children) passing the provided delegate's (match)
        /// success criteria - a delegate which takes XmlElements.
        /// </summary>
        public static IEnumerable<XmlElement> GetChildElements(this XmlNode xmlParentNode, Func<XmlElement, bool> match)
        {
            foreach (XmlNode xmlChildNode in xmlParentNode.ChildNodes)
                if (xmlChildNode is XmlElement && match(xmlChildNode as XmlElement))
                    yield return xmlChildNode as XmlElement;
        }
    }
}
