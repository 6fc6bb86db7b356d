/*
 * Reads typed values from XML attributes and element text, and copies attributes from an XElement
 * to an XmlWriter. The static constructor registers FlashStringBooleanConverter for bool and bool?
 * before any member runs, so boolean reads use its lenient parsing. Each getter resolves a
 * converter through TypeDescriptor, falls back to the caller's default when nothing usable is
 * found, and otherwise converts the text with the invariant culture.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Surpass.Common.Utility.Xml.Shared.TypeConverters;

// ReSharper disable once CheckNamespace
namespace Surpass.Common.Utility.Xml.Shared {
    /// <summary>
    ///     Common Extension Methods shared across Xml Helpers.
    /// </summary>
    public static class Extensions
    {
        #region Constructor

        /// <summary>
        /// Static Constructor.
        /// </summary>
        static Extensions()
        {
            // TypeDescriptor registration is process-wide, so any GetConverter call for bool in
            // the app domain also gets this converter.
            RegisterTypeConverter <Boolean, FlashStringBooleanConverter> ();
            // Registering the nullable type directly makes bool? reads use the same parsing
            // instead of the usual nullable converter.
            RegisterTypeConverter <Boolean?, FlashStringBooleanConverter> ();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Add an Attribute with the Specified Default Value
        /// </summary>
        public static void AddAttributeFromXmlNode (this XmlWriter xmlWriter, XElement sourceNode,
                                                           string attributeName, string defaultValue,
                                                           bool addEmptyIfMissing)
        {
            // A missing attribute with addEmptyIfMissing set writes this default rather than an
            // empty value, e.g. default "x" writes name="x".
            string elementValue = defaultValue;
            if (sourceNode == null)
                throw new ArgumentNullException("sourceNode");

            XAttribute attribute = sourceNode.Attribute(attributeName);
            if (attribute != null)
            {
                elementValue = attribute.Value;
            }

            // The writer is checked only after this point, so a skipped attribute never throws for
            // a null writer.
            if (attribute == null && !addEmptyIfMissing)
                return;

            if (xmlWriter == null)
                throw new ArgumentNullException("xmlWriter");

            xmlWriter.WriteAttributeString (attributeName, elementValue);
        }

        /// <summary>
        /// Get an Attribute value from an Attribute name, if it exists - else return the default
        /// </summary>
        public static T GetAttributeValue<T> (this XElement element, string attributeName, T defaultValue = default(T))
        {
            if (element == null)
                return (defaultValue);

            TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
            // Types whose converter cannot parse strings silently yield the default.
            if (converter.CanConvertFrom(typeof(string)) == false)
                return (defaultValue);
            
            XAttribute attribute = element.Attribute(attributeName);
            if (attribute == null)
                return (defaultValue);

            string stringValue = attribute.Value;
            // An empty attribute gives the default and is not converted: with default 5, n=""
            // returns 5 and n="7" returns 7. Unparseable text lets the converter's exception
            // propagate.
            return String.IsNullOrEmpty (stringValue) ? defaultValue : (T)converter.ConvertFromInvariantString (stringValue);
        }

        /// <summary>
        /// Get an XML Element's Value
        /// </summary>
        public static T GetElementValue<T> (this XElement element, T defaultValue = default(T))
        {
            if (element == null)
                return (defaultValue);

            TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
            if (converter.CanConvertFrom(typeof(string)) == false)
                return (defaultValue);

            // XElement.Value joins the text of all descendants, so mixed content is converted as
            // one string.
            string stringValue = element.Value;

            return String.IsNullOrEmpty (stringValue) ? defaultValue : (T) converter.ConvertFromInvariantString (stringValue);
        }

        /// <summary>
        /// Get an XML Reader Attribute Value (if par of the reader)
        /// </summary>
        public static T GetAttributeValue<T>(this XmlReader reader, string attributeName, T defaultValue = default(T))
        {
            if (reader == null)
                return (defaultValue);

            TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
            if (converter.CanConvertFrom(typeof(string)) == false)
                return (defaultValue);
            
            // GetAttribute looks only at the reader's current node and returns null when the
            // attribute is absent.
            string attribute = reader.GetAttribute (attributeName);
            if (attribute == null)
                return (defaultValue);

            string stringValue = attribute;

            return String.IsNullOrEmpty (stringValue) ? defaultValue : (T) converter.ConvertFromInvariantString (stringValue);
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Make sure the XML Helpers Registers their Converters
        /// </summary>
        private static void RegisterTypeConverter<TType, TTypeConverter>()
        {
            TypeDescriptor.AddAttributes(typeof(TType), new TypeConverterAttribute(typeof(TTypeConverter)));
        }
        #endregion
       
    }
}
