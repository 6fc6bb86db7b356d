/*
 * Parses a request XML document and takes its root's name attribute as Name. When a nested node
 * has non-empty text, that text goes to CFlashArguments for decryption and parsing.
 */
using System.Xml;

namespace SecureClientCore.Utility;

public class CFlashRequest
{
    public CFlashRequest(string request)
    {
        var xmlDocument = new XmlDocument();
        xmlDocument.LoadXml(request);
        var xmlNode = xmlDocument.SelectSingleNode(qb.fiw(165590));
        if (xmlNode != null)
        {
            var xmlNode2 = xmlNode.SelectSingleNode(qb.fiw(165546));
            if (xmlNode2 != null)
            {
                var innerText = xmlNode2.InnerText;
                if (innerText != string.Empty)
                {
                    Arguments = new CFlashArguments(innerText);
                }
            }
        }

        // Arguments is never left null: when the node or its text is missing or empty, it gets an
        // empty CFlashArguments.
        if (Arguments == null)
        {
            Arguments = new CFlashArguments();
        }

        Name = "";
        if (xmlDocument.DocumentElement != null)
        {
            Name = xmlDocument.DocumentElement.Attributes[qb.fiw(165539)].Value;
        }
    }

    public string Name { get; set; }

    public CFlashArguments Arguments { get; set; }
}
