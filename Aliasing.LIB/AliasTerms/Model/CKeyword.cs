/*
 * Holds one keyword's singular and plural forms, read from XML, and renders them with optional
 * plural, indefinite article and capitalisation. The upper-cased Name is the lookup key used when
 * bracketed words in message scripts are expanded.
 */
using System;
using System.Globalization;
using System.Xml;
using Aliasing.LIB.Utilities;

namespace Aliasing.LIB.AliasTerms.Model
{
	public class CKeyword
	{
		#region fields

		private string m_name;
		private string m_singular;
		private string m_plural;
		/// <summary>
		/// True only when the usesAn attribute is exactly "1"; it picks "an" over "a".
		/// </summary>
		private bool m_usesAn;

		#endregion

		#region constructors

		public CKeyword(XmlNode keywordsNode)
		{
			initialise(keywordsNode);
		}

		#endregion

		#region publicProperties

		public string Name
		{
			get
			{
				return m_name;
			}
		}

		/// <summary>
		/// The string with an indefinite article i.e. "a [string]" or "an [string]"
		/// </summary>
		private string StringWithIndefiniteArticle
		{
			get
			{
				if (m_usesAn)
				{
					return string.Format(CultureInfo.InvariantCulture, "an {0}", m_singular);
				}
				else
				{
					return string.Format(CultureInfo.InvariantCulture, "a {0}", m_singular);
				}
			}
		}

		#endregion

		#region privateMethods

		private void initialise(XmlNode keywordsNode)
		{
			// A null node leaves Name null, which setKeyword in CAliasing treats as a keyword to
			// drop.
			if (keywordsNode != null)
			{
				// if <word><name>..</name><singular>..</singular>..</word>
				var possNode = keywordsNode;
				// Two layouts are accepted. One is a <word> with a <name> child, where usesAn is
				// read from its <singular> child; the other is an element whose own tag is the
				// keyword name, where usesAn sits on that element. In both, <singular> and
				// <plural> children must exist.
				if (keywordsNode.SelectSingleNode("./name") != null)
				{
					// set the keyword name
					m_name = keywordsNode.SelectSingleNode("./name").InnerText.ToUpper(CultureInfo.InvariantCulture);
					possNode = keywordsNode.SelectSingleNode("./singular");
				}
				else
				{
					m_name = keywordsNode.Name.ToUpper(CultureInfo.InvariantCulture);
				}

				m_singular = keywordsNode.SelectSingleNode("./singular").InnerText;
				m_plural = keywordsNode.SelectSingleNode("./plural").InnerText;
				if (possNode.Attributes["usesAn"] != null)
				{
					m_usesAn = possNode.Attributes["usesAn"].Value == "1";
				}
			}
		}

		#endregion

		#region publicMethods

		public string GetString(
			bool plural = false,
			bool withIndefiniteArticle = false,
			bool capitalise = true,
			bool capitaliseAll = false,
			bool uppercase = false)
		{
			// Plural wins over the indefinite article, and in each branch uppercase wins over
			// capitaliseAll, which wins over capitalise. For example, singular "apple" with usesAn
			// and withIndefiniteArticle gives "An apple", or "AN APPLE" with uppercase.
			if (plural)
			{
				if (uppercase)
				{
					return m_plural.ToUpper(CultureInfo.InvariantCulture);
				}
				else if (capitaliseAll)
				{
					return StringUtils.CapitaliseAllFirstCharacters(m_plural);
				}
				else if (capitalise)
				{
					return StringUtils.CapitaliseFirstChar(m_plural);
				}

				return m_plural;
			}
			else if (withIndefiniteArticle)
			{
				if (uppercase)
				{
					return StringWithIndefiniteArticle.ToUpper(CultureInfo.InvariantCulture);
				}
				else if (capitaliseAll)
				{
					return StringUtils.CapitaliseAllFirstCharacters(StringWithIndefiniteArticle);
				}
				else if (capitalise)
				{
					return StringUtils.CapitaliseFirstChar(StringWithIndefiniteArticle);
				}

				return StringWithIndefiniteArticle;
			}
			else
			{
				if (uppercase)
				{
					return m_singular.ToUpper(CultureInfo.InvariantCulture);
				}
				else if (capitaliseAll)
				{
					return StringUtils.CapitaliseAllFirstCharacters(m_singular);
				}
				else if (capitalise)
				{
					return StringUtils.CapitaliseFirstChar(m_singular);
				}

				return m_singular;
			}
		}

		#endregion
	}
}
