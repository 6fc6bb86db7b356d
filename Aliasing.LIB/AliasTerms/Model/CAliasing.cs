/*
 * Builds lookup tables of keywords, messages, months, errors, permissions and question types from
 * an aliasing XML document, and answers message lookups from them. SetAliasing creates or keeps
 * the dictionaries, finds each section by element name and hands it to a set method. That method
 * turns the section's child elements into model objects keyed by their Name. Messages are walked
 * recursively, so nested group elements become dotted name prefixes, and duplicates at one level
 * raise CDuplicateNodesException. Until SetAliasing has run, every dictionary property returns
 * null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Aliasing.LIB.Utilities;

namespace Aliasing.LIB.AliasTerms.Model
{
	public class CAliasing
	{
		#region fields

		private Dictionary<string, CKeyword> m_keywords;
		private Dictionary<string, CMessage> m_messages;
		private Dictionary<string, CMonth> m_months;
		private Dictionary<string, CError> m_errors;
		private Dictionary<string, CPermission> m_permissions;
		private Dictionary<string, CQuestionType> m_questionTypes;
		private string m_numeralType;

		#endregion

		#region properties

		public Dictionary<string, CKeyword> Keywords
		{
			get { return m_keywords; }
		}

		public Dictionary<string, CMessage> Messages
		{
			get { return m_messages; }
		}

		public Dictionary<string, CMonth> Months
		{
			get { return m_months; }
		}

		public Dictionary<string, CError> Errors
		{
			get { return m_errors; }
		}

		public Dictionary<string, CPermission> Permissions
		{
			get { return m_permissions; }
		}

		public Dictionary<string, CQuestionType> QuestionTypes
		{
			get { return m_questionTypes; }
		}

		#endregion

		#region methods

		private void setKeywords(XmlNode keywordsXml)
		{
			// A missing keywords section, or one with no <word> children, adds nothing; keywords
			// already stored are kept.
			var keywords = keywordsXml == null ? null : keywordsXml.SelectNodes("word");
			if (keywords == null)
			{
				return;
			}

			for (int i = 0, ii = keywords.Count; i < ii; i++)
			{
				setKeyword(keywords[i]);
			}
		}

		private void setKeyword(XmlNode keywordXml)
		{
			var aKeyword = new CKeyword(keywordXml);
			// A keyword with no name is dropped, and a repeated name replaces the earlier entry.
			if (!string.IsNullOrEmpty(aKeyword.Name))
			{
				m_keywords[aKeyword.Name] = aKeyword;
			}
		}

		private void setMonths(XmlNode monthsXml)
		{
			if (monthsXml != null)
			{
				var months = monthsXml.ChildNodes;

				for (int i = 0, ii = months.Count; i < ii; i++)
				{
					setMonth(months[i]);
				}
			}
		}

		private void setMonth(XmlNode monthXml)
		{
			// Whitespace text and comment nodes among the children are skipped; only elements
			// become months.
			if (monthXml.NodeType == XmlNodeType.Element)
			{
				var month = new CMonth(monthXml);
				m_months[month.Name] = month;
			}
		}

		private void setErrors(XmlNode errrosXml)
		{
			if (errrosXml != null)
			{
				var errors = errrosXml.ChildNodes;

				for (int i = 0, ii = errors.Count; i < ii; i++)
				{
					setError(errors[i]);
				}
			}
		}

		private void setError(XmlNode errorXml)
		{
			// Error keys are the element name plus the id attribute, so <error id="login"> gives
			// "error.login"; a later element with the same key overwrites the earlier one.
			if (errorXml.NodeType == XmlNodeType.Element)
			{
				var error = new CError(errorXml);
				m_errors[error.Name] = error;
			}
		}

		private void setPermissions(XmlNode permissionsXml)
		{
			if (permissionsXml != null)
			{
				var permissions = permissionsXml.ChildNodes;

				for (int i = 0, ii = permissions.Count; i < ii; i++)
				{
					setPermission(permissions[i]);
				}
			}
		}

		private void setPermission(XmlNode permissionXml)
		{
			if (permissionXml.NodeType == XmlNodeType.Element)
			{
				var permission = new CPermission(permissionXml);
				m_permissions[permission.Name] = permission;
			}
		}

		private void setQuestionTypes(XmlNode questionTypeXml)
		{
			if (questionTypeXml != null)
			{
				var questionTypes = questionTypeXml.ChildNodes;

				for (int i = 0, ii = questionTypes.Count; i < ii; i++)
				{
					setQuestionType(questionTypes[i]);
				}
			}
		}

		private void setQuestionType(XmlNode questionTypeXml)
		{
			if (questionTypeXml.NodeType == XmlNodeType.Element)
			{
				var questionType = new CQuestionType(questionTypeXml);
				m_questionTypes[questionType.Name] = questionType;
			}
		}

		private void setMessages(XmlNode messagesXml, string pathString = "")
		{
			var messages = messagesXml.ChildNodes;
			var messagesLen = messages.Count;

			// A non-empty prefix gets a dot. A group "login" therefore yields names like
			// "login.title", and a nested group "form" inside it yields "login.form.title".
			if (pathString.Length > 0)
			{
				pathString += ".";
			}

			for (var i = 0; i < messagesLen; i++)
			{
				var messageNode = messages[i];

				if (messageNode.NodeType == XmlNodeType.Comment)
				{
					continue;
				}

				if (messageNode.Name == "message")
				{
					XmlNode nameNode = null;
					foreach (XmlNode childNode in messageNode.ChildNodes)
					{
						if (childNode.Name == "name")
						{
							nameNode = childNode;
							break;
						}
					}

					// Counts the <name> children inside this one message whose content matches
					// this name, so a message with two identical <name> elements is rejected.
					var similarMessages = CUtilityMethods.SimilarNodeCount(
						messageNode.ChildNodes,
						nameNode.Name,
						nameNode.InnerXml);

					if (similarMessages > 1)
					{
						throw new CDuplicateNodesException(
							string.Format(
								CultureInfo.InvariantCulture,
								"There are {0} nodes for the alias path {1}{2}",
								similarMessages.ToString(CultureInfo.InvariantCulture),
								pathString,
								nameNode.InnerText));
					}

					addMessage(messageNode, pathString);
				}
				else
				{
					// Any other element is treated as a group. Sibling elements with the same
					// element name and identical inner XML count as duplicates; otherwise the walk
					// descends with the group name added to the path.
					var similarNodes = CUtilityMethods.SimilarNodeCount(messages, messageNode.Name, messageNode.InnerXml);

					if (similarNodes > 1)
					{
						throw new CDuplicateNodesException(
							string.Format(
								CultureInfo.InvariantCulture,
								"There are {0} nodes for the alias path {1}{2}",
								similarNodes.ToString(CultureInfo.InvariantCulture),
								pathString,
								messageNode.Name));
					}

					setMessages(messageNode, pathString + messageNode.Name);
				}
			}
		}

		private void addMessage(XmlNode messageNode, string path)
		{
			var message = new CMessage(messageNode, path);
			// The full dotted path is the key, so a name only clashes with one under the same
			// path, and a clash overwrites the earlier message.
			m_messages[message.Name] = message;
		}

		/// <summary>
		/// Clears all the stored items when requested (or when nothing is stored yet) and then
		/// repopulates them.
		/// </summary>
		public void SetAliasing(
			XmlDocument aliasingXml,
			string numeralType,
			bool clearAll = false)
		{
			// Passing clearAll replaces every dictionary; otherwise later calls merge into the
			// existing ones, adding new keys and overwriting matching ones. The dictionaries are
			// created before the null check, so a null document on the first call leaves them
			// empty rather than null.
			if (clearAll || (m_keywords == null))
			{
				m_keywords = new Dictionary<string, CKeyword>();
				m_messages = new Dictionary<string, CMessage>();
				m_months = new Dictionary<string, CMonth>();
				m_errors = new Dictionary<string, CError>();
				m_permissions = new Dictionary<string, CPermission>();
				m_questionTypes = new Dictionary<string, CQuestionType>();
			}

			if (aliasingXml == null)
			{
				throw new ArgumentNullException("aliasingXml");
			}

			// Set the keywords.
			var keywordsXml = aliasingXml.SelectSingleNode("//keywords");
			// The // XPath takes the first <keywords> element anywhere in the document, not only
			// under the root, and each section below is found the same way.
			setKeywords(keywordsXml);

			// Set the messages.
			var messagesXml = aliasingXml.SelectSingleNode("//messages");
			// A document with no <messages> element skips this step.
			if (messagesXml != null)
			{
				setMessages(messagesXml);
			}

			// Set the months.
			var monthsXml = aliasingXml.SelectSingleNode("//months");
			setMonths(monthsXml);

			// Set the errors.
			var errorsXml = aliasingXml.SelectSingleNode("//errors");
			setErrors(errorsXml);

			var permissionsXml = aliasingXml.SelectSingleNode("//permissions");
			setPermissions(permissionsXml);

			var questiontypesXml = aliasingXml.SelectSingleNode("//questiontypes");
			setQuestionTypes(questiontypesXml);

			m_numeralType = numeralType;
		}

		/// <summary>
		/// Get a message from the stored messages.
		/// </summary>
		/// <param name="messageName">The message name.</param>
		/// <param name="defaultMessage">The default message to fallback on if the message could not be found.</param>
		/// <returns>The message stored with the message name</returns>
		public string GetMessage(string messageName, string defaultMessage)
		{
			// A null or empty default becomes an empty string, so neither fallback path returns
			// null.
			if (string.IsNullOrEmpty(defaultMessage))
			{
				defaultMessage = string.Empty;
			}

			// Before SetAliasing has run, the default is returned as is, without keyword
			// expansion.
			if (m_messages == null)
			{
				return defaultMessage;
			}

			CMessage message;
			if (!m_messages.TryGetValue(messageName, out message) || message == null)
			{
				// For an unknown name, bracketed keywords in the default are expanded. For
				// example, "Add [cat(a,l)]" becomes "Add a cat" when a CAT keyword has singular
				// "cat" and usesAn unset.
				return CUtilityMethods.GetMessageFromScript(defaultMessage, m_keywords);
			}
			return message.Message;
		}

		/// <summary>
		/// Converts numbers into a different numeral type.
		/// Currently only supports Arabic.
		/// </summary>
		/// <param name="str">The string to convert.</param>
		/// <returns>The string with the numbers converted.</returns>
		public string ConvertNumbers(string str)
		{
			// Uses the numeral type from the last SetAliasing call; with none stored, or any type
			// other than "ar", the text comes back unchanged.
			return CNumeralTypes.ConvertNumbers(str, m_numeralType);
		}

		#endregion
	}
}
