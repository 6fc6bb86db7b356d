/*
 * Represents one message: its dotted Name, its raw script and an optional pdfstyle, read from a
 * <message> element. The public fields carry XmlElement names so XmlSerializer writes them, while
 * the raw script is private and not serialized. For a node-built message, Message stays null until
 * SetKeywords expands the script.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Aliasing.LIB.Utilities;

namespace Aliasing.LIB.AliasTerms.Model
{
	[Serializable]
	public class CMessage
	{
		#region fields

		[XmlElement("name")]
		public String m_name;

		[XmlElement("script")]
		public String m_message;

		[XmlElement("pdfstyle")]
		public String m_pdfstyle;

		private String m_script;

		#endregion

		#region properties

		public String Name
		{
			get { return m_name; }
		}

		public string PDFName
		{
			get { return m_pdfstyle; }
		}

		public String Message
		{
			get { return m_message; }
		}

		#endregion

		#region construtors

		public CMessage()
		{
			m_name = string.Empty;
			m_message = string.Empty;
			m_pdfstyle = string.Empty;
		}

		public CMessage(XmlNode messageNode, string path)
		{
			m_name = path;
			m_pdfstyle = String.Empty;

			if (messageNode == null)
			{
				throw new ArgumentNullException("messageNode");
			}

			foreach (XmlNode subNode in messageNode.ChildNodes)
			{
				if (subNode.Name == "name")
				{
					// The path prefix from CAliasing comes first, so <name>title</name> under the
					// path "login." becomes "login.title".
					m_name += subNode.InnerText;
				}
				if (subNode.Name == "script")
				{
					m_script = subNode.InnerText;
				}
				if (subNode.Name == "pdfstyle")
				{
					m_pdfstyle = subNode.InnerText;
				}
			}

			// Literal backslash-n pairs in the script text become real newlines; the check only
			// looks for a backslash after the first character.
			if (m_script.IndexOf("\\", StringComparison.InvariantCulture) > 0)
			{
				// Allow for the xml serialiser
				m_script = m_script.Replace("\\n", "\n");
			}
		}

		#endregion

		#region methods

		public void SetKeywords(Dictionary<string, CKeyword> keywords)
		{
			m_message = CUtilityMethods.GetMessageFromScript(m_script, keywords);
		}

		#endregion
	}
}
