/*
 * Represents one month label read from an element, keyed by element name plus text, so
 * <jan>January</jan> gives Name "jan.January". The parameterless constructor serves XmlSerializer.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using Aliasing.LIB.Utilities;

namespace Aliasing.LIB.AliasTerms.Model
{
	[Serializable]
	public class CMonth
	{
		private string m_Name;

		[XmlText]
		public string month { get; set; }

		public CMonth()
		{
			month = string.Empty;
		}

		public CMonth(XmlNode monthNode)
		{
			if (monthNode == null)
			{
				throw new ArgumentNullException("monthNode");
			}

			m_Name = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", monthNode.Name, monthNode.InnerText);
			month = monthNode.InnerText;
		}

		public String Name
		{
			get { return m_Name; }
		}
	}
}
