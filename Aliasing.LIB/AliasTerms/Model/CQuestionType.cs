/*
 * Represents one question type read from attributes only; id and name are both required. Name
 * combines the element name with the id, so <type id="q1" name="Free text"> gives "type.q1". The
 * parameterless constructor serves XmlSerializer.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Aliasing.LIB.Utilities;
using System.Globalization;

namespace Aliasing.LIB.AliasTerms.Model
{
    [Serializable]
    public class CQuestionType
    {
        private String m_Name;

        [XmlAttribute("name")]
        public string typeName { get; set; }

        [XmlAttribute("id")]
        public string id { get; set; }

        public CQuestionType()
        {
            typeName = string.Empty;
            id = string.Empty;
        }

        public CQuestionType(XmlNode questionTypeNode)
        {
            if (questionTypeNode == null)
            {
                throw new ArgumentNullException("questionTypeNode");
            }

            id = questionTypeNode.Attributes["id"].Value;
            typeName = questionTypeNode.Attributes["name"].Value;
            m_Name = String.Format(CultureInfo.InvariantCulture, "{0}.{1}", questionTypeNode.Name, id);
        }

        public String Name
        {
            get { return m_Name; }
        }
    }
}
