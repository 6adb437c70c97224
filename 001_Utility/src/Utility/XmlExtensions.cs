/*
 * Helpers that read XmlElement attributes with a fallback and enumerate only the element children
 * of a node, optionally filtered by a predicate. The attribute overload without a default falls
 * back to null.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Collections;

namespace Utility
{
    internal static class XmlExtensions
    {
        public static string GetAttributeOrDefault(this XmlElement xmlElement, string name)
        {
            return xmlElement.GetAttributeOrDefault(name, null);
        }

        public static string GetAttributeOrDefault(this XmlElement xmlElement, string name, string defaultValue)
        {
            // HasAttribute separates a present but empty attribute, which returns empty, from a
            // missing one, which returns defaultValue; GetAttribute alone gives empty for both.
            if (xmlElement.HasAttribute(name))
                return xmlElement.GetAttribute(name);
            else
                return defaultValue;
        }

        public static IEnumerable<XmlElement> GetChildElements(this XmlNode xmlParentNode)
        {
            // Iterator: nothing runs until the result is enumerated, and text, comment and other
            // non-element nodes are skipped.
            foreach (XmlNode childNode in xmlParentNode.ChildNodes)
            {
                if (childNode is XmlElement)
                    yield return childNode as XmlElement;
            }
        }

        public static IEnumerable<XmlElement> GetChildElements(this XmlNode xmlParentNode, Func<XmlElement, bool> match)
        {
            foreach (XmlNode childNode in xmlParentNode.ChildNodes)
            {
                // The predicate is called only for element nodes, never with null.
                if (childNode is XmlElement && match(childNode as XmlElement))
                    yield return childNode as XmlElement;
            }
        }
    }
}
