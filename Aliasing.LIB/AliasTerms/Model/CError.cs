/*
 * Represents one error text, built either empty by XmlSerializer or from an element whose name and
 * id attribute form its lookup Name. The raw text keeps its bracketed keywords until SetKeywords
 * expands them into errorMessage.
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
    public class CError
    {
        private String m_Name;
        private String m_ErrorMessageWithKeywords;

        [XmlAttribute("id")]
        public string id { get; set; }

        [XmlText]
        public String errorMessage { get; set; }

        public CError()
        {
            id = string.Empty;
            errorMessage = string.Empty;
        }

        public CError(XmlNode errorNode)
        {
            if (errorNode == null)
            {
                throw new ArgumentNullException("errorNode");
            }

            id = errorNode.Attributes["id"].Value;
            m_Name = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", errorNode.Name, id);
            m_ErrorMessageWithKeywords = errorNode.InnerText;
        }

        public String Name
        {
            get { return m_Name; }
        }

        public void SetKeywords(Dictionary<string, CKeyword> keywords)
        {
            // Always expands from the raw text, so calling again with other keywords re-derives
            // errorMessage rather than stacking changes; until then errorMessage stays null for an
            // instance read from a node.
            errorMessage = CUtilityMethods.GetMessageFromScript(m_ErrorMessageWithKeywords, keywords);
        }
    }
}
