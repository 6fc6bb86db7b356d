/*
 * Represents one permission text keyed by element name and id attribute, built either empty by
 * XmlSerializer or from an XML element.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using Aliasing.LIB.Utilities;

namespace Aliasing.LIB.AliasTerms.Model
{
    [Serializable]
    public class CPermission
    {
        private String m_Name;

        [XmlText]
        public String permission { get; set; }

        [XmlAttribute("id")]
        public string id { get; set; }

        public CPermission()
        {
            permission = string.Empty;
            id = string.Empty;
        }

        public CPermission(XmlNode permissionNode)
        {
            if (permissionNode == null)
            {
                throw new ArgumentNullException("permissionNode");
            }

            // The id attribute is required and, with the element name, forms the key, so
            // <permission id="edit"> gives "permission.edit".
            id = permissionNode.Attributes["id"].Value;
            m_Name = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", permissionNode.Name, id);
            permission = permissionNode.InnerText;
        }

        public String Name
        {
            get { return m_Name; }
        }

        public void SetKeywords(Dictionary<string, CKeyword> keywords)
        {
            // Overwrites the text in place, so a second call works on the already expanded text,
            // not the original.
            permission = CUtilityMethods.GetMessageFromScript(permission, keywords);
        }
    }
}
