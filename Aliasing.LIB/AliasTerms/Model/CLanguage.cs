using System;
using System.Xml;
using System.Xml.Serialization;
using Aliasing.LIB.Utilities;

namespace Aliasing.LIB.AliasTerms.Model
{
	[Serializable]
	public class CLanguage
	{
		#region fields

		// The name attribute in the xml.
		[XmlAttribute("name")]
		public String name { get; set; }

		// The value for the select dropdown.
		[XmlText]
		public String displayName { get; set; }

		// The default language must exist at the minimal, and is the default language that documents 
		// will be loaded in.
		[XmlAttribute("def")]
		public String isdefault { get; set; }

		// If the language is right-to-left rather than left-to-right.
		[XmlIgnore]
		private String direction { get; set; }

		// Serialized form of the right-to-left setting.
		[XmlAttribute("rtl")]
		public String rtl
		{
			get { return direction; }
			set { direction = value; }
		}

		// If the documents will use this langauge.
		[XmlAttribute("used")]
		public String isused { get; set; }

		// The numeral type. An empty string is for the default i.e. 0,1,2,3...
		// ar for Arabic
		[XmlAttribute("nt")]
		public String numeralType { get; set; }

		#endregion

		#region constructors

		public CLanguage()
		{
			name = string.Empty;
			displayName = string.Empty;
			isdefault = string.Empty;
			direction = string.Empty;
			isused = string.Empty;
			numeralType = string.Empty;
		}

		public CLanguage(XmlNode langNode)
		{
			if (langNode == null)
			{
				throw new ArgumentNullException("langNode");
			}

			// The "name" and "used" attributes are required; "def" defaults to "0".
			name = langNode.Attributes["name"].Value;
			displayName = langNode.InnerText;
			isdefault = langNode.Attributes["def"] != null ? langNode.Attributes["def"].Value : "0";
			direction = "0";
			isused = langNode.Attributes["used"].Value;

			if ((langNode.Attributes["rtl"] != null) && (langNode.Attributes["rtl"].Value == "1"))
			{
				direction = "1";
			}

			setNumeralType(langNode);
		}

		#endregion

		#region methods

		/// <summary>
		/// If the language is right-to-left or left-to-right.
		/// </summary>
		public bool RTL
		{
			get { return direction == "1"; }
		}

		public bool IsDefault
		{
			get { return isdefault == "1"; }
		}

		/// <summary>
		/// Any value other than "ar" falls back to the default numeral type.
		/// </summary>
		private void setNumeralType(XmlNode langNode)
		{
			if (langNode.Attributes["nt"] == null)
			{
				numeralType = "";
			}
			else
			{
				if (langNode.Attributes["nt"].Value == "ar")
				{
					numeralType = "ar";
				}
				else
				{
					numeralType = "";
				}
			}
		}

		#endregion
	}
}
