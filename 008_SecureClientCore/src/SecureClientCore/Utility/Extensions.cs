/*
 * Helpers for reading typed values from LINQ to XML attributes, adding elements and attributes to
 * XmlDocument nodes, hashing strings, checking list indexes and probing whether a file can be
 * opened exclusively. The two GetAttributeValue overloads share one conversion path: the sequence
 * overload finds a child element by its "Id" and reads that child's "Value" through the
 * single-element overload. CreateOrUpdateAttribute relies on AppendNewAttribute, and TryGetValue
 * relies on IsValidIndex, so bounds rules live in one place.
 */
using Newtonsoft.Json;
using SecureClientCore.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using System.Xml;

namespace SecureClientCore.Utility
{
    public static class Extensions
    {
        /// <summary>
        /// The value is parsed through the TypeDescriptor converter for T; a null element, a type
        /// that cannot be converted from text, a missing attribute or an empty value all yield
        /// defaultValue.
        /// </summary>
        public static T GetAttributeValue<T>(this XElement element, string attributeName, T defaultValue = default)
        {
            if (element == null)
                return defaultValue;

            var typeConverter = TypeDescriptor.GetConverter(typeof(T));

            if (!typeConverter.CanConvertFrom(typeof(string)))
                return defaultValue;

            var attribute = element.Attribute(attributeName);
            if (attribute == null)
                return defaultValue;

            var value = attribute.Value;
            if (string.IsNullOrEmpty(value))
                return defaultValue;

            // The boolean converter only understands text such as "True" or "False", so "1" and
            // "0" are rewritten first; "1" becomes "True".
            if (typeof(T) == typeof(bool) && (value == "1" || value == "0"))
                value = value == "1" ? "True" : "False";

            return (T)typeConverter.ConvertFromString(value);
        }

        public static T GetAttributeValue<T>(this IEnumerable<XElement> element, string attributeValue, T defaultValue = default)
        {
            if (element == null)
                return defaultValue;

            var typeConverter = TypeDescriptor.GetConverter(typeof(T));

            if (!typeConverter.CanConvertFrom(typeof(string)))
                return defaultValue;

            // Elements() gathers the children of every element in the sequence, and the first
            // child whose "Id" attribute equals attributeValue is taken.
            var attribute = element.Elements().FirstOrDefault(a => a.Attribute("Id").Value == attributeValue);

            if (attribute == null)
                return defaultValue;

            // The raw text is read as a string, so the "1"/"0" boolean mapping of the
            // single-element overload is not applied to this result.
            var value = attribute.GetAttributeValue<string>("Value", null);
            if (string.IsNullOrEmpty(value))
                return defaultValue;

            return (T)typeConverter.ConvertFromString(value);
        }

        public static void AppendNewElement(this XmlElement xmlElement, string name, string value)
        {
            var newElement = xmlElement.OwnerDocument.CreateElement(name);
            // InnerText stores the value as text, so markup characters are escaped rather than
            // parsed.
            newElement.InnerText = value;
            xmlElement.AppendChild(newElement);
        }

        public static void AppendNewXmlElement(this XmlElement xmlElement, string name, string value)
        {
            var newElement = xmlElement.OwnerDocument.CreateElement(name);
            // InnerXml parses the value as an XML fragment, so malformed markup raises an
            // XmlException instead of being stored.
            newElement.InnerXml = value;
            xmlElement.AppendChild(newElement);
        }

        public static void AppendNewAttribute(this XmlNode xmlNode, string name, string value)
        {
            var newAttribute = xmlNode.OwnerDocument.CreateAttribute(name);
            xmlNode.Attributes.Append(newAttribute);
            newAttribute.Value = value;
        }

        public static void CreateOrUpdateAttribute(this XmlNode xmlNode, string name, string value)
        {
            // An existing attribute is changed in place, which keeps its position; only a missing
            // one is appended at the end.
            if (xmlNode.Attributes[name] != null)
            {
                xmlNode.Attributes[name].Value = value;
                return;
            }

            AppendNewAttribute(xmlNode, name, value);
        }

        public static string GetLastTwoChars(this string keycode)
        {
            // Strings of ten characters or fewer, and null or whitespace input, come back
            // unchanged; a 12-character string returns its last 10 characters.
            if (!string.IsNullOrWhiteSpace(keycode) && keycode.Length > 10)
            {
                return keycode.Substring(keycode.Length - 10, 10);                
            }
            return keycode;
        }

        public static string GetSha256Hash(this string value)
        {
            var sb = new StringBuilder();
            using (var hash = SHA256.Create())
            {
                var encoding = Encoding.UTF8;
                // The string is hashed as UTF-8 bytes; a null value makes GetBytes throw.
                var result = hash.ComputeHash(encoding.GetBytes(value));

                for (int i = 0; i < result.Length; i++)
                {
                    // Each byte becomes two lowercase hex digits, so the result is always 64
                    // characters.
                    var t = result[i].ToString("x2");
                    sb.Append(t);
                }
            }
            return sb.ToString();
        }

        public static bool TryGetValue<T>(this IList<T> array, int index, out T value)
        {
            if (array.IsValidIndex(index))
            {
                value = array[index];
                return true;
            }

            value = default(T);

            return false;
        }

        /// <summary>
        /// For a list of Count 3, indexes 0 to 2 are valid; 3, any negative index or a null list
        /// give false.
        /// </summary>
        public static bool IsValidIndex<T>(this IList<T> array, int index)
        {
            if (array == null || index < 0)
                return false;

            return index < array.Count;
        }

        public static bool IsFileLockedForWrite(this FileInfo file)
        {
            FileStream stream = null;

            try
            {
                // An exclusive read/write open fails with an IOException while another handle is
                // open, which is how a lock is detected.
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (DirectoryNotFoundException exc)
            {
                Logger.GetInstance().LogException(exc);
                throw;
            }
            catch (IOException exc)
            {
                Logger.GetInstance().LogException(exc);
                return true;
            }
            finally
            {
                stream?.Close();
            }

            return  false;
        }


    }
}
