/*
 * Plain holder that SimilarNodeCount fills with a node, its parent's name and its child list.
 */
using System.Xml;

namespace Aliasing.LIB.AliasTerms.Model
{
    public class CMessageNode
    {
        public string ParentNode { get; set; }

        public XmlNode Node { get; set; }

        public XmlNodeList Children { get; set; }
    }
}
