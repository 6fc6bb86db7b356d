/*
 * Expands bracketed keyword references in message scripts, counts duplicate XML nodes for the
 * message loader, and merges dictionaries. GetMessageFromScript finds each [word], upper-cases it
 * and asks getKeyword for its text. getKeyword looks the keyword up and renders it with any
 * options listed in parentheses, and the result then goes through numeral conversion.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Aliasing.LIB.AliasTerms.Model;

namespace Aliasing.LIB.Utilities
{
	internal static class CUtilityMethods
	{
		private static void updateDictionary<T>(KeyValuePair<string, T> pair, Dictionary<string, T> editableDictionary)
		{
			// Adds new keys and overwrites existing ones, so the incoming value always wins.
			if (editableDictionary.ContainsKey(pair.Key))
			{
				editableDictionary[pair.Key] = pair.Value;
			}
			else
			{
				editableDictionary.Add(pair.Key, pair.Value);
			}
		}

		private static string getKeyword(string keywordString, Dictionary<string, CKeyword> keywords)
		{
			int indexOfOpenParenthesis = keywordString.IndexOf("(", StringComparison.InvariantCulture);
			CKeyword keyword = null;
			if (indexOfOpenParenthesis == -1)
			{
				if (keywords.ContainsKey(keywordString))
				{
					keyword = keywords[keywordString];
				}

				// Without parentheses, an unknown keyword becomes an empty string, and a known one
				// renders as its singular with the first letter capitalised.
				if (keyword == null)
				{
					return string.Empty;
				}

				return keyword.GetString();
			}
			else
			{
				// Options are parsed only when the first ")" is the last character; otherwise the
				// upper-cased word is returned unchanged.
				if (keywordString.IndexOf(")", StringComparison.InvariantCulture) == keywordString.Length - 1)
				{
					// Example format: KEY(a,p,c) 
					// a = does the string have an 'a' or 'an' in it? 
					// p = is the key plural or not?
					// l = do not capitalise the first character
					// c = capitalise all main words in the keyword
					// u = convert the string to uppercase
					var additions = keywordString.Substring(
						indexOfOpenParenthesis + 1,
						keywordString.Length - indexOfOpenParenthesis - 2).Split(',');

					var indefiniteArticle = StringUtils.DoesStringExist(additions, "a");
					var plural = StringUtils.DoesStringExist(additions, "p");
					// True unless "l" is given, and passed as GetString's capitalise flag, so
					// "[cat(l)]" keeps the singular's own case.
					var lowercase = !StringUtils.DoesStringExist(additions, "l");
					var capitaliseAllFirstChars = StringUtils.DoesStringExist(additions, "c");
					var uppercase = StringUtils.DoesStringExist(additions, "u");

					// An option of exactly "pm" makes the reference render as an empty string; "p"
					// and "pm" are told apart because the compare is whole-string.
					var possClosingPm = !StringUtils.DoesStringExist(additions, "pm");
					if (possClosingPm)
					{
						string keywordWithoutTrailingElements = keywordString.Substring(
							0,
							indexOfOpenParenthesis);

						// Unlike the bare form, a parenthesised reference to an unknown keyword
						// throws CMissingKeywordException.
						if (
								!keywords.TryGetValue(
								keywordWithoutTrailingElements.ToUpper(CultureInfo.InvariantCulture),
								out keyword) ||
								keyword == null)
						{
							throw new CMissingKeywordException(
								string.Format(
									CultureInfo.InvariantCulture,
									"There is a message that refers to a keyword that does not exist: {0}",
									keywordString));
						}

						return keyword.GetString(plural, indefiniteArticle, lowercase, capitaliseAllFirstChars, uppercase);
					}
					else
					{
						return string.Empty;
					}
				}
				else
				{
					return keywordString;
				}
			}
		}

		public static Dictionary<string, T> CompareAndSynchroniseDictionary<T>(
			Dictionary<string, T> editableDictionary,
			Dictionary<string, T> newDictionary)
		{
			// Merges in place and returns the same editable instance; a null new dictionary leaves
			// it unchanged.
			if (newDictionary != null)
			{
				foreach (KeyValuePair<string, T> pair in newDictionary)
				{
					updateDictionary(pair, editableDictionary);
				}
			}

			return editableDictionary;
		}

		public static int SimilarNodeCount(
			XmlNodeList allNodes,
			string nodeNameToFind,
			string nodeValueToFind)
		{
			var index = 0;
			if ((allNodes == null) || (allNodes.Count == 0))
			{
				return index;
			}

			var messageNodesDictionary = new Dictionary<string, CMessageNode>();
			for (int i = 0; i < allNodes.Count; i++)
			{
				messageNodesDictionary.Add(
					i.ToString(CultureInfo.InvariantCulture),
					new CMessageNode
					{
						Node = allNodes.Item(i),
						ParentNode = allNodes.Item(i).ParentNode.Name,
						Children = allNodes.Item(i).ChildNodes
					});
			}

			XmlNode singleMessageNode = null;

			// Takes the first node matching both name and inner XML as the reference, then counts
			// every match whose parent has the same name as the reference's parent. Three
			// identical <name>x</name> children of one message give 3, and no match gives 0
			// because the parent test is never reached.
			foreach (string vMessageNode in messageNodesDictionary.Keys)
			{
				if ((messageNodesDictionary[vMessageNode].Node.Name == nodeNameToFind) &&
					(messageNodesDictionary[vMessageNode].Node.InnerXml == nodeValueToFind))
				{
					singleMessageNode = messageNodesDictionary[vMessageNode].Node;
					break;
				}
			}

			foreach (var vMessageNode in messageNodesDictionary.Keys)
			{
				if ((messageNodesDictionary[vMessageNode].Node.Name == nodeNameToFind) &&
					(messageNodesDictionary[vMessageNode].Node.InnerXml == nodeValueToFind) &&
					(singleMessageNode.ParentNode.Name == messageNodesDictionary[vMessageNode].ParentNode))
				{
					index++;
				}
			}

			return index;
		}

		public static string GetMessageFromScript(string str, Dictionary<string, CKeyword> keywords)
		{
			// No numeral type is passed, so digits are left as written.
			return GetMessageFromScript(str, keywords, string.Empty);
		}

		public static string GetMessageFromScript(
			string str,
			Dictionary<string, CKeyword> keywords,
			string numeralType)
		{
			IList<string> words = StringUtils.FindWordsInSquareBrackets(str);
			foreach (string word in words)
			{
				// Words are upper-cased to match keyword keys, but the original spelling is used
				// to find the text to replace.
				string keyword = getKeyword(word.ToUpper(CultureInfo.InvariantCulture), keywords);
				str = str.Replace("[" + word + "]", keyword);
			}

			return CNumeralTypes.ConvertNumbers(str, numeralType);
		}
	}
}
