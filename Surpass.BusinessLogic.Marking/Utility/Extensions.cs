/*
 * Provides extension methods that read typed values out of LINQ to XML attributes and elements
 * through TypeDescriptor converters, copy an attribute onto an XmlWriter, and find a named element
 * anywhere under the tree's root. The static constructor registers FlashStringBooleanConverter for
 * bool and bool? before any of these methods runs, so boolean reads accept "1" as true. The
 * registration also changes every other TypeDescriptor converter lookup for those types in the
 * process.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Surpass.BusinessLogic.Marking.Utility.TypeConverters;

namespace Surpass.BusinessLogic.Marking.Utility
{
    internal static class Extensions
    {
        static Extensions()
        {
            registerTypeConverter<bool, FlashStringBooleanConverter>();
            registerTypeConverter<bool?, FlashStringBooleanConverter>();
        }

        private static void registerTypeConverter<TType, TTypeConverter>()
        {
            TypeDescriptor.AddAttributes(typeof(TType), new TypeConverterAttribute(typeof(TTypeConverter)));
        }

        /// <summary>
        /// When the attribute is missing, defaultValue is written only if addEmptyIfMissing is
        /// true; otherwise nothing is written.
        /// </summary>
        public static void AddAttributeFromXmlNode(this XmlWriter xmlWriter, XElement sourceNode,
            string attributeName, string defaultValue, bool addEmptyIfMissing)
        {
            string attributeValue = defaultValue;
            XAttribute attribute = sourceNode.Attribute(attributeName);
            if (attribute != null)
            {
                attributeValue = attribute.Value;
            }

            if (attribute != null || addEmptyIfMissing)
            {
                xmlWriter.WriteAttributeString(attributeName, attributeValue);
            }
        }

        /// <summary>
        /// Returns defaultValue for a null element, for a type with no string converter, or for a
        /// missing or empty attribute. Conversion uses the invariant culture, and its exceptions
        /// are not caught here. Nullable types are unwrapped first, so bool? uses the bool
        /// converter: "1" gives true.
        /// </summary>
        public static T GetAttributeValue<T>(this XElement element, string attributeName,
            T defaultValue = default(T))
        {
            if (element == null)
            {
                return defaultValue;
            }

            Type outType = typeof(T);
            var u = Nullable.GetUnderlyingType(outType);
            if (u != null)
            {
                outType = u;
            }
            var typeConverter = TypeDescriptor.GetConverter(outType);

            if (!typeConverter.CanConvertFrom(typeof(string)))
            {
                return defaultValue;
            }

            var attribute = element.Attribute(attributeName);
            string attributeValue = attribute?.Value;

            if (attributeValue == null || string.IsNullOrEmpty(attributeValue))
            {
                return defaultValue;
            }

            object objectValue = typeConverter.ConvertFromInvariantString(attributeValue);
            return (T)objectValue;
        }

        /// <summary>
        /// Unlike GetAttributeValue, this method does not unwrap T from Nullable, so it uses the
        /// converter for T itself.
        /// </summary>
        public static T GetElementValue<T>(this XElement element, T defaultValue = default(T))
        {
            if (element == null)
            {
                return defaultValue;
            }

            var typeConverter = TypeDescriptor.GetConverter(typeof(T));

            if (!typeConverter.CanConvertFrom(typeof(string)))
            {
                return defaultValue;
            }

            string elementValue = element.Value;

            if (string.IsNullOrEmpty(elementValue))
            {
                return defaultValue;
            }

            object objectValue = typeConverter.ConvertFromInvariantString(elementValue);
            return (T)objectValue;
        }

        /// <summary>
        /// Searches from the top of the tree: the document root if the element belongs to a
        /// document, otherwise its topmost ancestor. Descendants excludes that root itself, and
        /// only the first match in document order is returned.
        /// </summary>
        public static XElement GetXElementFromHigherLevel(this XElement currentElement, String targetNodeName)
        {
            var rootElement = GetRootElement(currentElement);
            return rootElement?.Descendants(targetNodeName).FirstOrDefault();
        }

        private static XElement GetRootElement(XElement currentElement)
        {
            if (currentElement == null)
            {
                return null;
            }

            if (currentElement.Document?.Root != null)
            {
                return currentElement.Document.Root;
            }

            var ancestor = currentElement;
            while (ancestor.Parent != null)
            {
                ancestor = ancestor.Parent;
            }

            return ancestor;
        }
    }
}
