using System.Xml.Linq;
using Surpass.Common.Utility.Xml.Shared;

// ReSharper disable once CheckNamespace
namespace Surpass.Common.Utility.Xml.XDocument {

    /// <summary>
    /// XDocument Object and Helper Methods
    /// </summary>
    public static class XDocumentZalnolia
    {       
        /// <summary>
        /// Create XDocument from Text (SecureLoad)
        /// </summary>
        public static System.Xml.Linq.XDocument SafeParse(string text)
        {
            // The XDocument is fully built before the reader is disposed, so it holds no link to
            // the input.
            using (var reader = XmlHelpers.CreateStringReader (text))
            return (System.Xml.Linq.XDocument.Load (reader));
        }

        /// <summary>
        /// Create XDocument from File (SecureLoad)
        /// </summary>
        public static System.Xml.Linq.XDocument SafeLoad(string filePath)
        {
            // Disposing the reader also closes the file, because the reader was created with
            // CloseInput set.
            using (var reader = XmlHelpers.CreateStreamReader (filePath))
                return (System.Xml.Linq.XDocument.Load (reader));
        }
    }
}
