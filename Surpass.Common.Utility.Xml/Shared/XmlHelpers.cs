using System.IO;
using System.Xml;

// ReSharper disable once CheckNamespace
namespace Surpass.Common.Utility.Xml.Shared {
    /// <summary>
    /// Shared XML Schema Helper Methods
    /// </summary>
    internal static class XmlHelpers
    {
        /// <summary>
        /// Create Secure XML Reader from a String
        /// </summary>
        internal static XmlReader CreateStringReader(string text)
        {
            var responseRr = new StringReader (text);
            var settings = new XmlReaderSettings
                           {
                               DtdProcessing = DtdProcessing.Ignore,
                           };
            // CloseInput is not set here, so the string reader is left for collection; it holds no
            // external resource.
            return XmlReader.Create (responseRr, settings);
        }

        /// <summary>
        /// Create Secure XML Reader from a File
        /// </summary>
        internal static XmlReader CreateStreamReader(string filePath)
        {
                // The true argument lets a byte order mark choose the encoding, falling back to
                // UTF-8 when there is none.
                var responseRr = new StreamReader (filePath, true);
                var settings = new XmlReaderSettings
                           {
                               DtdProcessing = DtdProcessing.Ignore,
                               CloseInput = true,
                           };
                return XmlReader.Create (responseRr, settings);
        }
    }
}
