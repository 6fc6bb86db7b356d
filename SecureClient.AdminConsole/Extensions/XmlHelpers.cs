/*
 * Reads a named child element's text as a string, falling back to an empty string when that child
 * is missing.
 */
using System.Xml.Linq;

namespace SecureClient.AdminConsole.Extensions
{
    public static class XmlHelpers
    {
        public static string ReadElementValueSafe(this XElement node, string elementName)
        {
            var element = node.Element(elementName);
            if (element != null)
            {
                // Value joins the text of all descendant nodes, so a child that holds nested
                // elements yields their combined text.
                return element.Value;
            }

            return string.Empty;
        }
    }
}
