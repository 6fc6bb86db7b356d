using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
// ReSharper disable once CheckNamespace

namespace Surpass.Common.Utility.Xml.XmlSeralisation {
    /// <summary>
    ///     Wrap Serialisation and Deserialisation of XML (to same string) including supporting XML securelly
    /// </summary>
    public static class XmlSerialisation
    {
        /// <summary>
        ///     Convert Object to XML
        /// </summary>
        /// <param name="ns">Additional ns, if necessary</param>
        public static string Serialize<T>(T source, XmlSerializerNamespaces ns = null)
        {
            var sb = new StringBuilder ();
            var ser = new XmlSerializer (typeof (T));
           
            // The XML declaration is left out, so the returned text starts at the root element of
            // the serialised object.
            using (XmlWriter writer = XmlWriter.Create (sb, new XmlWriterSettings {OmitXmlDeclaration = true}))
            ser.Serialize (writer, source, ns);
          
            return sb.ToString ();
        }

        /// <summary>
        ///     Convert XML to Object
        /// </summary>
        /// <exception cref="System.InvalidOperationException">An error occurred during deserialization. The original exception is available using the System.Exception.InnerException property.</exception>
        public static T Deserialize<T>(string objectXML)
        {
            using (var objectSR = new StringReader (objectXML))
            {
                var settings = new XmlReaderSettings
                               {
                                   DtdProcessing = DtdProcessing.Ignore
                               };
                T retResult;
                // DTDs are ignored rather than processed, so entity declarations in the input are
                // never expanded.
                using (var reader = XmlReader.Create (objectSR, settings))
                {
                    var ser = new XmlSerializer (typeof (T));
                    // A root element that does not match T makes this throw
                    // InvalidOperationException; the reader and string reader are still disposed.
                    retResult = (T) ser.Deserialize (reader);
                }
                return retResult;
            }
        }
    }
}
