using System.Collections.Generic;
using System.Security;
using System.Text;

namespace SecureClientCore
{
    /// <summary>
    /// The question(s) the question picker chose, as the page is handed them (GetNextQuestionSync): one item per
    /// question, and a return code that is 1 when no next question was found.
    /// </summary>
    public class CQuestionItem
    {
        private readonly List<string> m_items = new List<string>();

        public int returnCode;

        public void addQuestionItem(string questionPath, int questionVersion, string questionName, int sectionId, string sectionName)
        {
            m_items.Add(string.Format("<questionItem path=\"{0}\" version=\"{1}\" name=\"{2}\" sectionId=\"{3}\" sectionName=\"{4}\"/>",
                Escape(questionPath), questionVersion, Escape(questionName), sectionId, Escape(sectionName)));
        }

        public string ToXML()
        {
            var xml = new StringBuilder();
            xml.AppendFormat("<questionItems returnCode=\"{0}\">", returnCode);
            foreach (var item in m_items)
            {
                xml.Append(item);
            }
            xml.Append("</questionItems>");
            return xml.ToString();
        }

        private static string Escape(string value)
        {
            return SecurityElement.Escape(value ?? string.Empty);
        }
    }
}
