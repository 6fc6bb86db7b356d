/*
 * Rewrites a PDF-layout XML document according to a tag-changer config file, replacing each
 * configured element with a chain of new elements and optionally formatting text. The constructor
 * loads the config, choosing a client-specific file over the shared one, and keeps the caller's
 * document and alias table. Process first gives aliased fragments a style from the alias table and
 * makes image paths absolute. It then walks each config tag, finds the matching elements, and
 * either formats their text into the parent or rebuilds them through processTag, makeNewTag and
 * addClosedTags. The same document instance is changed in place and returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Xml.XPath;
using System.Globalization;

namespace ZALNOLIA.SecureAssess.Core.DocumentReport
{
	public class CXmlTagChanger
	{
		//This is the XML document that contains the config.
		private XmlDocument m_ChangerConfig = new XmlDocument();
		/// <summary>
		/// The constructor replaces this empty instance with the caller's document, which is then
		/// edited in place.
		/// </summary>
		private XmlDocument m_DocumentToProcess = new XmlDocument();
		/// <summary>
		/// Namespace URI bound to the "pdf" prefix in every query against the processed document.
		/// </summary>
		private const string pdfEngineNamespace = "http://www.tallcomponents.com/schemas/tallpdf/v3";

		private XPathDocument m_AliasingXml;
		private XPathNavigator m_AliasingXmlNavigator;
		private string m_clientName;

		public CXmlTagChanger(XmlDocument DocumentToProcess, XPathDocument AliasingXml, string clientName)
		{
			m_DocumentToProcess = DocumentToProcess;
			m_AliasingXml = AliasingXml;
			// The navigator is created once and reused for every alias lookup of text and style.
			m_AliasingXmlNavigator = m_AliasingXml.CreateNavigator();

			// Paths are built by joining strings onto the application base directory, with
			// backslash separators.
			string fullOverridePath = System.AppDomain.CurrentDomain.BaseDirectory + @"assets\shared\DocumentReport\XmlStyleSheets\TagChangerConfig.xml";
			string clientSpecificPath = System.AppDomain.CurrentDomain.BaseDirectory + @"assets\clientspecific\" + clientName + @"\DocumentReport\XmlStyleSheets\TagChangerConfig.xml";

			if (System.IO.File.Exists(clientSpecificPath))
			{
				fullOverridePath = clientSpecificPath;
			}

			// Load throws if the chosen file does not exist, so the shared config must be present
			// whenever the client has none.
			m_ChangerConfig.Load(fullOverridePath);
			m_clientName = clientName;
		}

		/// <summary>
		/// This function will parse the input document. This is usually a pdf xml document containing most of the pdf extension tags.
		/// It will then apply the customer specific transformation defined in the TagChangerConfig file to produce a document with 
		/// the correct tags to pass to the tall render service.
		/// </summary>
		/// <returns></returns>
		public XmlDocument Process()
		{
			// Each "tag" element in the config is one rule; rules run in document order, so a
			// later rule sees the output of earlier ones.
			XmlNodeList configTags = m_ChangerConfig.GetElementsByTagName("tag");

			//Get all the img tags and append the correct path for the image
			PreprocessAliasStyles();
			// Styles must be added before the rule loop so that aliased fragments are matched by
			// the style-specific queries below.
			setImagePaths();

			foreach (XmlNode configTag in configTags)
			{
				// Every config tag must carry both name and style attributes, otherwise this
				// throws.
				string tagName = configTag.Attributes["name"].Value;
				string style = configTag.Attributes["style"].Value;

				//This bit of xpath will get the ancestor of the description node so we know what tag the description relates to
				string descriptionXpath = String.Format("tags/tag[@name = '{0}' and @style='{1}']", tagName, style);
				bool isNullStyle = style == "normal";
				// A style of "normal" also matches elements with no style attribute; for example,
				// name "para" and style "normal" gives //pdf:para[@style='normal' or not(@style)].
				string documentXpath = isNullStyle == true ? String.Format("//pdf:{0}[@style='{1}' or not(@style)]", tagName, style) : String.Format("//pdf:{0}[@style='{1}']", tagName, style);

				string newTagName = getNewTagName(descriptionXpath);
				string newTagConfigText = getNewInnerText(descriptionXpath);
				// These values come from the rule's first node element, for example
				// tags/tag[...]/node/text() for the new name.
				bool isAliased = getIsAliased(descriptionXpath);
				bool isTextFormatOnly = getIsTextFormatOnly(descriptionXpath);
				// The same attribute list is shared by every matched element, which is why
				// makeNewTag clones each attribute before appending.
				List<XmlAttribute> newTagAttributes = getNewTagAttributes(descriptionXpath);

				//Now get the tags from the document
				XmlNamespaceManager documentNamespaceManager = new XmlNamespaceManager(m_DocumentToProcess.NameTable);
				documentNamespaceManager.AddNamespace("pdf", pdfEngineNamespace);

				XmlNodeList documentTags = m_DocumentToProcess.SelectNodes(documentXpath, documentNamespaceManager);
				//Now lets process all the items of the tag
				foreach (XmlNode documentTag in documentTags)
				{
					// A text-format-only rule removes the element and writes its formatted text
					// into the parent instead of building new tags.
					if (isTextFormatOnly)
					{
						formatTextTag(documentTag, descriptionXpath);
						continue;
					}

					processTag(documentTag, newTagName, newTagAttributes, tagName, style, newTagConfigText, isAliased);
				}
			}
			return m_DocumentToProcess;
		}

		private void setImagePaths()
		{
			XmlNamespaceManager documentNamespaceManager = new XmlNamespaceManager(m_DocumentToProcess.NameTable);
			documentNamespaceManager.AddNamespace("pdf", pdfEngineNamespace);
			XmlNodeList imgTagColl = m_DocumentToProcess.SelectNodes("//pdf:surpass_image", documentNamespaceManager);

			foreach (XmlNode img in imgTagColl)
			{
				XmlAttribute imgPathAttrib = img.Attributes["path"];
				// Each surpass_image must carry a path attribute; its value is treated as a path
				// relative to the PDF asset folders.
				string val = imgPathAttrib.Value;
				//Check for client specific

				string clientSpecific = System.AppDomain.CurrentDomain.BaseDirectory + @"assets\clientspecific\" + m_clientName + @"\DocumentReport\XmlStyleSheets\PDF\"  + val;

				if (System.IO.File.Exists(clientSpecific))
				{
					// The client-specific image is used when it exists; otherwise the shared
					// folder path is written without checking that the file exists.
					imgPathAttrib.Value = clientSpecific;
				}
				else
				{
					imgPathAttrib.Value = System.AppDomain.CurrentDomain.BaseDirectory + @"assets\shared\DocumentReport\XmlStyleSheets\PDF\" + val;
				}
			}
		}

		/// <summary>
		/// Takes all aliased attributes such <pdf:surpass_fragment aliased="true">TEST</pdf:surpass_fragment> and
		/// adds the style if found from the alisaed table.
		/// </summary>
		private void PreprocessAliasStyles()
		{
			XmlNamespaceManager documentNamespaceManager = new XmlNamespaceManager(m_DocumentToProcess.NameTable);
			documentNamespaceManager.AddNamespace("pdf", pdfEngineNamespace);
			// Only aliased fragments without an explicit style are given one, so an
			// author-supplied style always wins.
			XmlNodeList aliasedFrags = m_DocumentToProcess.SelectNodes("//pdf:surpass_fragment[@aliased='true' and not(@style)]", documentNamespaceManager);

			foreach (XmlNode frag in aliasedFrags)
			{
				XmlNode textNode = findTextNodeChild(frag);
				if (textNode != null)
				{
					string style = getAliasedStyle(textNode.Value);
					// When the alias table has no pdfstyle for the text, the fragment keeps no
					// style and is matched only by a "normal" rule.
					if (!String.IsNullOrEmpty(style))
					{
						XmlAttribute styleAttrib = m_DocumentToProcess.CreateAttribute("style");
						styleAttrib.Value = style;
						frag.Attributes.Append(styleAttrib);
					}
				}
			}
		}

		/// <summary>
		/// Builds a replacement for one element: a root tag from the rule's first node, then one
		/// nested child per deeper node level, with the original children moved into the innermost
		/// one.
		/// </summary>
		private XmlElement processTag(XmlNode tagToProcess, string newTagName, List<XmlAttribute> newTagAttributes, string tagName, string style, string newTagInnerText, bool isAliased)
		{
			if (tagToProcess.NodeType == XmlNodeType.Element)
			{
				XmlElement tagToProcessElement = (XmlElement)tagToProcess;
				//Create the root new tag and make all the child tags
				XmlElement rootNewElement = makeNewTag(tagToProcess, newTagName, newTagAttributes, newTagInnerText, isAliased, true);

				string xpath = String.Format("tags/tag[@name = '{0}' and @style='{1}']/node", tagName, style);
				// Closed tags for a level are appended before the next nested node, so they
				// precede it among the children.
				addClosedTags(xpath, tagToProcess, rootNewElement);
				newTagName = getNewTagName(xpath);

				XmlElement currentNode = rootNewElement;
				// The chain ends at the first node level without a name, because
				// getConfigXpathValue returns an empty string when nothing matches.
				while (!String.IsNullOrEmpty(newTagName))
				{
					List<XmlAttribute> nodeAttribs = getNewTagAttributes(xpath);

					XmlElement newElement = makeNewTag(tagToProcess, newTagName, nodeAttribs, getNewInnerText(xpath), isAliased, false);
					currentNode.AppendChild(newElement);
					currentNode = newElement;
					addClosedTags(xpath, tagToProcess, currentNode);

					#region Get next node
					xpath += "/node";
					newTagName = getNewTagName(xpath);
					#endregion
				}

				// AppendChild moves each child out of the original element, so the loop ends once
				// the original is empty.
				while (tagToProcessElement.HasChildNodes)
				{
					currentNode.AppendChild(tagToProcessElement.FirstChild);
				}

				//Now replace the current tag and its children as we have created a new tag template for it
				//Some instances will occur that the tag will have a parent and others wont, for example the //pdf:root tag does have a parentnode
				if (tagToProcess.ParentNode != null)
				{
					tagToProcess.ParentNode.ReplaceChild(rootNewElement, tagToProcessElement);
				}
				return rootNewElement;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Appends one empty element per closednode at the given config path, each with its
		/// configured attributes, and recurses one level deeper by path for nested closednodes.
		/// </summary>
		private void addClosedTags(string configXpath, XmlNode tagToProcess, XmlElement newElement)
		{
			string xpath = configXpath + "/closednode";

			XmlNodeList nodeColl = m_ChangerConfig.SelectNodes(xpath);

			if (nodeColl.Count == 0)
				return;

			foreach (XmlNode closedNode in nodeColl)
			{
				XmlNode textNode = findTextNodeChild(closedNode);
				// A closednode must have a text child holding the tag name, otherwise this
				// dereferences null.
				string newTagName = textNode.Value;

				List<XmlAttribute> attrs = getNewClosedTagAttributes(closedNode);
				XmlElement newTag = makeNewTag(tagToProcess, newTagName, attrs, "", false, false);
				newElement.AppendChild(newTag);

				addClosedTags(configXpath + "/closednode", tagToProcess, newTag);
			}
		}
		/// <summary>
		/// Creates the new element in the processed document and, as a side effect, sets the text
		/// of the source element, which later moves into the innermost new tag.
		/// </summary>
		private XmlElement makeNewTag(XmlNode tagToProcess, string newTagName, List<XmlAttribute> newTagAttributes, string newTagConfigText, bool isAliased, bool preserveAttributes)
		{
			#region init variables
			newTagName = newTagName.Trim(new char[] { '\r', '\n', ' ', '\t' });
			// CreateElement with only a name gives an element with no namespace URI, so rebuilt
			// elements are no longer matched by pdf: queries.
			XmlElement newElement = tagToProcess.OwnerDocument.CreateElement(newTagName);

			//An override can happen here if the fragment has an aliased attribute
			if (tagToProcess.Attributes["aliased"] != null)
			{
				// An aliased attribute on the source element overrides the rule's setting;
				// Convert.ToBoolean throws on text other than true or false.
				isAliased = Convert.ToBoolean(tagToProcess.Attributes["aliased"].Value);
			}

			XmlCharacterData nodeTextNode = (XmlCharacterData)findTextNodeChild(tagToProcess);
			if (nodeTextNode == null)
			{
				nodeTextNode = m_DocumentToProcess.CreateTextNode(String.Empty);
				tagToProcess.AppendChild(nodeTextNode);
			}

			// Configured text replaces the source text; without it, existing text is only
			// rewritten when aliased, looking up the trimmed text in the alias table.
			if (!String.IsNullOrEmpty(newTagConfigText))
			{
				if (isAliased) nodeTextNode.Value = getAliasedText(newTagConfigText);
				else nodeTextNode.Value = newTagConfigText;
			}
			else if (!String.IsNullOrEmpty(nodeTextNode.Value))
			{
				if (isAliased) nodeTextNode.Value= getAliasedText(findTextNodeChild(tagToProcess).Value);
			}

			//If description, add the description attributes - This now includes the name....!
			for (int i = 0; i < newTagAttributes.Count; i++)
			{
				XmlAttribute newTagAttribute = (XmlAttribute)newTagAttributes[i].Clone();
				newElement.Attributes.Append(newTagAttribute);
			}
			#endregion

			//Now preserve all of the original attributes (excluding style)
			if (preserveAttributes)
			{
				for (int i = 0; i < tagToProcess.Attributes.Count; i++)
				{
					XmlAttribute attribClone = tagToProcess.Clone().Attributes[i];

					// Source attributes replace configured ones of the same name; for example,
					// config width="10" and source width="20" leaves width="20".
					if (attribClone.Name != "style" && attribClone.Name != "aliased")
					{
						if (newElement.Attributes[attribClone.Name] == null)
							newElement.Attributes.Append(attribClone);
						else
						{
							newElement.Attributes.RemoveNamedItem(attribClone.Name);
							newElement.Attributes.Append(attribClone);
						}
					}
				}
			}

			return newElement;
		}

		/// <summary>
		/// The matched element is removed, and its formatted text overwrites the parent's first
		/// text node, which is created if the parent has none.
		/// </summary>
		private void formatTextTag(XmlNode tagToProcess, string configXpath)
		{
			string dataType = getTextFormatOnlyDataType(configXpath);
			string stringFormat = getTextFormatOnlyStringFormat(configXpath);
			string formatFunction = getTextFormatOnlyFunctionFormat(configXpath);
			string culture = getTextFormatOnlyCulture(configXpath);

			XmlCharacterData tagToProcessTextNode = (XmlCharacterData)findTextNodeChild(tagToProcess);
			if (tagToProcessTextNode == null)
			{
				tagToProcessTextNode = m_DocumentToProcess.CreateTextNode(String.Empty);
				tagToProcess.AppendChild(tagToProcessTextNode);
			}

			XmlCharacterData parentTextNode = (XmlCharacterData)findTextNodeChild(tagToProcess.ParentNode);
			if (parentTextNode == null)
			{
				parentTextNode = m_DocumentToProcess.CreateTextNode(String.Empty);
				tagToProcess.ParentNode.AppendChild(parentTextNode);
			}

			parentTextNode.Value = formatTextNode(dataType, stringFormat, formatFunction, culture, tagToProcessTextNode.Value);
			tagToProcess.ParentNode.RemoveChild(tagToProcess);
		}

		private string formatTextNode(string dataType, string stringFormat, string formatFunction, string culture, string value)
		{
			CultureInfo specifiedCulture = null;
			// CreateSpecificCulture turns a name such as "en-GB" into a specific culture; with no
			// culture, the current thread culture is used for formatting.
			if (!String.IsNullOrEmpty(culture)) specifiedCulture = CultureInfo.CreateSpecificCulture(culture);

			value = value.Trim(new char[] { '\r', '\n', ' ', '\t' }); // Clip any whitespace

			// A format function takes priority over a plain format string; with neither, only the
			// trimmed text is returned.
			if (!String.IsNullOrEmpty(formatFunction)) value = applyFormatFunction(formatFunction, stringFormat, specifiedCulture, value);
			else if (!String.IsNullOrEmpty(stringFormat)) value = applyFormatString(dataType, stringFormat, specifiedCulture, value);

			return value;
		}

		/// <summary>
		/// Only the "datetime" data type is handled: unparseable text is returned unchanged, and
		/// any other data type yields an empty string.
		/// </summary>
		private string applyFormatString(string dataType, string stringFormat, CultureInfo specifiedCulture, string value)
		{
            DateTime dt = default(DateTime);
			bool success = false;

			switch (dataType)
			{
				case "datetime":
                    success = DateTime.TryParse(value, out dt);
					if (!success) return value;
                    if (specifiedCulture != null) return dt.ToString(stringFormat, specifiedCulture);
					return dt.ToString(stringFormat);
				default:
					return String.Empty;
			}
		}

		/// <summary>
		/// Only "minutestotime" is handled; other function names yield an empty string, and
		/// non-numeric text is returned unchanged.
		/// </summary>
		private string applyFormatFunction(string formatFunction, string stringFormat, CultureInfo specifiedCulture, string value)
		{
			double result = 0;
			bool success = false;

			switch (formatFunction)
			{
				case "minutestotime":
					success = Double.TryParse(value, out result);
					if (!success) return value;

					TimeSpan time = TimeSpan.FromMinutes(result);

					if (!String.IsNullOrEmpty(stringFormat))
					{
						// The span is formatted as a time of day on DateTime's minimum date; for
						// example, 1500 minutes with "HH:mm" gives "01:00", because the whole day
						// is dropped.
						if (specifiedCulture != null) return new DateTime(time.Ticks).ToString(stringFormat, specifiedCulture);
						return new DateTime(time.Ticks).ToString(stringFormat);
					}
					else return time.ToString();
				default:
					return String.Empty;
			}
		}

		/// <summary>
		/// Returns the first direct Text or CDATA child, ignoring whitespace-typed nodes and
		/// descendants, or null when there is none.
		/// </summary>
		private XmlNode findTextNodeChild(XmlNode node)
		{
			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (childNode.NodeType == XmlNodeType.Text || childNode.NodeType == XmlNodeType.CDATA)
				{
					return childNode;
				}
			}
			return null;
		}

		private string getAliasedText(string aliasedName)
		{
			aliasedName = aliasedName.Trim(new char[] { '\r', '\n', ' ', '\t' });
			string xpath = String.Format("aliasing/messages/message[name[text()='{0}']]/script", aliasedName);
			XPathNavigator script = m_AliasingXmlNavigator.SelectSingleNode(xpath);
			// The script's inner XML replaces the text; an unknown name falls back to the trimmed
			// name itself.
			if (script != null) return script.InnerXml;
			else return aliasedName;
		}

		private string getAliasedStyle(string aliasedName)
		{
			aliasedName = aliasedName.Trim(new char[] { '\r', '\n', ' ', '\t' });
			string xpath = String.Format("aliasing/messages/message[name[text()='{0}']]/pdfstyle", aliasedName);
			XPathNavigator id = m_AliasingXmlNavigator.SelectSingleNode(xpath);
			if (id != null) return id.InnerXml;
			else return String.Empty;
		}

		/// <summary>
		/// Each child element under the next node's attributes becomes an attribute of that name;
		/// for example, &lt;font&gt;Arial&lt;/font&gt; gives font="Arial".
		/// </summary>
		private List<XmlAttribute> getNewTagAttributes(string configXpath)
		{
			string attributexpath = configXpath + "/node/attributes/*";
			XmlNodeList attributeColl = m_ChangerConfig.SelectNodes(attributexpath);
			List<XmlAttribute> attributes = new List<XmlAttribute>();
			foreach (XmlNode attributeChangerConfig in attributeColl)
			{
				XmlAttribute attrib = m_DocumentToProcess.CreateAttribute(attributeChangerConfig.Name);
				attrib.Value = attributeChangerConfig.InnerText;
				attributes.Add(attrib);
			}
			return attributes;
		}

		/// <summary>
		/// Missing config entries read as an empty string, which the callers treat as not set.
		/// </summary>
		private string getConfigXpathValue(string xpath)
		{
			XmlNode node = m_ChangerConfig.SelectSingleNode(xpath);
			if (node != null)
				return node.InnerText;
			else
				return String.Empty;
		}

		private string getNewClosedTagName(string configXpath)
		{
			return getConfigXpathValue(configXpath + "/closednode/text()");
		}

		private List<XmlAttribute> getNewClosedTagAttributes(XmlNode startNode)
		{
			// Unlike getNewTagAttributes, this reads the attributes directly under the given
			// closednode rather than under a node path.
			XmlNodeList attributeColl = startNode.SelectNodes("attributes/*");
			List<XmlAttribute> attributes = new List<XmlAttribute>();
			foreach (XmlNode attributeChangerConfig in attributeColl)
			{
				XmlAttribute attrib = m_DocumentToProcess.CreateAttribute(attributeChangerConfig.Name);
				attrib.Value = attributeChangerConfig.InnerText;
				attributes.Add(attrib);
			}
			return attributes;
		}

		private string getNewTagName(string configXpath)
		{
			// Selecting text() picks the node's first direct text as the tag name; makeNewTag
			// trims the surrounding whitespace.
			return getConfigXpathValue(configXpath + "/node/text()");
		}

		private string getNewInnerText(string configXpath)
		{
			// This reads a child element named "text", not the node's own text, so the tag name
			// and the inner text are configured separately.
			return getConfigXpathValue(configXpath + "/node/text");
		}

		private bool getIsAliased(string configXpath)
		{
			string innerValue = getConfigXpathValue(configXpath + "/node/aliased");
			// Convert.ToBoolean accepts "true" or "false" in any case and throws a FormatException
			// on other text.
			if (!String.IsNullOrEmpty(innerValue))
				return Convert.ToBoolean(innerValue);
			else
				return false;
		}

		private string getTextFormatOnlyStringFormat(string configXpath)
		{
			return getConfigXpathValue(configXpath + "/node/tostringformat");
		}

		private string getTextFormatOnlyFunctionFormat(string configXpath)
		{
			return getConfigXpathValue(configXpath + "/node/formatfunction");
		}

		private string getTextFormatOnlyDataType(string configXpath)
		{
			return getConfigXpathValue(configXpath + "/node/dataformat");
		}

		private bool getIsTextFormatOnly(string configXpath)
		{
			string innerValue = getConfigXpathValue(configXpath + "/node/textformatonly");
			if (!String.IsNullOrEmpty(innerValue))
				return Convert.ToBoolean(innerValue);
			else
				return false;
		}

		private string getTextFormatOnlyCulture(string configXpath)
		{
			return getConfigXpathValue(configXpath + "/node/culture");
		}
	}
}
