using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Zip;
using SecureClientCore.Logging;
using SecureClientCore.Sync.InfoObjects;

namespace SecureClientCore.Utility
{
    public static class Extensions
    {
        /// <summary>
        /// Boolean texts: as .NET writes them and as XML writes them.
        /// </summary>
        private static class UtilityMethods
        {
            public const string TRUE = "True";
            public const string FALSE = "False";
            public const string TRUE_XML = "true";
            public const string FALSE_XML = "false";
        }

        /// <summary>
        /// The line the method is running at (its nearest frame on the calling thread's stack), or 0 when the
        /// stack carries no line information.
        /// </summary>
        public static int TryGetLineNumber(this System.Reflection.MethodBase method)
        {
            // Skipping one frame leaves this method off the stack; if method is not on the calling
            // stack, or no line info is available, 0 is returned.
            var frame = new System.Diagnostics.StackTrace(1, true).GetFrames()?.FirstOrDefault(f => f.GetMethod() == method);
            return frame?.GetFileLineNumber() ?? 0;
        }

        /// <summary>
        /// The exception's message followed by the messages of its inner exceptions.
        /// </summary>
        public static string GetErrorMessage(this Exception exception)
        {
            var message = new StringBuilder(exception.Message);
            for (var inner = exception.InnerException; inner != null; inner = inner.InnerException)
            {
                message.Append(" -> ").Append(inner.Message);
            }

            return message.ToString();
        }

        /// <summary>
        /// Retrieves a specific XML attribute value from the given XML element, and converts it to the specified type.
        /// </summary>
        /// <typeparam name="T">Type into which the value will be converted</typeparam>
        /// <param name="element">XmlElement from which to retrieve the value</param>
        /// <param name="attributeName">Attribute name</param>
        /// <param name="defaultValue">Default value to return if the attribute cannot be converted</param>
        /// <returns>Converted value.</returns>
        /// <exception cref="InvalidCastException"> if the value cannot be converted into the required type T</exception>
        public static T GetAttributeValue<T>(this XElement element, string attributeName, T defaultValue = default(T))
        {
            
            if (element == null)
            return defaultValue;

            var converter = TypeDescriptor.GetConverter(typeof(T));
            if (!converter.CanConvertFrom(typeof(string)))
            return defaultValue;

            var attribute = element.Attribute(attributeName);
            if (attribute == null)
            return defaultValue;

            var elementValue = attribute.Value;
            if (string.IsNullOrEmpty(elementValue))
            return defaultValue;

            if (typeof(T) == typeof(bool))
            {
                // Only the exact spellings "True" and "False" are rewritten to lowercase; any
                // other text goes to the converter unchanged.
                if (elementValue == UtilityMethods.TRUE || elementValue == UtilityMethods.FALSE)
                    elementValue = elementValue == UtilityMethods.TRUE ? UtilityMethods.TRUE_XML : UtilityMethods.FALSE_XML;  // xml values are true / false in lowecase
            }

            // Text the converter cannot parse throws here. defaultValue covers only a null
            // element, a type with no string converter, or a missing or empty attribute.
            return (T)converter.ConvertFromString(elementValue);
        }

        /// <summary>
        /// Retrieves a specific XML attribute value from the given XML element, and converts it to the specified type.
        /// </summary>
        /// <typeparam name="T">Type into which the value will be converted</typeparam>
        /// <param name="element">Attribute from which to retrieve the value</param>
        /// <param name="attributeValue">Name attribute value of the element to look up</param>
        /// <param name="defaultValue">Default value to return if the attribute cannot be converted</param>
        /// <returns>Converted value.</returns>
        /// <exception cref="InvalidCastException"> if the value cannot be converted into the required type T</exception>
        public static T GetAttributeValue<T>(this IEnumerable<XElement> element, string attributeValue, T defaultValue = default(T))
        {
            if (element == null)
            return defaultValue;

            var converter = TypeDescriptor.GetConverter(typeof(T));
            if (!converter.CanConvertFrom(typeof(string)))
            return defaultValue;

            // Searches the children of every element in the sequence, and the first child whose
            // name attribute matches wins. Every child visited must carry a name attribute.
            var elem = element.Elements().FirstOrDefault(a => a.Attribute("name").Value == attributeValue);
            if (elem == null)
            return defaultValue;

            // Reads the match's value attribute as a string; a missing or empty one yields
            // defaultValue.
            var attribute = GetAttributeValue<string>(elem, "value");
            if (string.IsNullOrEmpty(attribute))
            return defaultValue;
            return (T)converter.ConvertFromString(attribute);
        }

        /// <summary>
        ///     Appends a new child element e.g. <Create name="Attribute name"> value </Create>
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="name">Name of the element</param>
        /// <param name="value">Value of the element</param>
        public static void AppendNewElement(this XmlElement xmlElement, string name, string value)
        {
            // Created through OwnerDocument so the child belongs to the same document, which
            // AppendChild requires.
            var child = xmlElement.OwnerDocument.CreateElement(name);
            xmlElement.AppendChild(child);
            child.InnerText = value;
        }

        public static void AppendNewXmlElement(this XmlElement xmlElement, string name, string value)
        {
            var child = xmlElement.OwnerDocument.CreateElement(name);
            // InnerXml parses value as markup, so value must be a well-formed XML fragment.
            // AppendNewElement uses InnerText instead, which escapes it.
            child.InnerXml = value;
            xmlElement.AppendChild(child);
        }

        /// <summary>
        /// Appends a new attribute e.g. <Create name="Attribute name"></Create>
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <param name="name">Name of the attribute</param>
        /// <param name="value">Value of the attribute</param>
        public static void AppendNewAttribute(this XmlNode xmlNode, string name, string value)
        {
            var child = xmlNode.OwnerDocument.CreateAttribute(name);
            child.Value = value;
            xmlNode.Attributes.Append(child);
        }

        public static void CreateOrUpdateAttribute(this XmlNode xmlNode, string name, string value)
        {
            // Overwrites an existing attribute instead of appending a second one with the same
            // name.
            if (xmlNode.Attributes[name] != null)
            {
                xmlNode.Attributes[name].Value = value;
            }
            else
            {
                AppendNewAttribute(xmlNode, name, value);
            }
        }

        public static string GetLastTwoChars(this string keycode)
        {
            // Null, whitespace and strings of two characters or fewer come back unchanged; "AB12"
            // gives "12".
            if (!string.IsNullOrWhiteSpace(keycode) && keycode.Length > 2)
            {
                return keycode.Substring(keycode.Length - 2, 2);
            }
            else return keycode;
        }

        public static string GetSha256Hash(this string value)
        {
            using (var sh = SHA256.Create())
            {
                // The hash is taken over UTF-8 bytes. Its 32 bytes become 64 lowercase hex
                // characters.
                byte[] hash = sh.ComputeHash(Encoding.UTF8.GetBytes(value));
                var sb = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    byte b = hash[i];
                    sb.Append(b.ToString("x2")); 
                }

                return sb.ToString();
            }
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

            public static bool IsValidIndex<T>(this IList<T> array, int index)
        {
            // A null list or negative index is invalid, so TryGetValue returns false with
            // default(T).
            if (array is null || index < 0)
                return false;

            return index < array.Count;
        }

        public static bool IsFileLockedForWrite(this FileInfo file)
        {
            FileStream stream = null;
            try
            {
                // FileShare.None fails with an IOException while any other handle is open on the
                // file. A missing file also raises an IOException here and reports true.
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch(DirectoryNotFoundException e)
            {
                Logger.GetInstance().LogException(e, nameof(Extensions), nameof(GetAttributeValue));
                throw;
            }
            catch (IOException e)
            {
                Logger.GetInstance().LogException(e, nameof(Extensions), nameof(GetAttributeValue));
                return true;
            }
            finally
            {
                // Releases the exclusive handle so the check itself leaves the file unlocked.
                stream?.Close();
            }
            return false;
        }
    }
}
