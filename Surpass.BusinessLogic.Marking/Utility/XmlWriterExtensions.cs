using System.Xml;
using System.Xml.Linq;

namespace Surpass.BusinessLogic.Marking.Utility
{
    /// <summary>
    /// XmlWriterExtensions class
    /// </summary>
    public static class XmlWriterExtensions
    {

        /// <summary>
        /// Method sets the given attribute from XDocument to the XmlWriter element
        /// </summary>
        /// <param name="xmlWriter">XmlWriter object</param>
        /// <param name="attributeName">attribute name</param>
        /// <param name="sourceElement">source XElement</param>
        public static void SafeWriteAttributeString(this XmlWriter xmlWriter, string attributeName,
            XElement sourceElement)
        {
            // A missing source attribute is skipped, so the written element never gets an empty
            // attribute in its place.
            if (sourceElement.Attribute(attributeName) != null)
            {
                xmlWriter.WriteAttributeString(attributeName, sourceElement.Attribute(attributeName).Value);
            }
        }
    }
}
