/*
 * Converts between objects and XML text, and reads or updates Item entries inside Section elements
 * of an XDocument. SerializeToXml produces a bare element with no declaration or namespace
 * attributes. WriteItemsToXml parses that element into an XElement to replace an existing Item.
 * ReadItemsFromXml runs each matching Item through DeserializeXml. Both section methods are
 * extension methods that change the document passed in.
 */
using SecureClientCore.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace SecureClientCore.Utility
{
    public static class XmlHelper
    {
        public static string GetResponseXml(string root, Dictionary<string, object> parameters)
        {
            var xml = new XElement(root);
            // Each pair becomes one child element in enumeration order; root "R" with {"A": 1}
            // gives "<R><A>1</A></R>".
            foreach (var pair in parameters)
            {
                xml.Add(new XElement(pair.Key, pair.Value));
            }

            var document = new XDocument(xml);
            return document.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Turns the five XML entities back into characters; "&amp;amp;" is replaced last, so
        /// "&amp;amp;lt;" becomes the text "&amp;lt;" and not "&lt;".
        /// </summary>
        public static string EscapeSpecialCharacters(string xml) => xml.Replace("&gt;", ">")
                                                                       .Replace("&lt;", "<")
                                                                       .Replace("&apos;", "'")
                                                                       .Replace("&quot;", "\"")
                                                                       .Replace("&amp;", "&");
        public static string SerializeToXml<T>(T value)
        {
            var serializer = new XmlSerializer(typeof(T));
            var xmlns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops the serializer from adding
            // xmlns:xsi and xmlns:xsd attributes.
            xmlns.Add(string.Empty, string.Empty);
            using (var stringWriter = new StringWriter())
            using (XmlWriter writer = XmlWriter.Create(stringWriter, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                serializer.Serialize(writer, value, xmlns);
                return stringWriter.ToString();
            }
        }

        public static T DeserializeXml<T>(string xml)
        {
            // Null and empty input both throw ArgumentNullException.
            if (string.IsNullOrEmpty(xml)) throw new ArgumentNullException(nameof(xml));

            var serializer = new XmlSerializer(typeof(T));
            return (T)serializer.Deserialize(new StringReader(xml));
        }

        /// <summary>
        /// One lock object shared by every WriteItemsToXml call, whatever document it targets.
        /// </summary>
        private static readonly object ReplaceWithLock = new object();

        public static void WriteItemsToXml(this XDocument document, string sectionId, Item item)
        {
            if (string.IsNullOrEmpty(sectionId)) throw new ArgumentNullException(nameof(sectionId));
            if (item == null) throw new ArgumentNullException(nameof(item));

            // Takes the first Item with the same Id from any Section whose Id matches.
            XElement toUpdate =
                document.Descendants("Section")
                        .Where(a => a.Attribute("Id").Value == sectionId)
                        .Elements("Item")
                        .FirstOrDefault(a => a.Attribute("Id").Value == item.Id);

            // The item is serialized and parsed before the lock is taken, so only the replacement
            // itself runs under the lock.
            var newItem = XDocument.Parse(XmlHelper.SerializeToXml(item)).Root;

            bool lockTaken = false;

            try
            {
                Monitor.Enter(ReplaceWithLock, ref lockTaken);
                toUpdate.ReplaceWith(newItem);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(ReplaceWithLock);
                }
            }
        }

        public static List<Item> ReadItemsFromXml(this XDocument document, string sectionId)
        {
            if (string.IsNullOrEmpty(sectionId)) throw new ArgumentNullException(nameof(sectionId));

            // Removes every Section element that has no child elements from the caller's document
            // before the lookup.
            document.Descendants()
                    .Where(a => a.Name == "Section" && a.HasElements != true)
                    .Remove();

            // Items with no Id attribute or an empty one are skipped rather than deserialized.
            return document.Descendants("Section")
                           .Where(a => a.Attribute("Id").Value == sectionId)
                           .Elements("Item")
                           .Where(a => a.Attribute("Id") != null && !string.IsNullOrEmpty(a.Attribute("Id").Value))
                           .Select(a => DeserializeXml<Item>(a.ToString()))
                           .ToList();
        }
    }
}
