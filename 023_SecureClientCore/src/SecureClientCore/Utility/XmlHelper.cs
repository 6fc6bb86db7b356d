/*
 * Converts between XML text and objects, and edits item lists held in an XDocument. SerializeToXml
 * writes a value with XmlSerializer, leaving out the declaration and namespace attributes, and
 * DeserializeXml reads it back. The two XDocument extensions use them to swap one item element for
 * a freshly serialized Item and to read a section's items as Item objects. Replacements go through
 * a single static lock.
 */
using SecureClientCore.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;

namespace SecureClientCore.Utility
{
    public static class XmlHelper
    {
        public static string GetResponseXml(string root, Dictionary<string, object> parameters)
        {
            // Each entry becomes a child named by its key and holding the value's text, e.g. root
            // "r" with {a: 1} gives "<r><a>1</a></r>"; keys must be valid XML names.
            var xml = new XElement(root);
            foreach (var param in parameters)
            {
                xml.Add(new XElement(param.Key, param.Value));
            }

            var xdoc = new XDocument(xml);
           
            return xdoc.ToString(SaveOptions.DisableFormatting);
        }

        public static string EscapeSpecialCharacters(string xml)
        {
         
                // &amp; is replaced first, so "&amp;lt;" ends as "<"; every backslash is removed.
                return xml.Replace("&amp;", "&")
                               .Replace("&gt;", ">")
                               .Replace("&lt;", "<")
                               .Replace("\\","")
                               .Replace("&quot;", "\"");         
        }

        public static string SerializeToXml<T>(T value)
        {
            var ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace keeps XmlSerializer from adding its
            // default xmlns:xsi and xmlns:xsd attributes.
            ns.Add("", "");

            string result;
            using (var textWriter = new StringWriter())
            {
                using (var output = XmlWriter.Create(textWriter, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    var xmlSer = new XmlSerializer(typeof(T));
                    xmlSer.Serialize(output, value, ns);
                    result = textWriter.ToString();
                }
            }

            return result;
        }

        public static T DeserializeXml<T>(string xml)
        {
            // An empty string is refused with the same ArgumentNullException as null.
            if (string.IsNullOrEmpty(xml))
            {
                throw new ArgumentNullException("xml");
            }
            var xmlSer = new XmlSerializer(typeof(T));
            return (T)xmlSer.Deserialize(new StringReader(xml));
        }

        private static readonly object ReplaceWithLock = new object();

        public static void WriteItemsToXml(this XDocument document, string sectionId, Item item)
        {
            if (string.IsNullOrEmpty(sectionId))
                throw new ArgumentNullException("sectionId");
            if (item == null)
                throw new ArgumentNullException("item");

            // Serializing and re-parsing gives a standalone element that can replace the old one.
            var updateWith = XDocument.Parse(SerializeToXml(item)).Root;

            // The lookup shares the lock with the replace, so items marked in parallel don't read
            // the document while another one is replaced.
            lock (ReplaceWithLock)
            {
                // The matching section, and an item in it whose id equals item.Id, must already be
                // in the document, because the found element is replaced directly.
                var elementToUpdate = document.Descendants("section")
                    .Where(a => a.Attribute("id").Value == sectionId)
                    .Elements("item")
                    .FirstOrDefault(a => a.Attribute("id").Value == item.Id);

                elementToUpdate.ReplaceWith(updateWith);
            }
        }

        public static List<Item> ReadItemsFromXml(this XDocument document, string sectionId)
        {
            if (string.IsNullOrEmpty(sectionId))
                throw new ArgumentNullException("sectionId");

            // Empty delivered elements are deleted from the whole document, not just this section,
            // before the items are read.
            document.Descendants().Where(a => a.Name == "delivered" && !a.HasElements).Remove();

            // Items whose type attribute is "-2" are left out.
            var items = document.Descendants("section").Where(a => a.Attribute("id").Value == sectionId).Elements("item").Where(a => a.Attribute("type").Value != "-2"); 

            return items.Select(a => DeserializeXml<Item>(a.ToString())).ToList();
        }
    }
}
