using System.Xml;
using Surpass.Common.Utility.Xml.Shared;

// ReSharper disable once CheckNamespace
namespace Surpass.Common.Utility.Xml.XmlDocument {
    /// <summary>
    /// XMLDocument Object and Helper Methods
    /// </summary>
    public static class XmlDocumentZalnolia
    {       
        /// <summary>
        /// Create XmlDocument from Text (SecureLoad)
        /// </summary>
        public static System.Xml.XmlDocument SafeLoadXml(string text)
        {
            using (XmlReader reader = XmlHelpers.CreateStringReader (text))
            {
                // Clearing the resolver stops the document from fetching any external resource
                // while loading.
                var result = new System.Xml.XmlDocument {XmlResolver = null};
                result.Load (reader);
                return (result);
            }
        }

        /// <summary>
        /// Create XmlDocument from File (SecureLoad)
        /// </summary>
        public static System.Xml.XmlDocument SafeLoad(string filePath)
        {
            using (XmlReader reader = XmlHelpers.CreateStreamReader (filePath))
            {
                // Same as for text: no resolver, and the reader has already been set to ignore
                // DTDs.
                var result = new System.Xml.XmlDocument {XmlResolver = null};
                result.Load (reader);
                return (result);
            }
        }
    }
}
